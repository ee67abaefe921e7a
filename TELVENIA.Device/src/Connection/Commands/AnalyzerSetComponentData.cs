/*
 * Wraps a component's record as the payload by converting the component to ComponentData and then
 * to bytes. Decode converts the payload back to ComponentData for display.
 */
using TELVENIA.Device.Types;

namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Sends a component's record (its 26-byte ComponentData) over the radio in analyzer mode.
    /// </summary>
    [CommandCode(0x42)]
    public sealed class AnalyzerSetComponentData : Frame
    {
        public AnalyzerSetComponentData()
        {
        }

        public AnalyzerSetComponentData(Component component)
            : this((ComponentData)component)
        {
        }

        public AnalyzerSetComponentData(ComponentData data)
        {
            Payload = (byte[])data;
        }

        public override string Name
        {
            get { return Strings.CommandNameSetComponentData; }
        }

        public override string Decode(Base device)
        {
            return string.Format("{0} - {1}", Name, (ComponentData)Payload);
        }
    }
}
