/*
 * Two attributes that look up a description and a display name in the Strings resource table each
 * time they are read, not at construction, using the resource key passed to the constructor.
 */
using System.ComponentModel;

namespace TELVENIA.Device.Parameter.Attributes {
    public class LocalizedDescriptionAttribute : DescriptionAttribute {
        readonly string _resName;

        public LocalizedDescriptionAttribute(string resName) {
            _resName = resName;
        }

        public override string Description {
            get {
                // GetString returns null when no resource has this key.
                return Strings.ResourceManager.GetString(_resName);
            }
        }
    }

    public class LocalizedDisplayNameAttribute : DisplayNameAttribute {
        readonly string _resName;

        public LocalizedDisplayNameAttribute(string resName) {
            _resName = resName;
        }

        public override string DisplayName {
            get {
                return Strings.ResourceManager.GetString(_resName);
            }
        }
    }
}
