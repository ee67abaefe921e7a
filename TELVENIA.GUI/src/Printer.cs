/*
 * Renders a project report as page bitmaps and shows them in a print preview dialog that can also
 * print them. Print asks Update to build the sections selected by PrintPages flags into mPages.
 * The table sections draw a title, a date stamp and a table, and start a new bitmap whenever the
 * next row would reach the page bottom. The topology section wraps images from TopologyPrinter
 * instead. The PrintDocument's PrintPage handler sends one stored bitmap per call, scaled into the
 * margin bounds and limited to the chosen page range, and counts progress in currentPageId. The
 * bitmaps exist only for one Print call and are disposed once the dialog closes.
 */
namespace TELVENIA.GUI
{
	using QuaraTro.Properties;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Printing;
	using System.Linq;
	using TELVENIA.Data;
	using TELVENIA.Device;
	using TELVENIA.Device.Parameter;
	using TELVENIA.Device.Parameter.Attributes;
	using TELVENIA.Device.Types;
	using TELVENIA.GUI.Forms;

	public class Printer
	{
		/// <summary>
		/// Bitmap size of every page, in the 210:297 proportion of A4. At print time each page is
		/// scaled into the margin bounds, so only the proportion reaches paper.
		/// </summary>
		private readonly static Size PageSize = new Size(2100, 2970);

		// Global header
		private readonly static Font SectionHeadFont = new Font("Arial", 60, FontStyle.Bold, GraphicsUnit.Pixel);

		private readonly static Color SectionHeadFontColor = Color.FromArgb(0x00, 0x00, 0x00);

		private readonly static Brush SectionHeadFontBrush = new SolidBrush(SectionHeadFontColor);

		/// <summary>
		/// Vertical space kept for the section title; tables start at this y and topology images
		/// are drawn at it.
		/// </summary>
		private readonly static int SectionHeadHeight = 100;

		private readonly static Font DateStampFont = new Font("Arial", 30, FontStyle.Regular, GraphicsUnit.Pixel);

		/// <summary>
		/// The date is drawn this far from the right edge, at x = 2100 - 180 = 1920.
		/// </summary>
		private readonly static int DateStampWidth = 180;

		// Table
		private readonly static Color TableBorderColor = Color.FromArgb(0x3f, 0x3f, 0x3f);

		private readonly static Pen TableBorderPen = new Pen(TableBorderColor)
		{
			Width = 4
		};

		private readonly static Color TableHeadColor = Color.FromArgb(0xb3, 0xb3, 0xb3);

		private readonly static Brush TableHeadBrush = new SolidBrush(TableHeadColor);

		/// <summary>
		/// Modulus for alternating row backgrounds; it has to match the length of TableRowBrushes
		/// (two), or the brush index runs past the array.
		/// </summary>
		private readonly static int TableRowColorsCount = 2;

		private readonly static Color[] TableRowColors = new Color[]
		{
			Color.FromArgb(0xff, 0xff, 0xff),
			Color.FromArgb(0xdf, 0xdf, 0xdf)
		};

		private readonly static Brush[] TableRowBrushes = TableRowColors.Select(c => new SolidBrush(c)).ToArray();

		private readonly static Color TableFontColor = Color.FromArgb(0x00, 0x00, 0x00);

		private readonly static Brush TableFontBrush = new SolidBrush(TableFontColor);

		private readonly static Font TableHeadFont = new Font("Arial", 50, FontStyle.Bold, GraphicsUnit.Pixel);

		private readonly static Font TableRowFont = new Font("Arial", 40, FontStyle.Regular, GraphicsUnit.Pixel);

		private readonly static int TableHeadHeight = 65;

		private readonly static int TableRowHeight = 50;

		/// <summary>
		/// Inset of cell text below the top of its row or head bar.
		/// </summary>
		private readonly static int TableCellTextOffset = 5;

