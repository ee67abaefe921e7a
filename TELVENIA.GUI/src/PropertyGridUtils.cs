/*
 * A service provider hands a property grid a custom IUIService so that value errors appear as
 * plain message boxes owned by the grid. GetService answers only IUIService requests, always with
 * the one service created in the constructor, and null for anything else. The service reports
 * component editors and tool windows as unavailable and routes every message and error through
 * MessageBox with the grid as owner.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using QuaraTro.Properties;
using System.Reflection;

namespace TELVENIA.GUI
{
    //This class would replace the whole default Internal UI Service
    //We would hide the ComponentEditorForm
    //A blocked dialog warning would appear to the user.
    internal class PropertyGridErrorDialogServiceProvider : IServiceProvider
    {
        /// <summary>
        /// Created once per provider and returned for every IUIService request, so all errors from
        /// one grid share it.
        /// </summary>
        private PropertyGridErrorDialogUIService mService;

        internal PropertyGridErrorDialogServiceProvider(PropertyGrid a_grid)
	    {
            mService = new PropertyGridErrorDialogUIService(a_grid);
	    }

        public object GetService(Type a_serviceType)
        {
            if (a_serviceType == typeof(IUIService))
            {
                return mService;
            }

            return null;
        }
    }

    //This is our UI Service which is able to show error message to the user.
    //Only obviusly show dialog and messagebox are implemented.
    internal class PropertyGridErrorDialogUIService : IUIService
    {
        private PropertyGrid mGrid;
        internal PropertyGridErrorDialogUIService(PropertyGrid a_grid)
        {
            if (a_grid == null)
            {
                throw new ArgumentNullException("a_grid");
            }

            mGrid = a_grid;
        }

        public bool CanShowComponentEditor(object component)
        {
            return false;
        }

        public IWin32Window GetDialogOwnerWindow()
        {
            // The grid itself owns any dialog the grid opens.
            return mGrid;
        }

        public void SetUIDirty()
        {
        }

        public bool ShowComponentEditor(object component, IWin32Window parent)
        {
            return false;
        }

        public DialogResult ShowDialog(Form form) //This method will show the error
        {
            // Reads the text of the form's non-public instance field named details by reflection,
            // which requires the passed form's type to declare that field; if the value is not a
            // TextBox, a default message is shown instead.
            FieldInfo info = form.GetType().GetField("details", BindingFlags.NonPublic | BindingFlags.Instance);
            TextBox textBox = info.GetValue(form) as TextBox;
            MessageBox.Show(mGrid, (textBox != null) ? textBox.Text : Strings.PropertyGridErrorDefaultMessage, Strings.Error,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Cancel is returned whatever the user does, since the message box offers only OK.
            return DialogResult.Cancel;
        }

        public void ShowError(Exception ex, string message)
        {
            MessageBox.Show(mGrid, message, Strings.Error, MessageBoxButtons.OK);
        }

        public void ShowError(Exception ex)
        {
            MessageBox.Show(mGrid, ex.Message, Strings.Error, MessageBoxButtons.OK);
        }

        public void ShowError(string message) //This method will show the error
        {
            MessageBox.Show(mGrid, message, Strings.Error, MessageBoxButtons.OK);
        }

        public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(mGrid, message, caption, buttons);
        }

        public void ShowMessage(string message, string caption)
        {
            MessageBox.Show(mGrid, message, caption);
        }

        public void ShowMessage(string message)
        {
            MessageBox.Show(mGrid, message);
        }

        public bool ShowToolWindow(Guid toolWindow)
        {
            return false;
        }

        /// <summary>
        /// Returning null means no style settings are supplied to the grid.
        /// </summary>
        public System.Collections.IDictionary Styles
        {
            get { return null; }
        }
    }
}
