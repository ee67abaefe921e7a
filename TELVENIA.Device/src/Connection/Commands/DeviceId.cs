namespace TELVENIA.Device.Connection.Commands
{
    /// <summary>
    /// Modules of the central, addressed through a frame's DestinationId: the two radio
    /// transceivers (FSC0 and FSC1, as in DirectCommand) and the sensor module (as in SensorCall).
    /// </summary>
    public enum DeviceId : byte
    {
        Satellite0 = 0,
        Satellite1 = 1,
        Sensor = 2
    }
}
