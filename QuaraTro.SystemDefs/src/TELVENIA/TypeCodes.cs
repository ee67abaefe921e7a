using System;
using System.Collections.Generic;


namespace QuaraTro.SystemDefs.TELVENIA {
  /// <summary>
  /// Byte codes for panel makers, device kinds and role flags, plus lookups that turn them into
  /// localized display text.
  /// </summary>
  public class TypeCodes {
    /// <summary>
    /// As in TELVENIA_TypeCodes.doc Chapter 3.2
    /// </summary>
    public enum Central : byte {
      /// <summary>
      /// Detectomat
      /// </summary>
      Detectomat = 0,
      /// <summary>
      /// QuaraTro
      /// </summary>
      QuaraTro       = 1
    }


    /// <summary>
    /// As in TELVENIA_TypeCodes.doc Chapter 3.3
    /// </summary>
    public enum Components : byte {
      /// <summary>
      /// Fuer Subcenter nicht erfassbar, aber auch nicht benoetigt
      /// </summary>
      None          = 0,

      /// <summary>
      /// Zentrale
      /// </summary>
      Central       = 1,

      /// <summary>
      /// Repeater
      /// </summary>
      Repeater      = 2,

      /// <summary>
      /// Ext. Eingangsmodul
      /// </summary>
      IOModule      = 3,

      /// <summary>
      /// Eingangsmodul
      /// </summary>
      IModule       = 4,

      /// <summary>
      /// Ausgangsmodul
      /// </summary>
      OModule       = 5,

      /// <summary>
      /// Repeater light
      /// </summary>
      RepeaterLight = 6,

      /// <summary>
      /// Repeater with mains supply
      /// </summary>
      RepeaterMains = 7,

      /// <summary>
      /// Gateway
      /// </summary>
      Gateway       = 8,

      /// <summary>
      /// CO detector
      /// </summary>
      CO            = 9,

      /// <summary>
      /// CO detector with extension
      /// </summary>
      COX           = 10,

      //=======================================
      // 11 to 14 reserved

      /// <summary>
      /// Melde/Sammelmodul
      /// </summary>
      Node          =  15,

      /// <summary>
      /// SRD-O
      /// </summary>
      SRD_O         =  16,

      /// <summary>
      /// HFM
      /// </summary>
      HFM           =  32,

      /// <summary>
      /// MCP
      /// </summary>
      MCP           =  48,

      /// <summary>
      /// Sounder
      /// </summary>
      Sounder       =  64,

      /// <summary>
      /// Flasher
      /// </summary>
      Flasher       =  80,

      /// <summary>
      /// Flasher + Sounder
      /// </summary>
      FlasherSounder =  96,

      /// <summary>
      /// SRD-T
      /// </summary>
      SRD_T         =  128,

      /// <summary>
      /// SRD-OT
      /// </summary>
      SRD_OT        =  144,

      /// <summary>
      /// Wird vom Treiber immer dann zurueckgegeben, wenn der jeweilige Komponententyp nicht implementiert ist.
      /// </summary>
      Other         =  0xF0
    }


    /// <summary>
    /// Bit values that can be combined; a single byte may carry several roles at once, and bits
    /// 0x10 to 0x80 have no name.
    /// </summary>
    [Flags]
    public enum ComponentFlags : byte {
      /// <summary>
      /// The panel itself.
      /// </summary>
      Central      = 0x01,
      /// <summary>
      /// A redundant Repeater
      /// </summary>
      Repeater     = 0x02,
      /// <summary>
      /// A redundant Slave where all of the classical behaviors
      /// as a slave, alarming, jumping onto the SSI string, etc,
      /// apply
      /// </summary>
      ActiveSlave  = 0x04,
      /// <summary>
      /// A nonredundant Slave where the Slave address is live and
      /// alarming, etc. with all of the external signalling equipment
      /// but it does not have an SSI string at this address.  The Slave
      /// wakes up only when it is dialed by the Central with this address, when
      /// the normal Slave jumps onto the SSI string at startup, or
      /// when the user puts it into contact with the external equipment
      /// with a certain function.
      /// </summary>
      SlotSlave    = 0x08
    };


    /// <summary>
    /// Any byte cast to Central other than 0 or 1 gives the Unknown name, not an exception.
    /// </summary>
    public static string GetLocalizedShortName(Central central)
    {
      switch (central)
      {
      // The maker names come from CentralShortName keys, which are separate from the
      // ComponentShortNameCentral keys used for device kinds.
      case Central.Detectomat: return Strings.CentralShortNameDetectomat;
      case Central.QuaraTro: return Strings.CentralShortNameQuaraTro;
      default: return Strings.CentralShortNameUnknown;
      }
    }


