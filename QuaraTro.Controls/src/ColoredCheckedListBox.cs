using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuaraTro.Controls
{
  /// <summary>
  /// CheckedListBox extension that allows setting a background color for each item in checked
  /// and unchecked state.
  /// </summary>
  public class ColoredCheckedListBox : CheckedListBox
  {
    /// <summary>
    /// Initializes a new instance of <see cref="ColoredCheckedListBox"/> class.
    /// </summary>
    public ColoredCheckedListBox() {
      CheckedColor = SystemColors.Window;
      UncheckedColor = SystemColors.Window;
    }

    /// <summary>
    /// Background color of the checked item.
    /// </summary>
    public Color CheckedColor { get; set; }

    /// <summary>
    /// Background color of the unchecked item.
    /// </summary>
    public Color UncheckedColor { get; set; }

    /// <summary>
    /// Raises the OnDrawItem event, which draws a specified item. This item is part of the owner-drawn <see cref="CheckedListBox"/>.
    /// </summary>
    /// <param name="e">The <see cref="DrawItemEventArgs">DrawItemEventArgs</see> which contains the event data.</param>
    protected override void OnDrawItem(DrawItemEventArgs e) {
      // The designer draws with the stock colours, so the per-state colours only show at run time.
      if (DesignMode) {
        base.OnDrawItem(e);
        return;
      }

      // A new args object is built because the background colour of the incoming one cannot be
      // changed.
      var new_args = new DrawItemEventArgs(
          e.Graphics,
          e.Font,
          new Rectangle(e.Bounds.Location, e.Bounds.Size),
          e.Index,
          e.State,
          e.ForeColor,
          CheckedIndices.Contains(e.Index) ? CheckedColor : UncheckedColor);

      base.OnDrawItem(new_args);
      // When disabled, a square as wide as the item is high is painted over the left edge, where
      // the check box sits.
      if (!Enabled)
        e.Graphics.FillRectangle(
            new SolidBrush(e.BackColor),
            e.Bounds.X,
            e.Bounds.Y,
            e.Bounds.Height,
            e.Bounds.Height);
    }
  }
}
