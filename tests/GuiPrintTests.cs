using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuaraTro.Activation;
using QuaraTro.Connection;
using QuaraTro.Product;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.Data;
using TELVENIA.Device;
using TELVENIA.Device.Types;
using TELVENIA.GUI;
using TELVENIA.GUI.Forms;
using Xunit;
using Component = TELVENIA.Device.Component;

namespace Tests
{
    /// <summary>
    /// The main window as Program.Main shows it after the licence check (the product set, a Full
    /// demo as the activation, a Data.Manager for its central), with a small project: the central,
    /// a repeater and two detectors below it. Dialogs the jobs open are answered by a timer.
    /// </summary>
    internal sealed class MainWindow : IDisposable
    {
        public readonly MainForm Form;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "guiwin-" + Guid.NewGuid().ToString("N"));

        public MainWindow()
        {
            Directory.CreateDirectory(Dir);
            var product = new AssTELVENIA();
            Global.Set(product);
            Program.ActivationInfo = new Information(product, product.FullEdition, Program.ActivationVersionCurrent, false);
            Program.DataManager = new Manager((TypeCodes.Central)product.FullEdition.CustomAttributes["default_device_type"], product.FullName, product.FileExtension);
            Form = new MainForm();
            Answer(Form.Show, f => f is SetupForm);

            var repeater = (IParent)Add(129, "Hall", TypeCodes.Components.Repeater, Program.DataManager.Device.CentralParent);
            Add(1, "Kitchen", TypeCodes.Components.SRD_OT, repeater);
            Add(2, "Cellar", TypeCodes.Components.SRD_OT, repeater);
            Application.DoEvents();
        }

        public void Dispose()
        {
            Program.DataManager.SetDirty(false);
            Form.Close();
            Form.Dispose();
            Directory.Delete(Dir, true);
        }

        static Component Add(uint id, string name, TypeCodes.Components type, IParent parent)
        {
            var device = Program.DataManager.Device;
            var data = new ComponentData
            {
                Config = (ushort)0,
                AlarmGroups = AGroups.All,
                AlarmGroupsCentral = AGroups.All,
                TypeCode = new TELVENIA.Device.Types.TypeCode(type, 0),
                PhysicalId = 7000 + id,
                Zone = (byte)device.PhysicalZones[0].Id,
                Priority = (ushort)0,
            };
            var c = Component.Create(device, data, id, name, "", "", parent);
            device.Components.Add(c);
            return c;
        }

        public T Find<T>(string name) where T : class
        {
            object found = Form.Controls.Find(name, true).SingleOrDefault();
            found = found ?? Form.MainMenuStrip.Items.Find(name, true).SingleOrDefault();
            found = found ?? Form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
            return (T)found;
        }

