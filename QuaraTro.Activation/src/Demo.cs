/*
 * Tracks a time-limited trial for one edition by keeping its start, end and last-check timestamps
 * in a registry key under the current user. The constructor loads the stored record through
 * LoadDemoInfo. If loading throws (clock mismatch, expiry, a key that does not match, or malformed
 * values), the demo is flagged corrupt and SetDemoCorrupt rewrites the record so that every later
 * load fails as well. StartDemo creates and saves a fresh record on first use, and refuses when
 * the demo is expired or corrupt. CheckDemoStatus moves the saved check time forward on each call
 * and reports false when the clock is behind it. The nested DemoInfo stores each timestamp as
 * Base64 text, along with a derived key that must match when the record is loaded.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using QuaraTro.Product;

namespace QuaraTro.Activation
{
    /// <summary>
    /// Tracks the demo period of an edition.
    /// </summary>
    public class Demo
    {
        /// <summary>
        /// Holds one demo record. Demo reads these public fields and writes mDemoCheckTime
        /// directly, so the check time is the only value that changes after creation.
        /// </summary>
        public class DemoInfo
        {
            public DateTime mDemoStartTime;
            public DateTime mDemoEndTime;
            /// <summary>
            /// The last moment the demo was observed. A current time earlier than this value is
            /// treated as a clock set backwards.
            /// </summary>
            public DateTime mDemoCheckTime;
            public IEdition mEdition;

            /// <summary>
            /// ToBinary keeps the DateTimeKind with the ticks. The 8 bytes are in machine byte
            /// order and become 12 Base64 characters.
            /// </summary>
            public static string DateTimeToBase64(DateTime dt)
            {
                var binary = dt.ToBinary();
                var bytes = BitConverter.GetBytes(binary);
                return Convert.ToBase64String(bytes);
            }

            /// <summary>
            /// Throws FormatException on text that is not Base64, and ArgumentException when fewer
            /// than 8 bytes decode. Demo's constructor catches both and marks the demo corrupt.
            /// </summary>
            public static DateTime DateTimeFromBase64(string dt)
            {
                var bytes = Convert.FromBase64String(dt);
                var binary = BitConverter.ToInt64(bytes, 0);
                return DateTime.FromBinary(binary);
            }

            /// <summary>
            /// Creates a fresh record in which start and check are now. For a 30-day DemoLength
            /// started at time T, the end is T + 30 days.
            /// </summary>
            public DemoInfo(IEdition edition)
            {
                if (!edition.DemoAvailable)
                {
                    throw new ArgumentException("No demo for the given edition.");
                }

                mDemoStartTime = DateTime.Now;
                mDemoEndTime = mDemoStartTime + edition.DemoLength;
                mDemoCheckTime = DateTime.Now;
                mEdition = edition;
            }

            public DemoInfo(DateTime start, DateTime end, DateTime check, IEdition edition)
            {
                if (!edition.DemoAvailable)
                {
                    throw new ArgumentException("No demo for the given edition.");
                }

                mDemoStartTime = start;
                mDemoEndTime = end;
                mDemoCheckTime = check;
                mEdition = edition;
            }

            /// <summary>
            /// Rebuilds a record from the stored strings and recomputes the key from the decoded
            /// check time. Changing the stored check time, or the edition's DemoLength or feature
            /// count, makes the stored key mismatch and throws. This constructor does not test
            /// DemoAvailable; LoadFromRegistry checks it before calling.
            /// </summary>
            public DemoInfo(string pass, string pin, string puk, string key, IEdition edition)
            {
                mDemoStartTime = DateTimeFromBase64(pass);
                mDemoEndTime   = DateTimeFromBase64(pin);
                mDemoCheckTime = DateTimeFromBase64(puk);
                mEdition = edition;

                if (key != getKey())
                {
                    throw new ArgumentException("Invalid demo info \"key\".");
                }
            }

            /// <summary>
            /// The three getters and getKey produce the four registry values written by
            /// SaveToRegistry.
            /// </summary>
            public string getPass()
            {
                return DateTimeToBase64(mDemoStartTime);
            }

            public string getPin()
            {
                return DateTimeToBase64(mDemoEndTime);
            }

            public string getPuk()
            {
                return DateTimeToBase64(mDemoCheckTime);
            }

            /// <summary>
            /// Adds the edition's DemoLength, a fixed millisecond constant and the edition's
            /// feature count to the check time, then encodes the result. Start and end times do not
            /// enter the result, so it must be recomputed whenever the check time changes.
            /// </summary>
            public string getKey()
            {
                return DateTimeToBase64(mDemoCheckTime + mEdition.DemoLength
                    + TimeSpan.FromMilliseconds(123215407 + mEdition.Features.Count));
            }
        }

        IEdition mEdition;
        Information mInfo;
        DemoInfo mDemoInfo;

        /// <summary>
        /// Set when a load fails or the clock is found earlier than the last check. While set,
        /// StartDemo refuses, IsDemoExpired reports true and TimeLeft and DaysLeft report zero.
        /// </summary>
        bool mDemoCorrupt;

        /// <summary>
        /// The flags are reset first, so only a successful load can set DemoStarted. Exceptions
        /// from loading and from persisting corruption are both caught here, so storage problems
        /// never escape the constructor.
        /// </summary>
        public Demo(Information info)
        {
            mInfo = info;
            mEdition = info.Edition;
            this.Active = false;
            this.DemoStarted = false;
            mDemoCorrupt = false;

            try
            {
                LoadDemoInfo();
            }
            catch (Exception e)
            {
                Console.WriteLine("DEMO LOAD EXCEPTION: {0}: {1}", e.GetType(), e.Message);
                DemoStarted = false;
                mDemoCorrupt = true;
            }

            // Persists corruption only after a failed load. A failed registry write is ignored,
            // and the in-memory flag still blocks the demo.
            if (mDemoCorrupt)
            {
                try
                {
                    SetDemoCorrupt();
                }
                catch { }
            }
        }

        #region demo info identification file/regkey stuff

        /// <summary>
        /// Determines the registry key name for storing demo information.
        /// </summary>
        /// <returns>Registry key name.</returns>
        string getDemoInfoRegkeyName()
        {
            // Each edition gets its own key because the edition name is the last path segment. The
            // W5_3_or_older layout also nests the key under the product's ShortName, while newer
            // versions use a fixed folder instead.
            if (mInfo.Version == ActivationVersion.W5_3_or_older)
            {
                return string.Format("Software\\{0}\\{1}\\Demo\\{2}", mInfo.Product.OEM.Name,
                    mInfo.Product.ShortName,
                    mEdition.Name
                    );
            }
            else
            {
                return string.Format("Software\\{0}\\AssistantTELVENIA\\Demo\\{1}", mInfo.Product.OEM.Name,
                    mEdition.Name
                    );
            }
        }

        /// <summary>
        /// Determines the demo information file name.
        /// </summary>
        /// <returns>Demo information file name.</returns>
        string getDemoInfoFilename()
        {
            // get 1-byte seed for storage file name determination
            byte seed = Enumerable.Aggregate(
                Encoding.UTF8.GetBytes(mEdition.Name),
                (byte b1, byte b2) => (byte)(b1 + b2));

            return String.Format("{0}\\assw54_dstore_{1:D3}.dat",
                Directory.GetParent(Application.UserAppDataPath),
                seed);
        }

        byte[] getDemoInfoFileCryptKey()
        {
            string skey = @"PLACEHOLDERKEY16";
            return Encoding.UTF8.GetBytes(skey);
        }

        byte[] getDemoInfoFileCryptIV()
        {
            var bytes = Encoding.UTF8.GetBytes(mEdition.Name).ToList();
            while (bytes.Count < 16)
                bytes.Add((byte)0);
            return bytes.Take(16).ToArray();
        }

        #endregion demo info identification file/registry key stuff

        #region demo info backend data stuff

        /// <summary>
        /// CreateSubKey opens the key or creates it, and all four values are rewritten on every
        /// save. A null key is reported as an IOException, which callers treat as a failure.
        /// </summary>
        void SaveToRegistry(DemoInfo demoInfo)
        {
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(getDemoInfoRegkeyName());

            if (rk == null)
            {
                throw new System.IO.IOException("Unable to write to registry.");
            }

            rk.SetValue("pass", demoInfo.getPass());
            rk.SetValue("pin", demoInfo.getPin());
            rk.SetValue("puk", demoInfo.getPuk());
            rk.SetValue("key", demoInfo.getKey());
        }

        /// <summary>
        /// Returns null, meaning no record, when the edition has no demo, the key is absent, or any
        /// value is missing or not a string. Only the DemoInfo constructor can throw, for malformed
        /// Base64 or a key mismatch.
        /// </summary>
        DemoInfo LoadFromRegistry()
        {
            if (!mEdition.DemoAvailable)
            {
                return null;
            }

            RegistryKey rk = Registry.CurrentUser.OpenSubKey(getDemoInfoRegkeyName());
            if (rk == null)
            {
                return null;
            }

            object pass = rk.GetValue("pass");
            if ((pass == null) || (!(pass is string)))
            {
                return null;
            }
            object pin = rk.GetValue("pin");
            if ((pin == null) || (!(pin is string)))
            {
                return null;
            }
            object puk = rk.GetValue("puk");
            if ((puk == null) || (!(puk is string)))
            {
                return null;
            }
            object key = rk.GetValue("key");
            if ((key == null) || (!(key is string)))
            {
                return null;
            }

            return new DemoInfo(pass as string, pin as string, puk as string, key as string, mEdition);
        }

        /// <summary>
        /// Single point through which every state change reaches the registry.
        /// </summary>
        void SaveDemoInfo()
        {
            SaveToRegistry(mDemoInfo);
        }

        /// <summary>
        /// Has three outcomes. Without a record, it builds an unsaved in-memory record and leaves
        /// DemoStarted false. A consistent record is adopted and sets DemoStarted. An inconsistent
        /// record throws, which the constructor turns into corruption.
        /// </summary>
        void LoadDemoInfo()
        {
            DemoInfo demoInfo = LoadFromRegistry();

            if (demoInfo == null)
            {
                DemoStarted = false;

                if (mEdition.DemoAvailable)
                {
                    mDemoInfo = new DemoInfo(mEdition);
                    mDemoCorrupt = false;
                }

                return;
            }

            // detect manipulation or expiry
            if (demoInfo.mDemoCheckTime >= DateTime.Now)
            {
                throw new Exception("Demo time mismatch.");
            }

            // Example: with the end at T + 30 days and the clock at T + 31 days, the second test
            // throws. A check time pushed past the end trips the first test.
            if ((demoInfo.mDemoEndTime <= demoInfo.mDemoCheckTime) ||
                (demoInfo.mDemoEndTime <= DateTime.Now))
            {
                throw new Exception("Demo is expired.");
            }

            mDemoInfo = demoInfo;
            DemoStarted = true;
        }

        /// <summary>
        /// Does nothing for editions without a demo. If no record exists yet, it creates one that
        /// starts now.
        /// </summary>
        void SetDemoCorrupt()
        {
            if (!mEdition.DemoAvailable)
            {
                return;
            }

            mDemoCorrupt = true;

            if (mDemoInfo == null)
            {
                mDemoInfo = new DemoInfo(mEdition);
            }

            // Make sure the demo is detected expired immediately
            mDemoInfo.mDemoCheckTime = mDemoInfo.mDemoEndTime + TimeSpan.FromDays(1);
            SaveDemoInfo();
        }

        #endregion

        /// <summary>
        /// Sets Active and returns true only when a demo exists, is not corrupt, and is either
        /// starting now or started and not yet expired. Any exception while saving marks the demo
        /// corrupt and returns false.
        /// </summary>
        public bool StartDemo()
        {
            if (!mEdition.DemoAvailable)
            {
                return false;
            }

            try
            {
                // First of all, if the demo has already proven to be corrupt,
                // refuse to continue.
                if (mDemoCorrupt)
                {
                    return false;
                }

                if (!DemoStarted)
                {
                    // Replaces the record built during loading, so the start time is the moment of
                    // starting, not the moment of construction.
                    mDemoInfo = new DemoInfo(mEdition);

                    SaveDemoInfo();
                }
                else if (IsDemoExpired())
                {
                    return false;
                }
            }
            catch
            {
                mDemoCorrupt = true;
                return false;
            }

            Active = true;

            return true;
        }

        /// <summary>
        /// Returns true when no demo was started. Otherwise it rejects a clock earlier than the
        /// last check, records and saves the new check time, and returns false if that save fails.
        /// </summary>
        public bool CheckDemoStatus()
        {
            if (!DemoStarted)
            {
                return true;
            }

            // Check for computer date fiddling (sanity check)
            if (DateTime.Now < mDemoInfo.mDemoCheckTime)
            {
                try
                {
                    SetDemoCorrupt();
                }
                catch
                {
                    return false;
                }
                return false;
            }

            // Record new time check
            mDemoInfo.mDemoCheckTime = DateTime.Now;
            try
            {
                SaveDemoInfo();
            }
            catch
            {
                return false;
            }

            // 12 hour leeway in demo end time for tolerance of date changes (1 hour would suffice)
            return mDemoInfo.mDemoCheckTime <= (mDemoInfo.mDemoEndTime + TimeSpan.FromHours(12));
        }

        /// <summary>
        /// Corruption takes precedence over a demo that was never started. Expiry is measured from
        /// the start time against DemoLength, so the stored end time plays no part here.
        /// </summary>
        public bool IsDemoExpired()
        {
            if (mDemoCorrupt)
            {
                return true;
            }

            if (!DemoStarted)
            {
                return false;
            }

            return TimeExpired > mEdition.DemoLength;
        }

        /// <summary>
        /// Determines how much time the demo has lasted.
        /// </summary>
        public TimeSpan TimeExpired
        {
            get
            {
                if (!DemoStarted)
                {
                    return TimeSpan.Zero;
                }
                if (mDemoInfo == null)
                {
                    return TimeSpan.Zero;
                }

                // This is negative when the clock is earlier than the start time, which makes
                // TimeLeft larger than DemoLength.
                return DateTime.Now - mDemoInfo.mDemoStartTime;
            }
        }

        /// <summary>
        /// Determines how much time the demo will last.
        /// </summary>
        public TimeSpan TimeLeft
        {
            get
            {
                if (mDemoCorrupt || !mEdition.DemoAvailable)
                {
                    return TimeSpan.Zero;
                }
                // Before a start, TimeExpired is zero, so the full DemoLength is reported. A
                // negative remainder is clamped to zero.
                TimeSpan timeLeft = mEdition.DemoLength - TimeExpired;
                if (timeLeft < TimeSpan.Zero)
                {
                    return TimeSpan.Zero;
                }
                return timeLeft;
            }
        }

        /// <summary>
        /// Determines for how many days the demo will last.
        /// </summary>
        public int DaysLeft
        {
            get
            {
                if (mDemoCorrupt || !mEdition.DemoAvailable)
                {
                    return 0;
                }
                TimeSpan timeLeft = mEdition.DemoLength - TimeExpired;
                if (timeLeft < TimeSpan.Zero)
                {
                    return 0;
                }
                // 12 hour leeway in demo end time
                return (timeLeft + TimeSpan.FromHours(12)).Days;
            }
        }

        /// <summary>
        /// Determines whether the demo has been started already.
        /// </summary>
        public bool DemoStarted { get; private set; }

        /// <summary>
        /// Determines whether the demo has been that has been started is still active (not expired).
        /// If the demo has not been started then it is considered not to be active.
        /// </summary>
        public bool Active { get; private set; }

        /// <summary>
        /// Returns the demo starting time if available or DateTime.MaxValue if no demo has been started yet.
        /// </summary>
        public DateTime DemoStartTime
        {
            get
            {
                if (mDemoInfo == null)
                {
                    // MaxValue is the sentinel used when no record exists. This covers an edition
                    // without a demo, or a load that failed.
                    return DateTime.MaxValue;
                }

                return mDemoInfo.mDemoStartTime;
            }
        }

        /// <summary>
        /// Returns the demo ending time if available or DateTime.MinValue if no demo has been started yet.
        /// </summary>
        public DateTime DemoEndTime
        {
            get
            {
                if (mDemoInfo == null)
                {
                    // MinValue is the sentinel used when no record exists, mirroring
                    // DemoStartTime.
                    return DateTime.MinValue;
                }

                return mDemoInfo.mDemoEndTime;
            }
        }
    }
}
