/*
 * Turns per-bar buy and sell amounts into three lines. The first is a half-transparent histogram
 * of buy minus sell; the other two are step lines holding the latest net inflow and the latest net
 * outflow. Calculate reads both series from the StudyCache, and the line accessors depend on the
 * order in which the constructor adds the lines.
 */
using SelreVel.Core;
using SelreVel.Core.API;
using SelreVel.Studies.Properties;
using SelreVel.Windows;
using SelreVel.Windows.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    [DataContract]

    public class MoneyInOut : Study
    {

		public MoneyInOut()
			: base()
		{
			//.. 정수 자릿수까지 표시.
			DefaultScale = Core.API.Price.AspenScale.AspenScaleInteger;
			
			// The order of these adds fixes MoneyInOutLine, MoneyInLine and MoneyOutLine at
			// indexes 0, 1 and 2.
			this.Lines.Add(new StudyLine(Resources.MoneyInOut, 1F, ((ThemeColor)(Price.UP_COLOR)), PlotType.Histogram));
			this.Lines.Add(new StudyLine(Resources.MoneyIn, 1F, ((ThemeColor)(Price.UP_COLOR)), PlotType.Line));
			this.Lines.Add(new StudyLine(Resources.MoneyOut, 1F, ((ThemeColor)(Price.DOWN_COLOR)), PlotType.Line));

			this.Lines[0].UseDownColor = true;
			this.Lines[0].Color = (ThemeColor)Price.UP_COLOR;
			this.Lines[0].DownColor = (ThemeColor)Price.DOWN_COLOR;
			this.Lines[0].Opacity = 0.5; 
            
		}

		[Browsable(false)]
		public StudyLine MoneyInOutLine
		{
			get { return this.Lines[0]; }
		}

		[Browsable(false)]
		public StudyLine MoneyInLine
        {
			get { return this.Lines[1]; }
        }

		[Browsable(false)]
		public StudyLine MoneyOutLine
        {
			get { return this.Lines[2]; }
        }

		/// <summary>
		/// 매수금액-매도금액
		/// </summary>
		public override void Calculate(StudyCache cache)
		{
			IList<double> buyValueSeries = cache.BuyValueSeries;
			IList<double> sellValueSeries = cache.SellValueSeries;

			// Missing or unequal-length series clear all three lines, so no stale data stays
			// plotted.
			if (buyValueSeries == null || sellValueSeries == null || buyValueSeries.Count != sellValueSeries.Count)
			{
				this.MoneyInOutLine.DataArray = null;
                this.MoneyInLine.DataArray = null;
                this.MoneyOutLine.DataArray = null;
				return;
			}
			int nSize = buyValueSeries.Count;
			IList<double> moneyInOutList = new List<double>(nSize);
            IList<double> moneyInList = new List<double>(nSize);
            IList<double> moneyOutList = new List<double>(nSize);
            double beIn = double.NaN;
            double beOut = double.NaN;

            double posIn = double.NaN;
            double negOut = double.NaN;

            bool firstDataStartInit = true;

			for (int i = 0; i < nSize; i++)
			{
				double buyValue = buyValueSeries[i];
				double sellValue = sellValueSeries[i];
                double value;

				// When only one side is present it is used alone, with buy as positive and sell
				// negated.
				if (!double.IsNaN(buyValue) && !double.IsNaN(sellValue))
				{ value = buyValue - sellValue; }
				else if (!double.IsNaN(buyValue))
				{ value = buyValue; }
				else if(!double.IsNaN(sellValue))
				{ value = - sellValue; }
				else
				{ value = double.NaN;}

				if (!double.IsNaN(value))
				{
					// The carried values start as NaN, so bars before the first valid one plot
					// nothing. The first valid bar sets them all to 0.
					if (firstDataStartInit)
					{
						beIn = 0;
						beOut = 0;
						posIn = 0;
						negOut = 0;
						firstDataStartInit = false; 
					}

                    // Each bar updates one side and repeats the last value of the other. Net
                    // values 5, -3, 2 give In 5, 5, 2 and Out 0, 3, 3.
                    if( value >= 0 )
					{
						posIn = value;
                        beIn = posIn;
                        negOut = beOut;
					}
					else
					{
						negOut = -value;
						beOut = negOut;
						posIn = beIn;
                    }
				}
				else
				{
					// A gap shows NaN on both lines, but beIn and beOut keep their values, so
					// carrying resumes after the gap.
					posIn = double.NaN;
					negOut = double.NaN;
				}

				moneyInOutList.Add(value);
                moneyInList.Add(posIn);
                moneyOutList.Add(negOut);
			}

            this.MoneyInOutLine.DataArray = moneyInOutList;
            this.MoneyInLine.DataArray = moneyInList;
            this.MoneyOutLine.DataArray = moneyOutList;

			Function.SetDisplayColor(this.MoneyInOutLine,true,0);
		}
	}
}
