using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
  /// <summary>
  /// ListBox extension that allows setting a background color for each item.
  /// </summary>
  public class ColoredListBox : ListBox
  {
    private Dictionary<object, Color> mItemColors;
    private Dictionary<object, Bitmap> mItemIcons;
    private bool mShowIcons;
    private int mIconWidth;

    /// <summary>
    /// Initializes a new instance of <see cref="ColoredListBox"/> class.
    /// </summary>
    public ColoredListBox() {
      // Both maps are keyed by the item object itself, so equal items share one colour and one
      // icon.
      mItemColors = new Dictionary<object, Color>();
      mItemIcons = new Dictionary<object, Bitmap>();
      // Owner drawing is required, or OnDrawItem is never called and colours and icons never show.
      DrawMode = DrawMode.OwnerDrawFixed;
    }

    /// <summary>
    /// Specifies whether icons are shown or not.
    /// </summary>
    [DefaultValue("false"), Category("Data")]
    public bool ShowIcons {
      get {
        return mShowIcons;
      }

      set {
        // Skipping unchanged values avoids a needless repaint.
        if (mShowIcons == value)
          return;

        mShowIcons = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Specifies the icon width.
    /// </summary>
    [Category("Data"), DefaultValue("13")]
    public int IconWidth {
      get {
        return mIconWidth;
      }

      set {
        if (mIconWidth == value)
          return;

        mIconWidth = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Sets a background color of an item.
    /// </summary>
    /// <param name="item">Item to change a backrground color of.</param>
    /// <param name="color">Color to set.</param>
    public void SetColor(
        object item,
        Color color)
    {
      mItemColors[item] = color;
      Invalidate();
    }

    /// <summary>
    /// Sets a background color of an item.
    /// </summary>
    /// <param name="index">Zero-based index of an item to change a background color of.</param>
    /// <param name="color">Color to set.</param>
    public void SetColor(
        int index,
        Color color)
    {
      // Out-of-range indices are ignored silently rather than throwing.
      if ((0 <= index) && (index < Items.Count))
        SetColor(Items[index], color);
    }

    /// <summary>
    /// Sets background color of every item to the background color of the control.
    /// </summary>
    public void ClearColors() {
      mItemColors.Clear();
      Invalidate();
    }

    /// <summary>
    /// Remove the background color of an item.
    /// The background color of the item will be the background color of the control.
    /// </summary>
    /// <param name="item">Item to change a background color of.</param>
    public void ClearColor(object item) {
      mItemColors.Remove(item);
      Invalidate();
    }

    /// <summary>
    /// Remove the background color of an item.
    /// The background color of the item will be the background color of the control.
    /// </summary>
    /// <param name="index">Zero-based index of an item to change a background color of.</param>
    public void ClearColor(int index) {
      if ((0 <= index) && (index < Items.Count))
        ClearColor(Items[index]);
    }

    /// <summary>
    /// Sets an icon of an item.
    /// </summary>
    /// <param name="item">Item to change an icon of.</param>
    /// <param name="icon">Icon to set</param>
    public void SetIcon(
        object item,
        Bitmap icon)
    {
      mItemIcons[item] = icon;
      Invalidate();
    }

    /// <summary>
    /// Sets an icon of an item.
    /// </summary>
    /// <param name="index">Zero-based index of an item to change an icon of.</param>
    /// <param name="icon">Icon to set</param>
    public void SetIcon(
        int index,
        Bitmap icon)
    {
      if ((0 <= index) && (index < Items.Count))
        SetIcon(Items[index], icon);
    }

    /// <summary>
    /// Remove the icon of every item.
    /// </summary>
    public void ClearIcons() {
      mItemIcons.Clear();
      Invalidate();
    }

    /// <summary>
    /// Remove the icon of an item.
    /// </summary>
    /// <param name="item">Item to change an icon of.</param>
    public void ClearIcon(object item) {
      mItemIcons.Remove(item);
      Invalidate();
    }

    /// <summary>
    /// Remove the icon of an item.
    /// </summary>
    /// <param name="index">Zero-based index of an item to change an icon of.</param>
    public void ClearIcon(int index) {
      if ((0 <= index) && (index < Items.Count))
        ClearIcon(Items[index]);
    }

    /// <summary>
    /// Raises the OnDrawItem event, which draws a specified item. This item is part of the owner-drawn <see cref="ListBox"/>.
    /// </summary>
    /// <param name="e">The <see cref="DrawItemEventArgs">DrawItemEventArgs</see> which contains the event data.</param>
    protected override void OnDrawItem(DrawItemEventArgs e) {
      // In the designer the base drawing is used and the colour and icon maps are ignored.
      if (DesignMode) {
        base.OnDrawItem(e);
        return;
      }

      // The index can be -1, for example when the list is empty, so only valid indices are drawn.
      if ((0 <= e.Index) && (e.Index < Items.Count)) {
        var item = Items[e.Index];
        var item_text = GetItemText(item);

        var text_color = e.ForeColor;
        var back_color = mItemColors.ContainsKey(item)
            ? mItemColors[item]
            : BackColor;

        // For a selected item the item colour becomes the text colour and the system selection
        // colour fills the background, so the item colour stays visible (named here: Mono's
        // e.BackColor is the control's colour, not the selection colour).
        if ((e.State & DrawItemState.Selected) > 0) {
          text_color = back_color;
          back_color = SystemColors.Highlight;
        }

        e.Graphics.FillRectangle(
            new SolidBrush(back_color),
            e.Bounds);

        // Get a text bounds
        var text_bounds = e.Bounds;

        // If we show icons then draw the icon and shift the text bounds.
        if (mShowIcons) {
          // An item with no icon still has its text shifted, so text in the list stays aligned.
          var icon = mItemIcons.ContainsKey(item)
              ? mItemIcons[item]
              : null;

          // if the icon is not null then draw it
          if (icon != null) {
            // The icon is centred vertically; with ItemHeight 16 and an icon 10 high it is drawn 3
            // pixels down.
            e.Graphics.DrawImage(
                icon,
                e.Bounds.X,
                e.Bounds.Y + ((ItemHeight - icon.Height) / 2));
          }
          // The text area shrinks by IconWidth whether or not the icon is wider, so a wider icon
          // is overdrawn by the text.
          text_bounds = new Rectangle(
              text_bounds.X + mIconWidth,
              text_bounds.Y,
              text_bounds.Width - mIconWidth,
              text_bounds.Height);
        }

        // A transparent text background keeps the filled item colour behind the text.
        TextRenderer.DrawText(
            e.Graphics,
            item_text,
            e.Font,
            text_bounds,
            text_color,
            Color.Transparent,
            TextFormatFlags.SingleLine | TextFormatFlags.WordEllipsis);
      }
    }
  }
}
