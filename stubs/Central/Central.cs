// Stand-in for the central device (see README, stubs/Central): its state and its answers to the
// program's frames, written from the layouts of the program's own frame classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using MiscUtil.Conversion;
using QuaraTro.SystemDefs.TELVENIA;
using QuaraTro.Utilities;
using TELVENIA.Device.Centrals;
using TELVENIA.Device.Connection;
using TELVENIA.Device.Connection.Commands;
using TELVENIA.Device.Parameter;
using TELVENIA.Device.Types;
using Item = TELVENIA.Device.Connection.Commands.ExtendedComponentData.Item;
using Sub = TELVENIA.Device.Connection.Commands.DirectCommand.CommandSubType;
using Hf = TELVENIA.Device.Connection.Commands.HfDataPackage.CommandType;
using ValueType = TELVENIA.Device.Connection.Commands.SetComponentValueV2.ComponentValueType;
using TypeCode = TELVENIA.Device.Types.TypeCode;

namespace Stubs.Central
{
    /// <summary>
    /// What the central keeps: parameters by id, files by name, the project EEPROM (a 32-byte
    /// record per component id, I/O module configurations from 7168), the component names and
    /// radio values, the I/O module infos and the modules on each I/O module's bus, the
    /// operational status and the clock.
    /// </summary>
    [Serializable]
    public sealed class CentralState
    {
        public Dictionary<ushort, byte[]> Parameters = new Dictionary<ushort, byte[]>();
        public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public byte[] Eeprom = Enumerable.Repeat((byte)0xFF, 8192).ToArray();
        public Dictionary<int, byte[]> Extended = new Dictionary<int, byte[]>();
        public Dictionary<byte, byte[]> ModuleInfos = new Dictionary<byte, byte[]>();
        public Dictionary<byte, byte[]> Buses = new Dictionary<byte, byte[]>();
        public ushort Status = (ushort)(OperationalStatusValue.Connected | OperationalStatusValue.Ready);
        public long ClockOffsetTicks;
        /// <summary>
        /// The units in radio reach that ask to be registered while the central is in register
        /// mode: physical id and type.
        /// </summary>
        public Dictionary<uint, TypeCodes.Components> Unregistered = new Dictionary<uint, TypeCodes.Components>();
    }

    /// <summary>
    /// The central on 127.0.0.1: every frame is acknowledged first, then answered as the program
    /// waits for it. The state is saved to its file after each frame.
    /// </summary>
    public sealed class Central
    {
        private const ushort PinId = 15, SerialNumberId = 23, MaxBlockSize = 512;
        private const int RowSize = 32, Rows = 140, IomConfigStart = 7168, IomConfigEntries = 30;
        private const byte EepromRead = 9, EepromWrite = 10, FormatSDCard = 19;
        /// <summary>The zone byte of a call in the repeater form (a repeater or the central itself).</summary>
        private const byte RepeaterZone = 0x7F;
        /// <summary>
        /// Central software 1.7.0 (every parameter's minimum version), field protocol 1.0; the
        /// version of its radio and sensor modules and of the components.
        /// </summary>
        private static readonly byte[] Versions = { 1, 7, 0, 1, 0 };
        private const byte ModuleVersion = 10, ComponentVersion = 150;
        private const sbyte DefaultSignal = -60, DefaultNoise = -105;
        /// <summary>
        /// A module's bus at first: modules at addresses 1 and 2, inputs and outputs off.
        /// </summary>
        private static readonly byte[] Bus = { 0x10, 0x20 };
        private const byte RestartOption = 0x20, WakeupOff = 32;
        private static readonly string EventLog = FileKey("events.log");
        private static readonly EndianBitConverter LE = EndianBitConverter.Little;

        private readonly string _stateFile;
        private readonly byte[] _mac;
        private readonly CentralState _state;
        private readonly List<Link> _links = new List<Link>();
        private TcpListener _listener;
        private DateTime _statsSince = DateTime.Now;
        private uint _packets, _errors;

        /// <summary>
        /// Loads the state file, or starts with factory settings where there is none.
        /// </summary>
        public Central(string stateFile, byte[] mac)
        {
            _stateFile = stateFile;
            _mac = mac;
            if (File.Exists(stateFile))
            {
                using (var file = File.OpenRead(stateFile))
                    _state = (CentralState)new BinaryFormatter().Deserialize(file);
                return;
            }
            _state = new CentralState();
            LoadFactorySettings();
            _state.Parameters[SerialNumberId] = LE.GetBytes(10000001u);
            _state.Files[EventLog] = new byte[0];
            Save();
        }

        /// <summary>
        /// Receives a line per frame received and sent.
        /// </summary>
        public TextWriter Log { get; set; }

