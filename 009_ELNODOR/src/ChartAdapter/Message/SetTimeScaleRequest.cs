/*
 * TimeScale command with alignment, an auto-scale flag, bar index, bar pitch and reference time;
 * Alignment uses the WPF AlignmentX enum.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ELNODOR.ChartAdapter.Message
{
	public class SetTimeScaleRequest : AspenChartRequest
	{
		public AlignmentX Alignment;
		public bool AutoScale;
		public int BarIndex;
		public int BarPitch;
		public double RefTime;

		public SetTimeScaleRequest()
		{
			Command = "TimeScale";
		}
	}
}
