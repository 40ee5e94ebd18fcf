/*
 * Sizes the template's PART_Indicator directly from Value times the bar's rendered width, so a
 * Value of 0.25 on a 400-pixel bar gives a 100-pixel indicator.
 */
using System.Windows;
using System.Windows.Controls;

namespace Modules2.Replay.WPF.Controls
{
	public class CustomProgressBar: ProgressBar
	{
		private FrameworkElement indicator;
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// This is null when the template has no such part, and value changes then leave the
			// indicator alone.
			indicator = GetTemplateChild("PART_Indicator") as FrameworkElement;
		}

		protected override void OnValueChanged(double oldValue, double newValue)
		{
			if (indicator != null)
			{
				// NOTE: ActualWidth is required to set proper indicator width
				indicator.Width = (int)(newValue * ActualWidth);
				UpdateLayout();
			}
		}
	}
}
