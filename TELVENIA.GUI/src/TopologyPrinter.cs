namespace TELVENIA.GUI
{
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using TELVENIA.Device;
	using TELVENIA.Device.Parameter.RadioNetwork;
	using TELVENIA.Device.Types;

	/// <summary>
	/// Draws the radio network as a tree: one row per component, indented below its parent and
	/// joined to it by a line in the colour of the component's signal class. Drawn at the scale of
	/// the Printer's pages (10 px per mm), or at screen scale for an exported image.
	/// </summary>
	public class TopologyPrinter
	{
		private static readonly Color[] SignalClassColors =
		{
			Color.Gray,      // None
			Color.Red,       // Low
			Color.Orange,    // Mid
			Color.Green      // High
		};

		private class Row
		{
			public Component Component;
			public int Level;
			public int ParentRow;
		}

		private int mRowHeight;
		private int mIndent;
		private int mIconSize;
		private Font mFont;

		private void SetScale(bool screen)
		{
			// Screen scale is a third of the print scale.
			var scale = screen ? 1 : 3;
			mRowHeight = 30 * scale;
			mIndent = 40 * scale;
			mIconSize = 20 * scale;
			mFont = new Font("Arial", 12 * scale, FontStyle.Regular, GraphicsUnit.Pixel);
		}

		/// <summary>
		/// The tree on pages of width x height pixels, rows split between the pages; with a width
		/// or height below 1 the whole tree on one image of its own size. An empty list when there
		/// is no component.
		/// </summary>
		public List<Bitmap> printTopology(ComponentList components, int width, int height, bool screen = false)
		{
			SetScale(screen);
			var rows = new List<Row>();
			foreach (var root in components.Where(c => c.Parent == null || c.Parent is NullParent).OrderBy(c => c.Id))
			{
				AddRows(components, root, 0, -1, rows);
			}

			var images = new List<Bitmap>();
			if (rows.Count == 0)
			{
				return images;
			}

			using (var measure = Graphics.FromImage(new Bitmap(1, 1)))
			{
				var fullWidth = rows.Max(r => RowTextLeft(r) + (int)measure.MeasureString(RowText(r.Component), mFont).Width) + mIndent;
				if (width < 1 || height < 1)
				{
					// At least as wide as the legend, which goes below it on an exported image.
					width = System.Math.Max(fullWidth, printLegend(screen).Width);
					height = rows.Count * mRowHeight + mRowHeight / 2;
				}
			}

			var rowsPerPage = System.Math.Max(1, height / mRowHeight);
			for (var first = 0; first < rows.Count; first += rowsPerPage)
			{
				var bmp = new Bitmap(width, height);
				using (var g = Graphics.FromImage(bmp))
				{
					// Each page draws the whole tree moved up by the rows of the pages before it; the
					// bitmap clips the rest, so lines to parents on an earlier page still start at
					// the top edge.
					g.TranslateTransform(0, -first * mRowHeight);
					DrawRows(g, rows);
				}
				images.Add(bmp);
			}
			return images;
		}

		/// <summary>
		/// The line colours and the names of the signal classes they stand for, side by side.
		/// </summary>
		public Bitmap printLegend(bool screen = false)
		{
			SetScale(screen);
			var classes = new[] { SignalNoisePair.SignalClass.High, SignalNoisePair.SignalClass.Mid, SignalNoisePair.SignalClass.Low, SignalNoisePair.SignalClass.None };
			using (var measure = Graphics.FromImage(new Bitmap(1, 1)))
			{
				var width = classes.Sum(c => 2 * mIndent + (int)measure.MeasureString(SignalNoisePair.GetSignalClassName(c), mFont).Width);
				var bmp = new Bitmap(width + mIndent, mRowHeight);
				using (var g = Graphics.FromImage(bmp))
				{
					var x = mIndent / 2;
					foreach (var c in classes)
					{
						using (var pen = new Pen(SignalClassColors[(int)c], mIconSize / 6f))
						{
							g.DrawLine(pen, x, mRowHeight / 2, x + mIndent, mRowHeight / 2);
						}
						x += mIndent + mIndent / 4;
						var name = SignalNoisePair.GetSignalClassName(c);
						g.DrawString(name, mFont, Brushes.Black, x, (mRowHeight - mFont.Height) / 2);
						x += (int)g.MeasureString(name, mFont).Width + 3 * mIndent / 4;
					}
				}
				return bmp;
			}
		}

		private void AddRows(ComponentList components, Component c, int level, int parentRow, List<Row> rows)
		{
			// A component stands once in the tree, so a parent loop cannot repeat it.
			if (rows.Any(r => r.Component == c))
			{
				return;
			}
			rows.Add(new Row { Component = c, Level = level, ParentRow = parentRow });
			var row = rows.Count - 1;
			var parent = c as IParent;
			if (parent == null)
			{
				return;
			}
			foreach (var child in components.GetChildren(parent).OrderBy(k => k.Id))
			{
				AddRows(components, child, level + 1, row, rows);
			}
		}

		private string RowText(Component c)
		{
			return string.Format("{0} ({1})", c.FullName, DisplayComponent.GetTypeName(c));
		}

		private int RowTextLeft(Row r)
		{
			return mIndent / 2 + r.Level * mIndent + mIconSize + mIconSize / 2;
		}

		private void DrawRows(Graphics g, List<Row> rows)
		{
			var parameters = Program.DataManager.Device.Parameters;
			int diffLow = parameters.GetParameter<RequiredSignalNoiseDifferenceLow>().CastedValue;
			int diffMid = parameters.GetParameter<RequiredSignalNoiseDifferenceMid>().CastedValue;

			for (var i = 0; i < rows.Count; i++)
			{
				var r = rows[i];
				var x = mIndent / 2 + r.Level * mIndent;
				var y = i * mRowHeight + (mRowHeight - mIconSize) / 2;

				// The line runs down from the parent's icon and then right to this component's icon.
				if (r.ParentRow >= 0)
				{
					var snp = r.Component.CurrentSignalNoisePair;
					var signalClass = snp == null ? SignalNoisePair.SignalClass.None : snp.GetSignalClass(diffLow, diffMid);
					var px = x - mIndent + mIconSize / 2;
					var py = r.ParentRow * mRowHeight + (mRowHeight + mIconSize) / 2;
					using (var pen = new Pen(SignalClassColors[(int)signalClass], mIconSize / 6f))
					{
						g.DrawLines(pen, new[] { new Point(px, py), new Point(px, y + mIconSize / 2), new Point(x, y + mIconSize / 2) });
					}
				}

				g.DrawIcon(DisplayComponent.GetIcon(r.Component), new Rectangle(x, y, mIconSize, mIconSize));
				g.DrawString(RowText(r.Component), mFont, Brushes.Black, RowTextLeft(r), i * mRowHeight + (mRowHeight - mFont.Height) / 2);
			}
		}
	}
}
