/*
 * Builds file-system requests and decodes the two-byte answers. Only Delete has a factory. A
 * payload of exactly two bytes marks an answer, which the status property and Decode use to choose
 * how to read the frame.
 */
using System.Collections.Generic;
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// File operations on the central's file system. Request: [operation][file name, 12 bytes];
    /// answer: [operation][FileSystemError].
    /// </summary>
    [CommandCode(0x11)]
    public sealed class FileOperations : Frame
    {
        public enum Operation : byte
        {
            List = 0x01,
            Delete = 0x02,
            Rename = 0x03
        }

        public FileOperations()
        {
        }

        public static FileOperations Delete(FileName file)
        {
            // The request is the operation byte followed by the 12-byte file name, 13 bytes in
            // all.
            var data = new List<byte> { (byte)Operation.Delete };
            data.AddRange((byte[])file);
            return new FileOperations { Payload = data.ToArray() };
        }

        public Operation FieldOperation
        {
            get { return (Operation)Payload[0]; }
        }

        /// <summary>
        /// The result of the answer; a request reads as NoError.
        /// </summary>
        public FileSystemError.ErrorEnum FieldStatus
        {
            // Only a two-byte answer carries a status byte, so a 13-byte request falls through to
            // NoError.
            get { return Payload.Length == 2 ? (FileSystemError.ErrorEnum)Payload[1] : FileSystemError.ErrorEnum.NoError; }
        }

        public override string Name
        {
            get { return Strings.CommandNameFileOperations; }
        }

        public override string Decode(Base device)
        {
            // Answers show the operation and the error's name.
            if (Payload.Length == 2)
                return string.Format("{0} - {1}", Name, string.Format(Strings.FrameFileOperationsResponseFormat, FieldOperation, FileSystemError.GetErrorName(FieldStatus)));
            // A delete request rebuilds the file name from bytes 1 to 12.
            if (FieldOperation == Operation.Delete)
                return string.Format("{0} - {1} {2}", Name, string.Format(Strings.FrameFileOperationsDeleteFormat, FieldOperation, ""), new FileName(new List<byte>(Payload).GetRange(1, 12).ToArray()));
            // Any other request is shown only by its operation.
            return string.Format("{0} - {1}", Name, string.Format(Strings.FrameFileOperationsUnknownFormat, FieldOperation));
        }
    }
}