		/// <summary>
		/// Bit flags that can be combined. Overview is an alias of ComponentList. Complete (0x0f)
		/// covers the first four sections but not ComponentListWithStatus.
		/// </summary>
		[Flags]
		public enum PrintPages
		{
			None = 0x00,

			ComponentList = 0x01,

			Overview = ComponentList,

			Topology = 0x02,

			ProjectData = 0x04,

			Configuration = 0x08,

			Complete = 0x0f,

			/// <summary>
			/// Outside Complete; when set, Update prints the status list instead of the plain
			/// component list.
			/// </summary>
			ComponentListWithStatus = 0x10,
		}

		private Manager mDataManager;

		private TELVENIA.Device.Component mCentral;

		private PrintDocument mDocument;

		private PrintPreviewForm mPrintPreview;

		private List<Bitmap> mPages;

		/// <summary>
		/// Zero-based count of pages already sent in the running print job; reset to 0 after the
		/// last one so a later job starts again.
		/// </summary>
		private int currentPageId;

		/// <summary>
		/// The same PrintDocument is reused for every Print call; the margins are in hundredths of
		/// an inch, so 80 gives 0.8 inch on each side.
		/// </summary>
		public Printer(Manager dataManager)
		{
			this.mDataManager = dataManager;
			this.mDocument = new PrintDocument();
			this.mDocument.DocumentName = "TELVENIA Project";
			this.mDocument.PrintPage += this.printDocument_PrintPage;
			this.mDocument.DefaultPageSettings.Margins = new Margins(80, 80, 80, 80);
			this.mPages = new List<Bitmap>();
		}

		/// <summary>
		/// Order matters. Pages must exist before the preview is built because their count is
		/// passed to it. ShowDialog blocks, so the bitmaps are disposed only after previewing and
		/// any printing are done.
		/// </summary>
		public void Print(PrintPages pages)
		{
			this.Update(pages);
			this.mPrintPreview = new PrintPreviewForm(this.mDocument, this.mPages.Count);
			this.mPrintPreview.ShowDialog();
			this.mPages.ForEach(p => p.Dispose());
			this.mPages.Clear();
		}

		/// <summary>
		/// Sections are always generated in the same order: components, topology, project data,
		/// configuration. Example: 0x1f (Complete plus ComponentListWithStatus) yields the status
		/// list, then the other three sections.
		/// </summary>
		private void Update(PrintPages pages)
		{
			// Every section title shows the type name and PhysicalId of this central component.
			this.mCentral = (TELVENIA.Device.Component)this.mDataManager.Device.CentralParent;

			this.mPages.Clear();

			if ((pages & PrintPages.ComponentListWithStatus) > 0)
			{
				this.GenerateComponentsSection(true);
			}
			else if ((pages & PrintPages.ComponentList) > 0)
			{
				this.GenerateComponentsSection();
			}

			if ((pages & PrintPages.Topology) > 0)
			{
				this.GenerateTopologySection();
			}

			if ((pages & PrintPages.ProjectData) > 0)
			{
				this.GenerateProjectDataSection();
			}

			if ((pages & PrintPages.Configuration) > 0)
			{
				this.GenerateConfigurationSection();
			}
		}

		private Bitmap CreateEmptyPage()
		{
			var size = PageSize;
			return new Bitmap(size.Width, PageSize.Height);
		}

