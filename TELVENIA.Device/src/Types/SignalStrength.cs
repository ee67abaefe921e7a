/*
 * SignalStrength wraps a signed dB value that converts implicitly to and from sbyte, byte, int and
 * double. SignalNoisePair holds a signal and a noise reading and derives the signal-to-noise ratio
 * as their difference. It sorts that ratio into None, Low, Mid or High using two thresholds
 * supplied by the caller, and maps each class to a localized name.
 */
using System;

namespace TELVENIA.Device.Types {
  [Serializable]
  public class SignalNoisePair {
    public enum SignalClass {
      None,
      Low,
      Mid,
      High
    }

    public SignalStrength Signal;
    public SignalStrength Noise;

    /// <summary>
    /// Zero converts implicitly to non-null SignalStrength instances, so a default pair classifies
    /// as None through the zero-signal check, not the null check.
    /// </summary>
    public SignalNoisePair() {
      this.Signal = 0;
      this.Noise = 0;
    }

    public SignalNoisePair(SignalStrength signal, SignalStrength noise) {
      this.Signal = signal;
      this.Noise = noise;
    }

    public SignalStrength SNR {
      // Example: a signal of -60 and noise of -95 give an SNR of 35.
      get { return this.Signal - this.Noise; }
    }

    public static String GetSignalClassName(SignalClass sclass) {
      switch (sclass) {
        case SignalClass.None: return Strings.SignalClassNone;
        case SignalClass.Low: return Strings.SignalClassLow;
        case SignalClass.Mid: return Strings.SignalClassMid;
        case SignalClass.High: return Strings.SignalClassHigh;
        default: return Strings.SignalClassUnknown;
      }
    }
    public String GetSignalClassName(int dbcLow, int dbcMid) {
      return GetSignalClassName(GetSignalClass(dbcLow, dbcMid));
    }
    /// <summary>
    /// With dbcLow 10 and dbcMid 20, an SNR of 5 is Low, 15 is Mid and 20 or more is High. The
    /// thresholds are checked in that order, so dbcMid should not be below dbcLow.
    /// </summary>
    public SignalClass GetSignalClass(int dbcLow, int dbcMid) {
      // if either the "Signal" component or the "Noise" component are still
      // unknown, then .. we will return a bogus value
      if ((Signal == null) || (Noise == null))
        return SignalClass.None;

      // check for 0 STH/PTH so that we can exclude non-STH/PTHs, but keep STH/PTHs that
      // haven't received any signal (the 0 value)
      if ((SignalStrength)Signal == 0)
        return SignalClass.None;

      // check for low and mid SNR values
      if (SNR < dbcLow)
        return SignalClass.Low;
      if (SNR < dbcMid)
        return SignalClass.Mid;

      // return "high" when neither low nor mid has been determined
      return SignalClass.High;
    }

    public override bool Equals(object obj) {
      // Null and objects of other types compare unequal.
      if (obj is SignalNoisePair) {
        SignalNoisePair other = (SignalNoisePair) obj;
        if (other.Signal != this.Signal)
          return false;
        if (other.Noise != this.Noise) 
          return false;
        return true;
      }
      return false;
    }

    public override int GetHashCode() {
      // The hash follows the component references, matching Equals.
      int h = (Signal == null) ? 0 : Signal.GetHashCode();
      return unchecked(h * 31 + ((Noise == null) ? 0 : Noise.GetHashCode()));
    }

    public static SignalNoisePair NoSignal {
      // Each read builds a new instance, so callers may change it freely.
      get { return new SignalNoisePair() { Signal = 0, Noise = 0 } ; }
    }
  }

  [Serializable]
  public class SignalStrength : IComparable<SignalStrength> {
    private readonly int _val;

    public SignalStrength(byte val) {
      // The byte is read as signed: 196 (0xC4) becomes -60.
      this._val = (sbyte) val;
    }
    public SignalStrength(sbyte val) {
      this._val = val;
    }
    public SignalStrength(int val) {
      this._val = val;
    }

    public SignalStrength(double val) {
      // Math.Round rounds halves to even by default, so -60.5 becomes -60.
      this._val = (int) Math.Round(val);
    }

    public static implicit operator sbyte(SignalStrength ss)
    {
      return (sbyte) ss._val;
    }
    public static implicit operator SignalStrength(sbyte val)
    {
      return new SignalStrength(val);
    }

    public static implicit operator byte(SignalStrength ss)
    {
      // The unchecked cast wraps, so -60 comes back as 196, matching the byte constructor.
      return (byte)ss._val;
    }
    public static implicit operator SignalStrength(byte val)
    {
      return new SignalStrength(val);
    }

    public static implicit operator int(SignalStrength ss)
    {
      return ss._val;
    }
    public static implicit operator SignalStrength(int val)
    {
      return new SignalStrength(val);
    }

    public static implicit operator double(SignalStrength ss)
    {
      return ss._val;
    }
    public static implicit operator SignalStrength(double val)
    {
      return new SignalStrength(val);
    }

    public override String ToString()
    {
      return String.Format(Strings.ComponentValueFormatDb, _val);
    }

    /// <summary>
    /// Orders by dB value; a null argument throws NullReferenceException.
    /// </summary>
    public int CompareTo(SignalStrength other) 
    {
      if (this._val < other._val)
        return -1;
      if (this._val == other._val)
        return 0;
      if (this._val > other._val)
        return 1;
      return 0;
    }

    public static bool SignalStrengthOK(sbyte a_signal_strength) {
      // -47 counts as OK and -46 does not.
      return a_signal_strength <= -47;
    }
    public static bool NoiseLevelOK(sbyte a_noise_level) {
      // The noise bound is strict: -101 passes and -100 fails.
      return a_noise_level < -100;
    }
  }
}