    /// <summary>
    /// Every device kind is shown with its QuaraTro-form name no matter which panel maker is
    /// involved.
    /// </summary>
    public static string GetLocalizedShortName(Components component)
    {
      switch (component)
      {
      // Kinds with no case of their own (OModule, Node, Flasher, FlasherSounder) and codes not in
      // the enum fall through to Unknown.
      case Components.None: return Strings.ComponentShortNameNone;
      case Components.IOModule: return Strings.ComponentShortNameIOModule;
      case Components.IModule: return Strings.ComponentShortNameIModule;
      case Components.Sounder: return Strings.ComponentShortNameSounder;
      case Components.Other: return Strings.ComponentShortNameOther;
      case Components.Central: return Strings.ComponentShortNameCentralQuaraTro;
      case Components.Repeater: return Strings.ComponentShortNameRepeaterQuaraTro;
      case Components.RepeaterLight: return Strings.ComponentShortNameRepeaterLight;
      case Components.SRD_O: return Strings.ComponentShortNameSRDOQuaraTro;
      case Components.HFM: return Strings.ComponentShortNameHFMQuaraTro;
      case Components.MCP: return Strings.ComponentShortNameMCPQuaraTro;
      case Components.SRD_T: return Strings.ComponentShortNameSRDTQuaraTro;
      case Components.SRD_OT: return Strings.ComponentShortNameSRDOTQuaraTro;
      default: return Strings.ComponentShortNameUnknown;
      }
    }


    /// <summary>
    /// True only for the three SRD kinds, that is the smoke, heat and combined smoke-and-heat
    /// detectors; every other code, including undefined ones, gives false.
    /// </summary>
    public static bool IsSRD(Components component)
    {
      switch (component)
      {
      case Components.SRD_O:
      case Components.SRD_T:
      case Components.SRD_OT:
        return true;
      default:
        return false;
      }
    }


    /// <summary>
    /// Builds a comma-separated list of full role names, always in the order Central, Repeater,
    /// ActiveSlave, SlotSlave, whatever the bit order in the value.
    /// </summary>
    public static string GetLocalizedName(ComponentFlags componentFlags)
    {
      // Undefined high bits are ignored, so a value of 0x30 gives the None text just as 0 does.
      var strings = new List<string>();
      // Each bit is tested alone, so a combined value such as 0x05 gives the Central name followed
      // by the hot-standby slave name.
      if (((byte)componentFlags & (byte)QuaraTro.SystemDefs.TELVENIA.TypeCodes.ComponentFlags.Central) > 0) strings.Add(Strings.ComponentFlagNameCentral);
      if (((byte)componentFlags & (byte)QuaraTro.SystemDefs.TELVENIA.TypeCodes.ComponentFlags.Repeater) > 0) strings.Add(Strings.ComponentFlagNameRepeater);
      if (((byte)componentFlags & (byte)QuaraTro.SystemDefs.TELVENIA.TypeCodes.ComponentFlags.ActiveSlave ) > 0) strings.Add(Strings.ComponentFlagNameActiveSlave);
      if (((byte)componentFlags & (byte)QuaraTro.SystemDefs.TELVENIA.TypeCodes.ComponentFlags.SlotSlave   ) > 0) strings.Add(Strings.ComponentFlagNameSlotSlave);
      // The separator is fixed and not localized; only the parts come from resources.
      if (strings.Count != 0) return String.Join(", ", strings.ToArray()); else return Strings.ComponentFlagsNone;
    }


    /// <summary>
    /// Same bit tests and order as GetLocalizedName but with the short resource names, so the two
    /// must be kept in step when a flag is added.
    /// </summary>
    public static string GetLocalizedShortName(ComponentFlags componentFlags)
    {
      var strings = new List<string>();
      if (((byte)componentFlags & (byte)QuaraTro.SystemDefs.TELVENIA.TypeCodes.ComponentFlags.Central) > 0) strings.Add(Strings.ComponentFlagShortNameCentral);
      if (((byte)componentFlags & (byte)QuaraTro.SystemDefs.TELVENIA.TypeCodes.ComponentFlags.Repeater) > 0) strings.Add(Strings.ComponentFlagShortNameRepeater);
      if (((byte)componentFlags & (byte)QuaraTro.SystemDefs.TELVENIA.TypeCodes.ComponentFlags.ActiveSlave ) > 0) strings.Add(Strings.ComponentFlagShortNameActiveSlave);
      if (((byte)componentFlags & (byte)QuaraTro.SystemDefs.TELVENIA.TypeCodes.ComponentFlags.SlotSlave   ) > 0) strings.Add(Strings.ComponentFlagShortNameSlotSlave);
      if (strings.Count != 0) return String.Join(", ", strings.ToArray()); else return Strings.ComponentFlagsNone;
    }
  }
}
