#region Using directives

using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using TELVENIA.Device;
using TELVENIA.Device.Parameter.System;
using TELVENIA.Device.Types;
using TELVENIA.Data;

using QuaraTro.Utilities;
using QuaraTro.Activation;
using QuaraTro.Product;
using QuaraTro.Properties;
using QuaraTro.Connection;
using QuaraTro.SystemDefs.TELVENIA;

using TELVENIA.GUI.Forms;
using System.Collections.Generic;
using System.Collections;

#endregion

namespace TELVENIA.GUI {
    static class Program {
        public static readonly ActivationVersion ActivationVersionCurrent = ActivationVersion.Win7;

        public static Data.Manager DataManager;
        public static Information ActivationInfo;
        public static bool IsAdmin;
        // I was added variable for admin mode

        // True if the current product is a home edition
        private static bool sProductIsHome = false;
        private static bool sOverrideProductIsHome = false; // used in admin mode to keep track of user choice
        // True if the opened developer studio project forces home edition restrictions
        private static bool sDeviceIsHome = false;
        // When changed this delegat need to be invoked
        public delegate void IsHomeChangedHandler();

        [STAThread]
        static void Main(string[] args) {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Both handlers must be hooked and the exception mode set before any window exists.
            // SetUnhandledExceptionMode throws InvalidOperationException once a control has been
            // created, and the checks below can already show dialogs.
            Application.ThreadException += ApplicationThreadException;
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            AssTELVENIA product = new AssTELVENIA();

            bool cancreate = true;
            try {
                Version minVer = new Version(6, 0);
                OperatingSystem os = Environment.OSVersion;
                Console.WriteLine("OS Version {0} ({1})", os.Version.ToString(2), os.VersionString);
                if (os.Version < minVer) {
                    cancreate = false;
                }
            }
            catch (InvalidOperationException) {
                cancreate = false;
            }

            if (!cancreate) {
                MessageBox.Show(Strings.ErrorOSVersionNotSupported, product.FullName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // This must run before CheckProductActivation, which reads the product through
            // Global.Get().
            Global.Set(product);

            // The return value is not used. Main decides only on whether ActivationInfo is null
            // afterwards.
            CheckProductActivation();

            // check if current activation is admin and if admin mode is specified
            IsAdmin = false;
            // A licence with the "admin" feature skips the password. Otherwise a successful login
            // with no licence creates an admin-edition Information, so the null check below
            // passes.
            if (args.Contains("--admin")) {
                if (ActivationInfo != null && ActivationInfo.Edition.Features.Contains("admin") == true) {
                    IsAdmin = true;
                }
                else {
                    AdminAuthenticationForm pwWindow = new AdminAuthenticationForm((byte[]) product.CustomAttributes["admin_totp_secret"], (byte[]) product.CustomAttributes["admin_password_sha1"]);
                    pwWindow.Icon = product.Icon;  // set Window icon since this one has no owner
                    DialogResult pwResult = pwWindow.ShowDialog();
                    // Dialogs are disposed once closed: under Mono an undisposed form's finalizer
                    // can crash in GDI+.
                    pwWindow.Dispose();
                    if (pwResult == DialogResult.OK) {
                        IsAdmin = true;
                        if (ActivationInfo == null) {
                            ActivationInfo = new Information(Global.Get(), Global.Get().AdminEdition, ActivationVersionCurrent, true);
                        }
                    }
                }
            }

            if (ActivationInfo == null) {
                MessageBox.Show(Strings.ErrorActivationFailed, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            sProductIsHome = ActivationInfo.Edition.Features.Contains("enforce.home");
            // The default device type comes from the edition actually activated, including the
            // admin edition created above.
            TypeCodes.Central defaultTypeCode = (TypeCodes.Central) ActivationInfo.Edition.CustomAttributes["default_device_type"];
            DataManager = new Data.Manager(defaultTypeCode, product.FullName, product.FileExtension);
            Application.Run(new MainForm());
        }

        /// <summary>
        /// Sources are tried in this order: the current registry entry, then older registry entries
        /// for temporary activation, then the code dialog, then the demo check, then the activation
        /// dialog. A successful temporary activation returns at once and skips the rest.
        /// </summary>
        static bool CheckProductActivation() {
            try {
                ActivationInfo = Information.FromRegistry(ActivationVersionCurrent);
            }
            catch {
                ActivationInfo = null;
            }

            IEdition activeEdition = null;
            if (ActivationInfo == null) {
                IEnumerable<ActivationVersion> avs = Enum.GetValues(typeof(ActivationVersion)).Cast<ActivationVersion>();
                // Only versions numerically below the current one are checked, newest first. The
                // first older key that matches and allows temporary activation wins.
                var avsFiltered = avs.Where(av => (uint) av < (uint) ActivationVersionCurrent);
                var avsSorted = avsFiltered.OrderByDescending(av => (uint) av);

                foreach (ActivationVersion av in avsSorted) {
                    Information avInfo = Information.FromRegistry(av);
                    if (avInfo != null && avInfo.KeysMatch && avInfo.Edition.AllowTemporaryActivation) {
                        activeEdition = avInfo.Edition;
                        break;
                    }
                }
            }
            else if (!ActivationInfo.KeysMatch) {
                activeEdition = ActivationInfo.Edition;
            }

            if (activeEdition != null && activeEdition.AllowTemporaryActivation) {
                byte[] totp_secret = null;

                // If the attribute is missing or not a byte array, the code dialog is skipped and
                // the normal activation dialog follows.
                try {
                    totp_secret = (byte[]) Global.Get().CustomAttributes["activation_totp_secret"];
                } 
                catch {
                    totp_secret = null;
                }

                if (totp_secret != null) {
                    TemporaryActivationForm form = new TemporaryActivationForm(activeEdition, totp_secret);
                    DialogResult result = form.ShowDialog();
                    form.Dispose();
                    if (result == DialogResult.OK) {
                        ActivationInfo = new Information(Global.Get(), activeEdition, ActivationVersionCurrent, false);
                        return true;
                    }
                }
            }

            // A Light licence checks both the Home and Full demos, and a Home licence checks only
            // the Full demo. A started, unexpired demo shows the activation dialog even when the
            // keys match.
            bool useDemoPrompt = false;
            if (ActivationInfo != null) {
                IProduct product = Global.Get();
                Information homeTempInfo = null, fullTempInfo = null;

                if (ActivationInfo.Edition == product.LightEdition) {
                    homeTempInfo = new Information(product, product.HomeEdition, ActivationVersionCurrent, false);
                }
                if (ActivationInfo.Edition == product.LightEdition ||
                    ActivationInfo.Edition == product.HomeEdition) {
                    fullTempInfo = new Information(product, product.FullEdition, ActivationVersionCurrent, false);
                }

                if ((homeTempInfo != null && homeTempInfo.Demo != null && !homeTempInfo.Demo.IsDemoExpired() && homeTempInfo.Demo.DemoStarted) || 
                     (fullTempInfo != null && fullTempInfo.Demo != null && !fullTempInfo.Demo.IsDemoExpired() && fullTempInfo.Demo.DemoStarted)) {
                     useDemoPrompt = true;
                }
            }
        
            if (ActivationInfo == null || !ActivationInfo.KeysMatch || useDemoPrompt) {
                ActivationForm form = ActivationInfo != null ?
                    new ActivationForm(ActivationInfo, ActivationVersionCurrent) : new ActivationForm(ActivationVersionCurrent);

                form.ShowDialog();
                form.Dispose();
                // Closing the form keeps the previous ActivationInfo. Going back clears it, so
                // Main shows the activation error and exits.
                if (form.WasClosed) {
                    // formular was closed
                    return false;
                }
                else if (!form.IsOk) {
                    // go back, just pass null through
                    ActivationInfo = null;
                    return false;
                }
                else {
                    // save activation and link product
                    ActivationInfo = form.Information;
                }
            }

            return ActivationInfo.KeysMatch;
        }

        #region Version Number

        public static string GetSVNVersion() {
            return SVNRevision.Revision;
        }

        #endregion Version Number

        #region Error handling

        public static void WriteMiniDump(string fileName) {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write)) {
                if (stream.SafeFileHandle == null) {
                    return;
                }

                DebugHelper.MiniDumpExceptionInformation mdei;
                mdei.ThreadId = DebugHelper.GetCurrentThreadId();
                mdei.ClientPointers = false;
                // These pointers only describe an exception while one is being handled. The handle
                // is passed raw, so the stream must stay open until MiniDumpWriteDump returns.
                mdei.ExceptioonPointers = Marshal.GetExceptionPointers();

                DebugHelper.MiniDumpWriteDump(DebugHelper.GetCurrentProcess(), DebugHelper.GetCurrentProcessId(),
                    stream.SafeFileHandle.DangerousGetHandle(), (uint) DebugHelper.MiniDumpType.ProcessThreadData,
                    ref mdei, IntPtr.Zero, IntPtr.Zero);
            }
        }

        private static void HandleUnhandledException(Exception e) {
            string text = string.Format("{0}\n\nType: {1}\nMessage: {2}", e.StackTrace, e.GetType(), e.Message);
            try {
                // FileMode.Create overwrites the file, so only the latest crash is kept.
                string serializeFile = Path.Combine(Application.UserAppDataPath, "assw54.exb");
                using (FileStream fs = new FileStream(serializeFile, FileMode.Create, FileAccess.Write)) {
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(fs, e);
                }
                text += string.Format("\n\nAn error dump was written to \"{0}\".", serializeFile);
            }
            catch (Exception) {
                text += "\n\nAn error dump could not be written.";
            }

            // DataManager is still null if the crash happens before Main creates it. The empty
            // catch also swallows that case so the message box still appears.
            try {
                DataManager.SaveLocalOnly(Utilities.GetAppDataProjectFileName(DataManager.Device));
            }
            catch {
            }

            MessageBox.Show(text, "Unhandled exception");
            Application.Exit();
        }

        private static void ApplicationThreadException(object sender, ThreadExceptionEventArgs e) {
            HandleUnhandledException(e.Exception);
        }

        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e) {
            HandleUnhandledException((Exception) e.ExceptionObject);
        }

        #endregion Error handling

        public static bool IsAdminExt {
            get {
                return IsAdmin;
            }
        }

        // Some feature are only allowed in certain application mode
        // This function checks wich features are allowed in the current environment
        public static List<string> GetFeatures() {
            if (ActivationInfo == null) {
                return new List<string>(); // return empty list
            }

            // Checks run in this order: admin mode, then home mode (except for Light licences),
            // then an admin-edition licence outside admin mode, which only gets Full features.
            if (IsAdmin) {
                // Admin has access to all feature
                return Global.Get().AdminEdition.Features;
            }
            else if (IsHome && ActivationInfo.Edition != Global.Get().LightEdition) {  // Sets a default edition if device dosent provide one
                // Evaluation versions are working in home edition mode 
                // but if there is no txx device (its just a opend Projekt and the controller is not connected)
                // we can show the restriction stuff before we know if we connect a home device or not 
                // so the application starts in home mode for knock of testing
                // this mean we will tell the customer he works with a home edition key but can get all features (Very Bad!)
                //
                // this code is GUI only but the static acces to program features has to respect this!!!
                return Global.Get().HomeEdition.Features;
            }

            if (ActivationInfo.Edition == Global.Get().AdminEdition) {
                return Global.Get().FullEdition.Features;
            }

            return ActivationInfo.Edition.Features;
        }

        #region Home Mode

        // Product is a home edition
        public static bool ProductIsHome {
            get {
                // In admin mode the home restriction applies only if the administrator chose to
                // keep it in UpdateDeviceIsHome.
                return sProductIsHome && (!IsAdmin || sOverrideProductIsHome);
            }
        }

        // Current opened models enforces home restrictions
        public static bool DeviceIsHome {
            get {
                return sDeviceIsHome;
            }
            set {
                // OnIsHomeChanged fires only on a real change.
                if (sDeviceIsHome == value) return;
                sDeviceIsHome = value;
                RaiseIsHomeChanged();
            }
        }

        // functionality to set standard Product switch
        public static bool IsHome {
            get {
                return ProductIsHome || DeviceIsHome;
            }
        }

        // gets called before data will be exported to txx
        // request user what to do and return the task result
        // return true if data can be send
        public static bool UpdateDeviceIsHome(bool a_warn_enable_home) {
            TELVENIA.Device.Parameter.System.SerialNumber srno = DataManager.Device.Parameters.GetParameter<TELVENIA.Device.Parameter.System.SerialNumber>();
            TELVENIA.Device.Parameter.System.AssistantFeatures features = DataManager.Device.Parameters.GetParameter<TELVENIA.Device.Parameter.System.AssistantFeatures>();
            // The assignment goes through the property so listeners are notified. A home product
            // together with a serial number of 0 also counts as a home device.
            DeviceIsHome = features.CastedValue.Contains(AssistantFeatureFlag.Hausalarm) || (ProductIsHome && srno.CastedValue == 0);
            TELVENIA.Device.Parameter.System.HomeEditionFeatures heFeatures = DataManager.Device.Parameters.GetParameter<TELVENIA.Device.Parameter.System.HomeEditionFeatures>();

            bool willBeHome = heFeatures.CastedValue;

            // This is reached only when the device itself is not home.
            if (!sDeviceIsHome) {
                if (IsAdmin && willBeHome != false) {
                    // The override is reset first, so answering No leaves admin mode unrestricted.
                    sOverrideProductIsHome = false;
                    DialogResult result = MessageBox.Show(Strings.AdminModeKeepHomeEditionRestrictions, Strings.AdminModeKeepHomeEditionRestrictionsCaption,
                        MessageBoxButtons.YesNo
                        ,MessageBoxIcon.Question);
                    if (result == DialogResult.Yes) {
                        sOverrideProductIsHome = true;
                    }
                } else if (a_warn_enable_home && ProductIsHome && (! willBeHome) && DataManager.Device.Components.Count > 1) {
                    MessageBox.Show(Strings.WarnEnableHomeEditionRestrictionsOnNonHomeDevice, Strings.AdminModeKeepHomeEditionRestrictionsCaption,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            // This stores the combined state after the administrator's choice, not only the device
            // flag.
            heFeatures.CastedValue = IsHome;
            heFeatures.Apply();

            return true;
        }

        // this event is raised if IsHome changes
        public static event IsHomeChangedHandler OnIsHomeChanged;

        // called on each change of the Home var
        // used to update the Left Bar
        static void RaiseIsHomeChanged() {
            // A multicast call stops at the first handler that throws. The exception is swallowed
            // so that the DeviceIsHome setter always completes.
            try {
                if (OnIsHomeChanged != null)
                    OnIsHomeChanged();
            }
            catch { 
            }
        }
        #endregion // Home Mode
    }
}
