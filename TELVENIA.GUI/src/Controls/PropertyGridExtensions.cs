using System;
using System.Reflection;
using System.Windows.Forms;

namespace TELVENIA.GUI.Controls
{
	/// <summary>
	/// What PropertyGrid keeps internal and the forms use.
	/// </summary>
	public static class PropertyGridExtensions
	{
		private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Moves the splitter between the name and the value column to x pixels. The .NET grid
		/// view has MoveSplitterTo; Mono's keeps the position as a fraction of its width.
		/// </summary>
		public static void MoveSplitterTo(this PropertyGrid grid, int x)
		{
			foreach (Control view in grid.Controls)
			{
				MethodInfo move = view.GetType().GetMethod("MoveSplitterTo", AnyInstance, null, new[] { typeof(int) }, null);
				if (move != null)
				{
					move.Invoke(view, new object[] { x });
					return;
				}
				PropertyInfo percent = view.GetType().GetProperty("SplitterPercent", AnyInstance);
				if (percent != null && view.Width > 0)
				{
					percent.SetValue(view, Math.Min(1.0, (double)x / view.Width), null);
					return;
				}
			}
		}
	}
}