        /// <summary>
        /// Listens on 127.0.0.1 (port 0 takes a free one) and returns the port.
        /// </summary>
        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "Central accept" }.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// Puts a unit that is not registered in radio reach: it asks to be registered when the
        /// central goes into register mode.
        /// </summary>
        public void PutInReach(uint physicalId, TypeCodes.Components type)
        {
            lock (_state)
            {
                _state.Unregistered[physicalId] = type;
                Save();
            }
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_links)
                _links.ForEach(l => l.Dispose());
        }

        private void Accept()
        {
            try
            {
                for (;;)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "Central link" }.Start();
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }

        private void Serve(TcpClient client)
        {
            Link link = null;
            try
            {
                link = new Link(client, _mac);
                lock (_links)
                    _links.Add(link);
                for (;;)
                {
                    link.ReadTimeout = Timeout.Infinite;
                    byte length = link.ReadByte();
                    // The PC's acknowledge codes and its null byte start no frame.
                    if (length < Frame.MinLength || length > Frame.MaxLength)
                        continue;
                    link.ReadTimeout = 2000;
                    var data = new[] { length }.Concat(link.Read(length - 1)).ToArray();
                    if (IxdalinCRC.Get(new ArraySegment<byte>(data, 0, length - 1)) != data[length - 1])
                    {
                        _errors++;
                        link.Write((byte)AckCode.CSumError);
                        continue;
                    }
                    link.Write((byte)AckCode.Ok);
                    var frame = Frame.Create(data.Skip(1).Take(length - 2).ToArray());
                    Trace("<-", frame);
                    lock (_state)
                    {
                        _packets++;
                        try
                        {
                            Handle(link, frame);
                        }
                        catch (Exception ex) when (!(ex is IOException))
                        {
                            Log?.WriteLine("   " + ex.Message);
                        }
                        Save();
                    }
                }
            }
            catch (Exception)
            {
                // the PC left, or the stand-in stopped
            }
            finally
            {
                lock (_links)
                    _links.Remove(link);
                client.Close();
            }
        }

        private void Handle(Link link, Frame frame)
        {
            byte[] p = frame.Payload;
            switch (frame)
            {
                case Connect c:
                    bool pinOk = c.FieldPin == ParameterU32(PinId);
                    var accepted = new Connect { Payload = new[] { (byte)(pinOk ? 1 : 0), (byte)Connect.ConnectionType.PC } };
                    Reply(link, frame, accepted);
                    if (pinOk)
                    {
                        LogEvent(accepted);
                        Send(link, StatusFrame());
                    }
                    break;
                case Discovery _:
                    Reply(link, frame, new Discovery { Payload = Versions.Concat(LE.GetBytes(ParameterU32(SerialNumberId))).ToArray() });
                    break;
                case OperationalStatus s:
                    if (p.Length >= 2)
                        ChangeStatus((ushort)s.FieldStatus);
                    Reply(link, frame, StatusFrame());
                    if (p.Length >= 2)
                    {
                        ReportRunningLater(link);
                        AskToRegister(link);
                    }
                    break;
                case RegisterAccepted a when _state.Unregistered.ContainsKey(a.FieldPhysicalId):
                    Register(link, a);
                    break;
                case SystemTimeGet _:
                    Reply(link, frame, new SystemTimeGet { Payload = (TimeStamp)Now });
                    break;
                case SystemTimeSet t:
                    _state.ClockOffsetTicks = ((DateTime)t.FieldTime - DateTime.Now).Ticks;
                    break;
                case SoftwareVersionRequest _:
                    // The asked module answers from the frame's source; the value's source id is the
                    // central's own (0), which the program does not give to any participant.
                    Reply(link, frame, new SetComponentValueV2 { Payload = new byte[] { LogId.Center, (byte)SetComponentValueV2.ComponentValueType.VersionAndFeatures, ModuleVersion, 0, 0xFF, 0xFF } });
                    break;
                case ParameterRead r:
                    byte[] value;
                    _state.Parameters.TryGetValue(r.FieldId, out value);
                    // Parameter 0x18 goes with a one-byte id, as ParameterRead reads it.
                    var id = r.FieldId == 0x18 ? new byte[] { 0x18 } : LE.GetBytes(r.FieldId);
                    Reply(link, frame, new ParameterRead { Payload = id.Concat(value ?? new byte[0]).ToArray() });
                    break;
                case ParameterWrite w:
                    _state.Parameters[w.FieldId] = w.FieldData;
                    break;
                case Reset r:
                    ResetState(r.FieldFlags);
                    break;
                case BlockTransfer b when b.Type == BlockTransfer.BlockTransferType.ReadRequest:
                    ReadFile(link, b);
                    break;
                case BlockTransfer b when b.Type == BlockTransfer.BlockTransferType.WriteRequest:
                    WriteFile(link, b);
                    break;
                case FileOperations f when f.FieldOperation == FileOperations.Operation.Delete:
                    bool deleted = _state.Files.Remove(FileKey(new FileName(p.Skip(1).Take(12).ToArray())));
                    Reply(link, frame, new FileOperations { Payload = new[] { p[0], (byte)(deleted ? FileSystemError.ErrorEnum.NoError : FileSystemError.ErrorEnum.FileNotFound) } });
                    break;
                case GetComponentStatus _:
                    Reply(link, frame, new GetComponentStatus { Payload = new byte[] { p[0], 0, 0, 0, 0 } });
                    break;
                case SetComponentData _:
                    WriteRow(p[4], p);
                    break;
                case SetComponentName _:
                    _state.Extended[Key(Item.ComponentName, p[0])] = p.Skip(1).ToArray();
                    break;
                case SetComponentDataSpecific s when IsRegistered(p[0]):
                    ComponentData record = _state.Eeprom.Skip(p[0] * RowSize).Take(RowSize).ToArray();
                    if (s.FieldItem == SetComponentDataSpecific.Item.TypeCode)
                        record.TypeCode.Code = (TypeCodes.Components)p[2];
                    else
                        record.AlarmGroupsCentral = LE.ToUInt16(p, 2);
                    WriteRow(p[0], record);
                    break;
                case ExtendedComponentData e when (e.FieldItem & Item.Write) != 0:
                    _state.Extended[Key(e.FieldItem & ~Item.Write, p[1])] = p.Skip(2).ToArray();
                    break;
                case ExtendedComponentData e:
                    Reply(link, frame, new ExtendedComponentData { Payload = p.Take(2).Concat(Extended(e.FieldItem, p[1])).ToArray() });
                    break;
                case IOMConfigData i:
                    IOModule(link, i);
                    break;
                case DeleteComponent _:
                    ClearComponent(p[0]);
                    Reply(link, frame, new DeleteComponent { Payload = new byte[] { p[0], 1 } });
                    break;
                case NoiseLevel _:
                    Reply(link, frame, new NoiseLevel { Payload = new[] { p[0], p[1], (byte)0, Extended(Item.NoiseLevel, p[0])[0] } });
                    break;
                case SignalStrengthMeassure _:
                    Reply(link, frame, Measure(p[0], p[1], p[2], p[3]));
                    break;
                case SensorCall s:
                    CallComponent(link, s);
                    break;
                case AnalyzerCall a:
                    Reply(link, frame, new SensorCallAck { Payload = new[] { p[0], Status(p[0]) } });
                    // Its wake-up window closed, the component starts again a moment later.
                    if (a.FieldCallType == AnalyzerCall.CallType.SetWakeup && p[4] == WakeupOff)
                        SendLater(link, 500, () => Startup(p[0]));
                    break;
                case AnalyzerSignalStrength _:
                    byte signal = Extended(Item.SignalStrength, p[1])[0];
                    Reply(link, frame, new AnalyzerSignalStrengthAck { Payload = p.Take(4).Concat(new[] { signal, signal }).ToArray() });
                    break;
                case AnalyzerMove _:
                    Send(link, HfPackage(Hf.HfCompLoopEnd, p[1], p[0], Status(p[1])));
                    if (IsParentOf(p[1], p[0]))
                        Send(link, HfPackage(Hf.HfAnalyserEnd, p[1], p[0], Status(p[1])));
                    break;
                case DirectCommand _ when p.Length >= 8 && p[0] == (byte)DirectCommand.CommandType.HfCommand:
                    HfCommand(link, p);
                    break;
                case ResetCentral _:
                    LogEvent(frame);
                    break;
                case StartingOperationStart _:
                    ChangeStatus((ushort)(StartingOperationStart.BitStartHW | StartingOperationStart.BitStartParticipants | StartingOperationStart.BitStartReservedPart2));
                    Send(link, StatusFrame());
                    break;
                case TransceiverMode _:
                    Reply(link, frame, new TransceiverMode { Payload = p });
                    break;
                case SystemStats _:
                    var cycles = (uint)((DateTime.Now - _statsSince).TotalMilliseconds / Constants.CycleTime);
                    var registered = (ushort)Enumerable.Range(1, Rows - 1).Count(c => IsRegistered((byte)c));
                    Reply(link, frame, new SystemStats { Payload = LE.GetBytes(cycles).Concat(LE.GetBytes(_packets)).Concat(LE.GetBytes(_errors)).Concat(LE.GetBytes(registered)).ToArray() });
                    break;
                case ResetStartup _ when frame.DestinationId == EepromRead && p.Length >= 5:
                    int address = (int)LE.ToUInt32(p, 0);
                    int count = Math.Max(0, Math.Min(p[4], Math.Min(Frame.MaxPayload - 5, _state.Eeprom.Length - address)));
                    Reply(link, frame, new ResetStartup { Payload = p.Take(4).Concat(new[] { (byte)count }).Concat(_state.Eeprom.Skip(address).Take(count)).ToArray() });
                    break;
                case ResetStartup _ when frame.DestinationId == EepromWrite && p.Length >= 5:
                    WriteEeprom((int)LE.ToUInt32(p, 0), p.Skip(5).Take(p[4]).ToArray());
                    break;
                case ResetStartup _ when frame.DestinationId == FormatSDCard:
                    _state.Files.Clear();
                    break;
            }
        }

        #region Parameters, status, clock and event log

        /// <summary>
        /// The program's own defaults stand for the central's factory settings.
        /// </summary>
        private void LoadFactorySettings()
        {
            foreach (var parameter in new BCS().DefaultParameters.Parameters.OfType<DeviceParameter>().Where(dp => dp.Id != 0xFFFF))
            {
                try
                {
                    _state.Parameters[parameter.Id] = parameter.DeviceValue;
                }
                catch (NotImplementedException)
                {
                    // a parameter the central does not hold
                }
            }
        }

        private uint ParameterU32(ushort id)
        {
            byte[] value;
            return _state.Parameters.TryGetValue(id, out value) && value.Length >= 4 ? LE.ToUInt32(value, 0) : 0;
        }

        private void ResetState(Reset.ResetFlags flags)
        {
            if ((flags & Reset.ResetFlags.FactorySettings) != 0)
            {
                var serial = _state.Parameters[SerialNumberId];
                LoadFactorySettings();
                _state.Parameters[SerialNumberId] = serial;
            }
            if ((flags & Reset.ResetFlags.ClearComponents) != 0)
                for (int id = 0; id < Rows; id++)
                    ClearComponent((byte)id);
            if ((flags & Reset.ResetFlags.ClearEventLog) != 0)
                _state.Files[EventLog] = new byte[0];
            if ((flags & Reset.ResetFlags.SystemStats) != 0)
            {
                _statsSince = DateTime.Now;
                _packets = _errors = 0;
            }
        }

        private OperationalStatus StatusFrame()
        {
            // status and a counter of 0: the change is complete
            return new OperationalStatus { Payload = LE.GetBytes(_state.Status).Concat(new byte[] { 0 }).ToArray() };
        }

        private void ChangeStatus(ushort status)
        {
            if (_state.Status == status)
                return;
            _state.Status = status;
            LogEvent(StatusFrame());
        }

        /// <summary>
        /// After a change into running mode the central reports its state each second for ten
        /// seconds: the program waits for such a report after the change itself
        /// (WaitForRunningMode), in a starting operation only after saving the project.
        /// </summary>
        private void ReportRunningLater(Link link)
        {
            if (((OperationalStatusValue)_state.Status & OperationalStatusValue.Running) == 0)
                return;
            int reports = 10;
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (_state)
                {
                    try
                    {
                        if (reports-- == 0 || ((OperationalStatusValue)_state.Status & OperationalStatusValue.Running) == 0)
                            timer.Dispose();
                        else if (!link.InBlockMode)
                            Send(link, StatusFrame());
                    }
                    catch (Exception)
                    {
                        // the PC left
                        timer.Dispose();
                    }
                }
            }, null, 1000, 1000);
        }

        /// <summary>
        /// Sends the frame, made then, after the given time (not while in block mode).
        /// </summary>
        private void SendLater(Link link, int milliseconds, Func<Frame> frame)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (_state)
                {
                    timer.Dispose();
                    try
                    {
                        if (!link.InBlockMode)
                            Send(link, frame());
                    }
                    catch (Exception)
                    {
                        // the PC left
                    }
                }
            }, null, milliseconds, Timeout.Infinite);
        }

        private DateTime Now
        {
            get { return DateTime.Now + TimeSpan.FromTicks(_state.ClockOffsetTicks); }
        }

        /// <summary>
        /// Appends a record to the event log file: [length][direction][time, 6 bytes BCD from the
        /// year on][command, destination, source, payload][10][13], as the program imports it.
        /// </summary>
        private void LogEvent(Frame frame)
        {
            byte[] time = (TimeStamp)Now;
            var record = new List<byte> { 0, 0, time[6], time[5], time[3], time[2], time[1], time[0] };
            record.AddRange(frame.OriginalData.Skip(1).Take(frame.OriginalData.Length - 2));
            record.AddRange(new byte[] { 10, 13 });
            record[0] = (byte)record.Count;
            byte[] log;
            _state.Files.TryGetValue(EventLog, out log);
            _state.Files[EventLog] = (log ?? new byte[0]).Concat(record).ToArray();
        }

        #endregion

        #region Files

        private static string FileKey(FileName name)
        {
            return ((string)name).Trim('"');
        }

        private static byte[] Block(byte[] data)
        {
            return new[] { (byte)BlockTransfer.AckCode.OK }.Concat(LE.GetBytes((ushort)data.Length)).Concat(data)
                .Concat(new[] { IxdalinCRC.Get(new ArraySegment<byte>(data)) }).ToArray();
        }

        /// <summary>
        /// Sends the file in blocks once the PC has acknowledged the answer (it is in block mode
        /// then); a block the PC finds damaged is sent again.
        /// </summary>
        private void ReadFile(Link link, BlockTransfer request)
        {
            byte[] file;
            bool found = _state.Files.TryGetValue(FileKey(request.FieldFileName), out file);
            bool blocks = found && file.Length > 0;
            var error = found ? FileSystemError.ErrorEnum.NoError : FileSystemError.ErrorEnum.FileNotFound;
            var answer = new[] { (byte)BlockTransfer.BlockTransferType.ReadResponse, (byte)error, (byte)(blocks ? 1 : 0) };
            Reply(link, request, new BlockTransfer { Payload = answer.Concat(LE.GetBytes((uint)(found ? file.Length : 0))).ToArray() });
            if (!blocks)
                return;
            InBlockMode(link, () =>
            {
                link.ReadByte();
                for (int offset = 0; offset < file.Length; offset += MaxBlockSize)
                {
                    byte[] block = Block(file.Skip(offset).Take(MaxBlockSize).ToArray());
                    BlockTransfer.AckCode code;
                    do
                    {
                        link.Write(block);
                        code = (BlockTransfer.AckCode)link.ReadByte();
                    } while (code == BlockTransfer.AckCode.CRCError);
                    if (code != BlockTransfer.AckCode.OK)
                        return;
                }
            });
        }

        /// <summary>
        /// Takes the file's blocks of at most 512 bytes after the PC's acknowledge; the file is
        /// stored once all its bytes have come.
        /// </summary>
        private void WriteFile(Link link, BlockTransfer request)
        {
            string name = FileKey(request.FieldFileName);
            uint length = LE.ToUInt32(request.Payload, 13);
            bool refused = _state.Files.ContainsKey(name) && request.Payload[17] == 0;
            var error = refused ? FileSystemError.ErrorEnum.FileExists : FileSystemError.ErrorEnum.NoError;
            var answer = new[] { (byte)BlockTransfer.BlockTransferType.WriteResponse, (byte)error, (byte)(refused ? 0 : 1) };
            Reply(link, request, new BlockTransfer { Payload = answer.Concat(LE.GetBytes(MaxBlockSize)).ToArray() });
            if (refused)
                return;
            InBlockMode(link, () =>
            {
                link.ReadByte();
                var file = new List<byte>();
                while (file.Count < length)
                {
                    if (link.ReadByte() != (byte)BlockTransfer.AckCode.OK)
                        return;
                    byte[] data = link.Read(link.ReadByte() | (link.ReadByte() << 8));
                    bool good = IxdalinCRC.Get(new ArraySegment<byte>(data)) == link.ReadByte();
                    if (good)
                        file.AddRange(data);
                    link.Write((byte)(good ? BlockTransfer.AckCode.OK : BlockTransfer.AckCode.CRCError));
                }
                _state.Files[name] = file.ToArray();
            });
        }

        private static void InBlockMode(Link link, Action transfer)
        {
            link.InBlockMode = true;
            link.ReadTimeout = 5000;
            try
            {
                transfer();
            }
            finally
            {
                link.InBlockMode = false;
            }
        }

        #endregion

        #region Components: EEPROM records, names and radio values, I/O modules

        private static int Key(Item item, byte id)
        {
            return ((int)item << 8) | id;
        }

        /// <summary>
        /// A stored item, else an empty name or the radio's usual signal and noise.
        /// </summary>
        private byte[] Extended(Item item, byte id)
        {
            byte[] data;
            if (_state.Extended.TryGetValue(Key(item, id), out data))
                return data;
            return new[] { item == Item.ComponentName ? (byte)0 : (byte)(item == Item.NoiseLevel ? DefaultNoise : DefaultSignal) };
        }

        private bool IsRegistered(byte id)
        {
            return id < Rows && _state.Eeprom[id * RowSize + 4] == id;
        }

        /// <summary>
        /// Whether the record of the component (not a repeater: its record holds its level there)
        /// names the parent as its own: the central's parent id is 0, a repeater keeps its own in
        /// its record's slot offset.
        /// </summary>
        private bool IsParentOf(byte parent, byte id)
        {
            ComponentData record = _state.Eeprom.Skip(id * RowSize).Take(RowSize).ToArray();
            ComponentData parentRecord = _state.Eeprom.Skip(parent * RowSize).Take(RowSize).ToArray();
            return IsRegistered(id) && !((LogId)id).IsRepeater && (parent == 0 || IsRegistered(parent))
                && record.Config.ParentIdOrLevel == (parent == 0 ? 0 : parentRecord.SlotOffset);
        }

        /// <summary>
        /// 1 where the central (0), every component (broadcast) or a component it holds is
        /// addressed.
        /// </summary>
        private byte Status(byte id)
        {
            return (byte)(id == 0 || id == LogId.Broadcast || IsRegistered(id) ? 1 : 0);
        }

        private void WriteEeprom(int address, byte[] data)
        {
            Array.Copy(data, 0, _state.Eeprom, address, Math.Min(data.Length, _state.Eeprom.Length - address));
        }

        private void WriteRow(byte id, byte[] record)
        {
            if (id >= Rows)
                return;
            WriteEeprom(id * RowSize, Enumerable.Repeat((byte)0xFF, RowSize).ToArray());
            WriteEeprom(id * RowSize, record);
        }

        private void ClearComponent(byte id)
        {
            WriteRow(id, new byte[0]);
            foreach (var item in new[] { Item.ComponentName, Item.NoiseLevel, Item.SignalStrength })
                _state.Extended.Remove(Key(item, id));
            _state.ModuleInfos.Remove(id);
        }

        /// <summary>
        /// [id][op][data]; a configuration entry is the module's 8-byte IOMData.RawData (stack
        /// index first), kept in the EEPROM with the id in its third byte.
        /// </summary>
        private void IOModule(Link link, IOMConfigData frame)
        {
            byte id = frame.Payload[0];
            byte[] data = frame.Payload.Skip(2).ToArray();
            switch (frame.FieldOpCode)
            {
                case IOMConfigData.OpCode.SetModulInfo:
                    _state.ModuleInfos[id] = data;
                    break;
                case IOMConfigData.OpCode.ClearModulInfo:
                    _state.ModuleInfos.Remove(id);
                    break;
                case IOMConfigData.OpCode.GetModulInfo:
                    byte[] infos;
                    _state.ModuleInfos.TryGetValue(id, out infos);
                    Reply(link, frame, new IOMConfigData { Payload = frame.Payload.Take(2).Concat(infos ?? new byte[0]).ToArray() });
                    break;
                case IOMConfigData.OpCode.SetConfigData:
                    WriteEeprom(IomConfigStart + 8 * data[0], new[] { data[1], data[2], id }.Concat(data.Skip(3)).ToArray());
                    break;
                case IOMConfigData.OpCode.ClearConfigData:
                    WriteEeprom(IomConfigStart + 8 * data[0], Enumerable.Repeat((byte)0xFF, 8).ToArray());
                    break;
                case IOMConfigData.OpCode.Reset:
                    _state.ModuleInfos.Clear();
                    WriteEeprom(IomConfigStart, Enumerable.Repeat((byte)0xFF, 8 * IomConfigEntries).ToArray());
                    break;
            }
        }

        #endregion

        #region Radio

        private SignalStrengthMeassure Measure(byte parent, byte target, byte channel, byte count)
        {
            byte signal = Extended(Item.SignalStrength, target)[0];
            return new SignalStrengthMeassure { Payload = new[] { parent, target, channel, count, signal, signal } };
        }

        private static HfDataPackage HfPackage(Hf type, byte target, byte source, byte status, byte from = 0, byte to = 0)
        {
            return new HfDataPackage { Payload = new[] { (byte)type, (byte)0, target, source, (byte)0, from, to, status } };
        }

        /// <summary>
        /// A value query is answered by the components addressed, a broadcast battery reset by their
        /// new battery values, a broadcast communication check by each component reached. A call
        /// to a component is confirmed by a SensorCallAck, to an I/O module by an IOMCallAck
        /// (status 1 for a component the central holds); a value query is then answered by its
        /// values, a restart by its startup. A repeater setting is confirmed by each of the
        /// repeater's two transceivers named in the call (HfTransceiverAck, destination 0 and 1),
        /// as is the decommissioning of a repeater or of the central (the repeater form, whose
        /// acknowledges name it as target and source). Other broadcasts, the central's own static
        /// function and the repeater queries get the
        /// acknowledge only.
        /// </summary>
        private void CallComponent(Link link, SensorCall call)
        {
            byte[] p = call.Payload;
            var action = (SensorCall.Action)p[5];
            switch (action)
            {
                case SensorCall.Action.GetParticipantValues when p.Length == 7 && p[0] == LogId.Broadcast:
                    ReportValues(link, p[0], p[4]);
                    return;
                case SensorCall.Action.ResetBatteryCounter when p[0] == LogId.Broadcast:
                    ReportValues(link, p[0], (byte)SensorCall.ParticipantValueQueryWhich.Energy);
                    return;
                case SensorCall.Action.CommunicationCheck when p[0] == LogId.Broadcast:
                    CheckCommunication(link, p);
                    return;
                case SensorCall.Action.Decommissioning when p[1] == RepeaterZone:
                    for (byte transceiver = 0; transceiver < 2; transceiver++)
                    {
                        var ack = HfPackage(Hf.HfTransceiverAck, p[0], p[0], Status(p[0]));
                        ack.DestinationId = transceiver;
                        Send(link, ack);
                    }
                    return;
                case SensorCall.Action.IOMScanRequest:
                case SensorCall.Action.IOMEnableRelay:
                case SensorCall.Action.IOMDisableRelay:
                    CallModuleBus(link, call, action);
                    return;
            }
            if (p.Length != 7 || p[0] == 0 || p[0] == LogId.Broadcast)
                return;
            if (action == SensorCall.Action.SetHeartbearSensitivity
                || action == SensorCall.Action.PeriodicRSSI
                || action == SensorCall.Action.RepeaterTransmissionPowerCustom)
            {
                for (byte transceiver = 0; transceiver < 2; transceiver++)
                {
                    if (p[2 + transceiver] != p[0])
                        continue;
                    var ack = HfPackage(Hf.HfTransceiverAck, 0, p[0], Status(p[0]));
                    ack.Payload[1] = p[5];
                    ack.DestinationId = transceiver;
                    ack.SourceId = p[0];
                    Send(link, ack);
                }
                return;
            }
            var status = new[] { p[0], Status(p[0]) };
            Reply(link, call, IsIOModule(p[0]) ? (Frame)new IOMCallAck { Payload = status } : new SensorCallAck { Payload = status });
            if (status[1] == 0)
                return;
            if (action == SensorCall.Action.GetParticipantValues)
                ReportValues(link, p[0], p[4]);
            else if (action == SensorCall.Action.PermanentReception && p[4] == RestartOption)
                Send(link, Startup(p[0]));
        }

        private bool IsIOModule(byte id)
        {
            ComponentData record = _state.Eeprom.Skip(id * RowSize).Take(RowSize).ToArray();
            return IsRegistered(id) && record.TypeCode.Code == TypeCodes.Components.IOModule;
        }

        /// <summary>
        /// The component starts again: its status gains Startup.
        /// </summary>
        private static Frame Startup(byte id)
        {
            byte[] added = new ComponentStatus(ComponentStatus.ComponentStatusFlags.Startup);
            return new SetComponentStatus { Payload = new[] { id }.Concat(added).Concat(new byte[4]).ToArray() };
        }

        /// <summary>
        /// The bus of an I/O or input module: an info byte per module (address in bits 4-6,
        /// outputs 2 and 1 in bits 3 and 2, inputs in bits 1 and 0). A scan is answered by the
        /// bus half a second after the IOMCallAck (the module scans its bus by radio); a relay
        /// switch sets the output (relays 2n-1 and 2n are module n's outputs, 255 all of them).
        /// </summary>
        private void CallModuleBus(Link link, SensorCall call, SensorCall.Action action)
        {
            byte id = call.Payload[0], relay = call.Payload[4];
            byte[] bus;
            if (!_state.Buses.TryGetValue(id, out bus))
                _state.Buses[id] = bus = (byte[])Bus.Clone();
            Reply(link, call, new IOMCallAck { Payload = new[] { id, Status(id) } });
            if (Status(id) == 0)
                return;
            if (action == SensorCall.Action.IOMScanRequest)
            {
                SendLater(link, 500, () => new IOMScanResponse { Payload = new[] { id }.Concat(bus).ToArray() });
                return;
            }
            for (int i = 0; i < bus.Length; i++)
            {
                int address = (bus[i] >> 4) & 7;
                int outputs = relay == 0xFF ? 0x0C : relay == address * 2 - 1 ? 0x04 : relay == address * 2 ? 0x08 : 0;
                bus[i] = (byte)(action == SensorCall.Action.IOMEnableRelay ? bus[i] | outputs : bus[i] & ~outputs);
            }
        }

        /// <summary>
        /// The ids a call reaches: every component the central holds for a broadcast, else the
        /// one named if it holds it.
        /// </summary>
        private IEnumerable<byte> Addressed(byte target)
        {
            return Enumerable.Range(1, Rows - 1).Select(id => (byte)id)
                .Where(id => IsRegistered(id) && (target == LogId.Broadcast || target == id));
        }

        /// <summary>
        /// Each component addressed answers with SetComponentValueV2 frames, of the type the query
        /// selects or of every type for All: signal and amplifier, battery values (full, no third
        /// battery), sensor data (clean, 21 °C) and version and features.
        /// </summary>
        private void ReportValues(Link link, byte target, byte which)
        {
            var types = which == (byte)SensorCall.ParticipantValueQueryWhich.All
                ? new[] { ValueType.SignalStrengthAndAmplifier, ValueType.BatteryValues, ValueType.SensorData, ValueType.VersionAndFeatures }
                : new[] { which == (byte)SensorCall.ParticipantValueQueryWhich.SignalStrength ? ValueType.SignalStrengthAndAmplifier : (ValueType)which };
            foreach (byte id in Addressed(target))
            {
                ComponentData record = _state.Eeprom.Skip(id * RowSize).Take(RowSize).ToArray();
                var kind = record.TypeCode.Code;
                foreach (var type in types)
                {
                    byte[] values;
                    switch (type)
                    {
                        case ValueType.SignalStrengthAndAmplifier:
                            values = new[] { Extended(Item.SignalStrength, id)[0], (byte)0 };
                            break;
                        case ValueType.BatteryValues:
                            values = new byte[] { 100, 30, 5, 100, 30, 5, 200 };
                            break;
                        case ValueType.SensorData:
                            values = new byte[] { 0, 0, 21 };
                            break;
                        case ValueType.VersionAndFeatures:
                            values = new byte[] { ComponentVersion, 0 }.Concat(LE.GetBytes((ushort)record.AlarmGroups))
                                .Concat(new byte[] { 0, (byte)kind, 0 }).Concat(LE.GetBytes((uint)record.PhysicalId)).ToArray();
                            break;
                        default:
                            continue;
                    }
                    Send(link, new SetComponentValueV2 { Payload = new[] { id, (byte)type }.Concat(values).ToArray() });
                }
            }
        }

        /// <summary>
        /// A broadcast communication check [255][zone][groups u16][type][action][delay] reaches
        /// every component (zone 255), those of the zone and the repeaters, or for zone 0x55 those
        /// of the alarm groups and the repeaters. Each answers at once with a
        /// CommunicationCheckResponse; in a test alarm the ordinary components report the alarm
        /// test in a SetComponentStatus instead.
        /// </summary>
        private void CheckCommunication(Link link, byte[] p)
        {
            byte zone = p[1];
            ushort groups = LE.ToUInt16(p, 2);
            bool testAlarm = (p[4] & (byte)SensorCall.CommunicationCheckType.TestAlarm) != 0;
            foreach (byte id in Addressed(LogId.Broadcast))
            {
                ComponentData record = _state.Eeprom.Skip(id * RowSize).Take(RowSize).ToArray();
                bool repeater = ((LogId)id).IsRepeater;
                if (!(zone == 0xFF || repeater || (zone == 0x55 ? ((ushort)record.AlarmGroups & groups) != 0 : (byte)record.Zone == zone)))
                    continue;
                if (!testAlarm)
                    Send(link, new CommunicationCheckResponse { Payload = new[] { id } });
                else if (!repeater)
                    Send(link, new SetComponentStatus { Payload = new[] { id }.Concat(LE.GetBytes((uint)ComponentStatus.ComponentStatusFlags.AutomaticAlarmTest)).Concat(LE.GetBytes(0u)).ToArray() });
            }
        }

        /// <summary>
        /// HF commands [0x35][sub][master][target][action][wake-up][channel][retries]: a component
        /// loop (master 0, the target runs it over [0][first][last][options] with a sub-command) is
        /// answered per component it holds in the range (a booking, or a measurement), then by
        /// the loop end; a single command by a measurement, a transceiver acknowledge (mode
        /// switch) or a booking, from the master.
        /// </summary>
        private void HfCommand(Link link, byte[] p)
        {
            byte master = p[2], target = p[3];
            switch ((Sub)p[1])
            {
                case Sub.ComponentLoop when p.Length >= 18:
                    byte first = p[9], last = p[10];
                    for (int id = first; id <= last; id++)
                    {
                        if (id == target || !IsRegistered((byte)id))
                            continue;
                        Send(link, (Sub)p[12] == Sub.SignalStrength ? (Frame)Measure(target, (byte)id, p[13], p[14])
                            : HfPackage(Hf.HfCompBooked, target, (byte)id, 1));
                    }
                    Send(link, HfPackage(Hf.HfCompLoopEnd, target, 0, 1, first, last));
                    break;
                case Sub.SignalStrength:
                    Send(link, Measure(master, target, p[6], p[7]));
                    break;
                case Sub.SwitchMode:
                    Send(link, HfPackage(Hf.HfTransceiverAck, master, target, Status(target)));
                    break;
                default:
                    Send(link, HfPackage(Hf.HfCompBooked, master, target, Status(target)));
                    break;
            }
        }

        /// <summary>
        /// In register mode each unit in reach that is not registered asks to be (RegisterRequest:
        /// id 0, its version, physical id and type, location and heartbeat level 0).
        /// </summary>
        private void AskToRegister(Link link)
        {
            if (((OperationalStatusValue)_state.Status & OperationalStatusValue.Registering) == 0)
                return;
            foreach (var unit in _state.Unregistered)
            {
                byte[] type = new TypeCode(unit.Value, 0);
                Send(link, new RegisterRequest { Payload = new byte[] { 0, ModuleVersion, 0 }.Concat(LE.GetBytes(unit.Key)).Concat(type).Concat(new byte[] { 0, 0 }).ToArray() });
            }
        }

        /// <summary>
        /// The unit takes the id the PC gives it: the central keeps its record and reports it
        /// (Register: [id][physical id][type code][location][heartbeat level]).
        /// </summary>
        private void Register(Link link, RegisterAccepted accepted)
        {
            byte id = (byte)accepted.FieldId;
            _state.Unregistered.Remove(accepted.FieldPhysicalId);
            ComponentData record = new byte[RowSize];
            record.Config = ComponentConfig.Flags.Registered;
            record.AlarmGroups = record.AlarmGroupsCentral = AGroups.All;
            record.Id = accepted.FieldId;
            record.TypeCode = accepted.FieldTypeCode;
            record.PhysicalId = accepted.FieldPhysicalId;
            ClearComponent(id);
            WriteRow(id, record);
            Reply(link, accepted, new Register { Payload = accepted.Payload.Skip(4).Take(1).Concat(accepted.Payload.Take(4)).Concat(accepted.Payload.Skip(5).Take(2)).Concat(new byte[] { 0, 0 }).ToArray() });
        }

        #endregion

        #region Sending

        private void Reply(Link link, Frame request, Frame answer)
        {
            answer.DestinationId = request.SourceId;
            answer.SourceId = request.DestinationId;
            Send(link, answer);
        }

        private void Send(Link link, Frame frame)
        {
            Trace("->", frame);
            link.Send(frame);
        }

        private void Trace(string direction, Frame frame)
        {
            if (Log == null)
                return;
            string text;
            try
            {
                text = frame.Decode();
            }
            catch (Exception)
            {
                text = frame.Name;
            }
            Log.WriteLine("{0} {1:X2} {2}", direction, frame.CommandCode, text);
        }

        private void Save()
        {
            string temp = _stateFile + ".tmp";
            using (var file = File.Create(temp))
                new BinaryFormatter().Serialize(file, _state);
            File.Copy(temp, _stateFile, true);
            File.Delete(temp);
        }

        #endregion
    }
}
