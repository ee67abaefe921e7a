/*
 * Shows a dialog where the user picks, adds, removes, reorders and edits connection entries, and
 * keeps that list in the application settings. Entries loaded from settings, found by the
 * discoverers or added by the user all go into the full list. Its ItemAdded handler filters each
 * one by the AES flags and copies accepted ones into a second list bound to the list box. The
 * property grid edits whichever entry is selected. OK, Cancel and double-click all write the full
 * list back to settings before closing. GetConnection can return a present Auto entry without
 * showing the dialog at all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using QuaraTro.Connection.Data;
using QuaraTro.Connection.Discovery;
using QuaraTro.Utilities;

namespace QuaraTro.Connection
{
    public class SetupForm : Form
    {
        /// <summary>
        /// Known derived types handed to XmlSerializer in the fallback load path, so it can read
        /// those subclasses from the stored XML.
        /// </summary>
        public static readonly Type[] SerializationTypes = new[] {
            typeof(ConnectionData),
            typeof(Data.Serial),
            typeof(Data.FTDI),
            typeof(Data.Null),
            typeof(TCPServer),            
            typeof(TCPClient),
        };

        /// <summary>
        /// Full list, including entries the AES filter hides; this is what gets saved and what the
        /// discoverers update.
        /// </summary>
        private readonly BindingList<ConnectionData> _connections;
        /// <summary>
        /// Subset shown in the list box; it is filled only by _connections_ListChanged on
        /// ItemAdded, so removals must be applied to both lists by hand.
        /// </summary>
        private readonly BindingList<ConnectionData> _filteredConnections;
        private readonly List<IDiscovery> _discoverers;
        /// <summary>
        /// With _allowAES false only unencrypted TCP entries are shown; with both flags true only
        /// encrypted ones; with only _allowAES true, both kinds.
        /// </summary>
        private readonly bool _allowAES;
        private readonly bool _requireAES;
        /// <summary>
        /// Fancy mode shows the move buttons and draws a per-type icon next to each entry.
        /// </summary>
        private readonly bool _fancyList;

        public SetupForm(bool allowAES = false, bool requireAES = false, bool fancyList = false)
        {
            // Must run first, since the lines below touch controls it creates.
            InitializeComponent();
            _allowAES = allowAES;
            _requireAES = requireAES;
            _fancyList = fancyList;
            if (!_fancyList)
            {
                connectionMoveUpButton.Visible = false;
                connectionMoveDownButton.Visible = false;
            }

            _connections = new BindingList<ConnectionData>();
            // Subscribed before LoadConnections so that every loaded entry passes through the
            // filter into _filteredConnections.
            _connections.ListChanged += _connections_ListChanged;

            _filteredConnections = new BindingList<ConnectionData>();
            if (_fancyList)
            {
                // Icons are set as items enter or change in the displayed list, so this must be
                // attached before anything is loaded.
                _filteredConnections.ListChanged += _filteredConnections_ListChanged;
                connectionList.ShowIcons = true;
                connectionList.IconWidth = 19;
            }

            LoadConnections();

            // Reading Handle creates the form's window handle if it does not exist yet, before the
            // serial discoverer receives it.
            _discoverers = new List<IDiscovery> { new Discovery.Null(), new Discovery.Serial(Handle), new Discovery.FTDI() };
            foreach (var disc in _discoverers)
            {
                disc.DiscoveryDataChanged += OnDiscoveryDataChanged;
            }
            // One discovery pass now, so discovered entries are in both lists before the list box
            // is bound.
            OnDiscoveryDataChanged();

            // NullData is the first Data.Null entry in the full list, whether or not it is
            // displayed; it stays null if there is none.
            foreach (var conn in _connections.OfType<Data.Null>())
            {
                NullData = conn;
                break;
            }

            connectionList.DataSource = _filteredConnections;

            // Falls back to the first entry when loading left nothing selected in the grid.
            if (_connections.Count > 0 && connectionProperties.SelectedObject == null)
            {
                connectionList.SelectedItem = _connections[0];
                connectionProperties.SelectedObject = _connections[0];
            }

            UpdateButtons();
        }

        private void _connections_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only additions are handled; removals and replacements in _connections never reach
            // the displayed list through here.
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                var conn = _connections[e.NewIndex];
                // Example: with _allowAES false, a WCSTCPClient whose UseEncryption is true is
                // dropped; with both flags true, a WCSTCPClient with UseEncryption false is
                // dropped. Rejected entries stay in _connections and are still saved.
                if (!_allowAES)
                {
                    if (conn is AESTCPClient)
                        return;
                    if (conn is WCSTCPClient && ((WCSTCPClient)conn).UseEncryption)
                        return;
                }
                else if (_requireAES)
                {
                    if (conn is TCPClient)
                        return;
                    if (conn is WCSTCPClient && !((WCSTCPClient)conn).UseEncryption)
                        return;
                }

                // The encryption setting is editable only in the mixed mode; in the other two
                // modes the filter has already fixed it.
                if (conn is WCSTCPClient)
                    ((WCSTCPClient)conn).SetAllowConfiguringEncryption(_allowAES && !_requireAES);

                _filteredConnections.Add(conn);
            }
        }

        private void _filteredConnections_ListChanged(object sender, ListChangedEventArgs e)
        {
            lock (_connections)
            {
                // Repeats the constructor's check, so the handler does nothing if attached outside
                // fancy mode.
                if (!_fancyList)
                    return;

                if (e.ListChangedType == ListChangedType.ItemAdded ||
                    e.ListChangedType == ListChangedType.ItemChanged)
                {
                    // For ItemChanged, NewIndex is the slot that was written, so the icon follows
                    // whatever entry now sits there.
                    var conn = _filteredConnections[e.NewIndex];
                    SetConnectionIcon(conn);
                }
            }
        }

        private void ConnectionListSelectedIndexChanged(object sender, EventArgs e)
        {
            lock (_connections)
            {
                // The grid edits the selected entry in place; the same object is what
                // ChooseConnection returns.
                connectionProperties.SelectedObject = connectionList.SelectedItem;
            }

            UpdateButtons();
        }

        private void ConnectionPropertiesPropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Only one 'Auto' may be true
            if (e.ChangedItem.PropertyDescriptor == null)
                return;
            if (e.ChangedItem.PropertyDescriptor.Name != "Auto")
                return;
            if (!(bool)e.ChangedItem.Value)
                return;

            // Only displayed entries are cleared; entries hidden by the filter keep their Auto
            // value.
            var connectionsToDisable = connectionList.Items.Cast<ConnectionData>()
                .Where(c => (object)c != connectionProperties.SelectedObject).ToList();

            foreach (var conn in connectionsToDisable)
            {
                conn.Auto = false;
            }
        }

        private void RemoveButtonClick(object sender, EventArgs e)
        {
            lock (_connections)
            {
                var connectionToRemove = connectionList.SelectedItem as ConnectionData;
                if (connectionToRemove == null) return;

                // Remembered so the selection can stay at the same position after the list
                // shrinks.
                int oldSelectedIndex = connectionList.SelectedIndex;

                // Found by reference rather than Equals, so only this exact object is removed from
                // each list.
                int filteredIndexToRemove = -1;
                for (int i = 0; i < _filteredConnections.Count; i++)
                {
                    if (ReferenceEquals(_filteredConnections[i], connectionToRemove))
                    {
                        filteredIndexToRemove = i;
                        break;
                    }
                }
                if (filteredIndexToRemove >= 0) _filteredConnections.RemoveAt(filteredIndexToRemove);

                int indexToRemove = -1;
                for (int i = 0; i < _connections.Count; i++)
                {
                    if (ReferenceEquals(_connections[i], connectionToRemove))
                    {
                        indexToRemove = i;
                        break;
                    }
                }
                if (indexToRemove >= 0) _connections.RemoveAt(indexToRemove);

                // Clearing first makes the next assignment a real change, so SelectedIndexChanged
                // runs and updates the grid and buttons for the new entry.
                connectionList.SelectedIndex = -1;

                if (_filteredConnections.Count > 0)
                {
                    // Example: with three entries and index 2 removed, two remain and index 1 is
                    // selected; removing index 0 instead selects the entry that moved into slot 0.
                    if (oldSelectedIndex >= _filteredConnections.Count)
                    {
                        connectionList.SelectedIndex = _filteredConnections.Count - 1;
                    }
                    else
                    {
                        connectionList.SelectedIndex = oldSelectedIndex;
                        UpdateButtons();
                    }
                }
                else
                {
                    connectionList.SelectedIndex = -1;
                }
            }
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            // Saved before closing so that edits in the grid persist.
            SaveConnections();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void CancelButtonClick(object sender, EventArgs e)
        {
            // Edits are saved on cancel as well; the result is Abort, which ChooseConnection
            // treats as no choice.
            SaveConnections();
            DialogResult = DialogResult.Abort;
            Close();
        }

        private void ConnectionListDoubleClick(object sender, EventArgs e)
        {
            // Double-click accepts the selection exactly as OK does.
            SaveConnections();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnDiscoveryDataChanged()
        {
            lock (_connections)
            {
                foreach (var disc in _discoverers)
                {
                    // Each discoverer receives the full list and updates it itself; any entries it
                    // adds go through the filter via ItemAdded.
                    disc.Discover(_connections);
                }
            }

            UpdateButtons();
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Disabled while the discovery pass runs; the finally block re-enables it even if
                // a discoverer throws.
                refreshButton.Enabled = false;
                OnDiscoveryDataChanged();
            }
            finally
            {
                refreshButton.Enabled = true;
            }
        }

        public ConnectionData GetAutoConnection()
        {
            ConnectionData theConnection;
            lock (_connections)
            {
                // Searches only displayed entries; returns null when no entry is both Auto and
                // Present.
                theConnection = _filteredConnections.FirstOrDefault(db => db.Auto && db.Present);
            }
            return theConnection;
        }

        public ConnectionData GetConnection(IWin32Window owner, bool useAuto)
        {
            ConnectionData theConnection;

            // When useAuto is true and a present Auto entry exists, the dialog is never shown.
            if (useAuto)
            {
                theConnection = GetAutoConnection();
                if (theConnection != null)
                    return theConnection;
            }

            theConnection = ChooseConnection(owner);

            return theConnection;
        }

        public ConnectionData ChooseConnection(IWin32Window owner)
        {
            // Modal; the result comes from OK, Cancel or double-click.
            var result = ShowDialog(owner);

            if (result == DialogResult.OK)
            {          
                return (ConnectionData)connectionProperties.SelectedObject;
            }

            return null;
        }

        public void RefreshConnections()
        {
            OnDiscoveryDataChanged();
        }

        public static Bitmap GetConnectionIcon(ConnectionData connection)
        {
            // The first matching test wins, so the order decides for any object that matches more
            // than one; USB and COM entries get separate icons when present and when absent, and
            // unmatched types get null, so no icon is set for them.
            if (connection is Data.FTDI)
                return connection.Present ? ConnectionIcons.USB : ConnectionIcons.USBu;
            else if (connection is Data.Serial)
                return connection.Present ? ConnectionIcons.COM : ConnectionIcons.COMu;
            else if (connection is TCPClient)
                return ConnectionIcons.TCP;
            else if (connection is TCPServer)
                return ConnectionIcons.TCPs;
            else if (connection is WCSTCPClient)
                return ConnectionIcons.WCS;
            else if (connection is AESTCPClient)
                return ConnectionIcons.AES;
            return null;
        }

        public ConnectionData NullData { get; private set; }

        private void LoadConnections()
        {
            try
            {
                // Primary format, written by SaveConnections with the same helper.
                var out1 = Utilities.Serialization.Deserialize<List<ConnectionData>>(Properties.Settings.Default.ConnSetup);

                AddConnectionRange(out1);
            }
            catch (Exception)
            {
                // If that read fails and the stored string is not empty, a plain XmlSerializer
                // read is tried; if that fails as well, the form starts with only the entries
                // discovery supplies.
                if (Properties.Settings.Default.ConnSetup.Length > 0)
                {
                    try
                    {
                        var serializerC = new XmlSerializer(typeof(List<ConnectionData>), SerializationTypes);
                        var reader = new StringReader(Properties.Settings.Default.ConnSetup);

                        AddConnectionRange((List<ConnectionData>)serializerC.Deserialize(reader));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void SetConnectionIcon(ConnectionData connection)
        {
            var icon = GetConnectionIcon(connection);
            if (icon != null)
            {
                connectionList.SetIcon(connection, icon);
            }
        }

        private void SaveConnections()
        {
            lock (_connections)
            {
                var connsToBeSerialized = new List<ConnectionData>();
                // Copies the full list, so entries hidden by the current AES flags are kept for
                // other modes.
                connsToBeSerialized.AddRange(_connections);
                Properties.Settings.Default.ConnSetup = Utilities.Serialization.SerializeToString(connsToBeSerialized);
                Properties.Settings.Default.Save();
            }
        }

        private void AddConnectionRange(IEnumerable<ConnectionData> data)
        {
            lock (_connections)
            {
                ConnectionData conn = null;

                // Each Add raises ItemAdded, which runs the filter on the entry.
                foreach (var connectionData in data)
                {
                    conn = connectionData;
                    _connections.Add(connectionData);
                }

                // Selects the last added entry only if the filter accepted it; empty input changes
                // nothing.
                if (conn != null && _filteredConnections.Contains(conn))
                    connectionList.SelectedItem = conn;
            }
        }

        private void UpdateButtons()
        {
            lock (_connections)
            {
                if (connectionList.SelectedItem != null)
                {
                    var conn = (ConnectionData)connectionList.SelectedItem;
                    // Example: a present entry with CanBeRemoved false cannot be removed, while an
                    // absent entry can always be removed; OK needs a present entry.
                    removeButton.Enabled = !conn.Present || conn.CanBeRemoved;
                    okButton.Enabled = conn.Present;
                }
                else
                {
                    removeButton.Enabled = false;
                    okButton.Enabled = false;
                }
            }
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            var menu = new ContextMenuStrip();

            var types = new List<Type>();
            // TCPClient is offered unless AES is both allowed and required; WCSTCPClient is always
            // offered.
            if (!_allowAES || !_requireAES)
                types.Add(typeof(TCPClient));
            if (_allowAES)
                types.Add(typeof(AESTCPClient));
            types.Add(typeof(WCSTCPClient));

            foreach (var type in types)
            {
                string str = string.Empty;
                var attributes = type.GetCustomAttributes(typeof(LocalizableDisplayNameAttribute), false);
                var displayNameAttribute = attributes.FirstOrDefault() as LocalizableDisplayNameAttribute;
                if (displayNameAttribute != null)
                {
                    str = displayNameAttribute.DisplayName;
                }
                else
                {
                    str = type.Name;
                }

                // A separate local per iteration gives each menu item's handler its own type to
                // create.
                var currentType = type;
                var t = new ToolStripMenuItem(str);
                t.Click += (s2, e2) =>
                {
                    var connData = Activator.CreateInstance(currentType) as ConnectionData;
                    if (connData is WCSTCPClient)
                    {
                        WCSTCPClient conn = (WCSTCPClient)connData;
                        // The new entry starts encrypted exactly when AES is allowed, so the
                        // filter accepts it in every mode: unencrypted with _allowAES false,
                        // encrypted when AES is required.
                        conn.UseEncryption = _allowAES;
                        conn.SetAllowConfiguringEncryption(_allowAES && !_requireAES);
                    }
                    AddConnectionRange(new List<ConnectionData>() { connData });
                };
                menu.Items.Add(t);
            }

            var t2 = new ToolStripMenuItem(Strings.AddSearch);
            t2.Click += (s2, e2) =>
            {
                var search = new SearchForm();
                search.Icon = this.Icon;
                search.ShowDialog(this);
                var searchedConnections = new List<ConnectionData>();
                foreach (var connection in search.Selected)
                {
                    if (connection is TCPClient)
                    {
                        var tcpClient = (TCPClient)connection;
                        // Each plain TCP result gets an AES copy with the same host, port, MAC
                        // address and name when AES is allowed; with AES required the plain one is
                        // then skipped, otherwise both are added.
                        if (_allowAES)
                        {
                            var aesConnection = new AESTCPClient(tcpClient.HostName, tcpClient.Port, tcpClient.MACAddress);
                            aesConnection.Name = tcpClient.Name;
                            searchedConnections.Add(aesConnection);
                        }
                        if (_requireAES)
                            continue;
                    }

                    searchedConnections.Add(connection);
                }
                AddConnectionRange(searchedConnections);
            };
            menu.Items.Add(t2);
            // The menu is built again on every click, so it always reflects the current flags.
            menu.Show((Control)sender, 0, 0);
        }

        private void connectionList_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                lock (_connections)
                {
                    int index = connectionList.IndexFromPoint(e.Location);
                    if (index >= 0)
                    {
                        // Right-clicking selects the entry under the pointer before any menu
                        // opens.
                        connectionList.SelectedIndex = index;
                        var item = connectionList.Items[index];
                        // The options menu is offered only for TCPClient and AESTCPClient entries.
                        if (item is TCPClient || item is AESTCPClient)
                        {
                            mContextMenuXport = (ConnectionData) item;
                            xportMenu.Show(PointToScreen(e.Location));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The entry last right-clicked; it stays set after the menu closes.
        /// </summary>
        private ConnectionData mContextMenuXport;

        private void xportOptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (mContextMenuXport != null)
            {
                // Opened modally for the remembered entry.
                var xportOptionsForm = new XPortOptionsForm(mContextMenuXport);
                xportOptionsForm.ShowDialog(this);
            }
        }

        /// <summary>
        /// Swaps in the displayed list and in the saved one. Each indexer write raises ItemChanged,
        /// which in fancy mode sets the icon again for the item now in that slot; the reset then
        /// makes the list box read the new order (Mono's list box keeps its items on ItemChanged).
        /// BeginUpdate and EndUpdate hold back repainting until both writes are done.
        /// </summary>
        private void connectionMoveUpButton_Click(object sender, EventArgs e)
        {
            lock (_connections)
            {
                var i = connectionList.SelectedIndex;
                if(i > 0)
                {
                    var to = i-1;
                    var tmp = _filteredConnections[i];
                    connectionList.BeginUpdate();
                    _filteredConnections[i] = _filteredConnections[to];
                    _filteredConnections[to] = tmp;
                    // After the two writes, slot i holds the other moved entry, so both moved
                    // objects are passed to SwapConnections.
                    SwapConnections(tmp, _filteredConnections[i]);
                    _filteredConnections.ResetBindings();
                    connectionList.SelectedIndex = to;
                    connectionList.EndUpdate();
                }
            }
        }

        private void connectionMoveDownBtn_Click(object sender, EventArgs e)
        {
            lock (_connections)
            {
                var i = connectionList.SelectedIndex;
                // Example: with four entries, index 3 is already last and nothing happens; valid
                // indexes are 0 to 2.
                if (i >= 0 && i < _filteredConnections.Count-1)
                {
                    var to = i + 1;
                    var tmp = _filteredConnections[i];
                    connectionList.BeginUpdate();
                    _filteredConnections[i] = _filteredConnections[to];
                    _filteredConnections[to] = tmp;
                    // Mirrors the move-up handler with the neighbour below; the saved order
                    // changes along with the displayed one.
                    SwapConnections(tmp, _filteredConnections[i]);
                    _filteredConnections.ResetBindings();
                    connectionList.SelectedIndex = to;
                    connectionList.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Swaps two entries in the saved list too, by reference, so the new order survives a
        /// restart.
        /// </summary>
        private void SwapConnections(ConnectionData a, ConnectionData b)
        {
            // TakeWhile counts the entries before the match, which is the match's index. Example:
            // full list A, H, B with H hidden, displayed list A, B; moving B up swaps A and B
            // here, giving B, H, A, so hidden entries keep their slots.
            int ia = _connections.TakeWhile(c => !ReferenceEquals(c, a)).Count();
            int ib = _connections.TakeWhile(c => !ReferenceEquals(c, b)).Count();
            _connections[ia] = b;
            _connections[ib] = a;
        }

        private IContainer components;
        private SplitContainer splitContainer3;
        private SplitContainer splitContainer1;
        private QuaraTro.Controls.ColoredListBox connectionList;
        private PropertyGrid connectionProperties;
        private Button okButton;
        private Button cancelButton;
        private SplitContainer splitContainer2;
        private Button removeButton;
        private Button refreshButton;
        private Button addButton;
        private ContextMenuStrip xportMenu;
        private ToolStripMenuItem xportOptionsToolStripMenuItem;
        private Button connectionMoveDownButton;
        private Button connectionMoveUpButton;

        protected override void Dispose(bool disposing)
        {
            // Releases the components container along with the form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Three nested split containers: the list and its buttons, the property grid, and a bottom
        /// row with Refresh, OK and Cancel. ShowIcons and IconWidth set here are overridden by the
        /// constructor in fancy mode.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SetupForm));
            splitContainer3 = new SplitContainer();
            splitContainer1 = new SplitContainer();
            splitContainer2 = new SplitContainer();
            connectionList = new QuaraTro.Controls.ColoredListBox();
            connectionMoveDownButton = new Button();
            addButton = new Button();
            removeButton = new Button();
            connectionMoveUpButton = new Button();
            connectionProperties = new PropertyGrid();
            refreshButton = new Button();
            okButton = new Button();
            cancelButton = new Button();
            xportMenu = new ContextMenuStrip();
            xportOptionsToolStripMenuItem = new ToolStripMenuItem();
            ((ISupportInitialize)splitContainer3).BeginInit();
            splitContainer3.Panel1.SuspendLayout();
            splitContainer3.Panel2.SuspendLayout();
            splitContainer3.SuspendLayout();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            ((ISupportInitialize)splitContainer2).BeginInit();
            splitContainer2.Panel1.SuspendLayout();
            splitContainer2.Panel2.SuspendLayout();
            splitContainer2.SuspendLayout();
            xportMenu.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer3
            // 
            resources.ApplyResources(splitContainer3, "splitContainer3");
            splitContainer3.FixedPanel = FixedPanel.Panel2;
            splitContainer3.Name = "splitContainer3";
            splitContainer3.Panel1.Controls.Add(splitContainer1);
            splitContainer3.Panel2.Controls.Add(refreshButton);
            splitContainer3.Panel2.Controls.Add(okButton);
            splitContainer3.Panel2.Controls.Add(cancelButton);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(splitContainer1, "splitContainer1");
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Panel1.Controls.Add(splitContainer2);
            splitContainer1.Panel2.Controls.Add(connectionProperties);
            // 
            // splitContainer2
            // 
            resources.ApplyResources(splitContainer2, "splitContainer2");
            splitContainer2.FixedPanel = FixedPanel.Panel2;
            splitContainer2.Name = "splitContainer2";
            splitContainer2.Panel1.Controls.Add(connectionList);
            splitContainer2.Panel2.Controls.Add(connectionMoveDownButton);
            splitContainer2.Panel2.Controls.Add(addButton);
            splitContainer2.Panel2.Controls.Add(removeButton);
            splitContainer2.Panel2.Controls.Add(connectionMoveUpButton);
            // 
            // connectionList
            // 
            resources.ApplyResources(connectionList, "connectionList");
            connectionList.DrawMode = DrawMode.OwnerDrawFixed;
            connectionList.FormattingEnabled = true;
            connectionList.IconWidth = 0;
            connectionList.Name = "connectionList";
            connectionList.ShowIcons = false;
            connectionList.SelectedIndexChanged += ConnectionListSelectedIndexChanged;
            connectionList.DoubleClick += ConnectionListDoubleClick;
            connectionList.MouseUp += connectionList_MouseUp;
            // 
            // connectionMoveDownButton
            // 
            resources.ApplyResources(connectionMoveDownButton, "connectionMoveDownButton");
            connectionMoveDownButton.Name = "connectionMoveDownButton";
            connectionMoveDownButton.UseVisualStyleBackColor = true;
            connectionMoveDownButton.Click += connectionMoveDownBtn_Click;
            // 
            // addButton
            // 
            resources.ApplyResources(addButton, "addButton");
            addButton.Name = "addButton";
            addButton.UseVisualStyleBackColor = true;
            addButton.Click += addButton_Click;
            // 
            // removeButton
            // 
            resources.ApplyResources(removeButton, "removeButton");
            removeButton.Name = "removeButton";
            removeButton.UseVisualStyleBackColor = true;
            removeButton.Click += RemoveButtonClick;
            // 
            // connectionMoveUpButton
            // 
            resources.ApplyResources(connectionMoveUpButton, "connectionMoveUpButton");
            connectionMoveUpButton.Name = "connectionMoveUpButton";
            connectionMoveUpButton.UseVisualStyleBackColor = true;
            connectionMoveUpButton.Click += connectionMoveUpButton_Click;
            // 
            // connectionProperties
            // 
            resources.ApplyResources(connectionProperties, "connectionProperties");
            connectionProperties.LineColor = SystemColors.Control;
            connectionProperties.Name = "connectionProperties";
            connectionProperties.PropertySort = PropertySort.Categorized;
            connectionProperties.PropertyValueChanged += ConnectionPropertiesPropertyValueChanged;
            // 
            // refreshButton
            // 
            resources.ApplyResources(refreshButton, "refreshButton");
            refreshButton.Name = "refreshButton";
            refreshButton.UseVisualStyleBackColor = true;
            refreshButton.Click += refreshButton_Click;
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += OkButtonClick;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += CancelButtonClick;
            // 
            // xportMenu
            // 
            xportMenu.Items.AddRange(new ToolStripItem[] { xportOptionsToolStripMenuItem });
            xportMenu.Name = "xportMenu";
            resources.ApplyResources(xportMenu, "xportMenu");
            // 
            // xportOptionsToolStripMenuItem
            // 
            xportOptionsToolStripMenuItem.Name = "xportOptionsToolStripMenuItem";
            resources.ApplyResources(xportOptionsToolStripMenuItem, "xportOptionsToolStripMenuItem");
            xportOptionsToolStripMenuItem.Click += xportOptionsToolStripMenuItem_Click;
            // 
            // SetupForm
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(splitContainer3);
            DoubleBuffered = true;
            Name = "SetupForm";
            splitContainer3.Panel1.ResumeLayout(false);
            splitContainer3.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer3).EndInit();
            splitContainer3.ResumeLayout(false);
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            splitContainer2.Panel1.ResumeLayout(false);
            splitContainer2.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer2).EndInit();
            splitContainer2.ResumeLayout(false);
            xportMenu.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