		/// <summary>
		/// Draws one table row per device component, continuing on new bitmaps as needed. With
		/// printStatus, a component that has status flags gets its formatted status on extra lines
		/// under its row.
		/// </summary>
		private void GenerateComponentsSection(bool printStatus = false)
		{
			var bmp = this.CreateEmptyPage();
			var graphics = Graphics.FromImage(bmp);

			var y0 = 0;
			var y1 = 0;

			// Title
			graphics.DrawString(
				string.Format(Strings.PrintHeaderComponents, DisplayComponent.GetTypeName(this.mCentral), this.mCentral.PhysicalId),
				SectionHeadFont,
				SectionHeadFontBrush,
				0,
				y0);

			// Date stamp
			graphics.DrawString(
				DateTime.Now.ToShortDateString(),
				DateStampFont,
				SectionHeadFontBrush,
				PageSize.Width - DateStampWidth,
				0);

			y0 += SectionHeadHeight;

			// Table
			var idWidth = (int)(0.06 * PageSize.Width);
			var nameWidth = (int)(0.15 * PageSize.Width);
			var typeWidth = (int)(0.15 * PageSize.Width);
			var parentWidth = (int)(0.07 * PageSize.Width);
			var zoneWidth = (int)(0.06 * PageSize.Width);
			var commentWidth = (int)(0.4 * PageSize.Width);
			var serialWidth = (int)(0.10 * PageSize.Width);

			var x00 = (int)(0.005 * PageSize.Width);
			var x01 = x00 + idWidth;
			var x02 = x01 + nameWidth;
			var x03 = x02 + typeWidth;
			var x04 = x03 + parentWidth;
			var x05 = x04 + zoneWidth;
			var x06 = x05 + commentWidth;

			// Right-aligns the serial number inside its cell.
			var style = new StringFormat()
			{
				Alignment = StringAlignment.Far
			};

			// Wrap width for status text, which spans the whole table rather than one column.
			var TableMaxWidth = (int)(0.99 * PageSize.Width);

			var x10 = x00;

			var x11 = x06 + serialWidth;

			// Table head
			y1 = y0;
			graphics.FillRectangle(TableHeadBrush, x10, y0, x11, TableHeadHeight);
			graphics.DrawString(Strings.PrintHeaderId, TableHeadFont, TableFontBrush, x00, y0 + TableCellTextOffset);
			graphics.DrawString(Strings.PrintHeaderName, TableHeadFont, TableFontBrush, x01, y0 + TableCellTextOffset);
			graphics.DrawString(Strings.PrintHeaderType, TableHeadFont, TableFontBrush, x02, y0 + TableCellTextOffset);
			graphics.DrawString(Strings.PrintHeaderParent, TableHeadFont, TableFontBrush, x03, y0 + TableCellTextOffset);
			graphics.DrawString(Strings.PrintHeaderZone, TableHeadFont, TableFontBrush, x04, y0 + TableCellTextOffset);
			graphics.DrawString(Strings.PrintHeaderComment, TableHeadFont, TableFontBrush, x05, y0 + TableCellTextOffset);
			graphics.DrawString(Strings.PrintHeaderSerial, TableHeadFont, TableFontBrush, x06, y0 + TableCellTextOffset);
			y0 += TableHeadHeight;

			// Components
			if (printStatus)
			{
				_ = this.mDataManager.Device.Parameters.GetParameter<TELVENIA.Device.Parameter.Signalling.OpticalSignalFilter>().CastedValue;
			}

			var row = 0;
			foreach (var c in this.mDataManager.Device.Components)
			{
				// Page break before a row that would reach the bottom. The border is closed around
				// the rows drawn so far and the bitmap is stored. Drawing resumes at y = 4, so the
				// 4-pixel border pen stays inside the new bitmap. Continuation pages have no title
				// and no table head.
				if (y0 + TableRowHeight >= PageSize.Height)
				{
					graphics.DrawRectangle(TableBorderPen, x10, y1, x11, y0 - y1);

					this.mPages.Add(bmp);
					bmp = this.CreateEmptyPage();

					graphics.Dispose();
					graphics = Graphics.FromImage(bmp);

					y0 = y1 = 4;
				}

				var hh = TableRowHeight;
				bool hasStatus = printStatus && c.ComponentStatus != null && (c.ComponentStatus.Flags != TELVENIA.Device.Types.ComponentStatus.ComponentStatusFlags.None);
				string statusString = hasStatus ? String.Format(Strings.PrintStatusFormat, c.ComponentStatus) : String.Empty;
				if (hasStatus)
				{
					// The status text is measured wrapped to TableMaxWidth and added to the row
					// height. Example: 90 pixels of status make a row of 50 + 90 = 140.
					SizeF size = graphics.MeasureString(statusString, TableRowFont, TableMaxWidth);
					hh += (int)size.Height;
				}

				// Background
				graphics.FillRectangle(TableRowBrushes[row % TableRowColorsCount], x10, y0, x11, hh);

				// Data
				graphics.DrawString(c.DisplayId, TableRowFont, TableFontBrush, new Rectangle(x00, y0 + TableCellTextOffset, idWidth, TableRowHeight));
				graphics.DrawString(c.Name, TableRowFont, TableFontBrush, new Rectangle(x01, y0 + TableCellTextOffset, nameWidth, TableRowHeight));
				graphics.DrawString(DisplayComponent.GetTypeName(c), TableRowFont, TableFontBrush, new Rectangle(x02, y0 + TableCellTextOffset, typeWidth, TableRowHeight));
				// The parent and zone cells are left blank when there is none.
				if (c.Parent != null)
				{
					graphics.DrawString(c.Parent.DisplayId, TableRowFont, TableFontBrush, new Rectangle(x03, y0 + TableCellTextOffset, parentWidth, TableRowHeight));
				}
				if (c.Zone != null)
				{
					graphics.DrawString(c.Zone.ShortName, TableRowFont, TableFontBrush, new Rectangle(x04, y0 + TableCellTextOffset, zoneWidth, TableRowHeight));
				}
				graphics.DrawString(c.Comment, TableRowFont, TableFontBrush, new Rectangle(x05, y0 + TableCellTextOffset, commentWidth, TableRowHeight));
				graphics.DrawString(c.PhysicalId.ToString(), TableRowFont, TableFontBrush, new Rectangle(x06, y0 + TableCellTextOffset, serialWidth, TableRowHeight), style);

				// Device status
				if (hasStatus)
				{
					// Status text goes below the single data line and uses the extra height
					// measured above.
					graphics.DrawString(statusString, TableRowFont, TableFontBrush, new Rectangle(x00, y0 + TableRowHeight, TableMaxWidth, hh - TableRowHeight));
				}

				y0 += hh;
				row++;
			}

			// Closes the border around the rows on the last page, from y1, which is either just
			// below the title or 4 on a continuation page.
			graphics.DrawRectangle(TableBorderPen, x10, y1, x11, y0 - y1);

			graphics.Dispose();

			this.mPages.Add(bmp);
		}

