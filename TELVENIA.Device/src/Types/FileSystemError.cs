/*
 * Wraps a one-byte file-system result code, converts it implicitly to and from byte and byte[],
 * and gives a display name for each known code.
 */
using System;

namespace TELVENIA.Device.Types
{
    // FileSystemError
    [Serializable]
    public class FileSystemError
    {
        public enum ErrorEnum : byte
        {
            NoError = 0,
            MediaError = 1,
            FileNotFound = 2,
            FileExists = 3,
            NoSpace = 4,
            FileSystemError = 5
        }

        public FileSystemError()
        {
            Error = ErrorEnum.NoError;
        }

        public FileSystemError(byte fserr)
        {
            // Any byte is accepted; values outside 0 to 5 keep their number and show as the
            // unknown name.
            Error = (ErrorEnum)fserr;
        }

        public FileSystemError(byte[] fserr)
        {
            // Only the first byte is read, and an empty array throws IndexOutOfRangeException.
            Error = (ErrorEnum)fserr[0];
        }

        public static string GetErrorName(ErrorEnum error)
        {
            switch (error)
            {
                case ErrorEnum.NoError: return Strings.FileSystemErrorCodeNameNoError;
                case ErrorEnum.MediaError: return Strings.FileSystemErrorCodeNameMediaError;
                case ErrorEnum.FileNotFound: return Strings.FileSystemErrorCodeNameFileNotFound;
                case ErrorEnum.FileExists: return Strings.FileSystemErrorCodeNameFileExists;
                case ErrorEnum.NoSpace: return Strings.FileSystemErrorCodeNameNoSpace;
                case ErrorEnum.FileSystemError: return Strings.FileSystemErrorCodeNameFileSystemError;
                // Catches codes outside the named values, such as 6 from an unchecked cast.
                default: return Strings.FileSystemErrorCodeNameUnknown;
            }
        }

        /// <summary>
        /// The private setter is only used by the constructors, so the code is fixed once an
        /// instance is built.
        /// </summary>
        public ErrorEnum Error { get; private set; }

        public static implicit operator byte[](FileSystemError fserr)
        {
            // Writes the code as a single-byte array, the form the byte[] constructor reads back.
            return new byte[] { (byte)fserr.Error };
        }
        public static implicit operator byte(FileSystemError fserr)
        {
            return (byte)fserr.Error;
        }

        public static implicit operator FileSystemError(byte fserr)
        {
            return new FileSystemError(fserr);
        }

        public static implicit operator FileSystemError(byte[] fserr)
        {
            return new FileSystemError(fserr);
        }

        public override string ToString()
        {
            return GetErrorName(Error);
        }
    }
}