        /// <summary>
        /// Runs the action while a timer closes the dialogs it opens, each after handing it to the
        /// next step (a step returns false for a dialog it does not expect). Fails when a step is
        /// left unused or a dialog came that no step took; after 20 s the dialogs are closed, so a
        /// broken job fails instead of hanging.
        /// </summary>
        public static void Answer(Action action, params Func<Form, bool>[] steps)
        {
            var queue = new Queue<Func<Form, bool>>(steps);
            var unexpected = new List<string>();
            var closed = new HashSet<Form>();
            var timer = new Timer { Interval = 50 };
            int ticks = 0;
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && !closed.Contains(f));
                // Without a printer, Mono's print preview says so in a message box when it paints.
                if (dialog != null && dialog.GetType().Name == "MessageBoxForm" && Application.OpenForms.OfType<PrintPreviewForm>().Any())
                {
                    dialog.Close();
                    return;
                }
                if (dialog != null && (queue.Count == 0 || !queue.Peek()(dialog)))
                    unexpected.Add(dialog.GetType().Name + ": " + dialog.Text);
                else if (dialog != null)
                    queue.Dequeue();
                if (dialog != null)
                    closed.Add(dialog);
                dialog?.Close();
                if (++ticks == 400)
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        f.Close();
            };
            timer.Start();
            try
            {
                action();
                Application.DoEvents();
            }
            finally
            {
                timer.Dispose();
            }
            Assert.Empty(unexpected);
            Assert.Empty(queue);
        }

        /// <summary>The file dialog: types the file name and accepts it.</summary>
        public static Func<Form, bool> FileName(string path)
        {
            return f =>
            {
                var name = f.Controls.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                if (name == null || !(f.AcceptButton is Button))
                    return false;
                name.Text = path;
                ((Button)f.AcceptButton).PerformClick();
                return true;
            };
        }
    }

    /// <summary>
    /// The File ▸ Print jobs: each opens the print preview of its pages. Without a printer the
    /// preview cannot draw them, so the test renders the pages of the preview's document to
    /// bitmaps, as a printer would get them.
    /// </summary>
    public class GuiPrintTests : IDisposable
    {
        readonly MainWindow _window = new MainWindow();

        public void Dispose()
        {
            _window.Dispose();
        }

        static IEnumerable<Control> AllControls(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(AllControls(k)));
        }

        /// <summary>The pages of the print preview's document, at 100 dpi on A4.</summary>
        static List<Bitmap> Render(Form preview)
        {
            var document = AllControls(preview).OfType<PrintPreviewControl>().Single().Document;
            var onPrintPage = typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Instance);
            var pages = new List<Bitmap>();
            PrintPageEventArgs args;
            do
            {
                var page = new Bitmap(827, 1169);
                using (var g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    args = new PrintPageEventArgs(g, new Rectangle(80, 80, 667, 1009), new Rectangle(0, 0, 827, 1169), null);
                    onPrintPage.Invoke(document, new object[] { args });
                }
                pages.Add(page);
            } while (args.HasMorePages && pages.Count < 100);
            return pages;
        }

        /// <summary>The dark pixels of a page, one in every 4 x 4.</summary>
        static int Ink(Bitmap page)
        {
            int ink = 0;
            for (int x = 0; x < page.Width; x += 4)
                for (int y = 0; y < page.Height; y += 4)
                    if (page.GetPixel(x, y).GetBrightness() < 0.5)
                        ink++;
            return ink;
        }

        /// <summary>Clicks the item and renders the pages of the print preview it opens.</summary>
        List<Bitmap> Print(string item)
        {
            List<Bitmap> pages = null;
            decimal shown = 0;
            MainWindow.Answer(_window.Find<ToolStripMenuItem>(item).PerformClick, f =>
            {
                var preview = f as PrintPreviewForm;
                if (preview == null)
                    return false;
                shown = AllControls(preview).OfType<NumericUpDown>().Single().Maximum;
                pages = Render(preview);
                return true;
            });
            Assert.Equal(shown, pages.Count);
            Assert.All(pages, p => Assert.True(Ink(p) > 100));
            return pages;
        }

        static bool Same(Bitmap a, Bitmap b)
        {
            for (int x = 0; x < a.Width; x += 2)
                for (int y = 0; y < a.Height; y += 2)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        return false;
            return true;
        }

        [Fact]
        public void CompletePrintsOverviewTopologyProjectDataAndConfiguration()
        {
            var sections = new[] { "overviewToolStripMenuItem", "topologyToolStripMenuItem", "projectDataPrintToolStripMenuItem", "configurationPrintToolStripMenuItem" }
                .SelectMany(Print).ToList();

            var complete = Print("completeToolStripMenuItem");

            Assert.Equal(sections.Count, complete.Count);
            Assert.All(complete.Zip(sections, Same), Assert.True);
        }

        [Fact]
        public void ListWithStatusAddsTheStatusOfEachComponentThatHasOne()
        {
            var overview = Print("overviewToolStripMenuItem");
            Assert.True(Same(overview[0], Print("listOfParticipantsWithStatusToolStripMenuItem")[0]));

            Program.DataManager.Device.Components.Single(c => c.Name == "Cellar").ComponentStatus.Flags = ComponentStatus.ComponentStatusFlags.FaultSabotage;
            var withStatus = Print("listOfParticipantsWithStatusToolStripMenuItem");

            Assert.False(Same(overview[0], withStatus[0]));
            Assert.True(Same(overview[0], Print("overviewToolStripMenuItem")[0]));
        }

        [Fact]
        public void TopologyIsExportedAsAnImageAboveItsLegend()
        {
            string path = Path.Combine(_window.Dir, "topology.png");

            MainWindow.Answer(_window.Find<ToolStripMenuItem>("exportTopologyAsImageToolStripMenuItem").PerformClick, MainWindow.FileName(path));

            using (var image = new Bitmap(path))
            {
                var legend = new TopologyPrinter().printLegend(true);
                Assert.True(image.Height > legend.Height + 5);
                Assert.True(Ink(image.Clone(new Rectangle(0, 0, image.Width, image.Height - legend.Height - 5), image.PixelFormat)) > 10);
                Assert.True(Ink(image.Clone(new Rectangle(0, image.Height - legend.Height, legend.Width, legend.Height), image.PixelFormat)) > 10);
            }
        }
    }
}
