using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace TELVENIA.GUI.Controls
{
	/// <summary>
	/// A line chart drawn into its own image. Values, axis labels and background sections are
	/// given in chart coordinates, where 0..1 spans the positive half of an axis (and -1..0 the
	/// negative half when it is shown); the paddings keep room for the labels. Optional lines mark
	/// the average and the percentiles of the Y values, and a crosshair follows the mouse.
	/// </summary>
	public class LineChart : PictureBox
	{
		public struct ValueItem
		{
			public double X;
			public double Y;
			public object Data;
		}

		public class AxisLabel
		{
			public double P;
			public string Text;
		}

		public class BackgroundSection
		{
			public float Left;
			public float Right;
			public float Top;
			public float Bottom;
			public Color Color;
		}

		private List<ValueItem> mValues = new List<ValueItem>();
		private List<AxisLabel> mXLabels = new List<AxisLabel>();
		private List<AxisLabel> mYLabels = new List<AxisLabel>();
		private List<BackgroundSection> mSections = new List<BackgroundSection>();
		private Point? mMouse;

		public LineChart()
		{
			AxisLabelFont = new Font("Verdana", 10F, FontStyle.Regular, GraphicsUnit.Pixel);
			AxisLabelOffset = 5;
			BackgroundColor = Color.White;
			Percentiles = new List<double>();
			PositiveX = true;
			PositiveY = true;
			ValueSize = 4;
		}

		public Font AxisLabelFont { get; set; }
		public int AxisLabelOffset { get; set; }
		public Color BackgroundColor { get; set; }
		public bool DrawAverage { get; set; }
		public bool DrawCrosshair { get; set; }
		public bool DrawPercentiles { get; set; }
		public bool SnapCrosshair { get; set; }
		public bool NegativeX { get; set; }
		public bool NegativeY { get; set; }
		public bool PositiveX { get; set; }
		public bool PositiveY { get; set; }
		public int PaddingLeft { get; set; }
		public int PaddingRight { get; set; }
		public int PaddingTop { get; set; }
		public int PaddingBottom { get; set; }
		/// <summary>
		/// The percentiles drawn when DrawPercentiles is set, as fractions (0.5 is the median).
		/// </summary>
		public List<double> Percentiles { get; set; }
		public int ValueSize { get; set; }

		public void SetValues(List<ValueItem> values)
		{
			mValues = values.OrderBy(v => v.X).ToList();
		}

		public void SetXAxisLabels(List<AxisLabel> labels)
		{
			mXLabels = labels;
		}

		public void SetYAxisLabels(List<AxisLabel> labels)
		{
			mYLabels = labels;
		}

		public void SetBackgroundSections(List<BackgroundSection> sections)
		{
			mSections = sections;
		}

		/// <summary>
		/// The value nearest to the client x coordinate, or null when there is none.
		/// </summary>
		public ValueItem? GetNearestValue(int x)
		{
			if (mValues.Count == 0)
				return null;
			return mValues.OrderBy(v => Math.Abs(MapX(v.X) - x)).First();
		}

		/// <summary>
		/// The chart without the crosshair, for saving.
		/// </summary>
		public Image GetChartImage()
		{
			return Render(false);
		}

		public void RefreshChart()
		{
			Image old = Image;
			Image = Render(DrawCrosshair);
			if (old != null)
				old.Dispose();
		}

		private float MinX { get { return NegativeX ? -1f : 0f; } }
		private float MaxX { get { return PositiveX ? 1f : 0f; } }
		private float MinY { get { return NegativeY ? -1f : 0f; } }
		private float MaxY { get { return PositiveY ? 1f : 0f; } }

		private float MapX(double x)
		{
			float width = Math.Max(1, Width - PaddingLeft - PaddingRight);
			return PaddingLeft + (float)((x - MinX) / Math.Max(MaxX - MinX, 1e-6) * width);
		}

		private float MapY(double y)
		{
			float height = Math.Max(1, Height - PaddingTop - PaddingBottom);
			return PaddingTop + height - (float)((y - MinY) / Math.Max(MaxY - MinY, 1e-6) * height);
		}

		private Image Render(bool crosshair)
		{
			var bmp = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.Clear(BackgroundColor);
				RectangleF plot = RectangleF.FromLTRB(MapX(MinX), MapY(MaxY), MapX(MaxX), MapY(MinY));

				foreach (BackgroundSection s in mSections)
				{
					using (var brush = new SolidBrush(s.Color))
						g.FillRectangle(brush, RectangleF.FromLTRB(MapX(s.Left), MapY(s.Top), MapX(s.Right), MapY(s.Bottom)));
				}
				g.DrawRectangle(Pens.Gray, plot.X, plot.Y, plot.Width, plot.Height);

				foreach (AxisLabel l in mXLabels)
				{
					float x = MapX(l.P);
					g.DrawLine(Pens.Gray, x, plot.Bottom, x, plot.Bottom + AxisLabelOffset);
					SizeF size = g.MeasureString(l.Text, AxisLabelFont);
					g.DrawString(l.Text, AxisLabelFont, Brushes.Black, x - size.Width / 2, plot.Bottom + AxisLabelOffset);
				}
				foreach (AxisLabel l in mYLabels)
				{
					float y = MapY(l.P);
					g.DrawLine(Pens.Gray, plot.Left - AxisLabelOffset, y, plot.Left, y);
					SizeF size = g.MeasureString(l.Text, AxisLabelFont);
					g.DrawString(l.Text, AxisLabelFont, Brushes.Black, plot.Left - AxisLabelOffset - size.Width, y - size.Height / 2);
				}

				g.SetClip(plot);
				if (mValues.Count > 1)
					g.DrawLines(Pens.Black, mValues.Select(v => new PointF(MapX(v.X), MapY(v.Y))).ToArray());
				foreach (ValueItem v in mValues)
					g.FillEllipse(Brushes.Black, MapX(v.X) - ValueSize / 2f, MapY(v.Y) - ValueSize / 2f, ValueSize, ValueSize);

				if (mValues.Count > 0)
				{
					List<double> ys = mValues.Select(v => v.Y).OrderBy(y => y).ToList();
					if (DrawAverage)
						DrawHorizontal(g, plot, ys.Average(), Pens.Blue);
					if (DrawPercentiles && Percentiles != null)
					{
						using (var pen = new Pen(Color.Blue) { DashStyle = DashStyle.Dash })
						{
							foreach (double p in Percentiles)
								DrawHorizontal(g, plot, ys[(int)Math.Min(ys.Count - 1, Math.Floor(p * ys.Count))], pen);
						}
					}
				}

				if (crosshair && mMouse.HasValue && plot.Contains(mMouse.Value))
				{
					PointF c = mMouse.Value;
					ValueItem? nearest = SnapCrosshair ? GetNearestValue(mMouse.Value.X) : null;
					if (nearest.HasValue)
						c = new PointF(MapX(nearest.Value.X), MapY(nearest.Value.Y));
					g.DrawLine(Pens.DarkGray, c.X, plot.Top, c.X, plot.Bottom);
					g.DrawLine(Pens.DarkGray, plot.Left, c.Y, plot.Right, c.Y);
				}
			}
			return bmp;
		}

		private void DrawHorizontal(Graphics g, RectangleF plot, double y, Pen pen)
		{
			g.DrawLine(pen, plot.Left, MapY(y), plot.Right, MapY(y));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			mMouse = e.Location;
			if (DrawCrosshair)
				RefreshChart();
			base.OnMouseMove(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			mMouse = null;
			if (DrawCrosshair)
				RefreshChart();
			base.OnMouseLeave(e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			RefreshChart();
		}
	}
}