		/// <summary>
		/// Each image TopologyPrinter returns becomes one page, with a "page n of count" title
		/// above it and the shared legend at the bottom. The height it may use is the page height
		/// minus the title band, the legend and a 10-pixel gap. A null result adds no pages.
		/// </summary>
		private void GenerateTopologySection()
		{
			TopologyPrinter topologyPrinter = new TopologyPrinter();
			Bitmap legend = topologyPrinter.printLegend();
			List<Bitmap> images = topologyPrinter.printTopology(this.mDataManager.Device.Components, PageSize.Width, PageSize.Height - SectionHeadHeight - legend.Height - 10);
			if (images == null)
			{
				legend.Dispose();
				return;
			}

			var page = 0;
			foreach (var b in images)
			{
				page += 1;

				var bmp = this.CreateEmptyPage();
				var graphics = Graphics.FromImage(bmp);

				graphics.DrawString(
					string.Format(Strings.PrintHeaderTopology, DisplayComponent.GetTypeName(this.mCentral), this.mCentral.PhysicalId, page, images.Count),
					SectionHeadFont,
					SectionHeadFontBrush,
					0,
					0);

				graphics.DrawString(
					DateTime.Now.ToShortDateString(),
					DateStampFont,
					SectionHeadFontBrush,
					PageSize.Width - DateStampWidth,
					0);

				graphics.DrawImageUnscaled(b, 0, SectionHeadHeight);
				graphics.DrawImageUnscaled(legend, 0, PageSize.Height - legend.Height);

				graphics.Dispose();

				this.mPages.Add(bmp);
			}
			// The images were copied onto the page bitmaps, so these and the legend can be
			// released here.
			images.ForEach(i => i.Dispose());
			legend.Dispose();
		}

