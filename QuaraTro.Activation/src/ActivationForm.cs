/*
 * Dialog that collects the user's details and keys and ends in one of three outcomes: full
 * activation, demo start or bypass. ConstructorCommon fills the edition list and computes this
 * machine's computer key. Every text change calls ValidateChildren, whose Validating handlers set
 * the three OK flags that enable the Activate button. The activation and demo paths build an
 * Information, raise ActivationDone and close unless a handler sets Cancel. Afterwards the caller
 * reads Information, WasClosed and IsOk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuaraTro.OEM;
using QuaraTro.Product;
using QuaraTro.Utilities;

namespace QuaraTro.Activation
{
    public partial class ActivationForm : Form
    {
        private IProduct _product;
        private IOEM _oem;
        /// <summary>
        /// Taken from product.Editions; ConstructorCommon adds the light edition to this list when
        /// it is absent.
        /// </summary>
        private List<IEdition> _editions;
        private ActivationVersion _version;
        /// <summary>
        /// Built for this machine in ConstructorCommon; the Information-based constructor may
        /// replace it with a stored key. CheckActKey and activation both use whatever is here.
        /// </summary>
        private ComputerKey _compKey;
        private ErrorProvider _errorProvider;
        /// <summary>
        /// Written by the Validating handlers; all three must be true before
        /// UpdateActivationButtonEnabled enables the Activate button.
        /// </summary>
        private bool _activationKeyOK, _registrationKeyOK, _editionOK;

        /// <summary>
        /// Set by activation, demo and bypass, and also by UpdateDemoButtonText whenever the
        /// selected edition offers a demo.
        /// </summary>
        public Information Information { get; private set; }

        /// <summary>
        /// A handler sets Cancel to keep the form open after ActivationDone.
        /// </summary>
        public class ActivationDoneEventArgs
        {
            public ActivationDoneEventArgs()
            {
                Cancel = false;
            }
            public bool Cancel { get; set; }
        }

        public delegate void ActivationDoneHandler(ActivationForm sender, Information info, ActivationDoneEventArgs args);
        /// <summary>
        /// Starts with an empty delegate, so it can be raised without a null check.
        /// </summary>
        public event ActivationDoneHandler ActivationDone = delegate { };

        public bool WasClosed
        {
            get
            {
                return Information == null;
            }
        }

        /// <summary>
        /// Checks in order: bypass, then an active demo, then a registration key whose product is
        /// this exact product instance and whose keys match.
        /// </summary>
        public bool IsOk
        {
            get
            {
                if (Information == null) return false;

                if (Information.Bypass) return true;

                if (Information.Demo != null && Information.Demo.Active) return true;

                if (Information.RegistrationKey == null ||
                    Information.RegistrationKey.Product != _product)
                    return false;

                if (Information.KeysMatch) return true;

                return false;
            }
        }

        public ActivationForm()
        {
            ConstructorCommon(Product.Global.Get(), ActivationVersion.Original);
        }

        public ActivationForm(ActivationVersion version)
        {
            ConstructorCommon(Product.Global.Get(), version);
        }

        /// <summary>
        /// Prefills the fields from saved information so that the load-time validation checks them.
        /// </summary>
        public ActivationForm(Information info, ActivationVersion version)
        {
            ConstructorCommon(info.Product, version);
            nameBox.Text = info.Name;
            companyBox.Text = info.Company;
            if (info.RegistrationKey != null)
            {
                regKeyBox.Text = info.RegistrationKey.ToString();
            }
            if (info.ActivationKey != null)
            {
                actKeyBox.Text = info.ActivationKey.ToString();
            }
            editionsBox.SelectedItem = info.Edition;
            // Reuses the stored computer key only for non-Original versions, and only when it
            // differs from this machine's key but shares either the disk id or the MAC address.
            // For example, a replaced disk with the same MAC keeps the stored key, so the saved
            // activation key still verifies.
            if (info.ComputerKey != null && !info.ComputerKey.Equals(_compKey) 
                && version != ActivationVersion.Original 
                && info.ComputerKey.DiskId != null
                && info.ComputerKey.MACAddress != null)
            {
                if (info.ComputerKey.DiskId.SequenceEqual(_compKey.DiskId) ||
                    info.ComputerKey.MACAddress.SequenceEqual(_compKey.MACAddress))
                {
                    _compKey = info.ComputerKey;
                    compKeyBox.Text = _compKey.ToString();
                }
            }
        }

        public ActivationForm(IProduct product, ActivationVersion version)
        {
            ConstructorCommon(product, version);
        }

        private void ConstructorCommon(IProduct product, ActivationVersion version)
        {
            // Must come first because everything below writes to the designer-created controls.
            InitializeComponent();
            _errorProvider = new ErrorProvider(this);
            _errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;

            _product = product;
            _version = version;
            _oem = product.OEM;
            Icon = product.Icon;
            _editions = product.Editions;
            if (!_editions.Contains(product.LightEdition))
            {
                _editions.Add(product.LightEdition);
            }

            // Fills the OEM contact text shown in the purchase and email sections.
            provePurchase.Text = string.Format(Strings.ProvePurchase, _oem.Name, _product.FullName);
            string phonefax = string.Format(Strings.PhoneFax, _oem.Phone, _oem.Fax);
            addressLabel.Text = string.Format("{0}\n{1}\n{2}\n{3}", _oem.FullName, _oem.Address, _oem.Region.DisplayName, phonefax);

            _compKey = new ComputerKey(_version, null, null);
            compKeyBox.Text = _compKey.ToString();

            foreach (var ed in _editions)
            {
                editionsBox.Items.Add(ed);
            }
            editionsBox.SelectedItem = product.LightEdition;
            if (editionsBox.Items.Count == 1) // only light edition
            {
                editionsBox.Enabled = false;
            }

            _activationKeyOK = false;
            _registrationKeyOK = false;
            _editionOK = false;
            UpdateActivationButtonEnabled();
        }

        /// <summary>
        /// Reports problems by throwing; callers show the exception message as the error text. This
        /// includes any failure raised while parsing the key.
        /// </summary>
        private void CheckRegKey(string key)
        {
            if (key.Length < 1)
            {
                throw new Exception(Strings.ErrorEnterRegistrationKey);
            }
            var rk = new RegistrationKey(key);
            if (rk.Product.Id != _product.Id)
            {
                throw new Exception(Strings.ErrorRegistrationKeyWrongProduct);
            }
        }

        /// <summary>
        /// Rebuilds the expected activation data from the current registration key text, the
        /// computer key, the selected edition and the version, then asks the key to verify against
        /// it. It therefore also fails when the registration key text is invalid.
        /// </summary>
        private void CheckActKey(string key)
        {
            if (key.Length < 1)
            {
                throw new Exception(Strings.ErrorEnterActivationKey);
            }

            var ed = (IEdition)editionsBox.SelectedItem;
            var actData = new ActivationData(new RegistrationKey(regKeyBox.Text), _compKey, ed, _version);
            var actKey = new ActivationKey(key);
            if (!actKey.Verify(actData))
            {
                throw new Exception(Strings.ErrorActivationKeyDoesNotMatch);
            }
        }

        private void UpdateActivationButtonEnabled()
        {
            activateBtn.Enabled = (_activationKeyOK && _registrationKeyOK && _editionOK);
        }

        /// <summary>
        /// Only shows an error icon; the name sets no flag, so an empty name does not disable
        /// Activate.
        /// </summary>
        private void NameBoxValidating(object sender, CancelEventArgs e)
        {
            var tb = sender as TextBox;
            _errorProvider.SetError(tb, (tb.Text.Length < 1) ? Strings.ErrorEnterName : string.Empty);
        }
        /// <summary>
        /// Catching every exception turns any parse or product mismatch into the error text and a
        /// false flag.
        /// </summary>
        private void RegKeyBoxValidating(object sender, CancelEventArgs e)
        {
            var tb = sender as TextBox;
            try
            {
                CheckRegKey(tb.Text);
                _registrationKeyOK = true;
                _errorProvider.SetError(tb, string.Empty);                
            }
            catch (Exception ex)
            {
                _registrationKeyOK = false;
                _errorProvider.SetError(tb, ex.Message);
            }
            UpdateActivationButtonEnabled();
        }

        private void ActKeyBoxValidating(object sender, CancelEventArgs e)
        {
            var tb = sender as TextBox;
            try
            {
                CheckActKey(tb.Text);
                _activationKeyOK = true;
                _errorProvider.SetError(tb, string.Empty);
            }
            catch (Exception ex)
            {
                _activationKeyOK = false;
                _errorProvider.SetError(tb, ex.Message);
            }
            UpdateActivationButtonEnabled();
        }

        /// <summary>
        /// Sets only the flag and the icon; the button state is recomputed when a key handler next
        /// runs.
        /// </summary>
        private void editionsBox_Validating(object sender, CancelEventArgs e)
        {
            if (editionsBox.SelectedItem == null)
            {
                _editionOK = false;
                _errorProvider.SetError(editionsBox, Strings.ErrorInvalidEdition);
            }
            else
            {
                _editionOK = true;
                _errorProvider.SetError(editionsBox, string.Empty);
            }
        }

        /// <summary>
        /// Runs all validators once so the flags and icons reflect prefilled text, then sets up the
        /// demo button.
        /// </summary>
        private void ActivationFormLoad(object sender, EventArgs e)
        {
            ValidateChildren();
            UpdateDemoButtonText();
        }

        /// <summary>
        /// Shared TextChanged handler: revalidates every child on each keystroke so the flags
        /// follow the input live.
        /// </summary>
        private void ValidationChanged(object sender, EventArgs e)
        {
            ValidateChildren();
        }

        /// <summary>
        /// Hides the button when no edition is selected or it has no demo. Otherwise it builds a
        /// non-bypass Information to read the demo state and shows expired, not-started or
        /// days-left text.
        /// </summary>
        private void UpdateDemoButtonText()
        {
            var ed = (IEdition)editionsBox.SelectedItem;
            if (ed == null || !ed.DemoAvailable)
            {
                demoBtn.Text = Strings.NoDemo;
                demoBtn.Visible = false;
                return;
            }

            this.Information = new Information(_product, ed, _version, false);
            if (this.Information.Demo.IsDemoExpired())
            {
                demoBtn.Text = Strings.DemoExpired;
            }
            else if (!this.Information.Demo.DemoStarted)
            {
                demoBtn.Text = string.Format(Strings.StartDemoWithLength, this.Information.Demo.DaysLeft);
            }
            else
            {
                demoBtn.Text = string.Format(Strings.StartDemoWithLeftTime, this.Information.Demo.DaysLeft);
            }
            demoBtn.Visible = true;
        }

        private void EditionsBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateDemoButtonText();
            ValidationChanged(sender, e);
        }

        /// <summary>
        /// Maps typed text to an edition by comparing lowercase names against the trimmed lowercase
        /// text. For example, " Pro " matches an edition named "Pro". Text with no match clears the
        /// selection, which makes editionsBox_Validating fail.
        /// </summary>
        private void editionsBox_TextChanged(object sender, EventArgs e)
        {
            string editionName = editionsBox.Text.ToLowerInvariant().Trim();
            var items = editionsBox.Items.OfType<IEdition>();
            var selectedEdition = items.FirstOrDefault(ed => ed.Name.ToLowerInvariant().Equals(editionName));
            
            if (selectedEdition != null)
            {
                if (editionsBox.SelectedItem != selectedEdition)
                {
                    int selStart = -1;
                    int selLen = 0;
                    // text selection causes misbehavior - preserve it
                    if (editionsBox.Focused)
                    {
                        selStart = editionsBox.SelectionStart;
                        selLen = editionsBox.SelectionLength;
                    }

                    editionsBox.SelectedItem = selectedEdition;

                    if (editionsBox.Focused && selStart >= 0)
                    {
                        editionsBox.SelectionStart = selStart;
                        editionsBox.SelectionLength = selLen;
                    }
                }
            }
            else
            {
                editionsBox.SelectedItem = null;
            }
            ValidateChildren();
        }

        /// <summary>
        /// Rechecks both keys at click time rather than relying on the flags, then confirms that
        /// the built Information has matching keys and the same product.
        /// </summary>
        private void ActivateBtnClick(object sender, EventArgs e)
        {
            string rkText = regKeyBox.Text;
            string akText = actKeyBox.Text;
            try
            {
                CheckRegKey(rkText);
                CheckActKey(akText);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Information = new Information(new RegistrationKey(rkText), _compKey,
                new ActivationKey(akText), (IEdition)editionsBox.SelectedItem,
                nameBox.Text, companyBox.Text, _version);
            if (!Information.KeysMatch)
            {
                MessageBox.Show(this, Strings.ErrorActivationKeyDoesNotMatch, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (Information.RegistrationKey.Product != _product)
            {
                MessageBox.Show(this, Strings.ErrorRegistrationKeyWrongProduct, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Persisted before ActivationDone is raised, so a cancelling handler still leaves the
            // registry written and Information set.
            Information.ToRegistry();

            var args = new ActivationDoneEventArgs();
            ActivationDone(this, Information, args);

            if (!args.Cancel)
            {
                Close();
            }
        }

        private void DemoBtnClick(object sender, EventArgs e)
        {
            var ed = (IEdition)editionsBox.SelectedItem;
            if (!ed.DemoAvailable)
            {
                MessageBox.Show(this, Strings.ErrorNoDemoForEdition, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Information = new Information(_product, ed, _version, false);
            // StartDemo returning false is reported as an expired demo.
            if (!Information.Demo.StartDemo())
            {
                MessageBox.Show(this, Strings.ErrorDemoExpired, Strings.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            MessageBox.Show(this, string.Format(Strings.DemoRemainingFormat, Information.Demo.DaysLeft), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            
            var args = new ActivationDoneEventArgs();
            ActivationDone(this, Information, args);

            if (!args.Cancel)
            {
                Close();
            }
        }

        /// <summary>
        /// The body is two blank lines, five "label: value" lines and two blank lines. Each line is
        /// escaped separately and joined with an encoded CRLF. The recipient and subject come from
        /// Product.Global rather than _product.
        /// </summary>
        private void ActivateEmailBtnClick(object sender, EventArgs e)
        {
            List<string> lines = new List<string>();

            string formatLine = "{0}: {1}";
            lines.Add(string.Empty);
            lines.Add(string.Empty);
            lines.Add(string.Format(formatLine, nameLbl.Text, nameBox.Text));
            lines.Add(string.Format(formatLine, companyLbl.Text, companyBox.Text));
            lines.Add(string.Format(formatLine, regKeyLbl.Text, regKeyBox.Text));
            lines.Add(string.Format(formatLine, compKeyLbl.Text, compKeyBox.Text));
            lines.Add(string.Format(formatLine, editionLbl.Text, editionsBox.Text));
            lines.Add(string.Empty);
            lines.Add(string.Empty);
            string mailto = string.Format("mailto:{0}?Subject={1}&Body={2}",
                Product.Global.Get().OEM.ActivationEmail,
                Uri.EscapeDataString(string.Format(Strings.ActivationEmailSubjectFormat, Product.Global.Get().FullName)),
                string.Join("%0D%0A", lines.Select(line => Uri.EscapeDataString(line))) );
            Process.Start(mailto);
        }

        /// <summary>
        /// The bypass button is shown and enabled only after this call.
        /// </summary>
        public void EnableBypass()
        {
            iDontWannaBtn.Enabled = true;
            iDontWannaBtn.Visible = true;
        }

        private void IDontWannaBtnClick(object sender, EventArgs e)
        {
            var ed = (IEdition)editionsBox.SelectedItem;
            // Bypass is true here, which makes IsOk true without any keys; no ActivationDone event
            // is raised on this path.
            Information = new Information(_product, ed, _version, true);
            Close();
        }

        private void textBox_SelectAll(object sender, EventArgs e)
        {
            // Deferred through BeginInvoke so SelectAll runs after the Enter event's own
            // processing has finished.
            this.BeginInvoke((MethodInvoker)(() =>
            {
                var tb = sender as TextBox;
                tb.SelectAll();
            })
            );
        }
    }
}
