namespace QuaraTro.Connection {
    /// <summary>
    ///   The list icons of the connection kinds ("u": the device is not present).
    /// </summary>
    internal class ConnectionIcons {

        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("QuaraTro.Connection.ConnectionIcons", typeof(ConnectionIcons).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap USB {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("USB")));
            }
        }

        internal static global::System.Drawing.Bitmap USBu {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("USBu")));
            }
        }

        internal static global::System.Drawing.Bitmap COM {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("COM")));
            }
        }

        internal static global::System.Drawing.Bitmap COMu {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("COMu")));
            }
        }

        internal static global::System.Drawing.Bitmap TCP {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("TCP")));
            }
        }

        internal static global::System.Drawing.Bitmap TCPs {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("TCPs")));
            }
        }

        internal static global::System.Drawing.Bitmap WCS {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("WCS")));
            }
        }

        internal static global::System.Drawing.Bitmap AES {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("AES")));
            }
        }
    }
}