		/// <summary>
		/// Prints the project properties as name/value tables, one gray head bar per category
		/// followed by that category's rows, continuing on new bitmaps when a row would reach the
		/// bottom.
		/// </summary>
		private void GenerateProjectDataSection()
		{
			var bmp = this.CreateEmptyPage();
			var graphics = Graphics.FromImage(bmp);

			var y0 = 0;
			var y1 = 0;

			// Title
			graphics.DrawString(
				string.Format(Strings.PrintHeaderProjectData, DisplayComponent.GetTypeName(this.mCentral), this.mCentral.PhysicalId),
				SectionHeadFont,
				SectionHeadFontBrush,
				0,
				y0);

			// Date stamp
			graphics.DrawString(
				DateTime.Now.ToShortDateString(),
				DateStampFont,
				SectionHeadFontBrush,
				PageSize.Width - DateStampWidth,
				0);

			y0 += SectionHeadHeight;

			// Groups properties by Category, keeping their order inside each category.
			var categoryProperties = new Dictionary<string, List<KeyValuePair<string, PropertySpec>>>();
			foreach (var p in this.mDataManager.Device.Project.Properties)
			{
				var category = p.Value.Category;

				List<KeyValuePair<string, PropertySpec>> props = null;
				bool result = categoryProperties.TryGetValue(category, out props);
				if (!result || props == null)
				{
					props = new List<KeyValuePair<string, PropertySpec>>();
					categoryProperties.Add(category, props);
				}

				props.Add(p);
			}

			// Table
			var nameWidth = (int)(0.39 * PageSize.Width);
			var valueWidth = (int)(0.60 * PageSize.Width);

			var x00 = (int)(0.005 * PageSize.Width);
			var x01 = x00 + nameWidth;

			var x10 = x00;

			var x11 = x01 + valueWidth;

			y1 = y0;
			foreach (var c in categoryProperties.Keys)
			{
				// Table head
				graphics.FillRectangle(TableHeadBrush, x10, y0, x11, TableHeadHeight);
				graphics.DrawString(c, TableHeadFont, TableFontBrush, x00, y0 + TableCellTextOffset);
				y0 += TableHeadHeight;

				List<KeyValuePair<string, PropertySpec>> cp = null;
				bool result = categoryProperties.TryGetValue(c, out cp);
				if (result && cp != null)
				{
					var row = 0;
					foreach (var p in cp)
					{
						if (y0 + TableRowHeight >= PageSize.Height)
						{
							graphics.DrawRectangle(TableBorderPen, x10, y1, x11, y0 - y1);

							this.mPages.Add(bmp);
							bmp = this.CreateEmptyPage();
							graphics.Dispose();
							graphics = Graphics.FromImage(bmp);

							y0 = y1 = 4;
						}

						var ps = p.Value;
						// A null PropertySpec draws nothing and takes no height, but row still
						// advances the color alternation.
						if (ps != null)
						{
							graphics.FillRectangle(TableRowBrushes[row % TableRowColorsCount], x10, y0, x11, TableRowHeight);
							graphics.DrawString(ps.Name, TableRowFont, TableFontBrush, new Rectangle(x00, y0 + TableCellTextOffset, nameWidth, TableRowHeight));
							// Formatting with "{0}" turns a null value into an empty string
							// instead of failing.
							graphics.DrawString(string.Format("{0}", ps.Value), TableRowFont, TableFontBrush, new Rectangle(x01, y0 + TableCellTextOffset, valueWidth, TableRowHeight));
							y0 += TableRowHeight;
						}

						row++;
					}
				}
			}

			graphics.DrawRectangle(TableBorderPen, x10, y1, x11, y0 - y1);

			graphics.Dispose();

			this.mPages.Add(bmp);
		}

