/*
 * Shows a small fixed dialog for a device reached over a TCP connection: it displays the
 * connection's name and host, and lets the user reboot the device or set its tunnel 1 connect mode
 * to always or disable. Each action resolves the stored host name, opens a Telnet session to the
 * first address, answers a password prompt if one appears, enters enable mode and then types the
 * console commands in order. The host name is read once in the constructor and is shared by both
 * actions. The buttons stay disabled while a command runs and are re-enabled after a success or
 * error message box. All of this work runs on the UI thread.
 */
using System;
using System.Windows.Forms;

using QuaraTro.Connection;
using QuaraTro.Connection.Data;
using System.Net;
using QuaraTro.XPort;

namespace QuaraTro.Connection
{
    public partial class XPortOptionsForm : Form
    {

        #region Domain Logic

            /// <summary>
            /// Sent as the reply to the password prompt; the trailing carriage return ends the line
            /// for the device.
            /// </summary>
            private const string cPasswordResponse = "DEVICE_PASSWORD\r";
            /// <summary>
            /// Text awaited whenever an expected command prompt fails to show up, in case the
            /// session or enable mode asks for a login first.
            /// </summary>
            private const string cPasswordPrompt   = "Password : ";

        #endregion

        #region Members

            /// <summary>
            /// Connection passed in by the caller; its Name fills the name label on load.
            /// </summary>
            private ConnectionData mXPortData;

            /// <summary>
            /// Host name resolved by each command; empty when the connection is neither a TCPClient
            /// nor an AESTCPClient.
            /// </summary>
            private string mXPortHostname;

        #endregion

        public XPortOptionsForm(ConnectionData xport)
        {
            InitializeComponent();
            mXPortData = xport;
            
            // Only these two connection types supply a host name; any other type leaves the dialog
            // read-only.
            if (mXPortData is TCPClient)
            {
                this.mXPortHostname = ((TCPClient)mXPortData).HostName;
            }
            else if (mXPortData is AESTCPClient)
            {
                this.mXPortHostname = ((AESTCPClient)mXPortData).HostName;
            }
            else 
            {
                // Without a host there is nothing to contact, so all three command buttons are
                // turned off, and no handler can run to turn them back on.
                this.mXPortHostname = string.Empty;
                rebootBtn.Enabled = false;
                enableBtn.Enabled = false;
                disableBtn.Enabled = false;
            }
        }

        #region Event Handlers

            private void XPortOptionsForm_Load(object sender, EventArgs e)
            {
                nameLbl .Text = mXPortData.Name    ;
                ipLbl   .Text = mXPortHostname  ;
            }

