using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QuaraTro.Login
{
    public class LoginStore
    {
        /// <summary>
        /// Realm to username to password, held only in memory and shared across the process without
        /// locking.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> sUserPasswords;
        private static Form mDefaultOwner;

        private static Icon mDefaultIcon;

        /// <summary>
        /// Creates the outer map and an empty realm entry on first use, so a lookup alone adds the
        /// realm. A null realm throws, as Dictionary keys cannot be null.
        /// </summary>
        private static Dictionary<string, string> GetPasswordsForRealm(string realm)
        {
            if (sUserPasswords == null)
            {
                sUserPasswords = new Dictionary<string, Dictionary<string, string>>();

            }
            if (!sUserPasswords.ContainsKey(realm))
            {
                sUserPasswords.Add(realm, new Dictionary<string, string>());
            }

            return sUserPasswords[realm];
        }


        private static DialogResult ShowLoginForm(Form owner, string title, Icon icon, ref string username, ref string password)
        {
            LoginForm f = new LoginForm() { Text = title, Username = username, Password = password };
            if (icon == null)
            {
                f.ShowIcon = false;
            }
            else
            {
                f.Icon = icon;
            }
            // With no owner the dialog is shown modal to the application's active window.
            DialogResult result = owner == null ? f.ShowDialog() : f.ShowDialog(owner);
            // Read back even when cancelled; GetLogin decides whether to use them.
            username = f.Username;
            password = f.Password;

            return result;
        }
        /// <summary>
        /// Gets the password for user.
        /// </summary>
        /// <param name="realm">The realm.</param>
        /// <param name="username">The username.</param>
        /// <returns>null if not existant else the password</returns>
        public static string GetPasswordForUser(string realm, string username)
        {
            Dictionary<string, string> passwords = GetPasswordsForRealm(realm);
            if (!passwords.ContainsKey(username))
            {
                return null;

            }

            return passwords[username];
       
        }


        /// <summary>
        /// Gets the login.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="title">The title.</param>
        /// <param name="icon">The icon.</param>
        /// <param name="realm">The realm.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="checkStore">if set to <c>true</c> [check store].</param>
        public static bool GetLogin(Form owner, string title, Icon icon, string realm, ref string username, ref string password, bool checkStore = true)
        {
            // A stored password for this realm and username skips the dialog entirely and leaves
            // username as passed in.
            if (checkStore && username != null)
            {
                string storepassword = GetPasswordForUser(realm, username);
                if (storepassword != null)
                {
                    password = storepassword;
                    return true;
                }
            }

            // Owner and icon passed in take precedence over the defaults from
            // SetDefaultFormProperties.
            Form useOwner = owner == null ? mDefaultOwner : owner;

            Icon useIcon = icon == null ? mDefaultIcon : icon;

            // The dialog edits copies, so a cancelled dialog leaves the caller's username and
            // password unchanged.
            string un = username;
            string pw = password;
            // Stays Abort if no dialog result is assigned, which the code below treats as a failed
            // login.
            DialogResult res = DialogResult.Abort;

            // A form created on another thread must be shown from its own thread; Invoke runs the
            // dialog there and blocks until it closes, so res, un and pw are set before the check
            // below.
            if (useOwner != null && useOwner.InvokeRequired)
            {
                useOwner.Invoke(new MethodInvoker(delegate()
                {
                    res = ShowLoginForm(useOwner, title, useIcon, ref un, ref pw);
                }));
            }
            else
            {
                res = ShowLoginForm(useOwner, title, useIcon, ref un, ref pw);

            }

            

            // Only OK counts as a login; Cancel, Abort or any other result returns false.
            if (res == DialogResult.OK)
            {
                username = un;
                password = pw;
                return true;
            }

            return false;
        }
        /// <summary>
        /// Sets the password for user.
        /// </summary>
        /// <param name="realm">The realm.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        public static void SetPasswordForUser(string realm, string username, string password)
        {

            Dictionary<string, string> passwords = GetPasswordsForRealm(realm);
            // A new username is added, an existing one is overwritten.
            if (!passwords.ContainsKey(username))
            {
                passwords.Add(username, password);

            }
            else
            {
                passwords[username] = password;
            }
        
        }

        /// <summary>
        /// Clears the user login.
        /// </summary>
        /// <param name="realm">The realm.</param>
        /// <param name="username">The username.</param>
        public static void ClearUserLogin(string realm, string username)
        {

            Dictionary<string, string> passwords = GetPasswordsForRealm(realm);
            if (passwords.ContainsKey(username))
            {
                passwords.Remove(username);

            }
        
        }

        /// <summary>
        /// Sets the default form properties that are used, when owner or icon is null.
        /// </summary>
        /// <param name="defaultOwner">The default owner.</param>
        /// <param name="defaultIcon">The default icon.</param>
        public static void SetDefaultFormProperties(Form defaultOwner, Icon defaultIcon)
        {
            mDefaultOwner = defaultOwner;
            mDefaultIcon = defaultIcon;
        
        }

    }
}
