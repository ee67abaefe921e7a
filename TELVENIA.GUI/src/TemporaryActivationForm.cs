using System;
using System.Windows.Forms;

using OtpSharp;
using TELVENIA.GUI;

namespace TELVENIA.GUI
{
    public partial class TemporaryActivationForm : Form
    {
        /// <summary>
        /// Dividing DateTime.Now.Ticks by this constant gives a step number. A change in that
        /// number between timer ticks forces the code to be checked again.
        /// </summary>
        private const long cTicksToHalfMinute = 30000000L;

        public QuaraTro.Product.IEdition mEdition;
        OtpSharp.Totp mTOTPTempActivation;

        long mLastTime;

        bool mTextChanged;

        /// <summary>
        /// Windows forms editor only constructor.
        /// </summary>
        public TemporaryActivationForm()
        {
            if (!DesignMode)
            {
                throw new InvalidOperationException("Design mode form constructor.");
            }

            InitializeComponent();

            // Use default icon for window.
            Icon = QuaraTro.Product.Global.Get().Icon;
        }

        /// <summary>
        /// Both arguments are required. The secret bytes become the TOTP key.
        /// </summary>
        public TemporaryActivationForm(QuaraTro.Product.IEdition a_edition, byte[] a_secret)
        {
            if (a_edition == null)
            {
                throw new ArgumentNullException("a_edition");
            }
            if (a_secret == null)
            {
                throw new ArgumentNullException("a_secret");
            }

            InitializeComponent();

            // Use default icon for window.
            Icon = QuaraTro.Product.Global.Get().Icon;

            mEdition = a_edition;
            mTOTPTempActivation = new Totp(new InMemoryKey(a_secret));
        }

        /// <summary>
        /// Update the clock
        /// </summary>
        private void UpdateClock()
        {
            lClock.Text = DateTime.Now.ToString("G");
        }

        /// <summary>
        /// Update the accepting OK button:
        /// True, if valid code is given. False, if not.
        /// </summary>
        private void ValidateCode()
        {
            // Clear the flag and record the current step so the timer does not revalidate until
            // the text or the step changes.
            mTextChanged = false;
            mLastTime = DateTime.Now.Ticks / cTicksToHalfMinute;
            bOK.Enabled = IsValidCode(tbTOTP.Text);
        }

        /// <summary>
        /// Check if the given short 6 character code is a valid temporary activation code.
        /// </summary>
        /// <param name="a_code">Code to check</param>
        /// <returns>True, it the code is valid. False, if not.</returns>
        private bool IsValidCode(string a_code)
        {
            if (string.IsNullOrWhiteSpace(a_code))
            {
                return false;
            }

            // Spaces are removed before the length check, so "123 456" is accepted as a
            // 6-character code.
            string code = a_code.Replace(" ", string.Empty);

            if (code.Length != 6)
            {
                return false;
            }

            // Only the code for the current time is computed, so a code that was valid a moment
            // ago is rejected once the window rolls over. The OK button is disabled again on the
            // next step change.
            string computed = mTOTPTempActivation.ComputeTotp();
            if (code.Equals(computed))
            {
                return true;
            }

            return false;
        }

        private void TemporaryActivationForm_Load(object sender, EventArgs e)
        {
            lDescription.Text = String.Format(Strings.TempActivation_DescriptionFormat, QuaraTro.Product.Global.Get().FullName, mEdition.Name);
            UpdateClock();
        }

        private void timerClock_Tick(object sender, EventArgs e)
        {
            UpdateClock();
            long currentTime = DateTime.Now.Ticks / cTicksToHalfMinute;
            // Validation runs only here, at most once per timer interval of one second. The OK
            // button can therefore lag behind typing.
            if ((mTextChanged) || (mLastTime != currentTime))
            {
                ValidateCode();
            }
        }

        private void tbTOTP_TextChanged(object sender, EventArgs e)
        {
            // Validation is deferred to the timer tick.
            mTextChanged = true;
        }
    }
}
