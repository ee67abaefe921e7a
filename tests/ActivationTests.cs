/*
 * Tests the registration, computer and activation keys, the demo period kept in the registry, the
 * feature set chosen by licence and mode, and the activation, admin login and temporary activation
 * forms. The constructor runs before each test, so each one first sets the global product and then
 * clears that product's registry records. Field reads a form's private controls by reflection so
 * the tests can type into them and check buttons and error texts. WriteDemoRecord writes a demo
 * record by hand so that ended, corrupt and turned-back states can be set up without waiting. The
 * TOTP tests wait out the last seconds of a time step so that the code they compute is still
 * current when the form checks it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using QuaraTro.Activation;
using QuaraTro.Product;
using QuaraTro.SystemDefs.TELVENIA;
using TELVENIA.GUI;
using Xunit;
using Strings = QuaraTro.Activation.Strings;

namespace Tests
{
    /// <summary>
    /// Activation, demo and the login dialogs. The registry (Mono keeps it under $HOME/.mono) is
    /// the throw-away one of tests/run; each test starts without activation or demo records.
    /// </summary>
    public class ActivationTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own product object;
        /// the constructor hands it to Global before any key or form reads the product.
        /// </summary>
        private readonly IProduct product = new AssTELVENIA();

        public ActivationTests()
        {
            Global.Set(product);
            // With false as the second argument, a missing subtree throws nothing, so a first run
            // on an empty registry works the same as later runs.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\" + product.OEM.Name, false);
        }

        /// <summary>
        /// GetField returns null for a name that is not a private instance field of that exact
        /// type, and the cast then fails with NullReferenceException, so a renamed control breaks
        /// the test here.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        /// <summary>
        /// Each call builds a new Information and Demo, so a second call stands for the program
        /// started again and reading the stored record anew.
        /// </summary>
        private Demo NewDemo(IEdition edition)
        {
            return new Information(product, edition, ActivationVersion.Win7, false).Demo;
        }

        /// <summary>
        /// Writes pass, pin, puk and key under the edition's Demo key; a non-null key argument
        /// stores that value in place of the record's own key, which is how the corrupt-record test
        /// spoils a record.
        /// </summary>
        private void WriteDemoRecord(IEdition edition, Demo.DemoInfo info, string key = null)
        {
            using (var rk = Registry.CurrentUser.CreateSubKey(string.Format("Software\\{0}\\AssistantTELVENIA\\Demo\\{1}", product.OEM.Name, edition.Name)))
            {
                rk.SetValue("pass", info.getPass());
                rk.SetValue("pin", info.getPin());
                rk.SetValue("puk", info.getPuk());
                rk.SetValue("key", key ?? info.getKey());
            }
        }

        /// <summary>
        /// Keys take hex digits in either case, with or without dashes, and print upper case in
        /// dashed groups. A registration key's first group must name this product: 0001 does, 0002
        /// gives the wrong-product error. A short group, a missing group, a non-hex digit and an
        /// A001 first group are all refused as malformed instead. A computer key is 6 groups of 4
        /// digits (12 bytes), so 11 bytes are refused. An activation key is 7 groups of 8 digits
        /// (28 bytes): dropping its first group, adding a byte (29) or giving 27 bytes all fail.
        /// </summary>
        [Fact]
        public void KeysParseFormatAndFollowTheirValidityRules()
        {
            var rk = new RegistrationKey("0001-0123-4567-89ab-CDEF");
            Assert.Same(product, rk.Product);
            Assert.Equal("0001-0123-4567-89AB-CDEF", rk.ToString());
            Assert.Equal("0001-0123-4567-89AB-CDEF", new RegistrationKey("00010123456789ABCDEF").ToString());
            Assert.Equal(Strings.ErrorRegistrationKeyWrongProduct, Assert.Throws<ArgumentException>(() => new RegistrationKey("0002-0123-4567-89AB-CDEF")).Message);
            foreach (var bad in new[] { "001-0123-4567-89AB-CDEF", "0001-0123-4567-89AB", "0001-0123-4567-89AB-CDEG", "A001-0123-4567-89AB-CDEF" })
            {
                Assert.False(RegistrationKey.IsValid(bad));
                Assert.Equal(Strings.InvalidRegistrationKeyString, Assert.Throws<ArgumentException>(() => new RegistrationKey(bad)).Message);
            }

            var ck = new ComputerKey("da39-A3EE-5E6B-4B0D-3255-BFEF");
            Assert.Equal("DA39-A3EE-5E6B-4B0D-3255-BFEF", ck.ToString());
            Assert.True(ck.Equals(new ComputerKey("DA39A3EE5E6B4B0D3255BFEF")));
            Assert.False(ComputerKey.IsValid("DA39-A3EE-5E6B-4B0D-3255"));
            Assert.Throws<ArgumentException>(() => new ComputerKey(new byte[11]));

            const string ak = "00112233-44556677-8899AABB-CCDDEEFF-00112233-44556677-8899AABB";
            Assert.Equal(ak, new ActivationKey(ak.Replace("-", string.Empty).ToLowerInvariant()).ToString());
            Assert.False(ActivationKey.IsValid(ak.Substring(9)));
            Assert.Equal(Strings.InvalidActivationKeyString, Assert.Throws<ArgumentException>(() => new ActivationKey(ak + "00")).Message);
            Assert.Throws<ArgumentException>(() => new ActivationKey(new byte[27]));
        }

        [Fact]
        public void VerifyRefusesKeysThatWereNeverSigned()
        {
            var data = new ActivationData(new RegistrationKey(product, new byte[8]), new ComputerKey(ActivationVersion.Win7), product.FullEdition, ActivationVersion.Win7);
            Assert.False(new ActivationKey(new byte[28]).Verify(data));
            // The fixed seed makes every run try the same 200 keys, so a failure can be repeated.
            var random = new Random(1);
            for (int i = 0; i < 200; i++)
            {
                var key = new byte[28];
                random.NextBytes(key);
                Assert.False(new ActivationKey(key).Verify(data));
            }

            var info = new Information(new RegistrationKey(product, new byte[8]), new ComputerKey(ActivationVersion.Win7),
                new ActivationKey(new byte[28]), product.FullEdition, "name", "company", ActivationVersion.Win7);
            // KeysMatch checks the same signature as Verify, so an unsigned key makes a full
            // Information report a mismatch too.
            Assert.False(info.KeysMatch);
        }

        /// <summary>
        /// A new demo lasts 30 days. The 20 ms pause puts the reload's clock after the start.
        /// StartDemo on a running demo returns true again. The record is kept per edition, so Full
        /// has no demo after Home starts one, and Light cannot start a demo at all.
        /// </summary>
        [Fact]
        public void DemoStartsAndIsFoundAgainAfterReload()
        {
            var demo = NewDemo(product.HomeEdition);
            Assert.False(demo.DemoStarted);
            Assert.True(demo.StartDemo());
            Assert.True(demo.Active);
            Assert.Equal(30, demo.DaysLeft);

            Thread.Sleep(20);
            var reloaded = NewDemo(product.HomeEdition);
            Assert.True(reloaded.DemoStarted);
            Assert.False(reloaded.IsDemoExpired());
            Assert.True(reloaded.CheckDemoStatus());
            Assert.True(reloaded.StartDemo());
            Assert.False(NewDemo(product.FullEdition).DemoStarted);
            Assert.False(NewDemo(product.LightEdition).StartDemo());
        }

        /// <summary>
        /// DemoInfo takes start, end, last check and edition, in that order, as the test's own
        /// comments show.
        /// </summary>
        [Fact]
        public void DemoExpiresByDate()
        {
            var now = DateTime.Now;
            // Its end date has passed.
            WriteDemoRecord(product.HomeEdition, new Demo.DemoInfo(now.AddDays(-40), now.AddDays(-10), now.AddDays(-11), product.HomeEdition));
            var ended = NewDemo(product.HomeEdition);
            Assert.True(ended.IsDemoExpired());
            Assert.False(ended.StartDemo());
            // DaysLeft bottoms out at 0 here even though the end lies 10 days back.
            Assert.Equal(0, ended.DaysLeft);

            // Its length has passed, though the stored end date has not.
            WriteDemoRecord(product.FullEdition, new Demo.DemoInfo(now.AddDays(-31), now.AddHours(1), now.AddDays(-1), product.FullEdition));
            var used = NewDemo(product.FullEdition);
            Assert.True(used.DemoStarted);
            Assert.True(used.IsDemoExpired());
            Assert.False(used.StartDemo());
        }

        [Fact]
        public void CorruptOrTurnedBackDemoRecordEndsTheDemoForGood()
        {
            var now = DateTime.Now;
            var record = new Demo.DemoInfo(now.AddDays(-1), now.AddDays(29), now.AddHours(-1), product.HomeEdition);
            // Storing the pin in place of the key spoils the record, so the demo is refused even
            // though its dates lie inside the period.
            WriteDemoRecord(product.HomeEdition, record, record.getPin());
            Assert.False(NewDemo(product.HomeEdition).StartDemo());
            // A new Demo still reports expired, so a refused record does not become startable on
            // the next load.
            Assert.True(NewDemo(product.HomeEdition).IsDemoExpired());

            // The last check lies in the future: the clock was turned back.
            WriteDemoRecord(product.FullEdition, new Demo.DemoInfo(now.AddDays(-1), now.AddDays(29), now.AddDays(1), product.FullEdition));
            Assert.False(NewDemo(product.FullEdition).StartDemo());
            Assert.True(NewDemo(product.FullEdition).IsDemoExpired());
        }

        /// <summary>
        /// Program's static state is shared by every test, so the finally block puts IsAdmin,
        /// DeviceIsHome and ActivationInfo back whatever the asserts do.
        /// </summary>
        [Fact]
        public void FeaturesFollowTheLicensedEditionAndTheMode()
        {
            Global.Set(product);
            try
            {
                Program.ActivationInfo = null;
                // With no activation there are no features at all.
                Assert.Empty(Program.GetFeatures());

                Program.ActivationInfo = new Information(product, product.FullEdition, ActivationVersion.Win7, false);
                Assert.Equal(product.FullEdition.Features, Program.GetFeatures());
                Program.DeviceIsHome = true;
                // A home device turns a Full licence into Home features, yet a Light licence stays
                // Light on the same device.
                Assert.Equal(product.HomeEdition.Features, Program.GetFeatures());
                Program.ActivationInfo = new Information(product, product.LightEdition, ActivationVersion.Win7, false);
                Assert.Equal(product.LightEdition.Features, Program.GetFeatures());
                Program.DeviceIsHome = false;

                // An admin licence outside admin mode works as Full; admin mode has every feature.
                Program.ActivationInfo = new Information(product, product.AdminEdition, ActivationVersion.Win7, false);
                Assert.Equal(product.FullEdition.Features, Program.GetFeatures());
                Program.IsAdmin = true;
                Assert.Contains("admin", Program.GetFeatures());
            }
            finally
            {
                Program.IsAdmin = false;
                Program.DeviceIsHome = false;
                Program.ActivationInfo = null;
            }
        }

        /// <summary>
        /// Each change of a key box sets or clears that box's ErrorProvider text at once. The box
        /// shows this computer's key, and the combo lists every edition. A well-formed but unsigned
        /// activation key gets the does-not-match error, and the activate button stays disabled
        /// while IsOk is false.
        /// </summary>
        [Fact]
        public void ActivationFormShowsTheComputerKeyAndRefusesMalformedOrWrongKeys()
        {
            using (var form = new ActivationForm(ActivationVersion.Win7))
            {
                form.Show();
                var errors = Field<ErrorProvider>(form, "_errorProvider");
                var regKeyBox = Field<TextBox>(form, "regKeyBox");
                var actKeyBox = Field<TextBox>(form, "actKeyBox");
                var activateBtn = Field<Button>(form, "activateBtn");
                Assert.Equal(new ComputerKey(ActivationVersion.Win7).ToString(), Field<TextBox>(form, "compKeyBox").Text);
                Assert.Equal(product.Editions.Count, Field<ComboBox>(form, "editionsBox").Items.Count);

                regKeyBox.Text = "0001-0123";
                Assert.Equal(Strings.InvalidRegistrationKeyString, errors.GetError(regKeyBox));
                regKeyBox.Text = "0002-0123-4567-89AB-CDEF";
                Assert.Equal(Strings.ErrorRegistrationKeyWrongProduct, errors.GetError(regKeyBox));
                regKeyBox.Text = "0001-0123-4567-89AB-CDEF";
                Assert.Equal(string.Empty, errors.GetError(regKeyBox));

                actKeyBox.Text = "0011-2233";
                Assert.Equal(Strings.InvalidActivationKeyString, errors.GetError(actKeyBox));
                actKeyBox.Text = "00112233-44556677-8899AABB-CCDDEEFF-00112233-44556677-8899AABB";
                Assert.Equal(Strings.ErrorActivationKeyDoesNotMatch, errors.GetError(actKeyBox));
                Assert.False(activateBtn.Enabled);
                Assert.False(form.IsOk);
                Assert.False(Field<Button>(form, "iDontWannaBtn").Visible);
            }
        }

        /// <summary>
        /// The password is stored only as its SHA-1 hash. OK stays disabled until the password and
        /// the current code are both right; a click with either one wrong leaves the dialog result
        /// unset and OK disabled.
        /// </summary>
        [Fact]
        public void AdminLoginTakesOnlyThePasswordAndCurrentCodeTogether()
        {
            var secret = Encoding.ASCII.GetBytes("test secret of this test only");
            byte[] hash;
            using (var sha1 = new SHA1CryptoServiceProvider())
            {
                hash = sha1.ComputeHash(Encoding.UTF8.GetBytes("right"));
            }

            var totp = new OtpNet.Totp(secret);
            // With fewer than 3 seconds left in the step, the test waits for the next step so the
            // code does not go stale before the click.
            if (totp.RemainingSeconds() < 3)
            {
                Thread.Sleep(3000);
            }
            string code = totp.ComputeTotp();
            // Adds one and wraps at a million, keeping six digits: 999999 becomes 000000, so it
            // always differs from the current code.
            string wrongCode = ((int.Parse(code) + 1) % 1000000).ToString("000000");

            using (var form = new AdminAuthenticationForm(secret, hash))
            {
                form.Show();
                var password = Field<TextBox>(form, "tbPassword");
                var codeBox = Field<TextBox>(form, "tbCode");
                var ok = Field<Button>(form, "bOK");
                Assert.False(ok.Enabled);

                password.Text = "wrong";
                codeBox.Text = code;
                ok.PerformClick();
                Assert.False(ok.Enabled);
                Assert.NotEqual(DialogResult.OK, form.DialogResult);

                password.Text = "right";
                codeBox.Text = wrongCode;
                ok.PerformClick();
                Assert.False(ok.Enabled);
                Assert.NotEqual(DialogResult.OK, form.DialogResult);

                codeBox.Text = code;
                Assert.True(ok.Enabled);
                ok.PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            // With the product's own secret and hash, an empty password keeps OK disabled even
            // with the current code.
            using (var form = new AdminAuthenticationForm((byte[])product.CustomAttributes["admin_totp_secret"], (byte[])product.CustomAttributes["admin_password_sha1"]))
            {
                form.Show();
                Field<TextBox>(form, "tbPassword").Text = string.Empty;
                Field<TextBox>(form, "tbCode").Text = new OtpNet.Totp((byte[])product.CustomAttributes["admin_totp_secret"]).ComputeTotp();
                Assert.False(Field<Button>(form, "bOK").Enabled);
            }
        }

        [Fact]
        public void TemporaryActivationFormStartsWithOkDisabledAndTakesOnlyTheCurrentCode()
        {
            var secret = Encoding.ASCII.GetBytes("another test secret");
            var totp = new OtpNet.Totp(secret);
            if (totp.RemainingSeconds() < 3)
            {
                Thread.Sleep(3000);
            }

            using (var form = new TemporaryActivationForm(product.FullEdition, secret))
            {
                form.Show();
                var ok = Field<Button>(form, "bOK");
                var codeBox = Field<TextBox>(form, "tbTOTP");
                // Calls the form's private ValidateCode after each entry, so the test does not
                // depend on any event of the form.
                Action validate = () => form.GetType().GetMethod("ValidateCode", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
                Assert.False(ok.Enabled);

                codeBox.Text = ((int.Parse(totp.ComputeTotp()) + 1) % 1000000).ToString("000000");
                validate();
                Assert.False(ok.Enabled);

                string code = totp.ComputeTotp();
                // A code split by a space, such as 123 456, is still taken.
                codeBox.Text = code.Substring(0, 3) + " " + code.Substring(3);
                validate();
                Assert.True(ok.Enabled);
            }
        }
    }
}
