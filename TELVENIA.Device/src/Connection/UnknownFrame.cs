/*
 * Wraps raw bytes that match no known command, reading a three-byte header and keeping the rest as
 * payload.
 */
using QuaraTro.Utilities;

namespace TELVENIA.Device.Connection {
    public class UnknownFrame : Frame {
        public UnknownFrame(byte[] data) {
            // really simple constructor
            CommandCode = data[0];
            DestinationId = data[1];
            SourceId = data[2];
            // Bytes 0 to 2 fill the command, destination and source, so a 6-byte array leaves a
            // 3-byte payload starting at index 3.
            Payload = new ArrayView<byte>(data, 3, data.Length - 3)
                .ToNewArray();
        }

        public override string Name {
            get { return Strings.Unknown; }
        }

        public override string Decode(Base device) {
            return Strings.FrameUnknown;
        }
    }
}
