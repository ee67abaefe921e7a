namespace QuaraTro.SystemDefs.TELVENIA {
  /// <summary>
  /// Timing values for the TELVENIA radio cycle.
  /// </summary>
  public class Constants {
    /// <summary>
    /// Cycle time [ms]
    /// </summary>
    public const double CycleTime = 19000.0 / 128.0; // = 147.65625
    /// <summary>
    /// Cycle time [ms] rounded to integer
    /// </summary>
    public const             int    CycleTimeInteger = (int)(CycleTime + 0.5);
  }
}
