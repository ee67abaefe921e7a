/*
 * Runs a destructive write-and-read-back test of a device's EEPROM over the program's shared
 * communication manager, and can also dump EEPROM blocks and write a stored dump back. The Start
 * button runs four steps in a fixed order: fill with 0xFF, component slots, parameters, then I/O
 * module configs. Each step method is handed to its work item's Run, and Start logs whatever that
 * call throws. Each step writes values through one path, either a device command or a raw EEPROM
 * write, and reads them back through the other. All output goes through Print and PrintError, and
 * PrintError also sets the shared mHasErrors flag that each step checks at its end. ReadEEPROM and
 * WriteEEPROM build the raw requests, and each handles at most 16 bytes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MiscUtil.Conversion;
using QuaraTro.Controls;
using QuaraTro.Utilities;
using QuaraTro.Product;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Types;

namespace TELVENIA.GUI.Forms
{
    /// <summary>
    /// The form holds all test state in fields, so one run's results stay until Clear or the next
    /// Start or Read empties them.
    /// </summary>
    public class EEPROMRWTest : Form
    {
        /// <summary>
        /// The four work items appear in workItemView in the order EEPROMRWTest_Load adds them.
        /// Their Enabled flags are kept equal to the four group-box checkboxes by the two sync
        /// handlers.
        /// </summary>
        WorkItem mFillFF = new WorkItem(100, "Fill with 0xFF");
        WorkItem mTestComponents = new WorkItem(200, "Test component data");
        WorkItem mTestParameters = new WorkItem(300, "Test parameters");
        WorkItem mTestIOMDatas = new WorkItem(300, "Test I/O module configs");
        /// <summary>
        /// This list is handed to workItemView.Items in EEPROMRWTest_Load.
        /// </summary>
        BindingList<WorkItem> mWorkItems = new BindingList<WorkItem>();

        /// <summary>
        /// Every Send and SendAndReceive in this form passes this one handler instance.
        /// </summary>
        IRetryHandler mRetryHandlerNever = new RetryHandlerNever();

        /// <summary>
        /// This is assigned only in EEPROMRWTest_Load, so none of the device methods can be used
        /// before the form has loaded.
        /// </summary>
        CommunicationManager mCommManager;
        /// <summary>
        /// This holds every PrintError message since the last Clear. Start prints it as a summary
        /// at the end of a run.
        /// </summary>
        List<string> mErrorList = new List<string>();
        /// <summary>
        /// This flag is shared by all steps and by the read dump. Each of them clears it first and
        /// then inspects it at the end. Only PrintError sets it.
        /// </summary>
        bool mHasErrors;

        /// <summary>
        /// This and mReadEnd are block numbers, not addresses, copied from the fill spin boxes when
        /// a stored read starts.
        /// </summary>
        uint mReadStart;
        uint mReadEnd;
        /// <summary>
        /// This is null until a read with Store checked starts. It is set to null again if that
        /// read logged any error.
        /// </summary>
        List<byte[]> mReadData;

        /// <summary>
        /// PrintError colours its text with cErrorTextColor and then switches the caret back to
        /// cNormalTextColor.
        /// </summary>
        static readonly Color cNormalTextColor = Color.FromArgb(0, 0, 0);
        static readonly Color cErrorTextColor = Color.FromArgb(200, 0, 20);

        /// <summary>
        /// InitializeComponent must run first so the designer controls exist before anything else
        /// touches them.
        /// </summary>
        public EEPROMRWTest()
        {
            InitializeComponent();
            Icon = Global.Get().Icon;
        }

        /// <summary>
        /// A step throws this at its end when it logged any error.
        /// </summary>
        public class EEPROMTestException : Exception
        {
            public EEPROMTestException() { }
            public EEPROMTestException(string message) : base(message) { }
            /// <summary>
            /// This constructor lets the runtime rebuild the exception during serialization.
            /// </summary>
            protected EEPROMTestException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
            public EEPROMTestException(string message, Exception innerException) : base(message, innerException) { }
        }

        /// <summary>
        /// Calls from other threads are marshalled to the UI thread, because the RichTextBox may
        /// only be used on the thread that created it.
        /// </summary>
        void Print(string message)
        {
            if (InvokeRequired)
            {
                // Control.Invoke blocks the calling thread until the UI thread has appended the
                // text, so messages keep their order.
                Invoke(new MethodInvoker(() => Print(message)));
                return;
            }

            // Every message is prefixed with a newline, not suffixed, so after a Clear the box
            // starts with an empty first line.
            outputBox.AppendText("\n" + message);
            // Putting the caret at the end and scrolling to it keeps the newest line visible.
            outputBox.Select(outputBox.TextLength, 0);
            outputBox.ScrollToCaret();
        }

        /// <summary>
        /// message is a format string, so literal braces in it must be doubled.
        /// </summary>
        void Print(string message, params object[] args)
        {
            // A call that passes only a string binds to the one-argument overload, so braces in
            // such a message need no doubling.
            Print(String.Format(message, args));
        }

        /// <summary>
        /// This prints the message in red. It is the only way a step or the read dump learns that
        /// something failed.
        /// </summary>
        void PrintError(string message)
        {
            if (InvokeRequired)
            {
                // The whole method, including the mErrorList update, runs on the UI thread, so the
                // list is only touched there.
                Invoke(new MethodInvoker(() => PrintError(message)));
                return;
            }

            outputBox.AppendText("\n" + message);
            // Only the newly appended text is coloured. The colour at the caret is then reset, so
            // the next appended text is black again.
            outputBox.Select(outputBox.TextLength - message.Length, message.Length);
            // The selection length equals message.Length because the newline was appended before
            // it and is not coloured.
            outputBox.SelectionColor = cErrorTextColor;

            outputBox.Select(outputBox.TextLength, 0);
            outputBox.SelectionColor = cNormalTextColor;
            outputBox.ScrollToCaret();

            // Each error is kept for the summary at the end of a run, and it also marks the
            // current step as failed.
            mErrorList.Add(message);
            mHasErrors = true;
        }

        /// <summary>
        /// This is the formatting twin of PrintError, and the same brace rule applies to it as to
        /// Print.
        /// </summary>
        void PrintError(string message, params object[] args)
        {
            PrintError(String.Format(message, args));
        }

        /// <summary>
        /// Reads up to 16 bytes of data from the EEPROM at address <paramref name="address"/>.
        /// </summary>
        /// <param name="address">Address from which to read</param>
        /// <param name="length">For how many bytes to read</param>
        /// <returns>Data read, or <c>null</c> if no data was returned. Data returned may have length zero.</returns>
        byte[] ReadEEPROM(uint address, byte length)
        {
            // The address is sent unchanged. Only the length is limited.
            uint adr = address;
            // Requests are capped at 16 bytes and longer lengths are shortened without notice.
            // Callers must split larger ranges, as testComponents does.
            byte len = length < 16 ? length : (byte)16;

            // The read is sent as a ResetStartup command with DestinationId 9 and SourceId 0.
            // WriteEEPROM uses the same command type with DestinationId 10.
            var readRequest = new ResetStartup
            {
                DestinationId = 9,
                SourceId = 0
            };
            // The payload is the address as 4 little-endian bytes, then the length as 2
            // little-endian bytes. Address 0x1F10 with length 7 gives 10 1F 00 00 07 00.
            var pl = new List<byte>();
            pl.AddRange(EndianBitConverter.Little.GetBytes(adr));
            pl.AddRange(EndianBitConverter.Little.GetBytes((short)len));
            readRequest.Payload = pl.ToArray();

            ResetStartup response = null;
            try
            {
                // The request waits for a ResetStartup reply with a timeout value of 5000, while
                // writes use 15000.
                response = mCommManager.SendAndReceive<ResetStartup>(readRequest, 5000, mRetryHandlerNever);
            }
            catch (Exception e)
            {
                // Timeouts and ack errors are logged, which sets mHasErrors, and the method
                // returns null. Any other exception goes to the caller.
                if (e is TimeoutException || e is AckCodeException)
                {
                    PrintError(e.Message);
                    return null;
                }
                else
                    throw;
            }
            // The first 5 payload bytes of the response are skipped, and only the bytes after them
            // are returned. There may be fewer of them than were requested.
            if (response != null)
                return response.Payload.Skip(5).ToArray();
            else
            {
                PrintError("Received no data from device.");
                return null;
            }
        }

        /// <summary>
        /// Writes up to 16 bytes of <paramref name="data"/> to the EEPROM at <paramref name="address"/>.
        /// </summary>
        /// <param name="address">Address to which to write.</param>
        /// <param name="data">Data to write.</param>
        void WriteEEPROM(uint address, byte[] data)
        {
            // Unlike ReadEEPROM, this never returns a status. A failed write shows up only as a
            // red line and in mHasErrors.
            uint adr = address;
            // Data beyond 16 bytes is dropped, not written in a second request.
            byte[] dat = data.Length > 16 ? data.Take(16).ToArray() : data;
            // The count always fits in a byte because dat holds at most 16 entries.
            byte num = (byte)dat.Length;

            var request = new ResetStartup
            {
                DestinationId = 10,
                SourceId = 0
            };
            // Unlike a read, the count here is a single byte. The payload is 4 little-endian
            // address bytes, the count, then the data.
            var pl = new List<byte>();
            pl.AddRange(EndianBitConverter.Little.GetBytes(adr));
            pl.Add(num);
            pl.AddRange(dat);
            request.Payload = pl.ToArray();

            // Every failure is only logged, never thrown, so callers learn of it only through
            // mHasErrors.
            try
            {
                // Send waits for no reply data, so a write is checked only by reading it back
                // later.
                mCommManager.Send(request, 15000, mRetryHandlerNever);
            }
            catch (Exception e)
            {
                // The address is printed as eight hex digits, so 0x1C08 appears as 00001C08.
                PrintError("Error writing to {0:X8}: {1}", address, e.Message);
            }
        }

        /// <summary>
        /// This is the first step Start runs. It overwrites every selected block with 0xFF before
        /// the later steps write their patterns.
        /// </summary>
        private void FillFF()
        {
            // mHasErrors is cleared at the start of each step and set by PrintError. The step
            // signals failure by throwing at the end.
            mHasErrors = false;

            // If From is greater than To, the loop body never runs and the step just prints Done.
            uint adrFrom = (uint)fillFromUD.Value;
            uint adrTo = (uint)fillToUD.Value;

            // One 16-byte block of 0xFF is reused for every write, which matches the 16-byte limit
            // in WriteEEPROM.
            byte[] data = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };
            Print("#### Filling EEPROM with 0xFF...");
            for (uint i = adrFrom; i <= adrTo; ++i)
            {
                // The spin boxes hold 16-byte block numbers, not addresses. The fixed "0" label
                // after each box shows the low hex digit. The maximum, 0x1FF, covers addresses
                // 0x0000..0x1FFF.
                uint address = i * 16;
                // Progress is printed once per 256 bytes, that is, every 16th block.
                if ((address & 0xFF) == 0)
                    Print("Writing at address {0:X8}", address);

                WriteEEPROM(address, data);

                // Each write is followed by a 50 ms pause, so filling all 512 blocks takes at
                // least about 26 s.
                Thread.Sleep(50);
            }

            // The final pause gives the last write time before the next step starts reading.
            Thread.Sleep(100);

            // A failed write does not stop the loop, so every block is attempted before the step
            // reports failure.
            if (mHasErrors)
                throw new EEPROMTestException("Filling EEPROM with 0xFF failed.");
            else
                Print("Done!");
        }

        /// <summary>
        /// This step fills each selected component slot with a counting pattern through
        /// SetComponentData and the extended-data commands, then reads the slot back directly.
        /// </summary>
        private void testComponents()
        {
            mHasErrors = false;

            Print("#### Testing components...");

            // Starting from id 0, component 0 gets the bytes 0..31 and component 1 gets 32..63.
            // Component 8 starts at 0 again because val wraps after 256 bytes, that is, after
            // eight slots.
            byte val = 0;

            // The spin boxes allow ids 0..138.
            uint logIdFrom = (uint)compFromUD.Value;
            uint logIdTo = (uint)compToUD.Value;

            for (uint id = logIdFrom; id <= logIdTo; ++id)
            {
                // Ids 127 and 128 are skipped entirely, and they do not advance val.
                if (id == 127 || id == 128)
                    continue;

                Print("Writing data for component #{0:000}...", id);

                // hasError is per component and only decides whether the match line is printed.
                // mHasErrors decides the step's result.
                bool hasError = false;
                var wrData = new List<byte>();

                // val keeps counting across components and wraps at 256, so each slot gets its own
                // running pattern. Bytes 4 and 5 are replaced by the id and zero, but they still
                // advance val.
                for (int i = 0; i < 32; ++i, ++val)
                {
                    switch (i)
                    {
                        case 4:
                            wrData.Add((byte)id);
                            break;
                        case 5:
                            wrData.Add(0x00);
                            break;
                        default:
                            wrData.Add(val);
                            break;
                    }
                }

                var setCompDataCmd = new SetComponentData();
                // Only bytes 0..25 go through SetComponentData. Bytes 27 and up go through the
                // commands below, depending on the id.
                setCompDataCmd.Payload = wrData.Take(26).ToArray();

                try
                {
                    mCommManager.Send(setCompDataCmd, 5000, mRetryHandlerNever);
                    
                    // Every id except 0 gets a signal strength write from byte 27.
                    if (id != 0)
                        mCommManager.Send(ExtendedComponentData.WriteSignalStrength((LogId)id, (SignalStrength)wrData[27]), 5000, mRetryHandlerNever);
                    
                    // Only ids 0 and 129..138 get a noise level write from byte 28, since 127 and
                    // 128 are skipped above.
                    if (id < 1 || id > 126)
                        mCommManager.Send(ExtendedComponentData.WriteNoiseLevel((LogId)id, (SignalStrength)wrData[28]), 5000, mRetryHandlerNever);

                    // For ids 1..126, the bytes from 28 on, that is, bytes 28..31, are sent as I/O
                    // module config data.
                    if (id > 0 && id < 127)
                    {
                        var setIomdDatCmd = new IOMConfigData();
                        setIomdDatCmd.Payload = wrData.Skip(28).ToArray();
                        mCommManager.Send(setIomdDatCmd, 5000, mRetryHandlerNever);
                    }

                    // The pause comes after all writes for the component and before its slot is
                    // read back.
                    Thread.Sleep(100);
                }
                catch (Exception e)
                {
                    // A failed send is logged, but the slot is still read and compared, so a
                    // mismatch line usually follows.
                    PrintError(e.Message);
                }

                var rdData = new List<byte>();
                // Each component has a 32-byte slot at id * 32. Bytes 0..28 take two reads because
                // one read returns at most 16 bytes. For component 5 that is 16 bytes at 0xA0 and
                // 13 bytes at 0xB0.
                var data = ReadEEPROM(id * 32, 16);
                var ext = ReadEEPROM(id * 32 + 16, 13);

                // If either read failed, the component gets no compare and no match line. The
                // failure was already logged by ReadEEPROM.
                if (data != null && ext != null)
                {
                    rdData.AddRange(data);
                    rdData.AddRange(ext);

                    for (int i = 0; i <= 28; ++i)
                    {
                        // The bytes skipped here are the ones this loop never writes for this id.
                        // Byte 26 is never sent, byte 27 is not written for component 0, and byte
                        // 28 is compared only for the ids that get a noise level write.
                        if (i == 26 || (i == 27 && id == 0) || (i == 28 && id > 0 && id < 127))
                            continue;

                        if (rdData[i] != wrData[i])
                        {
                            hasError = true;
                            // Only the first differing byte is reported for each component, but
                            // the message shows the whole written and read rows.
                            PrintError("Written and read data don't match for component #{0:000}!\n\tWrote: {1}\n\tRead:  {2}", id, Converter.Bytes2HexStr(wrData.ToArray(), true), Converter.Bytes2HexStr(rdData.ToArray(), true));
                            break;
                        }
                    }

                    if (!hasError)
                        Print("Written and read data matches for component #{0:000}!", id);
                }
            }

            // The step fails if anything was logged, whether that was a failed send, a failed read
            // or a mismatch.
            if (mHasErrors)
                throw new EEPROMTestException("Component test failed.");
        }

        /// <summary>
        /// This holds the location and size of one parameter's stored value.
        /// </summary>
        class ParamEEPROMMapEntry
        {
            public uint Address { get; set; }
            /// <summary>
            /// NumBytes must equal the length of the parameter's DeviceValue, or TestParameters
            /// skips that parameter.
            /// </summary>
            public byte NumBytes { get; set; }

            public ParamEEPROMMapEntry(uint address, byte numBytes)
            {
                Address = address;
                NumBytes = numBytes;
            }
        }

        /// <summary>
        /// This maps a parameter id to the address and byte count of its stored value. Entries are
        /// grouped by address block, not ordered by id.
        /// </summary>
        Dictionary<ushort, ParamEEPROMMapEntry> mParamEEPROMMap = new Dictionary<ushort, ParamEEPROMMapEntry>()
        {
            { 2, new ParamEEPROMMapEntry(0x1F00, 2) },
            { 3, new ParamEEPROMMapEntry(0x1F02, 4) },
            { 7, new ParamEEPROMMapEntry(0x1F10, 7) },
            { 18, new ParamEEPROMMapEntry(0x1F1C, 4) },
            { 22, new ParamEEPROMMapEntry(0x1F28, 4) },
            { 21, new ParamEEPROMMapEntry(0x1F2C, 4) },
            { 23, new ParamEEPROMMapEntry(0x1F30, 4) },
            { 24, new ParamEEPROMMapEntry(0x1F34, 1) },
            { 26, new ParamEEPROMMapEntry(0x1F35, 1) },
            { 27, new ParamEEPROMMapEntry(0x1F36, 1) },
            { 0, new ParamEEPROMMapEntry(0x1F3E, 2) },
            { 28, new ParamEEPROMMapEntry(0x1BE0, 7) },
            { 29, new ParamEEPROMMapEntry(0x1BE7, 1) },
            { 30, new ParamEEPROMMapEntry(0x1BE8, 1) },
            { 31, new ParamEEPROMMapEntry(0x1BE9, 1) },
            { 32, new ParamEEPROMMapEntry(0x1BEA, 1) },
            { 33, new ParamEEPROMMapEntry(0x1BEB, 2) },
            { 34, new ParamEEPROMMapEntry(0x1BED, 1) },
            { 35, new ParamEEPROMMapEntry(0x1BEE, 1) },
            { 36, new ParamEEPROMMapEntry(0x1BEF, 2) },
            { 37, new ParamEEPROMMapEntry(0x1BF1, 2) },
            { 38, new ParamEEPROMMapEntry(0x1BF3, 2) },
            { 39, new ParamEEPROMMapEntry(0x1BF5, 2) },
            { 40, new ParamEEPROMMapEntry(0x1BF7, 2) },
            { 41, new ParamEEPROMMapEntry(0x1BF9, 2) },
            { 42, new ParamEEPROMMapEntry(0x1BFB, 1) },
            { 43, new ParamEEPROMMapEntry(0x1BFC, 2) },
            { 44, new ParamEEPROMMapEntry(0x1BFE, 1) },
            { 45, new ParamEEPROMMapEntry(0x1BFF, 1) },
        };

        /// <summary>
        /// These parameter ids are stored as single bits of the byte at 0x1F17, each with the mask
        /// for its bit.
        /// </summary>
        Dictionary<ushort, byte> mParamBitfieldMaskMap = new Dictionary<ushort, byte>()
        {
            { 8, 0x01 },
            { 10, 0x04 },
            { 11, 0x08 },
            { 12, 0x10 },
        };

        /// <summary>
        /// This step tests each selected parameter found in one of the two maps. It writes random
        /// bytes with ParameterWrite and reads them directly. Some parameters then get the reverse
        /// test: a direct write read back with ParameterRead.
        /// </summary>
        private void TestParameters()
        {
            mHasErrors = false;

            Print("\n#### Testing parameters...");

            // The as cast yields null for any parameter that is not a DeviceParameter, and those
            // are dropped in the loop.
            var allParams = from p in Program.DataManager.Device.Parameters.Parameters select (p as DeviceParameter);
            var paramDict = new Dictionary<ushort, DeviceParameter>();
            foreach (var p in allParams)
            {
                if (p == null)
                    continue;

                ushort id = p.Id;
                // Only parameters found in one of the two maps are collected. Dictionary.Add
                // throws on a repeated id, so the device's parameter list must not contain the
                // same id twice.
                if (mParamEEPROMMap.ContainsKey(id) || mParamBitfieldMaskMap.ContainsKey(id))
                    paramDict.Add(id, (DeviceParameter)p.Clone());
            }

            // Both spin boxes range over 1..45.
            ushort paramIdFrom = (ushort)paramsFromUD.Value;
            ushort paramIdTo = (ushort)paramsToUD.Value;

            // The generator is seeded from the clock, so every run writes different random bytes.
            // A failure may therefore not repeat with the same values.
            Random rnd = new Random((int)DateTime.Now.Ticks);

            // The counter is a ushort and the bound is inclusive, so paramIdTo must stay below
            // ushort.MaxValue or the loop never ends. The spin box caps it at 45.
            for (ushort i = paramIdFrom; i <= paramIdTo; ++i)
            {
                // Ids in neither map, such as 1, 4, 5, 6, 9 or 13..17, are skipped without output.
                // So is a mapped id the device has no parameter for.
                if (!paramDict.ContainsKey(i))
                    continue;

                var param = paramDict[i];

                // The device value is only used for its length. The bytes written are always
                // random.
                Byte[] data = param.DeviceValue;
                Byte dataLen = (byte)data.Length;

                if (mParamEEPROMMap.ContainsKey(i))
                {
                    var entry = mParamEEPROMMap[i];
                    // A parameter whose device value length differs from its map entry is reported
                    // and skipped, because a direct read would cover the wrong bytes.
                    if (entry.NumBytes != dataLen)
                    {
                        PrintError("Data length mismatch for parameter #{0:00} ({1}), expected {2}, got {3}!", param.Id, param.Name, entry.NumBytes, dataLen);
                        continue;
                    }

                    // First test: Write using ParameterWrite, read directly from EEPROM
                    Print("Writing parameter {0:00} using ParameterWrite, reading directly...", i);
                    // For parameter 7 this writes 7 random bytes and reads them back from 0x1F10
                    // in a single request, because no map entry exceeds 16 bytes.
                    byte[] wrData = new byte[dataLen];
                    rnd.NextBytes(wrData);
                    try
                    {
                        // The write is sent with the FactorySettings flag.
                        mCommManager.Send(new ParameterWrite(i, wrData, ParameterWrite.ParameterWriteFlags.FactorySettings), 5000, mRetryHandlerNever);
                        Thread.Sleep(100);
                    }
                    catch (Exception e)
                    {
                        // A timeout or ack error fails only this parameter. Any other exception
                        // propagates and ends the whole parameter step.
                        if (e is TimeoutException || e is AckCodeException)
                            PrintError(e.Message);
                        else
                            throw;
                        continue;
                    }

                    byte[] rdData = ReadEEPROM(entry.Address, dataLen);
                    if (rdData == null)
                        continue;
                    // SequenceEqual also reports a mismatch when the reply is shorter than what
                    // was written.
                    if (!wrData.SequenceEqual(rdData))
                    {
                        PrintError("Written and read data don't match for parameter #{0:00} ({1})!\nWrote: {2}\nRead:  {3}", i, param.Name, Converter.Bytes2HexStr(wrData, true), Converter.Bytes2HexStr(rdData, true));
                        continue;
                    }

                    // Second test: Write directly to EEPROM, read using ParameterRead
                    if ((param.SyncPolicy & SyncPolicyAttribute.SyncPolicyEnum.WriteToDevice) == 0 && (param.SyncPolicy & SyncPolicyAttribute.SyncPolicyEnum.ReadFromDevice) == 0 && param.SyncPolicy != SyncPolicyAttribute.SyncPolicyEnum.None)
                    {
                        // This second test runs only for parameters whose sync policy has neither
                        // WriteToDevice nor ReadFromDevice and is not None. All other parameters get
                        // only the first test.
                        Print("Writing parameter {0:00} directly, reading with ParameterRead...", i);
                        // New random bytes are drawn so that the value left by the first test
                        // cannot produce a false match.
                        wrData = new byte[dataLen];
                        rnd.NextBytes(wrData);
                        WriteEEPROM(entry.Address, wrData);
                        Thread.Sleep(100);

                        ParameterRead paramResp = null;
                        try
                        {
                            // The reply's FieldData is compared byte for byte with what was
                            // written directly.
                            paramResp = mCommManager.SendAndReceive<ParameterRead>(new ParameterRead(i), 5000, mRetryHandlerNever);
                        }
                        catch (Exception e)
                        {
                            // Unlike the first test, every exception is logged here, and none is
                            // rethrown.
                            PrintError(e.Message);
                        }
                        
                        if (paramResp != null)
                        {
                            rdData = paramResp.FieldData;
                            if (!(wrData.SequenceEqual(rdData)))
                            {
                                PrintError("Written and read data don't match for parameter #{0:00} ({1})!\nWrote: {2} \nRead:  {3}", i, param.Name, Converter.Bytes2HexStr(wrData, true), Converter.Bytes2HexStr(rdData, true));
                                continue;
                            }
                        }
                    }

                    Print("Written and read data matches for parameter #{0:00}!", i);
                }
                else if (mParamBitfieldMaskMap.ContainsKey(i))
                {
                    // The mask selects this parameter's bit in the shared byte at 0x1F17.
                    byte mask = mParamBitfieldMaskMap[i];
                    Print("Writing bitfield parameter {0:00} using ParameterWrite, reading directly...", i);
                    // Writing 0 and then 1 catches a bit stuck either way. The bit is left set
                    // afterwards.
                    for (byte j = 0; j <= 1; ++j)
                    {
                        // The written value is the single byte 0 or 1, not the mask. The device is
                        // expected to place it at the masked bit.
                        byte[] wrData = new byte[] { j };
                        try
                        {
                            mCommManager.Send(new ParameterWrite(i, wrData, ParameterWrite.ParameterWriteFlags.FactorySettings), 5000, mRetryHandlerNever);
                            Thread.Sleep(100);
                        }
                        catch (Exception e)
                        {
                            if (e is TimeoutException || e is AckCodeException)
                                PrintError(e.Message);
                            else
                                throw;
                            continue;
                        }

                        // All bitfield parameters share the one byte at 0x1F17, right after
                        // parameter 7's seven bytes at 0x1F10..0x1F16. Each id owns the bit given
                        // by its mask; for example, parameter 10 is bit 0x04.
                        byte[] rdData = ReadEEPROM(0x1F17, 1);
                        if (rdData != null)
                        {
                            // With mask 0x08 and a read byte of 0x0D, 0x0D & 0x08 is 0x08, so the
                            // bit counts as set.
                            bool rdBset = (rdData[0] & mask) > 0;
                            if (rdBset != (j > 0))
                                PrintError("Written and read data don't match for bitfield parameter #{0:00} ({1})!\nWrote: {2}; Read: {3} ({4} & {5:X1})", i, param.Name, j, rdBset, Converter.Bytes2HexStr(rdData, true), mask);
                        }
                    }

                    Print("Written and read data matches for parameter #{0:00}!", i);
                }
            }

            // As in the other steps, a single logged error anywhere in the loop fails the whole
            // step.
            if (mHasErrors)
                throw new EEPROMTestException("Parameter test failed.");
        }

        /// <summary>
        /// This step writes a counting pattern to each selected I/O module stack entry with
        /// IOMConfigData and reads it directly. It then writes random bytes directly and reads them
        /// back with IOMConfigData.
        /// </summary>
        private void TestIOMDatas()
        {
            mHasErrors = false;

            Print("\n#### Testing I/O module configuration data...");

            // The spin boxes allow stack indices 0..29.
            byte iomIdxFrom = (byte)iomdFromUD.Value;
            byte iomIdxTo = (byte)iomdToUD.Value;

            // val keeps counting across indices. Starting from 0, index 2 gets 0x10..0x17 and
            // index 29 gets 0xE8..0xEF.
            byte val = 0;
            Random rnd = new Random((int)DateTime.Now.Ticks);
            // The same rule applies to this byte counter. The spin box caps the stack index at 29.
            for (byte iomIdx = iomIdxFrom; iomIdx <= iomIdxTo; ++iomIdx)
            {
                Print("Writing data for I/O module stack index #{0:00} using IOMConfigData...", iomIdx);

                bool hasError = false;
                var wrData = new List<byte>();
                for (int i = 0; i < 8; ++i)
                {
                    wrData.Add(val);
                    ++val;
                }

                // First test: Write using IOMConfigData, read directly from EEPROM
                var setIomdDatCmd = new IOMConfigData
                {
                    DestinationId = 1,
                    SourceId = iomIdx,
                    Payload = wrData.ToArray()
                };

                // A failed send is logged, but the entry is still read and compared.
                try
                {
                    mCommManager.Send(setIomdDatCmd, 5000, mRetryHandlerNever);
                    Thread.Sleep(100);
                }
                catch (Exception e)
                {
                    // PrintError sets mHasErrors, so the step fails at its end.
                    PrintError(e.Message);
                }

                // Each I/O module stack entry is 8 bytes, starting at 0x1C00. Index 29, the
                // highest the spin box allows, maps to 0x1CE8..0x1CEF.
                byte[] data = ReadEEPROM((uint)(0x1C00 + iomIdx * 8), 8);
                
                if (data != null)
                {
                    for (int i = 0; i < 8; ++i)
                    {
                        if (data[i] != wrData[i])
                        {
                            hasError = true;
                            PrintError("Written and read data don't match for I/O module stack index #{0:00}!\n\tWrote: {1}\n\tRead:  {2}", iomIdx, Converter.Bytes2HexStr(wrData.ToArray(), true), Converter.Bytes2HexStr(data, true));
                            break;
                        }
                    }

                    // Second test: Write directly to EEPROM, read using IOMConfigData
                    Print("Writing data for I/O module stack index #{0:00} directly...", iomIdx);

                    // The direct write and its read-back run only when the first read returned
                    // data.
                    var wrData2 = new byte[8];
                    rnd.NextBytes(wrData2);
                    WriteEEPROM((uint)(0x1C00 + iomIdx * 8), wrData2);
                    Thread.Sleep(100);

                    // The read request carries only the stack index and no data. Its reply is
                    // checked against wrData2.
                    IOMConfigData getIomDatReq = new IOMConfigData(false, (LogId)0, iomIdx, (IOMData)null);
                    IOMConfigData getIomDatResp = null;
                    try
                    {
                        getIomDatResp = mCommManager.SendAndReceive<IOMConfigData>(getIomDatReq, 5000, mRetryHandlerNever);
                    }
                    catch (Exception e)
                    {
                        // If the request fails, getIomDatResp stays null and this index gets no
                        // second compare.
                        PrintError(e.Message);
                    }

                    if (getIomDatResp != null)
                    {
                        // The response payload has two leading bytes before the 8 data bytes, so
                        // the comparison starts after them.
                        data = getIomDatResp.Payload.Skip(2).ToArray();
                        for (int i = 0; i < 8; ++i)
                        {
                            if (data[i] != wrData2[i])
                            {
                                hasError = true;
                                PrintError("Written and read data don't match for I/O module stack index #{0:00}!\n\tWrote: {1}\n\tRead:  {2}", iomIdx, Converter.Bytes2HexStr(wrData2, true), Converter.Bytes2HexStr(data, true));
                                break;
                            }
                        }

                        // hasError covers both tests, so a mismatch in the first test also
                        // suppresses this line.
                        if (!hasError)
                            Print("Written and read data matches for I/O module stack index #{0:00}!", iomIdx);
                    }
                }
            }

            if (mHasErrors)
                throw new EEPROMTestException("I/O module config data test failed.");
        }

        #region EventHandlers
        /// <summary>
        /// The communication manager is taken here, so it belongs to whichever device is loaded
        /// when the form opens.
        /// </summary>
        private void EEPROMRWTest_Load(object sender, EventArgs e)
        {
            mCommManager = Program.DataManager.Device.CommunicationManager;

            mWorkItems.Add(mFillFF);
            mWorkItems.Add(mTestComponents);
            mWorkItems.Add(mTestParameters);
            mWorkItems.Add(mTestIOMDatas);
            // The list is filled before it is bound, so the view gets all four items at once.
            workItemView.Items = mWorkItems;

            // The handlers are attached after the items are added and bound, so that setup raises
            // no sync calls.
            mFillFF.PropertyChanged += mWorkItem_PropertyChanged;
            mTestComponents.PropertyChanged += mWorkItem_PropertyChanged;
            mTestParameters.PropertyChanged += mWorkItem_PropertyChanged;
            mTestIOMDatas.PropertyChanged += mWorkItem_PropertyChanged;

            fillCB.CheckedChanged += checkBox_CheckedChanged;
            compCB.CheckedChanged += checkBox_CheckedChanged;
            paramCB.CheckedChanged += checkBox_CheckedChanged;
            iomdCB.CheckedChanged += checkBox_CheckedChanged;
        }

        private void mWorkItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This copies each work item's Enabled state onto its checkbox. The inequality checks
            // stop this handler and the checkbox handler from setting each other back and forth.
            if (e.PropertyName.Equals("Enabled"))
            {
                // Each pair is compared no matter which item changed, so one call brings all four
                // checkboxes up to date.
                if (fillCB.Checked != mFillFF.Enabled)
                    fillCB.Checked = mFillFF.Enabled;
                
                if (compCB.Checked != mTestComponents.Enabled)
                    compCB.Checked = mTestComponents.Enabled;
                
                if (paramCB.Checked != mTestParameters.Enabled)
                    paramCB.Checked = mTestParameters.Enabled;
                
                if (iomdCB.Checked != mTestIOMDatas.Enabled)
                    iomdCB.Checked = mTestIOMDatas.Enabled;
            }
        }

        /// <summary>
        /// The sender is ignored, and every checkbox is compared with its item on each call.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            // This is the reverse of the same sync, from checkbox to work item.
            if (fillCB.Checked != mFillFF.Enabled)
                mFillFF.Enabled = fillCB.Checked;
            
            if (compCB.Checked != mTestComponents.Enabled)
                mTestComponents.Enabled = compCB.Checked;
            
            if (paramCB.Checked != mTestParameters.Enabled)
                mTestParameters.Enabled = paramCB.Checked;
            
            if (iomdCB.Checked != mTestIOMDatas.Enabled)
                mTestIOMDatas.Enabled = iomdCB.Checked;
        }

        private void clearButton_Click(object sender, EventArgs e)
        {
            outputBox.Clear();
            // After Clear, this resets the colour at the caret, so new text starts black even if
            // the last line was red.
            outputBox.SelectionColor = cNormalTextColor;
            // This also drops the errors of the previous run, which is why Start and both dump
            // buttons click Clear first.
            mErrorList.Clear();
        }

        private void startButton_Click(object sender, EventArgs e)
        {
            // Clearing first empties mErrorList, so the summary covers only this run.
            clearButton.PerformClick();

            // The states are set back to Idle so the view shows only this run's results.
            mFillFF.State = WorkItem.WorkItemState.Idle;
            mTestComponents.State = WorkItem.WorkItemState.Idle;
            mTestParameters.State = WorkItem.WorkItemState.Idle;
            mTestIOMDatas.State = WorkItem.WorkItemState.Idle;

            // Each step has its own try block, so a failing step is logged and the later steps
            // still run.
            try
            { mFillFF.Run(FillFF); }
            catch (Exception stuff)
            { PrintError(stuff.Message); }
            // Whatever a step throws, including its own EEPROMTestException message, becomes a red
            // line and part of the summary.
            try
            { mTestComponents.Run(testComponents); }
            catch (Exception stuff)
            { PrintError(stuff.Message); }
            try
            { mTestParameters.Run(TestParameters); }
            catch (Exception stuff)
            { PrintError(stuff.Message); }
            try
            { mTestIOMDatas.Run(TestIOMDatas); }
            catch (Exception stuff)
            { PrintError(stuff.Message); }

            // The summary is printed through PrintError, so it is itself added to mErrorList.
            if (mErrorList.Count > 0)
                PrintError( "\n\n#### Errors:\n" + String.Join("\n", mErrorList) );
        }

        /// <summary>
        /// The dump uses the fill spin boxes as its block range, so it covers the same blocks that
        /// FillFF writes.
        /// </summary>
        private void readbutton_Click(object sender, EventArgs e)
        {
            clearButton.PerformClick();

            uint adrFrom = (uint)fillFromUD.Value;
            uint adrTo = (uint)fillToUD.Value;
            // When Store is unchecked, the dump only prints. Any earlier stored dump and the Write
            // button's state are left as they were.
            bool store = storeCheckBox.Checked;

            if (store)
            {
                // The stored blocks are written back by position, so mReadData[k] must hold block
                // mReadStart + k. One failed read would shift every later block, which is why the
                // whole dump is thrown away below when mHasErrors is set.
                mReadStart = adrFrom;
                mReadEnd = adrTo;
                mReadData = new List<byte[]>();
            }

            Print("#### Reading from EEPROM...");
            // The flag is cleared only after the output is cleared and the store is prepared, so
            // only this dump's reads can set it.
            mHasErrors = false;
            for (uint i = adrFrom; i <= adrTo; ++i)
            {
                uint address = i * 16;
                // Each block is fetched with a single 16-byte read at block number times 16.
                var data = ReadEEPROM(address, 16);

                if (data != null)
                {
                    // Block 0x1F0 is printed as 00001F00 followed by its bytes.
                    Print("{0:X8} : {1}", address, Converter.Bytes2HexStr(data, false));
                    if (store)
                        mReadData.Add(data);
                }
            }
            Print("Done!");

            if (store)
            {
                // Writing back is only offered after a complete dump with no errors. ReadEEPROM
                // reports each failed read through PrintError, and that is what sets mHasErrors
                // here.
                writeButton.Enabled = !mHasErrors;
                if (mHasErrors)
                {
                    // Setting mReadData to null also makes writeButton_Click return at once if it
                    // is still reached.
                    mReadData.Clear();
                    mReadData = null;
                }
            }
        }

        /// <summary>
        /// This writes the stored dump back one block per request, to the same block numbers it was
        /// read from.
        /// </summary>
        private void writeButton_Click(object sender, EventArgs e)
        {
            // There is nothing to write unless a complete dump was stored.
            if (mReadData == null || mReadData.Count <= 0)
                return;

            // The click empties the output and mErrorList, so only this write's errors are shown.
            clearButton.PerformClick();

            Print("#### Writing read EEPROM data to EEPROM...");
            int index = 0;
            // Blocks are replayed in the order they were read, so index runs from 0 to mReadEnd -
            // mReadStart. A dump of blocks 0x10..0x1F holds 16 arrays, written to 0x0100..0x01F0.
            for (uint i = mReadStart; i <= mReadEnd; ++i)
            {
                uint address = i * 16;
                // Progress is printed every 256 bytes, the same way as in FillFF.
                if ((address & 0xFF) == 0)
                    Print("Writing at address {0:X8}", address);

                // Each stored array is at most 16 bytes, so each block goes out in one request.
                WriteEEPROM(address, mReadData[index]);

                // The same 50 pause as in FillFF separates the writes.
                Thread.Sleep(50);

                ++index;
            }

            Thread.Sleep(100);

            // Failed writes do not stop the loop. They were already shown in red by WriteEEPROM.
            Print("Done!");
        }
        #endregion

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// This is the standard designer Dispose, which also releases the components container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This is the designer-built layout. The spin box limits set here bound every loop above:
        /// components 0..138, parameters 1..45, I/O module indices 0..29, and blocks 0x000..0x1FF
        /// shown in hex. The Write button starts disabled until a stored read finishes without
        /// errors.
        /// </summary>
        private void InitializeComponent()
        {
            this.startButton = new System.Windows.Forms.Button();
            this.whatIsThisLabel = new System.Windows.Forms.Label();
            this.outputBox = new System.Windows.Forms.RichTextBox();
            this.clearButton = new System.Windows.Forms.Button();
            this.compGB = new System.Windows.Forms.GroupBox();
            this.compCB = new System.Windows.Forms.CheckBox();
            this.compToUD = new System.Windows.Forms.NumericUpDown();
            this.compToL = new System.Windows.Forms.Label();
            this.compFromUD = new System.Windows.Forms.NumericUpDown();
            this.compFromL = new System.Windows.Forms.Label();
            this.paramsGB = new System.Windows.Forms.GroupBox();
            this.paramCB = new System.Windows.Forms.CheckBox();
            this.paramsToUD = new System.Windows.Forms.NumericUpDown();
            this.paramsToL = new System.Windows.Forms.Label();
            this.paramsFromUD = new System.Windows.Forms.NumericUpDown();
            this.paramsFromL = new System.Windows.Forms.Label();
            this.iomdGB = new System.Windows.Forms.GroupBox();
            this.iomdCB = new System.Windows.Forms.CheckBox();
            this.iomdToUD = new System.Windows.Forms.NumericUpDown();
            this.iomdToL = new System.Windows.Forms.Label();
            this.iomdFromUD = new System.Windows.Forms.NumericUpDown();
            this.iomdFromL = new System.Windows.Forms.Label();
            this.fillGB = new System.Windows.Forms.GroupBox();
            this.fillCB = new System.Windows.Forms.CheckBox();
            this.fillTo0L = new System.Windows.Forms.Label();
            this.fillFrom0L = new System.Windows.Forms.Label();
            this.fillToUD = new System.Windows.Forms.NumericUpDown();
            this.fillToL = new System.Windows.Forms.Label();
            this.fillFromUD = new System.Windows.Forms.NumericUpDown();
            this.fillFromL = new System.Windows.Forms.Label();
            this.readButton = new System.Windows.Forms.Button();
            this.writeButton = new System.Windows.Forms.Button();
            this.storeCheckBox = new System.Windows.Forms.CheckBox();
            this.workItemView = new QuaraTro.Controls.WorkItemView();
            this.compGB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.compToUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.compFromUD)).BeginInit();
            this.paramsGB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.paramsToUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.paramsFromUD)).BeginInit();
            this.iomdGB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iomdToUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.iomdFromUD)).BeginInit();
            this.fillGB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fillToUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fillFromUD)).BeginInit();
            this.SuspendLayout();
            // 
            // startButton
            // 
            this.startButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.startButton.Location = new System.Drawing.Point(680, 84);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(100, 23);
            this.startButton.TabIndex = 7;
            this.startButton.Text = "Start R/W-Test";
            this.startButton.UseVisualStyleBackColor = true;
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // whatIsThisLabel
            // 
            this.whatIsThisLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.whatIsThisLabel.Location = new System.Drawing.Point(12, 9);
            this.whatIsThisLabel.Name = "whatIsThisLabel";
            this.whatIsThisLabel.Size = new System.Drawing.Size(768, 20);
            this.whatIsThisLabel.TabIndex = 2;
            this.whatIsThisLabel.Text = "WARNING: This test writes data into the device's EEPROM. The current data WILL BE LOST.";
            // 
            // outputBox
            // 
            this.outputBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.outputBox.BackColor = System.Drawing.SystemColors.Window;
            this.outputBox.Font = new System.Drawing.Font("Consolas", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.outputBox.Location = new System.Drawing.Point(12, 245);
            this.outputBox.Name = "outputBox";
            this.outputBox.ReadOnly = true;
            this.outputBox.Size = new System.Drawing.Size(768, 283);
            this.outputBox.TabIndex = 9;
            this.outputBox.Text = "";
            // 
            // clearButton
            // 
            this.clearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.clearButton.Location = new System.Drawing.Point(12, 534);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(100, 23);
            this.clearButton.TabIndex = 10;
            this.clearButton.Text = "Clear";
            this.clearButton.UseVisualStyleBackColor = true;
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // compGB
            // 
            this.compGB.Controls.Add(this.compCB);
            this.compGB.Controls.Add(this.compToUD);
            this.compGB.Controls.Add(this.compToL);
            this.compGB.Controls.Add(this.compFromUD);
            this.compGB.Controls.Add(this.compFromL);
            this.compGB.Location = new System.Drawing.Point(128, 32);
            this.compGB.Name = "compGB";
            this.compGB.Size = new System.Drawing.Size(100, 75);
            this.compGB.TabIndex = 1;
            this.compGB.TabStop = false;
            this.compGB.Text = "Components";
            // 
            // compCB
            // 
            this.compCB.AutoSize = true;
            this.compCB.BackColor = System.Drawing.Color.Transparent;
            this.compCB.Checked = true;
            this.compCB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.compCB.Location = new System.Drawing.Point(83, 0);
            this.compCB.Name = "compCB";
            this.compCB.Size = new System.Drawing.Size(15, 14);
            this.compCB.TabIndex = 0;
            this.compCB.UseVisualStyleBackColor = false;
            // 
            // compToUD
            // 
            this.compToUD.Location = new System.Drawing.Point(42, 45);
            this.compToUD.Maximum = new decimal(new int[] { 138, 0, 0, 0 });
            this.compToUD.Name = "compToUD";
            this.compToUD.Size = new System.Drawing.Size(45, 20);
            this.compToUD.TabIndex = 2;
            this.compToUD.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.compToUD.Value = new decimal(new int[] { 138, 0, 0, 0 });
            // 
            // compToL
            // 
            this.compToL.AutoSize = true;
            this.compToL.Location = new System.Drawing.Point(6, 47);
            this.compToL.Name = "compToL";
            this.compToL.Size = new System.Drawing.Size(20, 13);
            this.compToL.TabIndex = 2;
            this.compToL.Text = "To";
            // 
            // compFromUD
            // 
            this.compFromUD.Location = new System.Drawing.Point(42, 19);
            this.compFromUD.Maximum = new decimal(new int[] { 138, 0, 0, 0 });
            this.compFromUD.Name = "compFromUD";
            this.compFromUD.Size = new System.Drawing.Size(45, 20);
            this.compFromUD.TabIndex = 1;
            this.compFromUD.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // compFromL
            // 
            this.compFromL.AutoSize = true;
            this.compFromL.Location = new System.Drawing.Point(6, 21);
            this.compFromL.Name = "compFromL";
            this.compFromL.Size = new System.Drawing.Size(30, 13);
            this.compFromL.TabIndex = 0;
            this.compFromL.Text = "From";
            // 
            // paramsGB
            // 
            this.paramsGB.Controls.Add(this.paramCB);
            this.paramsGB.Controls.Add(this.paramsToUD);
            this.paramsGB.Controls.Add(this.paramsToL);
            this.paramsGB.Controls.Add(this.paramsFromUD);
            this.paramsGB.Controls.Add(this.paramsFromL);
            this.paramsGB.Location = new System.Drawing.Point(234, 32);
            this.paramsGB.Name = "paramsGB";
            this.paramsGB.Size = new System.Drawing.Size(100, 75);
            this.paramsGB.TabIndex = 2;
            this.paramsGB.TabStop = false;
            this.paramsGB.Text = "Parameters";
            // 
            // paramCB
            // 
            this.paramCB.AutoSize = true;
            this.paramCB.BackColor = System.Drawing.Color.Transparent;
            this.paramCB.Checked = true;
            this.paramCB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.paramCB.Location = new System.Drawing.Point(83, 0);
            this.paramCB.Name = "paramCB";
            this.paramCB.Size = new System.Drawing.Size(15, 14);
            this.paramCB.TabIndex = 0;
            this.paramCB.UseVisualStyleBackColor = false;
            // 
            // paramsToUD
            // 
            this.paramsToUD.Location = new System.Drawing.Point(42, 45);
            this.paramsToUD.Maximum = new decimal(new int[] { 45, 0, 0, 0 });
            this.paramsToUD.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.paramsToUD.Name = "paramsToUD";
            this.paramsToUD.Size = new System.Drawing.Size(45, 20);
            this.paramsToUD.TabIndex = 2;
            this.paramsToUD.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.paramsToUD.Value = new decimal(new int[] { 45, 0, 0, 0 });
            // 
            // paramsToL
            // 
            this.paramsToL.AutoSize = true;
            this.paramsToL.Location = new System.Drawing.Point(6, 47);
            this.paramsToL.Name = "paramsToL";
            this.paramsToL.Size = new System.Drawing.Size(20, 13);
            this.paramsToL.TabIndex = 2;
            this.paramsToL.Text = "To";
            // 
            // paramsFromUD
            // 
            this.paramsFromUD.Location = new System.Drawing.Point(42, 19);
            this.paramsFromUD.Maximum = new decimal(new int[] { 45, 0, 0, 0 });
            this.paramsFromUD.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.paramsFromUD.Name = "paramsFromUD";
            this.paramsFromUD.Size = new System.Drawing.Size(45, 20);
            this.paramsFromUD.TabIndex = 1;
            this.paramsFromUD.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.paramsFromUD.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // paramsFromL
            // 
            this.paramsFromL.AutoSize = true;
            this.paramsFromL.Location = new System.Drawing.Point(6, 21);
            this.paramsFromL.Name = "paramsFromL";
            this.paramsFromL.Size = new System.Drawing.Size(30, 13);
            this.paramsFromL.TabIndex = 0;
            this.paramsFromL.Text = "From";
            // 
            // iomdGB
            // 
            this.iomdGB.Controls.Add(this.iomdCB);
            this.iomdGB.Controls.Add(this.iomdToUD);
            this.iomdGB.Controls.Add(this.iomdToL);
            this.iomdGB.Controls.Add(this.iomdFromUD);
            this.iomdGB.Controls.Add(this.iomdFromL);
            this.iomdGB.Location = new System.Drawing.Point(340, 32);
            this.iomdGB.Name = "iomdGB";
            this.iomdGB.Size = new System.Drawing.Size(100, 75);
            this.iomdGB.TabIndex = 3;
            this.iomdGB.TabStop = false;
            this.iomdGB.Text = "I/O-M. Data";
            // 
            // iomdCB
            // 
            this.iomdCB.AutoSize = true;
            this.iomdCB.BackColor = System.Drawing.Color.Transparent;
            this.iomdCB.Checked = true;
            this.iomdCB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.iomdCB.Location = new System.Drawing.Point(83, 0);
            this.iomdCB.Name = "iomdCB";
            this.iomdCB.Size = new System.Drawing.Size(15, 14);
            this.iomdCB.TabIndex = 0;
            this.iomdCB.UseVisualStyleBackColor = false;
            // 
            // iomdToUD
            // 
            this.iomdToUD.Location = new System.Drawing.Point(42, 45);
            this.iomdToUD.Maximum = new decimal(new int[] { 29, 0, 0, 0 });
            this.iomdToUD.Name = "iomdToUD";
            this.iomdToUD.Size = new System.Drawing.Size(45, 20);
            this.iomdToUD.TabIndex = 2;
            this.iomdToUD.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.iomdToUD.Value = new decimal(new int[] { 29, 0, 0, 0 });
            // 
            // iomdToL
            // 
            this.iomdToL.AutoSize = true;
            this.iomdToL.Location = new System.Drawing.Point(6, 47);
            this.iomdToL.Name = "iomdToL";
            this.iomdToL.Size = new System.Drawing.Size(20, 13);
            this.iomdToL.TabIndex = 2;
            this.iomdToL.Text = "To";
            // 
            // iomdFromUD
            // 
            this.iomdFromUD.Location = new System.Drawing.Point(42, 19);
            this.iomdFromUD.Maximum = new decimal(new int[] { 29, 0, 0, 0 });
            this.iomdFromUD.Name = "iomdFromUD";
            this.iomdFromUD.Size = new System.Drawing.Size(45, 20);
            this.iomdFromUD.TabIndex = 1;
            this.iomdFromUD.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // iomdFromL
            // 
            this.iomdFromL.AutoSize = true;
            this.iomdFromL.Location = new System.Drawing.Point(6, 21);
            this.iomdFromL.Name = "iomdFromL";
            this.iomdFromL.Size = new System.Drawing.Size(30, 13);
            this.iomdFromL.TabIndex = 0;
            this.iomdFromL.Text = "From";
            // 
            // fillGB
            // 
            this.fillGB.Controls.Add(this.fillCB);
            this.fillGB.Controls.Add(this.fillTo0L);
            this.fillGB.Controls.Add(this.fillFrom0L);
            this.fillGB.Controls.Add(this.fillToUD);
            this.fillGB.Controls.Add(this.fillToL);
            this.fillGB.Controls.Add(this.fillFromUD);
            this.fillGB.Controls.Add(this.fillFromL);
            this.fillGB.Location = new System.Drawing.Point(12, 32);
            this.fillGB.Name = "fillGB";
            this.fillGB.Size = new System.Drawing.Size(110, 75);
            this.fillGB.TabIndex = 0;
            this.fillGB.TabStop = false;
            this.fillGB.Text = "Fill with 0xFF";
            // 
            // fillCB
            // 
            this.fillCB.AutoSize = true;
            this.fillCB.BackColor = System.Drawing.Color.Transparent;
            this.fillCB.Checked = true;
            this.fillCB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.fillCB.Location = new System.Drawing.Point(93, 0);
            this.fillCB.Name = "fillCB";
            this.fillCB.Size = new System.Drawing.Size(15, 14);
            this.fillCB.TabIndex = 0;
            this.fillCB.UseVisualStyleBackColor = false;
            // 
            // fillTo0L
            // 
            this.fillTo0L.AutoSize = true;
            this.fillTo0L.Location = new System.Drawing.Point(90, 47);
            this.fillTo0L.Margin = new System.Windows.Forms.Padding(0);
            this.fillTo0L.Name = "fillTo0L";
            this.fillTo0L.Size = new System.Drawing.Size(13, 13);
            this.fillTo0L.TabIndex = 5;
            this.fillTo0L.Text = "0";
            // 
            // fillFrom0L
            // 
            this.fillFrom0L.AutoSize = true;
            this.fillFrom0L.Location = new System.Drawing.Point(90, 21);
            this.fillFrom0L.Margin = new System.Windows.Forms.Padding(0);
            this.fillFrom0L.Name = "fillFrom0L";
            this.fillFrom0L.Size = new System.Drawing.Size(13, 13);
            this.fillFrom0L.TabIndex = 4;
            this.fillFrom0L.Text = "0";
            // 
            // fillToUD
            // 
            this.fillToUD.Hexadecimal = true;
            this.fillToUD.Location = new System.Drawing.Point(42, 45);
            this.fillToUD.Maximum = new decimal(new int[] { 511, 0, 0, 0 });
            this.fillToUD.Name = "fillToUD";
            this.fillToUD.Size = new System.Drawing.Size(45, 20);
            this.fillToUD.TabIndex = 2;
            this.fillToUD.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.fillToUD.Value = new decimal(new int[] { 511, 0, 0, 0 });
            // 
            // fillToL
            // 
            this.fillToL.AutoSize = true;
            this.fillToL.Location = new System.Drawing.Point(6, 47);
            this.fillToL.Name = "fillToL";
            this.fillToL.Size = new System.Drawing.Size(20, 13);
            this.fillToL.TabIndex = 2;
            this.fillToL.Text = "To";
            // 
            // fillFromUD
            // 
            this.fillFromUD.Hexadecimal = true;
            this.fillFromUD.Location = new System.Drawing.Point(42, 19);
            this.fillFromUD.Maximum = new decimal(new int[] { 511, 0, 0, 0 });
            this.fillFromUD.Name = "fillFromUD";
            this.fillFromUD.Size = new System.Drawing.Size(45, 20);
            this.fillFromUD.TabIndex = 1;
            this.fillFromUD.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // fillFromL
            // 
            this.fillFromL.AutoSize = true;
            this.fillFromL.Location = new System.Drawing.Point(6, 21);
            this.fillFromL.Name = "fillFromL";
            this.fillFromL.Size = new System.Drawing.Size(30, 13);
            this.fillFromL.TabIndex = 0;
            this.fillFromL.Text = "From";
            // 
            // readButton
            // 
            this.readButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.readButton.Location = new System.Drawing.Point(680, 32);
            this.readButton.Name = "readButton";
            this.readButton.Size = new System.Drawing.Size(100, 23);
            this.readButton.TabIndex = 5;
            this.readButton.Text = "Read EEPROM";
            this.readButton.UseVisualStyleBackColor = true;
            this.readButton.Click += new System.EventHandler(this.readbutton_Click);
            // 
            // writeButton
            // 
            this.writeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.writeButton.Enabled = false;
            this.writeButton.Location = new System.Drawing.Point(680, 55);
            this.writeButton.Name = "writeButton";
            this.writeButton.Size = new System.Drawing.Size(100, 23);
            this.writeButton.TabIndex = 6;
            this.writeButton.Text = "Write EEPROM";
            this.writeButton.UseVisualStyleBackColor = true;
            this.writeButton.Click += new System.EventHandler(this.writeButton_Click);
            // 
            // storeCheckBox
            // 
            this.storeCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.storeCheckBox.AutoSize = true;
            this.storeCheckBox.Checked = true;
            this.storeCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.storeCheckBox.Location = new System.Drawing.Point(626, 36);
            this.storeCheckBox.Margin = new System.Windows.Forms.Padding(0);
            this.storeCheckBox.Name = "storeCheckBox";
            this.storeCheckBox.Size = new System.Drawing.Size(51, 17);
            this.storeCheckBox.TabIndex = 4;
            this.storeCheckBox.Text = "Store";
            this.storeCheckBox.UseVisualStyleBackColor = true;
            // 
            // workItemView
            // 
            this.workItemView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.workItemView.Items = null;
            this.workItemView.Location = new System.Drawing.Point(12, 113);
            this.workItemView.Name = "workItemView";
            this.workItemView.Size = new System.Drawing.Size(768, 126);
            this.workItemView.TabIndex = 8;
            // 
            // EEPROMRWTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Tomato;
            this.ClientSize = new System.Drawing.Size(792, 569);
            this.Controls.Add(this.storeCheckBox);
            this.Controls.Add(this.writeButton);
            this.Controls.Add(this.readButton);
            this.Controls.Add(this.fillGB);
            this.Controls.Add(this.iomdGB);
            this.Controls.Add(this.paramsGB);
            this.Controls.Add(this.compGB);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.outputBox);
            this.Controls.Add(this.workItemView);
            this.Controls.Add(this.whatIsThisLabel);
            this.Controls.Add(this.startButton);
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "EEPROMRWTest";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "EEPROM Read/Write Test";
            this.Load += new System.EventHandler(this.EEPROMRWTest_Load);
            this.compGB.ResumeLayout(false);
            this.compGB.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.compToUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.compFromUD)).EndInit();
            this.paramsGB.ResumeLayout(false);
            this.paramsGB.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.paramsToUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.paramsFromUD)).EndInit();
            this.iomdGB.ResumeLayout(false);
            this.iomdGB.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iomdToUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.iomdFromUD)).EndInit();
            this.fillGB.ResumeLayout(false);
            this.fillGB.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fillToUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fillFromUD)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button startButton;
        private System.Windows.Forms.Label whatIsThisLabel;
        private QuaraTro.Controls.WorkItemView workItemView;
        /// <summary>
        /// All output from Print and PrintError goes to this box.
        /// </summary>
        private System.Windows.Forms.RichTextBox outputBox;
        private System.Windows.Forms.Button clearButton;
        private System.Windows.Forms.GroupBox compGB;
        private System.Windows.Forms.NumericUpDown compToUD;
        private System.Windows.Forms.Label compToL;
        private System.Windows.Forms.NumericUpDown compFromUD;
        private System.Windows.Forms.Label compFromL;
        private System.Windows.Forms.GroupBox paramsGB;
        private System.Windows.Forms.NumericUpDown paramsToUD;
        private System.Windows.Forms.Label paramsToL;
        private System.Windows.Forms.NumericUpDown paramsFromUD;
        private System.Windows.Forms.Label paramsFromL;
        private System.Windows.Forms.GroupBox iomdGB;
        private System.Windows.Forms.NumericUpDown iomdToUD;
        private System.Windows.Forms.Label iomdToL;
        private System.Windows.Forms.NumericUpDown iomdFromUD;
        private System.Windows.Forms.Label iomdFromL;
        private System.Windows.Forms.GroupBox fillGB;
        /// <summary>
        /// This box and fillFromUD set the block range for FillFF and for the read dump.
        /// </summary>
        private System.Windows.Forms.NumericUpDown fillToUD;
        private System.Windows.Forms.Label fillToL;
        private System.Windows.Forms.NumericUpDown fillFromUD;
        private System.Windows.Forms.Label fillFromL;
        private System.Windows.Forms.Label fillTo0L;
        private System.Windows.Forms.Label fillFrom0L;
        private System.Windows.Forms.CheckBox compCB;
        private System.Windows.Forms.CheckBox paramCB;
        private System.Windows.Forms.CheckBox iomdCB;
        private System.Windows.Forms.CheckBox fillCB;
        private System.Windows.Forms.Button readButton;
        /// <summary>
        /// Only readbutton_Click enables or disables this button after the designer starts it
        /// disabled.
        /// </summary>
        private System.Windows.Forms.Button writeButton;
        /// <summary>
        /// The designer starts this box checked, so a read stores its dump unless the user unchecks
        /// it.
        /// </summary>
        private System.Windows.Forms.CheckBox storeCheckBox;
        #endregion
    }
}
