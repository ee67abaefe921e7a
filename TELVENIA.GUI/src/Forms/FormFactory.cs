#region Using Directives

using System.Collections.Generic;
using System.Windows.Forms;
using TELVENIA.GUI.Controls;

#endregion

namespace TELVENIA.GUI.Forms
{
	/// <summary>
	/// Creates forms and keeps each one in a list from creation until it closes.
	/// </summary>
	public class FormFactory
	{
        #region Data Members

        /// <summary>
        /// Holds each form made through this factory; a form stays here until its FormClosed event
        /// fires.
        /// </summary>
        private List<Form> mActiveForms;
        private readonly MainForm mMainForm;

		#endregion

		#region Constructors

		public FormFactory(MainForm form)
		{
			mActiveForms = new List<Form>();
            mMainForm = form;
		}

		#endregion

		#region Public Methods

        /// <summary>
        /// The returned AboutBox is only created and registered, not shown, so the caller must show
        /// it.
        /// </summary>
        public Form CreateAboutBox()
        {
            AboutBox aboutBox = new AboutBox();
            RegisterForm(aboutBox);
            return aboutBox;
        }

		#endregion

		#region Helper Methods

        /// <summary>
        /// The form must be added and hooked together, because OnFormClosed both unhooks these
        /// handlers and removes the form from the list.
        /// </summary>
        private void RegisterForm(Form f)
        {
            mActiveForms.Add(f);
            f.VisibleChanged += OnVisibleChanged;
            f.FormClosed += OnFormClosed;
            f.FormClosing += OnFormClosing;
        }

        private void OnFormClosing(object sender, FormClosingEventArgs formClosingEventArgs)
        {
        }

        private void OnFormClosed(object sender, FormClosedEventArgs formClosedEventArgs)
        {
            Form f = sender as Form;
            if (f == null)
            {
                return;
            }
            // Unhooking the handlers and dropping the form from the list releases the factory's
            // references to the closed form.
            f.VisibleChanged -= OnVisibleChanged;
            f.FormClosed -= OnFormClosed;
            f.FormClosing -= OnFormClosing;
            mActiveForms.Remove(f);
        }

        private void OnVisibleChanged(object sender, System.EventArgs eventArgs)
        {
        }

		#endregion
	}
}
