// The generated resource class of the program's images (TELVENIA.GUI.Properties.Resources). The .resx
// and this class were missing from the first commit; every image is a blank placeholder
// (Resources/Blank.png, Resources/Blank.ico).
namespace TELVENIA.GUI.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TELVENIA.GUI.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Bitmap AlarmClock1 {
            get {
                object obj = ResourceManager.GetObject("AlarmClock1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AlarmClock2 {
            get {
                object obj = ResourceManager.GetObject("AlarmClock2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AlarmClock3 {
            get {
                object obj = ResourceManager.GetObject("AlarmClock3", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AlarmClockHammer1 {
            get {
                object obj = ResourceManager.GetObject("AlarmClockHammer1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AlarmClockHammer2 {
            get {
                object obj = ResourceManager.GetObject("AlarmClockHammer2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AlarmClockHammer3 {
            get {
                object obj = ResourceManager.GetObject("AlarmClockHammer3", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AlarmClockHammer4 {
            get {
                object obj = ResourceManager.GetObject("AlarmClockHammer4", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap BatBase {
            get {
                object obj = ResourceManager.GetObject("BatBase", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap BatNoValue {
            get {
                object obj = ResourceManager.GetObject("BatNoValue", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap BatTickGreen {
            get {
                object obj = ResourceManager.GetObject("BatTickGreen", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap BatTickYellow {
            get {
                object obj = ResourceManager.GetObject("BatTickYellow", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap BuzzerOff {
            get {
                object obj = ResourceManager.GetObject("BuzzerOff", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap BuzzerOn {
            get {
                object obj = ResourceManager.GetObject("BuzzerOn", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon CentralIcon {
            get {
                object obj = ResourceManager.GetObject("CentralIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Connect {
            get {
                object obj = ResourceManager.GetObject("Connect", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Debug {
            get {
                object obj = ResourceManager.GetObject("Debug", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap DiskBlue {
            get {
                object obj = ResourceManager.GetObject("DiskBlue", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap EventLogDirectionReceived {
            get {
                object obj = ResourceManager.GetObject("EventLogDirectionReceived", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap EventLogDirectionSent {
            get {
                object obj = ResourceManager.GetObject("EventLogDirectionSent", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap EventLogDirectionStatus {
            get {
                object obj = ResourceManager.GetObject("EventLogDirectionStatus", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Exit {
            get {
                object obj = ResourceManager.GetObject("Exit", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap FileOpen {
            get {
                object obj = ResourceManager.GetObject("FileOpen", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Help {
            get {
                object obj = ResourceManager.GetObject("Help", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap IconResetCentral {
            get {
                object obj = ResourceManager.GetObject("IconResetCentral", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap LedGreen {
            get {
                object obj = ResourceManager.GetObject("LedGreen", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap LedRed {
            get {
                object obj = ResourceManager.GetObject("LedRed", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap LedStartRunning0 {
            get {
                object obj = ResourceManager.GetObject("LedStartRunning0", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap LedStartRunning33 {
            get {
                object obj = ResourceManager.GetObject("LedStartRunning33", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap LedStartRunning66 {
            get {
                object obj = ResourceManager.GetObject("LedStartRunning66", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap LedYellow {
            get {
                object obj = ResourceManager.GetObject("LedYellow", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap MaintenanceOff {
            get {
                object obj = ResourceManager.GetObject("MaintenanceOff", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap MaintenanceOn {
            get {
                object obj = ResourceManager.GetObject("MaintenanceOn", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Measure1 {
            get {
                object obj = ResourceManager.GetObject("Measure1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Measure2 {
            get {
                object obj = ResourceManager.GetObject("Measure2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Measure3 {
            get {
                object obj = ResourceManager.GetObject("Measure3", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Measure4 {
            get {
                object obj = ResourceManager.GetObject("Measure4", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap miniLEDoff {
            get {
                object obj = ResourceManager.GetObject("miniLEDoff", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap miniLEDon {
            get {
                object obj = ResourceManager.GetObject("miniLEDon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap New {
            get {
                object obj = ResourceManager.GetObject("New", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon PointIconHFM {
            get {
                object obj = ResourceManager.GetObject("PointIconHFM", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon PointIconHFM_Hausalarm {
            get {
                object obj = ResourceManager.GetObject("PointIconHFM_Hausalarm", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon PointIconIOModule {
            get {
                object obj = ResourceManager.GetObject("PointIconIOModule", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon PointIconMCP {
            get {
                object obj = ResourceManager.GetObject("PointIconMCP", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon PointIconRepeater {
            get {
                object obj = ResourceManager.GetObject("PointIconRepeater", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon PointIconRepeaterLight {
            get {
                object obj = ResourceManager.GetObject("PointIconRepeaterLight", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon PointIconSounder {
            get {
                object obj = ResourceManager.GetObject("PointIconSounder", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon PointIconSRD4000 {
            get {
                object obj = ResourceManager.GetObject("PointIconSRD4000", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Print {
            get {
                object obj = ResourceManager.GetObject("Print", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap printZoom1to1 {
            get {
                object obj = ResourceManager.GetObject("printZoom1to1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap printZoomFitH {
            get {
                object obj = ResourceManager.GetObject("printZoomFitH", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap PrintZoomFitV {
            get {
                object obj = ResourceManager.GetObject("PrintZoomFitV", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap printZoomIn {
            get {
                object obj = ResourceManager.GetObject("printZoomIn", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap printZoomOut {
            get {
                object obj = ResourceManager.GetObject("printZoomOut", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon QMark {
            get {
                object obj = ResourceManager.GetObject("QMark", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap RadioNetwork {
            get {
                object obj = ResourceManager.GetObject("RadioNetwork", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Register {
            get {
                object obj = ResourceManager.GetObject("Register", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Save1 {
            get {
                object obj = ResourceManager.GetObject("Save1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Save2 {
            get {
                object obj = ResourceManager.GetObject("Save2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Save3 {
            get {
                object obj = ResourceManager.GetObject("Save3", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Save4 {
            get {
                object obj = ResourceManager.GetObject("Save4", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SignalIconHigh {
            get {
                object obj = ResourceManager.GetObject("SignalIconHigh", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SignalIconLow {
            get {
                object obj = ResourceManager.GetObject("SignalIconLow", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SignalIconMid {
            get {
                object obj = ResourceManager.GetObject("SignalIconMid", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SignalIconNone {
            get {
                object obj = ResourceManager.GetObject("SignalIconNone", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SignalSmallRectHigh {
            get {
                object obj = ResourceManager.GetObject("SignalSmallRectHigh", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SignalSmallRectLow {
            get {
                object obj = ResourceManager.GetObject("SignalSmallRectLow", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SignalSmallRectMid {
            get {
                object obj = ResourceManager.GetObject("SignalSmallRectMid", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SignalSmallRectNone {
            get {
                object obj = ResourceManager.GetObject("SignalSmallRectNone", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Wait1 {
            get {
                object obj = ResourceManager.GetObject("Wait1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Wait2 {
            get {
                object obj = ResourceManager.GetObject("Wait2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Wait3 {
            get {
                object obj = ResourceManager.GetObject("Wait3", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Wait4 {
            get {
                object obj = ResourceManager.GetObject("Wait4", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Wait5 {
            get {
                object obj = ResourceManager.GetObject("Wait5", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap Wait6 {
            get {
                object obj = ResourceManager.GetObject("Wait6", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
