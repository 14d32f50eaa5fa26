/*
 * Draws one dashed horizontal line whose label comes from resources. Calculate computes nothing
 * and only gives Line an empty data list when it has none.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
	[DataContract]
	[Overlay(true)]
	public class Level : Study
	{
		public Level() : base()
		{
             Lines.Add(new HorizontalLine(SelreVel.Studies.Properties.Resources.Level, 0.0, SelreVel.Windows.Media.ThemeColor.AspenBright, DashStyles.Dash)); 
		}

		public override void Calculate(StudyCache cache)
		{
			if (Line.DataArray == null)
			{
                Line.DataArray = new List<double>();
			}
		}
	}
}