		/// <summary>
		/// Prints device parameters as a key/value table per category. A parameter needs a
		/// visibility that fits the current mode, no PrintExcludeAttribute, and all its needed
		/// features. The key column fits the widest name, and value text wraps, so rows vary in
		/// height.
		/// </summary>
		private void GenerateConfigurationSection()
		{
			var bmp = this.CreateEmptyPage();
			var graphics = Graphics.FromImage(bmp);

			var y0 = 0;
			var y1 = 0;

			// Title
			graphics.DrawString(
				string.Format(Strings.PrintHeaderConfiguration, DisplayComponent.GetTypeName(this.mCentral), this.mCentral.PhysicalId),
				SectionHeadFont,
				SectionHeadFontBrush,
				0,
				y0);

			// Date stamp
			graphics.DrawString(
				DateTime.Now.ToShortDateString(),
				DateStampFont,
				SectionHeadFontBrush,
				PageSize.Width - DateStampWidth,
				0);

			y0 += SectionHeadHeight;

			// Table
			var categoryProperties = new Dictionary<string, List<KeyValuePair<string, PropertySpec>>>();
			foreach (var p in this.mDataManager.Device.Parameters.Properties)
			{
				bool isPrintable = false;
				// Any one VisibilityAttribute that allows printing is enough. A parameter with no
				// such attribute is not printed. Debug and Never never enable printing.
				foreach (var a1 in p.Value.Attributes.OfType<VisibilityAttribute>())
				{
					switch (a1.Visibility)
					{
						case VisibilityAttribute.VisibilityEnum.Full:
						case VisibilityAttribute.VisibilityEnum.LightReadOnly:
						case VisibilityAttribute.VisibilityEnum.NormalReadOnly:
							isPrintable = true;
							break;

						case VisibilityAttribute.VisibilityEnum.HomeHidden:
						case VisibilityAttribute.VisibilityEnum.HomeHiddenLightReadOnly:
							if (!Program.IsHome)
							{
								isPrintable = true;
							}
							break;

						case VisibilityAttribute.VisibilityEnum.Admin:
							if (Program.IsAdmin)
							{
								isPrintable = true;
							}
							break;

						case VisibilityAttribute.VisibilityEnum.Debug:
							break;

						case VisibilityAttribute.VisibilityEnum.Never:
							break;
					}
				}

				// PrintExcludeAttribute overrides any visibility that allowed printing.
				if (isPrintable &&
					p.Value.Attributes.OfType<PrintExcludeAttribute>().Any())
				{
					isPrintable = false;
				}

				if (isPrintable)
				{
					DeviceParameter dp = p.Value as DeviceParameter;
					if (dp != null)
					{
						// Every needed feature must be in Program.GetFeatures(). An empty
						// NeededFeatures list passes, because All is true for an empty sequence.
						if (!dp.NeededFeatures.All((string f) => { return Program.GetFeatures().Contains(f); }))
						{
							isPrintable = false;
						}
					}
				}

				if (isPrintable)
				{
					var category = p.Value.Category;

					List<KeyValuePair<string, PropertySpec>> props = null;
					bool result = categoryProperties.TryGetValue(category, out props);
					if (!result || props == null)
					{
						props = new List<KeyValuePair<string, PropertySpec>>();
						categoryProperties.Add(category, props);
					}

					props.Add(p);
				}
			}

			// Table
			List<int> widths = new List<int>();

			Dictionary<string, List<Tuple<string, string>>> categoryData = new Dictionary<string, List<Tuple<string, string>>>();
			foreach (var c in categoryProperties)
			{
				var data = new List<Tuple<string, string>>();
				categoryData[c.Key] = data;

				foreach (var p in c.Value)
				{
					string valueString = null;
					// Converter is a type that gets a new instance for each value. If the
					// converted text is blank, the value's ToString is used instead, and a null
					// value stays null.
					if (p.Value.Converter != null)
					{
						var converter = Activator.CreateInstance(p.Value.Converter) as TypeConverter;
						if (converter != null)
						{
							valueString = converter.ConvertToString(p.Value.Value);
						}
					}

					if (string.IsNullOrWhiteSpace(valueString) &&
						p.Value.Value != null)
					{
						valueString = p.Value.Value.ToString();
					}

					data.Add(new Tuple<string, string>(p.Value.Name, valueString));

					// Names from all categories are measured together, so the key column has one
					// width across the whole section.
					SizeF size = graphics.MeasureString(p.Value.Name, TableRowFont);
					widths.Add((int)Math.Ceiling(size.Width));
				}
			}

			// DefaultIfEmpty(0) keeps Max from throwing when no parameter is printable. Example:
			// keyWidth 700 gives valueWidth 2100 - 700 - 21 = 1379.
			var keyWidth = widths.DefaultIfEmpty(0).Max();
			var valueWidth = PageSize.Width - keyWidth - (int)(0.01 * PageSize.Width);

			var x00 = (int)(0.005 * PageSize.Width);
			var x01 = x00 + keyWidth;

			var x10 = x00;

			var x11 = x01 + valueWidth;

			y1 = y0;
			foreach (var d in categoryData)
			{
				graphics.FillRectangle(TableHeadBrush, x10, y0, x11, TableHeadHeight);
				graphics.DrawString(d.Key, TableHeadFont, TableFontBrush, x00, y0 + TableCellTextOffset);
				y0 += TableHeadHeight;

				var row = 0;
				foreach (var t in d.Value)
				{
					// Row height is the value text wrapped to valueWidth, but never less than
					// TableRowHeight. This same height drives the page break check and the cell
					// rectangles.
					var hh = Math.Max((int)Math.Ceiling(graphics.MeasureString(t.Item2, TableRowFont, valueWidth).Height), TableRowHeight);
					if (y0 + hh >= PageSize.Height)
					{
						graphics.DrawRectangle(TableBorderPen, x10, y1, x11, y0 - y1);

						this.mPages.Add(bmp);
						bmp = this.CreateEmptyPage();
						graphics.Dispose();
						graphics = Graphics.FromImage(bmp);

						y0 = y1 = 4;
					}

					// Background
					graphics.FillRectangle(TableRowBrushes[row % TableRowColorsCount], x10, y0, x11, hh);

					// Data
					graphics.DrawString(t.Item1, TableRowFont, TableFontBrush, new Rectangle(x00, y0 + TableCellTextOffset, keyWidth, hh));
					graphics.DrawString(t.Item2, TableRowFont, TableFontBrush, new Rectangle(x01, y0 + TableCellTextOffset, valueWidth, hh));
					y0 += hh;

					row++;
				}
			}

			graphics.DrawRectangle(TableBorderPen, x10, y1, x11, y0 - y1);

			graphics.Dispose();

			this.mPages.Add(bmp);
		}

		/// <summary>
		/// Called once per printed page. Page numbers in the settings start at 1, so firstPageIndex
		/// + currentPageId - 1 maps to the list. Example: FromPage 2 and ToPage 3 give pagesToPrint
		/// 2; the first call draws mPages[1], the second draws mPages[2], sets HasMorePages to
		/// false and resets the counter.
		/// </summary>
		private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
		{
			int firstPageIndex = 1, lastPageIndex = this.mPages.Count;
			if (this.mDocument.PrinterSettings.PrintRange == PrintRange.SomePages)
			{
				firstPageIndex = this.mDocument.PrinterSettings.FromPage;
				lastPageIndex = this.mDocument.PrinterSettings.ToPage;
			}

			int pagesToPrint = lastPageIndex - firstPageIndex + 1;
			if (this.currentPageId < pagesToPrint)
			{
				var currentPage = this.mPages[firstPageIndex + currentPageId - 1];
				e.Graphics.DrawImage(currentPage, e.MarginBounds);
			}

			currentPageId++;

			if (this.currentPageId >= pagesToPrint)
			{
				e.HasMorePages = false;
				this.currentPageId = 0;
			}
			else
			{
				e.HasMorePages = true;
			}
		}
	}
}
