/*
 * Shows a flat bound list as a tree. The list comes from a CurrencyManager looked up in
 * BindingContext with DataSource and DataMember. Named properties of each item give its text,
 * parent, icon, colours and tool tip. BuildTree turns the list into nodes, and two dictionaries
 * map each item to its node and each node back to its item. List change events add, update or
 * rebuild nodes on the UI thread. An owner-draw path paints the per-node colours, and a Scroll
 * event is raised from window messages using user32's scroll position calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

namespace QuaraTro.Controls
{
   public class DataTreeView : TreeView
   {
      [DllImport("user32.dll", CharSet = CharSet.Auto)]
      public static extern int GetScrollPos(int hWnd, int nBar);

      [DllImport("user32.dll")]
      static extern int SetScrollPos(IntPtr hWnd, int nBar, int nPos,
                                     bool bRedraw);
      private const int SB_HORZ = 0;
      /// <summary>
      /// Selects the vertical scroll bar in the GetScrollPos and SetScrollPos calls below.
      /// </summary>
      private const int SB_VERT = 1;

      // defines
      public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);

      /// <summary>
      /// The Windows vertical-scroll message that WndProc checks for before raising Scroll.
      /// </summary>
      private const int WM_VSCROLL = 277;
      private const int SB_THUMBPOSITION = 4;
      private const int SB_THUMBTRACK = 5;
      private const int SB_ENDSCROLL = 8;

      /// <summary>
      /// Holds one 16x16 copy of each distinct icon, keyed by the icon's hash code as text; it is
      /// installed as the control's ImageList in the constructor.
      /// </summary>
      private readonly ImageList _iconImageList;

      private object _dataSource;
      private string _dataMember;
      private CurrencyManager _currManager;
      private string _displayMember;
      private string _valueMember;
      private string _parentMember;
      private string _iconMember;
      private string _backColorMember;
      private string _foreColorMember;
      private string _toolTipMember;

      /// <summary>
      /// Resolved from the member names by UpdateProperties. Each stays null when its name is null
      /// or no item property of that exact name exists, and the matching getter then returns a
      /// default.
      /// </summary>
      private PropertyDescriptor _displayProperty;
      private PropertyDescriptor _valueProperty;
      private PropertyDescriptor _parentProperty;
      private PropertyDescriptor _iconProperty;
      private PropertyDescriptor _backColorProperty;
      private PropertyDescriptor _foreColorProperty;
      private PropertyDescriptor _toolTipProperty;

      /// <summary>
      /// Filled only by AddItem and emptied by ResetTree. Items are keys, so a ParentMember value
      /// must be the parent item itself to be found here; if two items compare equal, the later
      /// one's node replaces the earlier one's.
      /// </summary>
      readonly Dictionary<object, TreeNode> _objectToNode;
      readonly Dictionary<TreeNode, object> _nodeToObject;

      private ScrollEventHandler _scrollHandler;

      public DataTreeView()
      {
         _objectToNode = new Dictionary<object, TreeNode>();
         _nodeToObject = new Dictionary<TreeNode, object>();

         _iconImageList = new ImageList();
         _iconImageList.ImageSize = new Size(16, 16);
         _iconImageList.ColorDepth = ColorDepth.Depth32Bit;

         // Without this list the ImageKey set on each node would not resolve to an image.
         ImageList = _iconImageList;
      }

      [DefaultValue(null)]
      [Category("Data")]
      [TypeConverter("System.Windows.Forms.Design.DataSourceConverter, System.Design")]
      public object DataSource
      {
         get
         {
            return (_dataSource);
         }
         set
         {
            // Setting the same source again does not rebind or rebuild.
            if (_dataSource == value)
               return;

            _dataSource = value;

            UpdateDataBinding();
         }
      }

      [DefaultValue(null)]
      [Editor("System.Windows.Forms.Design.DataMemberListEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
      [Category("Data")]
      public string DataMember
      {
         get
         {
            return (_dataMember);
         }
         set
         {
            if (_dataMember == value)
               return;

            _dataMember = value;

            UpdateDataBinding();
         }
      }

      [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
      [Category("Data")]
      [DefaultValue("")]
      [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design")]
      public string DisplayMember
      {
         get
         {
            return (_displayMember);
         }
         set
         {
            if (_displayMember == value)
               return;

            _displayMember = value;

            // Re-resolves every descriptor, not only this one, and then rebuilds. BuildTree
            // returns at once while no CurrencyManager is bound.
            UpdateProperties();
            BuildTree();
         }
      }

      [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
      [Category("Data")]
      [DefaultValue("")]
      [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design")]
      public string ValueMember
      {
         get
         {
            return (_valueMember);
         }
         set
         {
            if (_valueMember == value)
               return;

            _valueMember = value;

            UpdateProperties();
            BuildTree();
         }
      }

      [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
      [Category("Data")]
      [DefaultValue("")]
      [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design")]
      public string ParentMember
      {
         get
         {
            return (_parentMember);
         }
         set
         {
            if (_parentMember == value)
               return;

            _parentMember = value;

            UpdateProperties();
            BuildTree();
         }
      }

      [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
      [Category("Data")]
      [DefaultValue("")]
      [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design")]
      public string IconMember
      {
         get
         {
            return (_iconMember);
         }
         set
         {
            if (_iconMember == value)
               return;

            _iconMember = value;

            UpdateProperties();
            BuildTree();
         }
      }

      [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
      [Category("Data")]
      [DefaultValue("")]
      [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design")]
      public string BackColorMember
      {
         get
         {
            return (_backColorMember);
         }
         set
         {
            if (_backColorMember == value)
               return;

            _backColorMember = value;

            UpdateProperties();
            BuildTree();
         }
      }

      [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
      [Category("Data")]
      [DefaultValue("")]
      [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design")]
      public string ForeColorMember
      {
         get
         {
            return (_foreColorMember);
         }
         set
         {
            if (_foreColorMember == value)
               return;

            _foreColorMember = value;

            UpdateProperties();
            BuildTree();
         }
      }

      [Editor("System.Windows.Forms.Design.DataMemberFieldEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
      [Category("Data")]
      [DefaultValue("")]
      [TypeConverter("System.Windows.Forms.Design.DataMemberFieldConverter, System.Design")]
      public string ToolTipMember
      {
         get
         {
            return (_toolTipMember);
         }
         set
         {
            if (_toolTipMember == value)
               return;

            _toolTipMember = value;

            UpdateProperties();
            BuildTree();
         }
      }

      [Category("Appearance")]
      [DefaultValue(false)]
      public bool ColorNodes
      {
         // Owner-drawn text is what makes OnDrawNode run, so node BackColor and ForeColor are
         // painted only while this is true.
         get { return DrawMode == TreeViewDrawMode.OwnerDrawText; }
         set { DrawMode = value ? TreeViewDrawMode.OwnerDrawText : TreeViewDrawMode.Normal; }
      }

      /// <summary>
      /// Exposes the live dictionary, so it changes whenever the tree is rebuilt.
      /// </summary>
      public Dictionary<TreeNode, object> NodeToObject { get { return _nodeToObject; } }

      private CurrencyManager CurrManager
      {
         get { return (_currManager); }
         set
         {
            if (_currManager == value)
               return;

            // The handler is taken off the old manager first, so its list changes no longer reach
            // this tree.
            if (_currManager != null)
            {
               _currManager.ListChanged -= CurrManagerListChanged;
            }

            _currManager = value;

            if (_currManager != null)
            {
               _currManager.ListChanged += CurrManagerListChanged;
               UpdateProperties();
               BuildTree();
            }
            else
            {
               // With no manager the tree is emptied rather than left showing the old list.
               ResetTree();
            }
         }
      }

      private void UpdateProperties()
      {
         // All descriptors are cleared first, so none from a previous list outlives a change of
         // list or member.
         _displayProperty = null;
         _valueProperty = null;
         _parentProperty = null;
         _iconProperty = null;
         _backColorProperty = null;
         _foreColorProperty = null;
         _toolTipProperty = null;

         if (CurrManager == null)
            return;

         // Find with ignoreCase false needs each member name to match the property name's case
         // exactly.
         PropertyDescriptorCollection pdc = CurrManager.GetItemProperties();

         if (DisplayMember != null)
            _displayProperty = pdc.Find(DisplayMember, false);

         if (ValueMember != null)
            _valueProperty = pdc.Find(ValueMember, false);

         if (ParentMember != null)
            _parentProperty = pdc.Find(ParentMember, false);

         if (IconMember != null)
            _iconProperty = pdc.Find(IconMember, false);

         if (BackColorMember != null)
            _backColorProperty = pdc.Find(BackColorMember, false);

         if (ForeColorMember != null)
            _foreColorProperty = pdc.Find(ForeColorMember, false);

         if (ToolTipMember != null)
            _toolTipProperty = pdc.Find(ToolTipMember, false);
      }

      private void UpdateDataBinding()
      {
         if (DataSource == null)
         {
            CurrManager = null;
            return;
         }

         // Without a binding context nothing changes yet; OnBindingContextChanged calls back here
         // once one is set.
         if (BindingContext == null)
            return;

         try
         {
            CurrManager = (CurrencyManager)BindingContext[DataSource, DataMember];
         }
         catch (ArgumentException)
         {
            // BindingContext throws ArgumentException when DataMember names nothing in the source;
            // the tree is then cleared.
            CurrManager = null;
         }
      }

      private void ResetTree()
      {
         BeginUpdate();

         Nodes.Clear();

         _objectToNode.Clear();
         _nodeToObject.Clear();

         EndUpdate();
      }

      /// <summary>
      /// Builds in two stages because a child may come before its parent in the list. For example,
      /// with A (no parent), C (parent B) and B (parent A) at indexes 0, 1 and 2, the first loop
      /// adds A and defers C and B. If C is checked before B is attached, it waits for the next
      /// pass, which adds it under B.
      /// </summary>
      private void BuildTree()
      {
         if (DataSource == null || CurrManager == null)
            return;

         ResetTree();

         BeginUpdate();

         var deferredItems = new Dictionary<int, object>();

         // Null items are skipped. Items whose parent is null go straight to the root.
         for (int i = 0; i < CurrManager.Count; i++)
         {
            object o = GetObject(i);

            if (o != null)
            {
               object parent = GetParent(o);
               if (parent == null)
               {
                  AddItem(o, null, i);
               }
               else
               {
                  deferredItems[i] = o;
               }
            }
         }

         // Hang on to objects which don't yet have a parent item to attach to
         bool changed = true;
         // Passes repeat only while the previous pass attached something. Items whose parent never
         // gets a node, such as a missing parent or a cycle, end the loop with no change.
         while (changed && deferredItems.Count > 0)
         {
            changed = false;

            var resolvedItems = new List<int>();

            foreach (KeyValuePair<int, object> item in deferredItems)
            {
               object parentItem = GetParent(item.Value);

               if (_objectToNode.ContainsKey(parentItem))
               {
                  AddItem(item.Value, parentItem, item.Key);                  
                  // Keys are removed after the foreach, because removing from a dictionary while
                  // enumerating it throws.
                  resolvedItems.Add(item.Key);

                  changed = true;
               }
            }

            foreach (int key in resolvedItems)
            {
               deferredItems.Remove(key);
            }
         }
            

         // Add remaining items to root node
         foreach (KeyValuePair<int, object> item in deferredItems)
         {
            // Leftover items still appear, but at the top level instead of under their parent.
            AddItem(item.Value, null, item.Key);
         }

         Sort();

         EndUpdate();
      }

      private void AddItem(int idx)
      {
         object o = GetObject(idx);

         // Used for ItemAdded, where the index must name an existing non-null item.
         if (o == null)
            throw(new IndexOutOfRangeException());

         object parent = GetParent(o);

         AddItem(o, parent, idx);
      }

      private void AddItem(object obj, object parent, int idx)
      {
         TreeNode parentNode = null;
         TreeNodeCollection nodes;

         // Create root node
         if (parent == null)
         {
            nodes = Nodes;
         }
         else
         {
            // The parent must already have a node; otherwise the dictionary indexer throws
            // KeyNotFoundException.
            parentNode = _objectToNode[parent];
            nodes = parentNode.Nodes;
         }

         // Extract data
         string display = GetDisplay(obj);
         Color backcolor = GetBackColor(obj);
         Color forecolor = GetForeColor(obj);
         string tooltip = GetToolTip(obj);

         Icon icon = GetIcon(obj);

         // A null icon gives an empty key and no image. Equal hash codes share one list entry, so
         // each icon is copied into the list at 16x16 only once.
         string iconKey = icon != null ? icon.GetHashCode().ToString() : string.Empty;
         if (icon != null && !_iconImageList.Images.ContainsKey(iconKey))
            _iconImageList.Images.Add(iconKey, new Icon(icon, 16, 16));

         // Create node
         var node = new TreeNode(display);

         // Store data
         _objectToNode[obj] = node;
         _nodeToObject[node] = obj;

         // Set node parameters
         node.ImageKey = iconKey;
         node.SelectedImageKey = iconKey;
         node.BackColor = backcolor;
         node.ForeColor = forecolor;
         node.ToolTipText = tooltip;

         // Add node to parent node
         nodes.Add(node);

         // Expanding the parent keeps a newly attached child visible.
         if (parentNode != null)
            parentNode.Expand();
      }

      private void UpdateItem(int idx)
      {
         object obj = GetObject(idx);
         object parentObj = GetParent(obj);

         // Extract data
         string display = GetDisplay(obj);
         Color backcolor = GetBackColor(obj);
         Color forecolor = GetForeColor(obj);
         string tooltip = GetToolTip(obj);

         // The item must already have a node; an item not in the map throws here.
         TreeNode node = _objectToNode[obj];

         Icon icon = GetIcon(obj);
         string iconKey = icon != null ? icon.GetHashCode().ToString() : string.Empty;
         if (icon != null && !_iconImageList.Images.ContainsKey(iconKey))
            _iconImageList.Images.Add(iconKey, new Icon(icon, 16, 16));
         
         // Update node
         node.Text = display;
         node.ImageKey = iconKey;
         node.SelectedImageKey = iconKey;
         node.BackColor = backcolor;
         node.ForeColor = forecolor;
         node.ToolTipText = tooltip;

         // A parent that is null or has no node moves the node to the root.
         TreeNode parentNode = parentObj != null && _objectToNode.ContainsKey(parentObj)
            ? _objectToNode[parentObj]
            : null;

         // The node is moved only when its parent changed. It is detached from its old collection
         // before being added to the new one, because a TreeNode can belong to only one
         // collection.
         if (node.Parent != parentNode)
         {
            if (node.Parent != null)
               node.Parent.Nodes.Remove(node);
            else
               Nodes.Remove(node);

            if (parentNode != null)
            {
               parentNode.Nodes.Add(node);
               parentNode.Expand();
            }
            else
            {
               Nodes.Add(node);
            }
         }
      }

      private string GetDisplay(object o)
      {
         // A null result leaves the node with no text.
         if (_displayProperty == null)
            return (null);

         object value = _displayProperty.GetValue(o);

         if (value == null)
            return (null);

         return (value.ToString());
      }

      private object GetValue(object o)
      {
         if (_valueProperty != null)
            return (_valueProperty.GetValue(o));

         return (null);
      }

      private object GetParent(object o)
      {
         if (_parentProperty != null)
            return (_parentProperty.GetValue(o));

         return (null);
      }

      private Icon GetIcon(object o)
      {
         if (_iconProperty != null)
            return ((Icon)_iconProperty.GetValue(o));

         return (null);
      }

      private Color GetBackColor(object o)
      {
         // The bound property must return a Color; Color.Empty tells OnDrawNode to skip the fill.
         if (_backColorProperty != null)
            return ((Color)_backColorProperty.GetValue(o));
         
         return (Color.Empty);
      }

      private Color GetForeColor(object o)
      {
         if (_foreColorProperty != null)
            return ((Color)_foreColorProperty.GetValue(o));

         return (Color.Empty);
      }

      private string GetToolTip(object o)
      {
         // The bound property must return a string or null.
         if(_toolTipProperty != null)
            return (string)_toolTipProperty.GetValue(o);

         return string.Empty;
      }

      private object GetObject(int idx)
      {
         return CurrManager.List[idx];
      }

      private void CurrManagerListChanged(object sender, ListChangedEventArgs e)
      {
         MethodInvoker invoker = null;

         // Changes raised on another thread are posted to the UI thread, where this method runs
         // again with the same arguments.
         if (InvokeRequired)
         {
            invoker = (() => CurrManagerListChanged(sender, e));

            BeginInvoke(invoker);

            return;
         }

         switch (e.ListChangedType)
         {
            // Only additions and in-place changes are applied node by node. Every other change
            // type, such as deletions, moves and resets, rebuilds the whole tree.
            case ListChangedType.ItemAdded:
               AddItem(e.NewIndex);
               break;
            case ListChangedType.ItemChanged:
               UpdateItem(e.NewIndex);
               break;
            default:
               BuildTree();
               break;
         }
      }

      protected override void OnBindingContextChanged(EventArgs e)
      {
         // Binding is resolved here because a new control has no usable binding context until it
         // is sited, for example on a form.
         if (BindingContext != null)
            UpdateDataBinding();

         base.OnBindingContextChanged(e);
      }

      protected override void OnDrawNode(DrawTreeNodeEventArgs e)
      {
         if (e.Node.BackColor != Color.Empty)
         {
            // The fill runs from the node's left edge to the control's width, so the colour covers
            // the rest of the row and not only the text.
            e.Graphics.FillRectangle(new SolidBrush(e.Node.BackColor), e.Bounds.Left, e.Bounds.Top, Width - e.Bounds.Left, e.Bounds.Height);
         }

         // Nodes without their own foreground colour use the control's ForeColor.
         Color fontColor = e.Node.ForeColor == Color.Empty ? ForeColor : e.Node.ForeColor;
         e.Graphics.DrawString(e.Node.Text, Font, new SolidBrush(fontColor), e.Bounds.Left, e.Bounds.Top, new StringFormat(StringFormatFlags.NoWrap));

         base.OnDrawNode(e);
      }

      /// <summary>
      /// Handlers are combined and removed without a lock. If another thread changed _scrollHandler
      /// between the read and the exchange, CompareExchange returns a different value and the loop
      /// retries with the new one.
      /// </summary>
      public event ScrollEventHandler Scroll
      {
          add
          {
              ScrollEventHandler oldHandler;
              ScrollEventHandler cloneBinding;
              do
              {
                  oldHandler = _scrollHandler;
                  cloneBinding = (ScrollEventHandler) Delegate.Combine(oldHandler, value);
              } while (oldHandler != Interlocked.CompareExchange(ref _scrollHandler, cloneBinding, oldHandler));
          }
          remove
          {
              ScrollEventHandler oldHandler;
              ScrollEventHandler cloneBinding;
              do
              {
                  oldHandler = _scrollHandler;
                  cloneBinding = (ScrollEventHandler) Delegate.Remove(oldHandler, value);
              } while (oldHandler != Interlocked.CompareExchange(ref _scrollHandler, cloneBinding, oldHandler));
          }
      }

      /// <summary>
      /// Set the vertical position of a treeview.
      /// </summary>
      /// <param name="pos">Scroll possition in pixel.</param>
      public void SetScrollPosition(int pos)
      {
         // No update is made when the bar is already at the requested position.
         if (pos != GetScrollPosition())
         {
            BeginUpdate();

            try
            {
               // BeginUpdate and EndUpdate around the call suspend and then resume redrawing of
               // the tree.
               SetScrollPos(Handle, SB_VERT, pos, true);
            }
            catch (DllNotFoundException)
            {
               // No user32 (Mono): the position stays.
            }
            catch (EntryPointNotFoundException)
            {
            }

            EndUpdate();
         }
      }

      /// <summary>
      /// Get the vertical scroll position of a treeview.
      /// </summary>
      public int GetScrollPosition()
      {
         try
         {
            // The window handle is passed as an int to match the import's signature.
            return GetScrollPos((int)Handle, SB_VERT);
         }
         catch (DllNotFoundException)
         {
            // No user32 (Mono): reported as the top.
            return 0;
         }
         catch (EntryPointNotFoundException)
         {
            return 0;
         }
      }

      /// <summary>
      /// Catches the scroll switch in the WndProc and raises the Scroll event.
      /// </summary>
      /// <param name="m">The new message. OUT</param>
       protected override void WndProc(ref Message m)
      {
          // The base runs first, so the scroll has been applied before the position is read for
          // the event.
          base.WndProc(ref m);

          if (_scrollHandler != null && m.Msg == WM_VSCROLL)
          {
              int wParam = m.WParam.ToInt32();
              // The low word of wParam is the scroll request code. Its values line up with
              // ScrollEventType; for example, 5 (SB_THUMBTRACK) casts to ThumbTrack.
              int nValue = (ushort)(wParam & 0xFFFF);

              // The event's new value is the current vertical position, read after the scroll.
              _scrollHandler(this, new ScrollEventArgs((ScrollEventType)nValue, GetScrollPosition()));
          }
      }
  }
}
