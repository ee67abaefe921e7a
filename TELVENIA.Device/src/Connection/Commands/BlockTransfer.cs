/*
 * Builds block-transfer requests and reads their responses. Byte 0 tells the four frame kinds
 * apart. Read and Write assemble requests from a file name. The response properties read fixed
 * offsets after the type: the error at 1, the switch flag at 2, and a length or block size at 3.
 * Decode picks a layout by type.
 */
using System.Collections.Generic;
using MiscUtil.Conversion;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Starts a file transfer in block mode. Payload byte 0 is the BlockTransferType. Requests:
    /// read [type][file name, 12 bytes]; write [type][file name][length u32][overwrite 0/1].
    /// Responses: [type][FileSystemError][switch mode 0/1] followed by the file length (u32, read)
    /// or the largest block the central takes (u16, write). With switch mode set, both sides go
    /// to block mode after the response.
    /// </summary>
    [CommandCode(0x10)]
    public sealed class BlockTransfer : Frame
    {
        /// <summary>
        /// The one-byte answers in block mode. OK also heads every data block
        /// ([01][length u16][data][checksum of the data]).
        /// </summary>
        public enum AckCode : byte
        {
            OK = 0x01,
            Abort = 0x02,
            Pause = 0x03,
            CRCError = 0x04
        }

        public enum BlockTransferType : byte
        {
            ReadRequest = 0x01,
            WriteRequest = 0x02,
            ReadResponse = 0x81,
            WriteResponse = 0x82
        }

        public BlockTransfer()
        {
        }

        public static BlockTransfer Read(FileName file)
        {
            // A read request is 13 bytes: the type followed by the 12-byte file name.
            var data = new List<byte> { (byte)BlockTransferType.ReadRequest };
            data.AddRange((byte[])file);
            return new BlockTransfer { Payload = data.ToArray() };
        }

        public static BlockTransfer Write(FileName file, uint length, bool overwrite)
        {
            // Example: writing 1000 bytes with overwrite gives [02][12 name bytes][E8 03 00
            // 00][01], 18 bytes in all.
            var data = new List<byte> { (byte)BlockTransferType.WriteRequest };
            data.AddRange((byte[])file);
            data.AddRange(EndianBitConverter.Little.GetBytes(length));
            data.Add((byte)(overwrite ? 1 : 0));
            return new BlockTransfer { Payload = data.ToArray() };
        }

        public static string GetAckCodeName(AckCode code)
        {
            switch (code)
            {
                case AckCode.OK: return Strings.BlockTransferAckCodeNameOK;
                case AckCode.Abort: return Strings.BlockTransferAckCodeNameAbort;
                case AckCode.Pause: return Strings.BlockTransferAckCodeNamePause;
                case AckCode.CRCError: return Strings.BlockTransferAckCodeNameCRCError;
                default: return Strings.BlockTransferAckCodeNameUnknown;
            }
        }

        public BlockTransferType Type
        {
            get { return (BlockTransferType)Payload[0]; }
        }

        private bool IsResponse
        {
            // Response types are the request types with bit 0x80 set.
            get { return Type == BlockTransferType.ReadResponse || Type == BlockTransferType.WriteResponse; }
        }

        public FileName FieldFileName
        {
            // Only requests carry a file name at bytes 1 to 12, so responses return null here.
            get { return IsResponse ? null : new FileName(new List<byte>(Payload).GetRange(1, 12).ToArray()); }
        }

        public FileSystemError ResponseError
        {
            // Meaningful only for responses, where byte 1 holds the file-system result.
            get { return new FileSystemError(Payload[1]); }
        }

        public bool SwitchMode
        {
            get { return Payload[2] != 0; }
        }

        public uint ResponseLength
        {
            // Applies to a read response, where the file length fills bytes 3 to 6.
            get { return EndianBitConverter.Little.ToUInt32(Payload, 3); }
        }

        public ushort ResponseMaxBlockSize
        {
            // Applies to a write response, where bytes 3 and 4 give the largest block the central
            // accepts, so it shares offset 3 with ResponseLength.
            get { return EndianBitConverter.Little.ToUInt16(Payload, 3); }
        }

        public override string Name
        {
            get { return Strings.CommandNameBlockTransfer; }
        }

        public override string Decode(Base device)
        {
            switch (Type)
            {
                case BlockTransferType.ReadRequest:
                    return string.Format("{0} - Read {1}", Name, FieldFileName);
                case BlockTransferType.WriteRequest:
                    // Offset 13 is the first byte after the type and the 12-byte name, where a
                    // write request stores its length.
                    return string.Format("{0} - Write {1}, {2} bytes", Name, FieldFileName, EndianBitConverter.Little.ToUInt32(Payload, 13));
                case BlockTransferType.ReadResponse:
                    return string.Format("{0} - {1}, {2} bytes", Name, ResponseError, ResponseLength);
                case BlockTransferType.WriteResponse:
                    return string.Format("{0} - {1}, blocks of {2} bytes", Name, ResponseError, ResponseMaxBlockSize);
                default:
                    return Name;
            }
        }
    }
}
