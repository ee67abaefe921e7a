using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace Tests
{
    public class GuiResourcesTests
    {
        static readonly Assembly Gui = typeof(TELVENIA.GUI.Properties.Resources).Assembly;

        // The names the forms' ComponentResourceManager asks for: the forms' full type names.
        [Theory]
        [InlineData("TELVENIA.GUI.Forms.MainForm")]
        [InlineData("TELVENIA.GUI.Forms.AnalyzerForm")]
        [InlineData("TELVENIA.GUI.Forms.CallIOModuleForm")]
        [InlineData("TELVENIA.GUI.Forms.ChannelGroupScanForm")]
        [InlineData("TELVENIA.GUI.Forms.CommunicationCheckForm")]
        [InlineData("TELVENIA.GUI.Forms.ComponentReplacementForm")]
        [InlineData("TELVENIA.GUI.Forms.ConfigureIORelayForm")]
        [InlineData("TELVENIA.GUI.Forms.DebugForm")]
        [InlineData("TELVENIA.GUI.Forms.EventLogImportQueryDialog")]
        [InlineData("TELVENIA.GUI.Forms.OperationJournalForm")]
        [InlineData("TELVENIA.GUI.Forms.ParameterForm")]
        [InlineData("TELVENIA.GUI.Forms.PINEntry")]
        [InlineData("TELVENIA.GUI.Forms.PingPongForm")]
        [InlineData("TELVENIA.GUI.Forms.PrintPreviewForm")]
        [InlineData("TELVENIA.GUI.Forms.ProjectComparisonForm")]
        [InlineData("TELVENIA.GUI.Forms.ProjectReconstructionForm")]
        [InlineData("TELVENIA.GUI.Forms.SensorBuzzerConfigForm")]
        [InlineData("TELVENIA.GUI.Forms.SignalTable")]
        [InlineData("TELVENIA.GUI.Forms.SRDConfigForm")]
        [InlineData("TELVENIA.GUI.Forms.SystemStatsForm")]
        [InlineData("TELVENIA.GUI.Forms.SystemTimeForm")]
        [InlineData("TELVENIA.GUI.Forms.VirtualZoneForm")]
        [InlineData("TELVENIA.GUI.Forms.WCSSignalHistoryForm")]
        [InlineData("TELVENIA.GUI.Controls.AnalyzerParentControl")]
        [InlineData("TELVENIA.GUI.Controls.IOMRelayControl")]
        public void FormResourcesAreEmbeddedAndReadBack(string formName)
        {
            Assert.Contains(formName + ".resources", Gui.GetManifestResourceNames());

            // Every entry is read, so a typed value (Point, Size, enums, lists) that cannot be
            // turned back into its type fails here instead of in the form's constructor.
            var set = new ResourceManager(formName, Gui).GetResourceSet(CultureInfo.InvariantCulture, true, false);
            int count = set.Cast<DictionaryEntry>().Count(e => e.Value != null);
            Assert.True(count > 0);
        }

        [Fact]
        public void ImagesAndTextsLoad()
        {
            foreach (var p in typeof(TELVENIA.GUI.Properties.Resources).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                         .Where(p => p.PropertyType == typeof(Bitmap) || p.PropertyType == typeof(Icon)))
                Assert.True(p.GetValue(null) != null, p.Name);

            foreach (var p in typeof(TELVENIA.GUI.Strings).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                         .Where(p => p.PropertyType == typeof(string)))
                Assert.True(p.GetValue(null) != null, p.Name);
        }
    }
}
