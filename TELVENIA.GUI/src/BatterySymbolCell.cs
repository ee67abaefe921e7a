/*
 * Draws a battery symbol for each grid row. For rows bound to a DisplayComponent, ticks are
 * painted onto a base bitmap according to the value, and the result is cached per tick count in a
 * static dictionary shared by all cells. Other rows use default formatting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELVENIA.GUI.Properties;

namespace TELVENIA.GUI
{
	public class BatterySymbolCell : DataGridViewImageCell
	{
		public BatterySymbolCell()
		{
			ImageLayout = DataGridViewImageCellLayout.Normal;
		}

		protected override object GetFormattedValue
			( object value
			, int rowIndex
			, ref DataGridViewCellStyle cellStyle
			, TypeConverter valueTypeConverter
			, TypeConverter formattedValueTypeConverter
			, DataGridViewDataErrorContexts context
			)
		{
			var CR = (uint)0;
			var part = DataGridView.Rows[rowIndex].DataBoundItem as DisplayComponent;
			if (part != null)
			{
				var image = Resources.BatBase;
				if (!part.ShowBattery)
				{
					using (var g = Graphics.FromImage(image)) g.Clear(Color.Transparent); // Battery Symbol nicht zeigen
					return image;
				}

				var CI = (uint)0;

				if (value is uint)
				{
					CI = (uint)value;                                                       // C-Index * 10
					// Rounds tenths to whole ticks, with halves rounded up: 25 gives 2.5, so 3
					// green ticks; 15 gives 2, so 2 yellow ticks.
					CR = (uint)Math.Round((uint)value / 10.0, MidpointRounding.AwayFromZero); // C-Rate 10 * C
				}

				// Checked before the cache, so out-of-range values never reach it. A value that is
				// not a uint leaves both at zero, which draws an empty battery.
				if (CI > 100) return Resources.BatNoValue; // kein gültiger Wert

				if (Cache.ContainsKey(CR)) return Cache[CR];

				if (CR > 0)
				{
					var tick = (CR <= 2)
						? Resources.BatTickYellow
						: Resources.BatTickGreen;
					using (var g = Graphics.FromImage(image))
						for (var n = 0; n < CR; n++)
						{
							var offset = _tickOffset;
							// Each tick sits one pixel right of the previous one, at X = 4 +
							// n*(width+1).
							offset.X += n * (tick.Width + 1);
							g.DrawImageUnscaled(tick, offset);
						}
				}
				Cache[CR] = image;
				return image;
			}
			return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
		}

		#region Einstellbare Parameter

		private readonly Point _tickOffset = new Point(4, 4);

		#endregion

		private static readonly Dictionary<uint, Bitmap> Cache = new Dictionary<uint, Bitmap>();
	}

	public class BatterySymbolColumn : CustomCellColumn<BatterySymbolCell>
	{
	}
}
