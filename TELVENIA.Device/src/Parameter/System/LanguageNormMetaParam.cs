/*
 * Packs two codes into one device byte: the Norm code in the lower four bits and the Language code
 * in the upper four. When the Norm or Language parameter changes, its code is copied into the
 * matching nibble before the base handler runs. Language in turn reads its nibble back from here
 * when this byte changes.
 */
using System;
using System.ComponentModel;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;

namespace TELVENIA.Device.Parameter.System
{
    [ParameterId(24)]
    [Serializable]
    [Visibility(VisibilityAttribute.VisibilityEnum.Never)]
    [NoReset]
    [ReadOnly(true)]
    public class LanguageNormMetaParam : DeviceParameter
    {
        public LanguageNormMetaParam()
        {
        }
        public override string Name
        {
            get { return string.Format("{0}/{1} Meta", Strings.ParameterLanguageName, Strings.ParameterNormName); }
        }
        public override string Description
        {
            get { return String.Empty; }
        }
        public override string Category
        {
            get { return Strings.ParameterCategorySystem; }
        }
        public override string InfoText
        {
            get { return "???"; }
        }
        public override void OnPropertyChanged(PropertySpec prop)
        {
            if(prop is Norm)
                Norm = NormParam.CodeValue;
            
            else if(prop is Language)
                Language = LanguageParam.CodeValue;
            base.OnPropertyChanged(prop);
        }

        public override Object DefaultValue
        {
            get
            {
                var norm = new Norm();
                var language = new Language();
                // Both defaults come from fresh Norm and Language instances, so the language half
                // follows the current culture. The upper nibble is 0x00 under a culture starting
                // with "de-" and 0x10 otherwise, and the norm default fills the low nibble.
                var normVal = ( ((Int32)((Norm.NormCode) norm.DefaultValue)) & 0x0F);
                var langVal = (((Int32)((Language.LanguageCode)language.DefaultValue)) << 4) & 0xF0;
                return (byte)(normVal | langVal);
            }
        }
        public override byte[] DeviceValue
        {
            get
            {
                return new[] { CastedValue };
            }
            set
            {
                // A value of any other length is ignored, and the stored byte stays as it was.
                if (value.Length != 1)
                    return;
                Value = value[0];
            }
        }
        public byte CastedValue
        {
            get { return (byte) Value; }
            set { Value = value; }
        }
        public Language.LanguageCode Language
        {
            get { return (Language.LanguageCode)((CastedValue & 0xF0) >> 4); }
            // Keeps the norm nibble and replaces the upper four bits: starting from 0x03, setting
            // English (1) gives 0x03 | 0x10 = 0x13.
            private set { CastedValue = (byte) ((CastedValue & 0x0F) | (((byte)value << 4) & 0xF0)); }
        }
        public Norm.NormCode Norm
        {
            get { return (Norm.NormCode)(CastedValue  & 0x0F); }
            // Keeps the language nibble and replaces the lower four bits with the code masked to
            // 0x0F.
            private set { CastedValue = (byte) ((CastedValue & 0xF0) | (((byte)value) & 0x0F));}
        }

        Norm NormParam
        {
            get
            {
                // Without a parameter set, a fresh Norm set to NormCode.None is used.
                return AllParameters != null
                    ? AllParameters.GetParameter<Norm>()
                    : new Norm {CodeValue = TELVENIA.Device.Parameter.System.Norm.NormCode.None};
            }
        }
        Language LanguageParam
        {
            get
            {
                return AllParameters != null
                    ? AllParameters.GetParameter<Language>()
                    : new Language();
            }
        }
    }
}
