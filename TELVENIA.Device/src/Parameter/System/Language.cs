/*
 * Holds the interface language as a LanguageCode kept in the upper four bits of one device byte.
 * It offers German and English as choices, or German alone when the home edition flag is set. It
 * follows two other parameters: a change to LanguageNormMetaParam copies that byte's language
 * nibble into this value, and a change to HomeEditionFeatures that leaves it true resets this
 * value to its default. Both are looked up through AllParameters, or taken as fresh instances when
 * no parameter set is attached.
 */
using System;
using System.Threading;
using QuaraTro.Properties;
using TELVENIA.Device.Parameter.Attributes;
using TELVENIA.Device.Parameter.Converter;

namespace TELVENIA.Device.Parameter.System
{
    [Serializable]
    [Dependencies(typeof(LanguageNormMetaParam), typeof(HomeEditionFeatures))]
    [SyncPolicy(SyncPolicyAttribute.SyncPolicyEnum.None)]
    [Visibility(VisibilityAttribute.VisibilityEnum.HomeHidden)]
    public class Language : DeviceParameter
    {
        public enum LanguageCode : byte
        {
            German = 0x00,
            English = 0x01,
            French = 0x02,
            Italian = 0x03,
        }

        public Language()
        {
        }
        /// <summary>
        /// Maps a code to its localized display name; any value outside the four defined codes,
        /// such as 4 read from the device, yields the Unknown string.
        /// </summary>
        public static string GetLanguageCodeName(LanguageCode code)
        {
            switch (code)
            {
                case LanguageCode.German:
                    return Strings.LanguageNameGerman;
                case LanguageCode.English:
                    return Strings.LanguageNameEnglish;
                case LanguageCode.French:
                    return Strings.LanguageNameFrench;
                case LanguageCode.Italian:
                    return Strings.LanguageNameItalian;
                default:
                    return Strings.Unknown;
            }
        }
        public override string Name
        {
            get { return Strings.ParameterLanguageName; }
        }
        public override string Description
        {
            get { return Strings.ParameterLanguageDescription; }
        }
        public override string Category
        {
            get { return Strings.ParameterCategorySystem; }
        }
        public override PropertyChoice[] Choices
        {
            get
            {
                if( HomeEdition.CastedValue)
                    return new[]
                    {
                        new PropertyChoice(Strings.LanguageNameGerman, LanguageCode.German),
                    };
                return new[]
                {
                    new PropertyChoice(Strings.LanguageNameGerman, LanguageCode.German),
                    new PropertyChoice(Strings.LanguageNameEnglish, LanguageCode.English),
                };
            }
        }
        public override Type Converter
        {
            get { return typeof (LanguageConverter); }
        }

        public override void OnPropertyChanged(PropertySpec prop)
        {
            if(prop is LanguageNormMetaParam)
            {
                // The meta parameter's language is checked first. If CheckValue or ForceSetValue
                // throws, the catch falls back to DefaultValue instead of letting the exception
                // escape the change notification.
                var language = LanguageNormMeta.Language;
                try
                {
                    CheckValue(language);
                    ForceSetValue(language);
                }
                catch
                {
                    Value = DefaultValue;
                }
            }
            if (prop is HomeEditionFeatures)
            {
                // Only a change that leaves the flag true triggers the reset; turning the flag off
                // keeps the current language.
                if(HomeEdition.CastedValue)
                    ResetToDefault();
            }
        }

        public override Object DefaultValue
        {
            get
            {
                // The culture name must start with "de-", so "de-CH" gives German, while the
                // neutral "de" and any other culture, such as "fr-FR", give English.
                return Thread.CurrentThread.CurrentCulture.Name.StartsWith("de-")
                    ? LanguageCode.German
                    : LanguageCode.English;
            }
        }
        public LanguageCode CodeValue
        {
            get { return (LanguageCode) Value; }
            set { Value = value; }
        }
        public string CodeName
        {
            get { return GetLanguageCodeName(CodeValue); }
        }
        public override byte[] DeviceValue
        {
            get
            {
                // The code sits in the upper nibble and the lower nibble is zero: English (1)
                // becomes 0x10.
                return new[]
                {
                    (byte) (((byte) CodeValue << 4) & 0xF0)
                };
            }
            set
            {
                if (value.Length != 1)
                    throw new ArgumentException("Needs to be 8 bit", Name);

                // Only the upper nibble is read, so 0x13 yields English and the low bits are
                // discarded.
                CodeValue = (LanguageCode) ((value[0] & 0xF0) >> 4);
            }
        }

        public HomeEditionFeatures HomeEdition
        {
            get
            {
                // Without a parameter set, a new unattached instance is returned, so reads use its
                // own value rather than a shared one.
                return AllParameters != null
                    ? AllParameters.GetParameter<HomeEditionFeatures>()
                    : new HomeEditionFeatures();
            }
        }
        public LanguageNormMetaParam LanguageNormMeta
        {
            get
            {
                return AllParameters != null
                    ? AllParameters.GetParameter<LanguageNormMetaParam>()
                    : new LanguageNormMetaParam();
            }
        }
    }
}
