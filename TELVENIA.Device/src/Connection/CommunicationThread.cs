/*
 * Runs a background thread that reads a byte stream and writes replies, switching between a framed
 * request/acknowledge protocol and a bulk block transfer. In normal mode each incoming byte is
 * read either as a frame length or as a one-byte ack code. Complete frames are checksummed, turned
 * into Frame objects and answered with an ack. A BlockTransfer response frame switches Mode to
 * Block, after which the same thread either receives length-prefixed blocks or pulls blocks from
 * BlockWriteSource and sends them, returning to Normal when the transfer ends, is aborted or times
 * out. Results, errors and traffic are reported through events raised on that thread.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Text;
using System.Collections.Generic;
using QuaraTro.Utilities;

using MiscUtil.Conversion;

namespace TELVENIA.Device.Connection
{
    /// <summary>
    /// The worker is a background thread, so it does not keep the process running; Dispose and the
    /// finalizer both only call Stop.
    /// </summary>
    public class CommunicationThread : IDisposable
    {
        #region Event handler type definitions

        public delegate void TextHandler(string text);
        public delegate void FrameHandler(Frame frame);
        /// <summary>
        /// Receives the block bytes and the checksum byte that came with them when receiving, or
        /// that was computed for them when sending.
        /// </summary>
        public delegate void BlockHandler(Byte[] block, byte sum);
        /// <summary>
        /// Called with the largest block size the device accepted; returning an empty array ends
        /// the write transfer.
        /// </summary>
        public delegate Byte[] BlockSource(UInt32 maxBytes);

        public delegate void BlockExceptionHandler(Exception ex);

        public delegate void AckCodeHandler(AckCode code);
        public delegate void BlockAckCodeHandler(Commands.BlockTransfer.AckCode code);

        /// <summary>
        /// Carries the kind of failure plus the raw bytes involved, which for a timeout are only
        /// the bytes that actually arrived.
        /// </summary>
        public delegate void CorruptDataHandler(CorruptDataInfo info, Byte[] data);
        public delegate void ExceptionHandler(Exception exception);

        #endregion

        #region Transfer mode

        public enum TransferMode
        {
            Normal,
            Block
        }

        #endregion

        #region Corrupt data info

        public class CorruptDataInfo
        {
            public CorruptDataInfo(Types type)
            {
                Type = type;
            }
            /// <summary>
            /// Only this constructor fills the two checksum values; the type-only constructor
            /// leaves them at zero.
            /// </summary>
            public CorruptDataInfo(byte localcsum, byte receivedcsum)
            {
                Type = Types.ChecksumMismatch;
                LocalCsum = localcsum;
                ReceivedCsum = receivedcsum;
            }

            public enum Types
            {
                FrameException,
                Timeout,
                ChecksumMismatch,
                InvalidLength,
                InvalidBlockTransferCode
            }

            #region Properties

            public Types Type { get; private set; }

            public byte LocalCsum { get; private set; }
            public byte ReceivedCsum { get; private set; }

            #endregion
        }

        #endregion

        #region Fields

        private System.Timers.Timer _blocktransferTimeoutTimer;
        /// <summary>
        /// Milliseconds the block receiver waits for the first block after a read response; the
        /// timer is re-armed after each block that does not finish the transfer.
        /// </summary>
        private readonly int _blocktransferTimeoutInterval = 1500;

        private Thread                  _commThread;
        /// <summary>
        /// Manual-reset, so every check in the loops keeps seeing the stop request until Stop
        /// resets it after the join.
        /// </summary>
        private readonly EventWaitHandle _exitThreadEvent;

        private QuaraTro.Connection.Stream.Connection _stream;

        private TransferMode            _mode;
        /// <summary>
        /// Set to end an ongoing transfer; cleared when a new transfer starts and in the finally of
        /// OnSendBlocks.
        /// </summary>
        private bool                    _blockAbort;
        private readonly EventWaitHandle _blockWriteEvent;

        /// <summary>
        /// Largest block the device allows per write, taken from the write response and passed to
        /// BlockWriteSource.
        /// </summary>
        private UInt16                  _blockWriteMaxBlockSize;

        #endregion

        #region Construction

        /// <summary>
        /// Subscribing the internal handler here places it right after the empty initializer
        /// delegate, so block mode is entered before any outside FrameReceived subscriber sees the
        /// frame, since those can only subscribe after construction.
        /// </summary>
        public CommunicationThread()
        {
            _exitThreadEvent = new ManualResetEvent(false);
            AckCodeEvent = new AutoResetEvent(false);
            _mode = TransferMode.Normal;
            // Auto-reset: one Set from the frame handler wakes the worker once to run
            // OnSendBlocks.
            _blockWriteEvent = new AutoResetEvent(false);

            ReceiveSuspended = false;

            // handler required, used internally (switch to block transfer mode)
            FrameReceived += new FrameHandler(CommunicationThread_FrameReceived);
        }

        ~CommunicationThread()
        {
            Stop();

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each call creates a fresh thread; Stream has to be set first because the thread reads
        /// Stream.ReadEvent as soon as it begins.
        /// </summary>
        public void Start()
        {
            _commThread = new Thread(CommThreadRun);
            _commThread.Name = "Receive thread";
            _commThread.IsBackground = true;
            _commThread.Start();
        }

        /// <summary>
        /// Returns without doing anything if no thread was ever created or started.
        /// </summary>
        public void Stop()
        {
            if (_commThread == null) return;
            if (_commThread.ThreadState == ThreadState.Unstarted) return;

            _exitThreadEvent.Set();
            _commThread.Join();
            // Resetting after Join lets a later Start run a new loop that does not exit at once.
            _exitThreadEvent.Reset();
        }

        #endregion

        #region Thread

        private void CommThreadRun()
        {
            // Order matters: WaitAny returns the lowest signalled index, so a stop request wins
            // over pending data, and received data is served before a queued block write.
            WaitHandle[] whs = new WaitHandle[3] { _exitThreadEvent, Stream.ReadEvent, _blockWriteEvent };

            for (;;)
            {
                try
                {
                    for (;;)
                    {
                        int waitsel = WaitHandle.WaitAny(whs);
                        if (waitsel == 0) return;

                        if (waitsel == 2)
                        {
                            OnSendBlocks();
                            continue;
                        }

                        // While suspended, incoming bytes are discarded rather than parsed, in
                        // either mode.
                        if (ReceiveSuspended)
                        {
                            Stream.ClearInQueue();
                            continue;
                        }

                        // Each drain loop re-checks Mode per message, so a frame that switches to
                        // Block stops normal parsing and leaves the remaining bytes to be handled
                        // in the new mode.
                        switch (Mode)
                        {
                            case TransferMode.Normal:
                                // normal mode (not block transfer) receive loop
                                while (Stream.InQueueLength > 0 && Mode == TransferMode.Normal)
                                {
                                    if (_exitThreadEvent.WaitOne(0))
                                        break;

                                    OnReceive();
                                }
                                break;

                            case TransferMode.Block:
                                // block transfer receive loop
                                while (Stream.InQueueLength > 0 && Mode == TransferMode.Block)
                                {
                                    if (_exitThreadEvent.WaitOne(0))
                                        break;

                                    OnReceiveBlock();
                                }
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // End of stream or an invalid operation on the stream counts as a lost
                    // connection: Disconnected is raised and the thread ends.
                    if(ex is EndOfStreamException || ex is InvalidOperationException)
                    {
                        Disconnected(ex);
                        break;
                    }

                    // Any other error is reported, pending input is dropped to resynchronise, and
                    // the loop resumes; BlockException only fires if the failure left the thread
                    // still in Block mode.
                    ExceptionCaught(ex);
                    Stream.ClearInQueue();

                    if (Mode == TransferMode.Block)
                        BlockException(ex);
                }
            }
        }

        #endregion

        #region Receive/Send Data

        /// <summary>
        /// Ack codes go out as one raw byte; AckCodeSent is raised only after the write returns.
        /// </summary>
        private void SendAck(AckCode ack)
        {
            byte[] cmd = new byte[] { (byte)ack };
            Stream.Write(cmd);

            AckCodeSent(ack);
        }

        private void SendBlockAck(Commands.BlockTransfer.AckCode ack)
        {
            byte[] cmd = new byte[] { (byte)ack };
            Stream.Write(cmd);

            BlockAckCodeSent(ack);
        }

        /// <summary>
        /// len is the whole frame size, counting the length byte itself and the trailing checksum;
        /// the layout is LEN, CMD, DST, SRC, payload, CSUM. For len 8 the remaining 7 bytes are
        /// read, the payload is rest[4..6] (8 - 5 = 3 bytes), and rest[7] is compared with the
        /// checksum of rest[0..6]. The returned code is what OnReceive sends back.
        /// </summary>
        AckCode OnReceiveFrame(Int32 len)
        {
            var rest = new byte[len];

            // write length
            rest[0] = (byte)len;
            Int32 readlen, actreadlen;
            try
            {
                // read rest
                readlen = (Int32)(len - sizeof(Byte));
                // A short count means the rest of the frame did not arrive in time; the corrupt
                // data reported is the length byte plus whatever was read.
                actreadlen = Stream.Read(rest, 1, readlen);
                if (readlen != actreadlen)
                {
                    // timeout while reading whole frame -> corrupted frame
                    CorruptDataReceived(new CorruptDataInfo(CorruptDataInfo.Types.Timeout), (new ArrayView<byte>(rest, 0, 1 + actreadlen)).ToNewArray());
                    return TELVENIA.Device.Connection.AckCode.Timeout;
                }
            }
                catch(Exception ex)
            {
                // Only timeouts and ack code exceptions are answered with a Timeout ack; anything
                // else propagates to the thread loop.
                if (!(ex is TimeoutException || ex is AckCodeException)) throw;

                ExceptionCaught(ex);
                // just as if the data would have been read differently by slave than the master (garbage)
                return TELVENIA.Device.Connection.AckCode.Timeout;
            }

            Frame frame;

            // stream is complete, create new frame

            byte recvcsum, calccsum;
            ArraySegment<byte> frameraw;
            try
            {
                try
                {
                    // The command byte selects the concrete frame type.
                    frame = Frame.Create(rest[1]);
                }
                catch (System.Exception ex)
                {
                    // error creating new frame
                    ExceptionCaught(ex);

                    // create unknown frame from CMD, DST, SRC and payload (without LEN and CSUM)
                    frame = new UnknownFrame(new ArrayView<byte>(rest, 1, rest.Length - 2).ToNewArray());
                }

                frame.DestinationId = rest[2];
                frame.SourceId = rest[3];
                frame.OriginalData = rest;

                // set payload
                frame.Payload = (new ArrayView<byte>(rest, sizeof(Byte) * 4, rest.Length - (sizeof(byte) * 5))).ToNewArray();

                // check csum
                recvcsum = rest[rest.Length - 1];
                // The checksum covers the length byte too, that is, everything except the checksum
                // itself.
                frameraw = new ArraySegment<byte>(rest, 0, rest.Length - sizeof(Byte));
                calccsum = IxdalinCRC.Get(frameraw);
                // Only a frame with a matching checksum reaches FrameReceived, and its handlers
                // run before the ack is sent, so a BlockTransfer frame has already switched Mode
                // by the time the sender gets Ok.
                if (recvcsum != calccsum)
                {
                    CorruptDataReceived(new CorruptDataInfo(calccsum, recvcsum), rest);
                    return TELVENIA.Device.Connection.AckCode.CSumError;
                }

                // Ack and try to handle frame
                FrameReceived(frame);
                return TELVENIA.Device.Connection.AckCode.Ok;

            }
            catch (System.Exception ex)
            {
                // Any failure while building or dispatching the frame is answered with an Error
                // ack, including an exception thrown by a FrameReceived handler.
                CorruptDataReceived(new CorruptDataInfo(CorruptDataInfo.Types.FrameException), rest);
                ExceptionCaught(ex);

                return TELVENIA.Device.Connection.AckCode.Error;
            }
        }

        /// <summary>
        /// Reads one byte and decides what it starts. The length range is tested first, so a byte
        /// value that is both a valid frame length and a defined ack code is read as a frame. A
        /// received ack code is stored in AckCode before AckCodeEvent is set, so a thread waiting
        /// on the event finds the new value.
        /// </summary>
        void OnReceive()
        {
            var val = Stream.ReadByte();
            // -1 marks end of stream; the resulting exception makes the thread loop report a
            // disconnect.
            if (val == -1) throw new EndOfStreamException();

            var firstbyte = (byte)val;

            // first byte within frame length range -> frame
            if (firstbyte >= Frame.MinLength && firstbyte <= Frame.MaxLength)
            {
                AckCode code = OnReceiveFrame(firstbyte);
                SendAck(code);
                return;
            }

            // first byte is a defined ack code -> ack code received
            if (Enum.IsDefined(typeof(AckCode), firstbyte))
            {
                AckCode = (AckCode)firstbyte;
                AckCodeReceived(AckCode);
                AckCodeEvent.Set();
                return;
            }

            // otherwise invalid frame
            CorruptDataReceived(new CorruptDataInfo(CorruptDataInfo.Types.InvalidLength), new byte[]{ (byte)val });
            // A byte that is neither a frame length nor an ack code is answered with Error.
            SendAck(TELVENIA.Device.Connection.AckCode.Error);
            return;
        }

        #endregion

        #region Block Transfer

        /// <summary>
        /// In Block mode every message starts with a block-transfer ack code byte. OK is followed
        /// by a 2-byte little-endian length, that many data bytes, and a checksum over the data
        /// alone; Abort and Pause end block mode.
        /// </summary>
        void OnReceiveBlock()
        {
            var val = Stream.ReadByte();
            if (val == -1) throw new EndOfStreamException();

            // Any incoming byte, whatever its value, cancels the pending timeout.
            StopBlockTransferTimeout();

            try
            {
                Commands.BlockTransfer.AckCode code = (Commands.BlockTransfer.AckCode)(byte)val;
                BlockAckCodeReceived(code);
                switch(code)
                {
                    case Commands.BlockTransfer.AckCode.OK:
                        {
                            // get length
                            byte[] lenAr = new byte[2];
                            Int32 readbytes = Stream.Read(lenAr, 0, 2);
                            if (readbytes < 2) throw new TimeoutException();

                            UInt16 blocklen = EndianBitConverter.Little.ToUInt16(lenAr, 0);

                            // get block data
                            while (Stream.InQueueLength < blocklen)
                            {
                                if (_exitThreadEvent.WaitOne(0)) return;

                                // Waits up to 2000 ms per data notification until the whole block
                                // is queued; a longer gap drops back to Normal mode without
                                // raising an exception.
                                if (!Stream.ReadEvent.WaitOne(2000))
                                {
                                    LogText(Strings.TimeoutBlocktransferData);
                                    Mode = TransferMode.Normal;
                                    return;
                                }
                            }

                            byte[] data = new byte[blocklen];
                            readbytes = Stream.Read(data, 0, (Int32)blocklen);
                            if (readbytes < blocklen) throw new TimeoutException();

                            // get checksum
                            byte[] csumAr = new byte[1];
                            readbytes = Stream.Read(csumAr, 0, 1);
                            if (readbytes < 1)  throw new TimeoutException();
                            byte recvcsum = csumAr[0];

                            // calculate checksum
                            byte calccsum = IxdalinCRC.Get(new ArraySegment<byte>(data));

                            // Unlike frames, this checksum leaves out the length bytes. A mismatch
                            // is answered with CRCError and nothing is counted, so the sender can
                            // repeat the same block.
                            if (calccsum != recvcsum)
                            {
                                SendBlockAck(TELVENIA.Device.Connection.Commands.BlockTransfer.AckCode.CRCError);
                                return;
                            }

                            // After a stop request the sender gets Abort instead of OK, yet the
                            // block just received is still passed to BlockReceived and counted
                            // below.
                            if (_blockAbort) BlockTransferSendAbort();
                            else SendBlockAck(TELVENIA.Device.Connection.Commands.BlockTransfer.AckCode.OK);

                            // handle block
                            BlockReceived(data, recvcsum);

                            BlockTransferred += blocklen;
                            // Block mode ends only when the running total equals BlockLength
                            // exactly. A 1024-byte read sent as two 512-byte blocks leaves 512
                            // after the first block and re-arms the timeout; the second reaches
                            // 1024 and switches to Normal.
                            if (BlockTransferred == BlockLength)
                            {
                                Mode = TransferMode.Normal;
                            }
                            else
                            {
                                // Once BlockTransferred is above zero, the re-armed timer's expiry
                                // only disposes it, because its handler acts only while nothing
                                // has been counted.
                                StartBlockTransferTimeout(_blocktransferTimeoutInterval);
                            }
                            LogText(String.Format(Strings.CommunicationThreadBlockTransferStatus,
                                              BlockTransferred, BlockLength));
                        }
                        break;

                    case Commands.BlockTransfer.AckCode.Abort:
                    case Commands.BlockTransfer.AckCode.Pause:
                        Mode = TransferMode.Normal;
                        break;

                    default:
                        CorruptDataReceived(new CorruptDataInfo(CorruptDataInfo.Types.InvalidBlockTransferCode), new byte[] { (byte)val });
                        throw new InvalidDataException(String.Format("Corrupt data: Invalid block transfer ack code {0}", (byte)val));

                }
            }
            catch (Exception ex)
            {
                Small.PreserveStackTrace(ex);

                // Any failure aborts the transfer on both ends. BlockTransferSendAbort also sets
                // Mode to Normal, so the thread loop's catch does not raise BlockException a
                // second time after this one.
                BlockTransferSendAbort();

                BlockException(ex);

                throw;
            }
        }

        /// <summary>
        /// Runs on the worker thread after a write response has set _blockWriteEvent. Blocks are
        /// pulled from BlockWriteSource until it returns an empty array or a stop is requested.
        /// Each block is sent as 0x01, a 2-byte little-endian length, the data, and a checksum over
        /// the data, and the device's one-byte reply decides whether to continue, repeat or stop.
        /// The finally always clears the abort flag and returns to Normal mode, also on the early
        /// return when no source is set.
        /// </summary>
        void OnSendBlocks()
        {
            try
            {
                if (BlockWriteSource == null) return;

                while (!_blockAbort)
                {
                    // try to get a block
                    byte[] blockdata = BlockWriteSource(_blockWriteMaxBlockSize);
                    if (blockdata.Length == 0) break;
                    if (_exitThreadEvent.WaitOne(0)) break;

                    Commands.BlockTransfer.AckCode ackCode;
                    do
                    {
                        List<byte> writedata = new List<byte>();
                        writedata.Add(0x01);
                        writedata.AddRange(EndianBitConverter.Little.GetBytes((UInt16)blockdata.Length));
                        writedata.AddRange(blockdata);
                        byte csum = QuaraTro.Utilities.IxdalinCRC.Get(new ArraySegment<byte>(blockdata));
                        writedata.Add(csum);

                        Stream.Write(writedata.ToArray());

                        // If no reply arrives within 2000 ms the transfer is reported as timed out
                        // and ended; the finally still restores Normal mode.
                        if (!Stream.ReadEvent.WaitOne(2000))
                        {
                            BlockException(new TimeoutException());
                            return;
                        }

                        var val = Stream.ReadByte();
                        if (val == -1) throw new EndOfStreamException();
                        ackCode = (Commands.BlockTransfer.AckCode)(byte)val;
                        switch (ackCode)
                        {
                            case Commands.BlockTransfer.AckCode.Abort:
                                _blockAbort = true;
                                break;
                            case Commands.BlockTransfer.AckCode.OK:
                                {
                                    BlockTransferred += (UInt32)blockdata.Length;
                                    // Progress is logged only when the total is a multiple of 512;
                                    // with 256-byte blocks that happens after every second block.
                                    if (BlockTransferred % 512 == 0)
                                    {
                                        LogText(String.Format(Strings.CommunicationThreadBlockWriteStatus, BlockTransferred));
                                    }
                                    BlockSent(blockdata, csum);
                                }
                                break;
                            case Commands.BlockTransfer.AckCode.Pause:
                                _blockAbort = true;
                                break;
                            // A CRCError reply keeps the do-while going, so the same block is
                            // rebuilt and sent again.
                            case Commands.BlockTransfer.AckCode.CRCError:
                                {
                                    // repeat sending block
                                }
                                break;
                            default:
                                {
                                    // An unknown reply ends the outer loop and throws; the finally
                                    // resets state before the thread loop reports the exception.
                                    _blockAbort = true;
                                    throw new InvalidDataException(String.Format("BlockTransfer AckCode {0:X2}", val));
                                }
                        }
                    } while (ackCode == Commands.BlockTransfer.AckCode.CRCError);
                }
            }
            finally
            {
                _blockAbort = false;
                Mode = TransferMode.Normal;
            }
        }

        /// <summary>
        /// Only requests the stop. The flag is read between blocks when sending and before
        /// acknowledging each received block, so the transfer ends at the next block boundary.
        /// Outside Block mode this does nothing.
        /// </summary>
        public void BlockTransferStop()
        {
            if (Mode == TransferMode.Block)
            {
                LogText(Strings.CommunicationThreadBlockTransferStopping);
                _blockAbort = true;
            }
        }

        /// <summary>
        /// Sends Abort, leaves Block mode and drops unread input, so leftover block bytes are not
        /// parsed as frames.
        /// </summary>
        public void BlockTransferSendAbort()
        {
            SendBlockAck(Commands.BlockTransfer.AckCode.Abort);
            Mode = TransferMode.Normal;
            Stream.ClearInQueue();
        }

        #endregion

        #region Handle internal Commands (BlockTransfer)

        /// <summary>
        /// Runs on the worker thread inside OnReceiveFrame, before the frame is acknowledged. Only
        /// BlockTransfer frames with SwitchMode set change state. A read response arms the no-data
        /// timeout and waits for blocks; a write response records the allowed block size and wakes
        /// the thread loop to run OnSendBlocks.
        /// </summary>
        void CommunicationThread_FrameReceived(Frame frame)
        {
            // handle certain internal frames

            try
            {
                if (frame is TELVENIA.Device.Connection.Commands.BlockTransfer)
                {
                    // in order to handle a block transfer frame, switch to block transfer mode
                    var blockf = frame as TELVENIA.Device.Connection.Commands.BlockTransfer;
                    switch (blockf.Type)
                    {
                        case Commands.BlockTransfer.BlockTransferType.ReadResponse:
                            {
                                if (!blockf.SwitchMode) break;
                                _blockAbort = false;
                                // The total that OnReceiveBlock compares BlockTransferred against
                                // to detect the end of the transfer.
                                BlockLength = blockf.ResponseLength;
                                BlockTransferred = 0;
                                Mode = TransferMode.Block;

                                StartBlockTransferTimeout(_blocktransferTimeoutInterval);
                            }
                            break;

                        case Commands.BlockTransfer.BlockTransferType.WriteResponse:
                            {
                                if (!blockf.SwitchMode) break;
                                _blockAbort = false;
                                _blockWriteMaxBlockSize = blockf.ResponseMaxBlockSize;
                                BlockTransferred = 0;
                                Mode = TransferMode.Block;

                                // Handled on a later pass of the thread loop, after the ack for
                                // this frame has been sent.
                                _blockWriteEvent.Set();
                            }
                            break;
                    }
                }
            }
            catch(Exception)
            {
                // ignore any exceptions
            }

        }

        #endregion

        #region Properties and Events

        /// <summary>
        /// Assigning a different stream stops the worker for the old one and starts a new worker on
        /// the new one. Assigning null only stops it, and assigning the same stream does nothing.
        /// </summary>
        public QuaraTro.Connection.Stream.Connection Stream
        {
            get
            {
                return _stream;
            }
            set
            {
                if (_stream == value) return;
                if (_stream != null)
                {
                    Stop();
                }

                _stream = value;
                if (_stream != null)
                {
                    Start();
                }
            }
        }
        public AckCode AckCode { get; private set; }
        /// <summary>
        /// Set by OnReceive after AckCode is updated; auto-reset, so one waiter is released per
        /// received ack code.
        /// </summary>
        public EventWaitHandle AckCodeEvent { get; private set; }

        /// <summary>
        /// Setting the current value is a no-op, so the log entry and timer stop run only on a real
        /// change; entering Normal always cancels the block timeout.
        /// </summary>
        public TransferMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                if (_mode == value) return;
                _mode = value;

                switch(_mode)
                {
                    case TransferMode.Normal:
                        {
                            StopBlockTransferTimeout();
                            LogText(Strings.CommunicationThreadSwitchModeNormal);
                        }
                        break;

                    case TransferMode.Block:
                        {
                            LogText(Strings.CommunicationThreadSwitchModeBlock);
                        }
                        break;
                }
            }
        }

        public UInt32 BlockLength { get; private set; }
        public UInt32 BlockTransferred { get; private set; }
        /// <summary>
        /// Consulted only when a write response starts a block write; if it is left null, the write
        /// ends at once.
        /// </summary>
        public BlockSource BlockWriteSource { get; set; }

        /// <summary>
        /// Every event starts with an empty handler, so it can be raised without a null check even
        /// when nothing has subscribed.
        /// </summary>
        public event TextHandler LogText = (text) => { };
        public event FrameHandler FrameReceived = (frame) => { };
        public event BlockHandler BlockReceived = (block, sum) => { };
        public event BlockHandler BlockSent = (block, sum) => { };
        public event BlockExceptionHandler BlockException = (ex) => { };
        public event AckCodeHandler AckCodeReceived = (code) => { };
        public event AckCodeHandler AckCodeSent = (code) => { };
        public event BlockAckCodeHandler BlockAckCodeReceived = (code) => { };
        public event BlockAckCodeHandler BlockAckCodeSent = (code) => { };
        public event CorruptDataHandler CorruptDataReceived = (info, data) => { };
        public event ExceptionHandler Disconnected = (exception) => { };
        public event ExceptionHandler ExceptionCaught = (exception) => { };

        public Boolean ReceiveSuspended { get; set; }
        #endregion

        /// <summary>
        /// Reads the exit event without waiting; since Stop resets it after the join, this is true
        /// only while a stop is in progress.
        /// </summary>
        public Boolean Stopped
        {
            get
            {
                return _exitThreadEvent.WaitOne(0);
            }
        }

        #region String Conversion

        /// <summary>
        /// Maps each corruption type to its display text; values outside the enum get the generic
        /// unknown text.
        /// </summary>
        public static String GetCorruptDataTypeName(CorruptDataInfo.Types type)
        {
            switch(type)
            {
                case CorruptDataInfo.Types.FrameException:
                    return Strings.CorruptDataTypeNameFrameException;
                case CorruptDataInfo.Types.Timeout:
                    return Strings.CorruptDataTypeNameTimeout;
                case CorruptDataInfo.Types.ChecksumMismatch:
                    return Strings.CorruptDataTypeNameChecksumMismatch;
                case CorruptDataInfo.Types.InvalidLength:
                    return Strings.CorruptDataTypeNameInvalidLength;
                case CorruptDataInfo.Types.InvalidBlockTransferCode:
                    return Strings.CorruptDataTypeNameInvalidBlockTransferCode;
                default:
                    return Strings.Unknown;
            }
        }

        #endregion

        #region Block Transfer timeout

        /// <summary>
        /// Replaces any running timer, so only one timeout is pending at a time. Elapsed is raised
        /// on a thread-pool thread, not on the worker thread.
        /// </summary>
        private void StartBlockTransferTimeout(int interval)
        {
            StopBlockTransferTimeout();
            _blocktransferTimeoutTimer = new System.Timers.Timer(interval);
            _blocktransferTimeoutTimer.Elapsed += new System.Timers.ElapsedEventHandler(_blocktransferTimeoutTimer_Elapsed);
            _blocktransferTimeoutTimer.Start();
        }

        private void StopBlockTransferTimeout()
        {
            if (_blocktransferTimeoutTimer == null) return;
            _blocktransferTimeoutTimer.Stop();
            _blocktransferTimeoutTimer.Elapsed -= new System.Timers.ElapsedEventHandler(_blocktransferTimeoutTimer_Elapsed);
            _blocktransferTimeoutTimer.Dispose();
            _blocktransferTimeoutTimer = null;
        }

        /// <summary>
        /// The timer is disposed first, so it acts as a single timeout. It ends block mode only if
        /// no block data has been counted yet, meaning the device never started sending after the
        /// read response.
        /// </summary>
        void _blocktransferTimeoutTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            StopBlockTransferTimeout();
            if (Mode == TransferMode.Block && BlockTransferred == 0)
            {
                Mode = TransferMode.Normal;
                LogText(Strings.TimeoutBlocktransferNoData);
                BlockException(new TimeoutException());
            }
        }

        #endregion

        /// <summary>
        /// Only stops the worker thread; the stream is neither closed nor cleared.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
    }
}