            /// <summary>
            /// Reboots the device: after login and enable mode it sends reload and answers yes if
            /// the device asks for confirmation.
            /// </summary>
            private void rebootBtn_Click(object sender, EventArgs e)
            {
                this.UseWaitCursor = true;

                this.SetButtonsEnabled(false);
                // DoEvents lets the wait cursor and disabled buttons paint before the blocking DNS
                // and Telnet calls below; the disabled buttons also stop a second click from
                // starting another session meanwhile.
                Application.DoEvents();

                bool didItWork = false;
                try
                {
                    // Any DNS or socket exception thrown here or further down lands in the catch
                    // and is reported as a failed reboot.
                    IPAddress[] agoAddresses = Dns.GetHostAddresses(mXPortHostname);
                    
                    if (agoAddresses.Length > 0)
                    {
                        // Only the first resolved address is tried.
                        TelnetCommunicator commDevice = new TelnetCommunicator(agoAddresses[0]);

                        bool connectionMade = commDevice.Connect();

                        if (connectionMade)
                        {
                            string xPortCommandPrompt = ">";

                            //Could already be enabled mode
                            bool promptReceived = commDevice.WaitForLineEnd(xPortCommandPrompt, 100, 10);
                            // If the command prompt is not seen in the first short wait, the
                            // device may be asking for the password instead.
                            if (!promptReceived) 
                            {
                                //Send the password if needed
                                bool passwordPromptOk = commDevice.WaitForLineEnd(cPasswordPrompt, 100, 100);

                                if (passwordPromptOk)
                                {
                                    commDevice.Send(cPasswordResponse);
                                }
                            }
                            // The prompt is awaited again, with a larger last argument, whether or
                            // not a password was sent, so a missing password prompt does not by
                            // itself abort.
                            promptReceived = commDevice.WaitForLineEnd(xPortCommandPrompt, 100, 100);

                            if (promptReceived)
                            {
                                // Enable mode follows the same pattern: a short wait for its
                                // prompt, an optional password, then a longer wait.
                                commDevice.Send("enable\r");
                                string xPortEnablePrompt = "(enable)#";
                                bool promptOk = commDevice.WaitForLineEnd(xPortEnablePrompt, 100, 10);
                                if (!promptOk)
                                {
                                    //Send the password if needed
                                    bool passwordPromptOk = commDevice.WaitForLineEnd(cPasswordPrompt, 100, 100);
                                    if (passwordPromptOk)
                                    {
                                        commDevice.Send(cPasswordResponse);
                                    }
                                }
                                promptOk = commDevice.WaitForLineEnd(xPortEnablePrompt, 100, 100);
                                if (promptOk)
                                {
                                    commDevice.Send("reload\r");
                                    // Confirmation is optional; if the question never appears, no
                                    // yes is sent.
                                    bool wantConfirm = commDevice.WaitForLineEnd("(yes/no)? ", 100, 15);
                                    if (wantConfirm)
                                    {
                                        commDevice.Send("yes\r");
                                    }
                                    // Success is recorded once reload has been sent, whether or
                                    // not the confirmation question appeared; nothing after that
                                    // is checked.
                                    didItWork = true;
                                }
                            }
                        }
                        // Disconnect runs whenever an address was found, even if Connect returned
                        // false.
                        commDevice.Disconnect();
                    }
                } 
                catch
                {
                    didItWork = false;
                }

                if (didItWork)
                {
                    MessageBox.Show(this, Strings.XPortSuccessReboot, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show(this, Strings.XPortErrorReboot, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                this.UseWaitCursor = false;
                this.SetButtonsEnabled(true);
            }

            /// <summary>
            /// Toggles the three command buttons together, used to bracket each Telnet command.
            /// </summary>
            private void SetButtonsEnabled(bool enabled)
            {
                rebootBtn.Enabled = enabled;

                enableBtn.Enabled = enabled;
                disableBtn.Enabled = enabled;
            }

            /// <summary>
            /// Switches tunnel 1's connect mode: with always true it sends connect mode always,
            /// with false it sends connect mode disable.
            /// </summary>
            private void SetTunnelConnectMode(bool always)
            {
                this.UseWaitCursor = true;

                this.SetButtonsEnabled(false);
                Application.DoEvents();

                bool didItWork = false;
                try
                {
                    IPAddress[] agoAddresses = Dns.GetHostAddresses(mXPortHostname);
                    
                    if (agoAddresses.Length > 0)
                    {
                        TelnetCommunicator commDevice = new TelnetCommunicator(agoAddresses[0]);

                        bool connectionMade = commDevice.Connect();

                        if (connectionMade)
                        {
                            string xPortCommandPrompt = ">";

                            // Could already be enabled mode
                            bool promptReceived = commDevice.WaitForLineEnd(xPortCommandPrompt, 100, 20);
                            if (!promptReceived) 
                            {
                                //Send the password if needed
                                bool passwordPromptOk = commDevice.WaitForLineEnd(cPasswordPrompt, 100, 100);

                                if (passwordPromptOk)
                                {
                                    commDevice.Send(cPasswordResponse);
                                }
                            }
                            promptReceived = commDevice.WaitForLineEnd(xPortCommandPrompt, 100, 100);

                            if (promptReceived)
                            {
                                commDevice.Send("enable\r");
                                string xPortEnablePrompt = "(enable)#";
                                bool promptOk = commDevice.WaitForLineEnd(xPortEnablePrompt, 100, 20);
                                if (!promptOk)
                                {
                                    //Send the password if needed
                                    bool passwordPromptOk = commDevice.WaitForLineEnd(cPasswordPrompt, 100, 100);
                                    if (passwordPromptOk)
                                    {
                                        commDevice.Send(cPasswordResponse);
                                    }
                                }
                                promptOk = commDevice.WaitForLineEnd(xPortEnablePrompt, 100, 100);
                                if (promptOk)
                                {
                                    // Walks down two more configuration levels, tunnel 1 and then
                                    // its connect section, each confirmed by its own prompt before
                                    // the next command.
                                    commDevice.Send("tunnel 1\r");
                                    string xPortTunnel1Prompt = "(tunnel:1)#";
                                    bool promptOk2 = commDevice.WaitForLineEnd(xPortTunnel1Prompt, 100, 20);
                                    if (promptOk2)
                                    {
                                        commDevice.Send("connect\r");
                                        string xPortTunnelConnectPrompt = "(tunnel-connect:1)#";
                                        promptOk2 = commDevice.WaitForLineEnd(xPortTunnelConnectPrompt, 100, 20);
                                        if (promptOk2)
                                        {
                                            // Example: always = false produces the line "connect
                                            // mode disable" followed by a carriage return.
                                            commDevice.Send(string.Format("connect mode {0}\r", always ? "always" : "disable"));
                                            bool wantConfirm2 = commDevice.WaitForLineEnd("(yes / no)", 100, 15);
                                            if (wantConfirm2)
                                            {
                                                commDevice.Send("yes\r");
                                            }
                                            // Success depends only on getting back to the
                                            // tunnel-connect prompt after the mode change; write
                                            // is then sent without checking its reply.
                                            didItWork = commDevice.WaitForLineEnd(xPortTunnelConnectPrompt, 100, 100);

                                            commDevice.Send("write\r");
                                        }
                                    }
                                }
                            }

                            // Three exits go in one send, one for each of the three nested prompts
                            // entered above; they are sent whenever the connection was made, even
                            // if an earlier step failed.
                            commDevice.Send("exit\r" + "exit\r" + "exit\r");
                        }
                        commDevice.Disconnect();
                    }
                } 
                catch
                {
                    didItWork = false;
                }

                if (didItWork)
                {
                    // The message depends on both the requested mode and the result, so there are
                    // four possible texts.
                    MessageBox.Show(this, always ? Strings.XPortSuccessTunnelEnable : Strings.XPortSuccessTunnelDisable, Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
                else
                {
                    MessageBox.Show(this, always ? Strings.XPortErrorTunnelEnable : Strings.XPortErrorTunnelDisable, Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }

                this.UseWaitCursor = false;
                this.SetButtonsEnabled(true);

            }

            /// <summary>
            /// Enabling the tunnel sets connect mode to always.
            /// </summary>
            private void enableBtn_Click(object sender, EventArgs e)
            {
                SetTunnelConnectMode(true);
            }

            /// <summary>
            /// Disabling the tunnel sets connect mode to disable.
            /// </summary>
            private void disableBtn_Click(object sender, EventArgs e)
            {
                SetTunnelConnectMode(false);
            }
        #endregion
    }
}
