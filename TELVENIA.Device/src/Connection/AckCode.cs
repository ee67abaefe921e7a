namespace TELVENIA.Device.Connection {
  /// <summary>
  /// Possible return values of an acknowledge (ACK) frame
  /// </summary>
  public enum AckCode : byte {
    #region Codes
    /// <summary>
    /// Panel waits for data
    /// </summary>
    Ok = 0x00,
    /// <summary>
    /// Panel didn't respond in time
    /// </summary>
    Timeout = 0x40,
    /// <summary>
    /// Checksum verification failed
    /// </summary>
    CSumError = 0x80,
    /// <summary>
    /// Panel is busy (another user has the panel block)
    /// </summary>
    Busy = 0xB0,
    /// <summary>
    /// Typical status returned from a panel. Please see the datasheet for
    /// more information
    /// </summary>
    Error = 0xC0,
    /// <summary>
    /// The transmission was aborted
    /// </summary>
    XOFF = 0xD0,
    /// <summary>
    /// The transmission was resumed
    /// </summary>
    XON = 0xD1,
    /// <summary>
    /// The connection was interrupted by the panel
    /// </summary>
    Disconnected = 0xE0,
    #endregion
  }
}
