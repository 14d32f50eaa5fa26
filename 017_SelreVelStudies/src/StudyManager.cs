/*
 * Registers study types as UI commands by category and defines several price studies together with
 * their parameter sets. On first use, StudyManager scans an assembly for Study subclasses and
 * builds one RoutedUICommand per type. It files each command under the category of every
 * ApplicationCategoryAttribute or TypeCategoryAttribute on that type. Each study follows the same
 * pattern: its constructor sets Parameters and Lines, the instance Calculate pulls series from the
 * StudyCache, and a static Calculate does the arithmetic. TimeAndMoneyArms builds its bands from
 * TimeAndMoneyVolatility.Calculate. DataSeriesConverter maps DataSeries values to TSCDescriptor
 * codes and supplies the list of choices offered for editing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Input;
using System.Windows.Media;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;

namespace SelreVel.Studies
{
   public class StudyManager
   {
      private static CommandDictionary _applicationDictionary;
      private static CommandDictionary _typeDictionary;

      /// <summary>
      /// Runs once, before the first access to any static member, so both dictionaries are filled
      /// before Bands can read them.
      /// </summary>
      static StudyManager()
      {
         _applicationDictionary = new CommandDictionary();
         _typeDictionary = new CommandDictionary();
         BuildCategories();
      }

      private static void BuildCategories()
      {
         // The scan covers whichever assembly GetCallingAssembly reports while this static
         // constructor runs, and only Study subclasses defined in that assembly get commands.
         Assembly assembly = Assembly.GetCallingAssembly();
         foreach (Type type in assembly.GetTypes())
         {
            // IsSubclassOf excludes Study itself and counts indirect subclasses as well.
            if (type.IsSubclassOf(typeof (Study)))
            {
               
               // get the contained study type
               Type studyType = type;

               // get the study's display name
               string displayName = studyType.Name;
               // The inherit flag is false, so only a DisplayNameAttribute declared on the type
               // itself is used. Without one, the type's short name becomes both the command text
               // and the command name.
               object[] displayNameAttributes = type.GetCustomAttributes(typeof (DisplayNameAttribute), false);
               if (displayNameAttributes != null && displayNameAttributes.Length > 0)
               {
                  displayName = ((DisplayNameAttribute) displayNameAttributes[0]).DisplayName;
               }

               // A type appearing under several categories shares this one command instance across
               // all of them.
               RoutedUICommand routedUICommand = new RoutedUICommand(displayName, displayName, studyType);

               // add to categories
               object[] attributes = type.GetCustomAttributes(typeof (CategoryAttribute), false);
               // Asking for CategoryAttribute also returns the two derived attribute types. A
               // plain CategoryAttribute, or any other subtype, matches neither test and is
               // ignored.
               if (attributes != null)
               {
                  foreach (object attribute in attributes)
                  {
                     if (attribute is ApplicationCategoryAttribute)
                     {
                        _applicationDictionary.AddCommand(((ApplicationCategoryAttribute) attribute).Category, routedUICommand);
                     }
                     else if (attribute is TypeCategoryAttribute)
                     {
                        _typeDictionary.AddCommand(((TypeCategoryAttribute) attribute).Category, routedUICommand);
                     }
                  }
               }
            }
         }
      }

      public class CommandCollection : ObservableCollection<ICommand>
      {
         public CommandCollection()
         {
         }

         public CommandCollection(List<ICommand> list)
            : base(list)
         {
         }
      }

      /// <summary>
      /// Maps a category name to its commands, creating the collection when a category is first
      /// seen.
      /// </summary>
      private class CommandDictionary : Dictionary<string, CommandCollection>
      {
         public void AddCommand(string category, ICommand command)
         {
            if (!ContainsKey(category))
            {
               Add(category, new CommandCollection());
            }

            CommandCollection commands = this[category];
            // Contains prevents adding the same command twice to one category, which happens only
            // if one type carries the same category twice.
            if (!commands.Contains(command))
            {
               commands.Add(command);
            }
         }
      }

      /// <summary>
      /// Reads the collection with the dictionary indexer, which throws KeyNotFoundException if no
      /// command was registered under this category.
      /// </summary>
      public static CommandCollection Bands
      {
         get { return _typeDictionary[TypeCategoryAttribute.Bands.Category]; }
      }
   }

   /// <summary>
   /// AllowMultiple lets a study carry several type categories, and each one files the study's
   /// command in another collection.
   /// </summary>
   [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
   public class TypeCategoryAttribute : CategoryAttribute
   {
      public TypeCategoryAttribute()
      {
         
      }

      public TypeCategoryAttribute(string category)
         : base(category)
      {
         
      }

      /// <summary>
      /// CategoryAttribute calls this to localize the category text. ResourceManager.GetString
      /// returns null for an unknown key, and CategoryAttribute then keeps the raw name.
      /// </summary>
      protected override string GetLocalizedString(string value)
      {
         return Properties.Resources.ResourceManager.GetString(value);
      }

      private static ApplicationCategoryAttribute bands;
      /// <summary>
      /// Gets the Bands <see cref="ApplicationCategoryAttribute"/>
      /// </summary>
      /// <value>The bands.</value>
      public static ApplicationCategoryAttribute Bands
      {
         // Each of these static properties creates its attribute on first read and returns the
         // same instance afterwards.
         get
         {
            if (bands == null)
               bands = new ApplicationCategoryAttribute("Bands");
            return bands;
         }
      }

      private static ApplicationCategoryAttribute indexes;
      /// <summary>
      /// Gets the Indexes <see cref="ApplicationCategoryAttribute"/>
      /// </summary>
      /// <value>The Indexes.</value>
      public static ApplicationCategoryAttribute Indexes
      {
         get
         {
            if (indexes == null)
               indexes = new ApplicationCategoryAttribute("Indexes");
            return indexes;
         }
      }

      private static ApplicationCategoryAttribute movingAverages;
      /// <summary>
      /// Gets the MovingAverages <see cref="ApplicationCategoryAttribute"/>
      /// </summary>
      /// <value>The moving averages.</value>
      public static ApplicationCategoryAttribute MovingAverages
      {
         get
         {
            if (movingAverages == null)
               movingAverages = new ApplicationCategoryAttribute("MovingAverages");
            return movingAverages;
         }
      }

      private static ApplicationCategoryAttribute oscillators;
      /// <summary>
      /// Gets the Oscillators <see cref="ApplicationCategoryAttribute"/>
      /// </summary>
      public static ApplicationCategoryAttribute Oscillators
      {
         get
         {
            if (oscillators == null)
               oscillators = new ApplicationCategoryAttribute("Oscillators");
            return oscillators;
         }
      }
   }

   /// <summary>
   /// SwingIndex is a function made by Welles Wilder to help identify support zones.
   /// </summary>
   [DataContract]
   public class SwingIndex : Study
   {
      /// <summary>
      /// Constructs SwingIndex function.
      /// </summary>
      public SwingIndex()
      {
         // SwingIndexParameters supplies Limit, which defaults to 3. The first line colours rising
         // and falling values with the up-bar and down-bar theme colours.
         Parameters = new SwingIndexParameters();
         DefaultScale = AspenScale.AspenScaleDecimal3;
         Lines.AddRange(new[]
         {  new StudyLine(Resources.SI, 1, ThemeColor.Up1, PlotType.Line),
            new HorizontalLine(Resources.Zero, 0, ThemeColor.Text, DashStyles.Dash)
         });
         Lines[0].UseDownColor = true;
         Lines[0].Color = ThemeColor.Upbar;
         Lines[0].DownColor = ThemeColor.Downbar;
      }

      public override void Calculate(StudyCache cache)
      {
         Line.DataArray = Calculate(cache.HighSeries, cache.LowSeries, cache.OpenSeries, cache.CloseSeries, ((SwingIndexParameters)this.Parameters).Limit);
         Function.SetDisplayColor(this.Line, true, 0);
      }

      public static IList<double> Calculate(IList<double> highs, IList<double> lows, IList<double> opens, IList<double> closes, double limit)
      {
         // A zero limit is rejected up front because it is the divisor in the final formula.
         if (highs == null || lows == null || opens == null || closes == null || limit == 0)
         {
            return null;
         }

         // Only the bars present in all four series are processed, so the result is as long as the
         // shortest input.
         int count = MathEx.Min(new []{highs.Count, lows.Count, opens.Count, closes.Count});
         var result = new List<double>(count);
         double valuePreviousBar = double.NaN;
         double valueCloseBar2 = double.NaN;
         for (int j = 0; j < count; j++)
         {
            // Despite the local names, closeBar1 holds the high, highBar1 the low, lowBar1 the
            // open and openBar1 the close. The comments below refer to those actual series.
            double closeBar1 = highs[j];
            double highBar1 = lows[j];
            double lowBar1 = opens[j];
            double openBar1 = closes[j];
            double valueForBar;
            if (!double.IsNaN(closeBar1) && !double.IsNaN(highBar1) && !double.IsNaN(lowBar1) && !double.IsNaN(openBar1))
            {
               // valuePreviousBar is the previous valid bar's close and valueCloseBar2 its open.
               // The first valid bar has no predecessor and therefore yields NaN.
               if (!double.IsNaN(valueCloseBar2) && !double.IsNaN(valuePreviousBar))
               {
                  double n0 = Math.Abs(closeBar1 - valuePreviousBar);
                  double n1 = Math.Abs(highBar1 - valuePreviousBar);
                  double n2 = Math.Abs(closeBar1 - highBar1);
                  double n3 = Math.Abs(valuePreviousBar - valueCloseBar2);
                  double num6 = openBar1 - valuePreviousBar;
                  double num7 = openBar1 - lowBar1;
                  double num8 = valuePreviousBar - valueCloseBar2;
                  // num9 is (close - previous close) + 0.5 * (close - open) + 0.25 * (previous
                  // close - previous open).
                  double num9 = num6 + 0.5 * num7 + 0.25 * num8;
                  double num10 = Math.Max(n0, n1);
                  double num11;
                  // Picks the largest of the distances high to previous close (n0), low to
                  // previous close (n1) and high to low (n2). When there are ties, for example n0
                  // equal to n2, the last branch is taken.
                  if (n0 > n1 && n0 > n2)
                  {
                     num11 = n0 - 0.5 * n1 + 0.25 * n3;
                  }
                  else if (n1 > n0 && n1 > n2)
                  {
                     num11 = n1 - 0.5 * n0 + 0.25 * n3;
                  }
                  else
                  {
                     num11 = n2 + 0.25 * n3;
                  }
                  if (num11 != 0)
                  {
                     // Example: previous close 10, previous open 9, then high 12, low 10, open 10,
                     // close 11 and limit 3. This gives n0 2, n1 0, n2 2 and n3 1, so num9 is 1.75
                     // and the tie sends num11 to 2 + 0.25 = 2.25. The result is 50 * (1.75 /
                     // 2.25) * (2 / 3), about 25.93.
                     valueForBar = (50 * (num9 / num11)) * (num10 / limit);
                  }
                  else
                  {
                     valueForBar = double.NaN;
                  }
               }
               else
               {
                  valueForBar = double.NaN;
               }
               // State moves forward only on bars where all four values are valid, so a NaN bar
               // leaves the previous bar's values in place for the next valid bar.
               valueCloseBar2 = lowBar1;
               valuePreviousBar = openBar1;
            }
            else
            {
               valueForBar = double.NaN;
            }
            result.Add(valueForBar);
         }
         return result;
      }
   }

   [DataContract]
   public class SwingIndexParameters : StudyParameters
   {
      private double limit = 3;

      [DataMember]
      public double Limit
      {
         get { return this.limit; }
         set { this.limit = value; }
      }

      public override int Delay
      {
         // The calculation needs one earlier valid bar before it produces a value.
         get { return 1; }
      }

      public override string GetParamValueLabel()
      {
         return this.Limit.ToString();
      }
   }

   public class DataSeriesConverter : EnumConverter
   {
      /// <summary>
      /// Capacity 9 matches the nine mappings added in the static constructor.
      /// </summary>
      private static Dictionary<DataSeries, TSCDescriptor> dictionary = new Dictionary<DataSeries, TSCDescriptor>(9);
      private static List<DataSeries> values;

      static DataSeriesConverter()
      {
         dictionary.Add(DataSeries.Close, TSCDescriptor.LAST);
         dictionary.Add(DataSeries.Open, TSCDescriptor.OPEN);
         dictionary.Add(DataSeries.High, TSCDescriptor.HIGH);
         dictionary.Add(DataSeries.Low, TSCDescriptor.LOW);
         dictionary.Add(DataSeries.Volume, TSCDescriptor.VOLUME);
         dictionary.Add(DataSeries.OpenInterest, TSCDescriptor.OPEN_INT);
         dictionary.Add(DataSeries.PointAndFigureDirection, TSCDescriptor.PF_DIRECTION);
         dictionary.Add(DataSeries.DotTick, TSCDescriptor.DOT_TICK);
         dictionary.Add(DataSeries.AverageTick, TSCDescriptor.AVG_TICK);

         // These are the choices offered for editing. MidPoint, Average and FirstStudy have no
         // entry in dictionary, so ToTscDescriptor maps them to LAST.
         values = new List<DataSeries>(new[] 
         {
            DataSeries.Open, 
            DataSeries.High, 
            DataSeries.Low, 
            DataSeries.Close, 
            DataSeries.MidPoint, 
            DataSeries.Average, 
            DataSeries.FirstStudy
         });
      }

      public DataSeriesConverter(Type type)
         : base(type)
      {
      }

      public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
      {
         return new StandardValuesCollection(values);
      }

      public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
      {
         return true;
      }

      /// <summary>
      /// Finds the descriptor by a linear scan over the values and returns the first matching key.
      /// An unmapped descriptor falls back to Close.
      /// </summary>
      public static DataSeries ToDataSeries(TSCDescriptor value)
      {
         foreach (KeyValuePair<DataSeries, TSCDescriptor> pair in dictionary)
         {
            if (pair.Value.Equals(value))
            {
               return pair.Key;
            }
         }
         return DataSeries.Close;
      }

      public static TSCDescriptor ToTscDescriptor(DataSeries value)
      {
         if (dictionary.ContainsKey(value))
         {
            return dictionary[value];
         }
         return TSCDescriptor.LAST;
      }
   }

   /// <summary>
   /// TimeAndMoneyArms is a function marking six bands that signify the maximum and minimum levels scaled 
   /// by a time and money volatility measure calculated using TimeandMoneyParameters. 
   /// </summary>
   [DataContract]
   [Overlay(true)]
   public class TimeAndMoneyArms : Study
   {
      /// <summary> 
      /// Constructs TimeAndMoneyArms function.
      /// </summary>
      public TimeAndMoneyArms()
      {
         Parameters = new TimeAndMoneyParameters();
         Lines.AddRange(new[] 
         {  new StudyLine(Resources.Tam1, 1, ThemeColor.Midtop, PlotType.Line),
            new StudyLine(Resources.Tam2, 1, ThemeColor.Top, PlotType.Line),
            new StudyLine(Resources.Tam3, 1, ThemeColor.Mid, PlotType.Line),
            new StudyLine(Resources.Tam4, 1, ThemeColor.Mid, PlotType.Line),
            new StudyLine(Resources.Tam5, 1, ThemeColor.Top, PlotType.Line),
            new StudyLine(Resources.Tam6, 1, ThemeColor.Midtop, PlotType.Line)
         });
      }

      public override void Calculate(StudyCache cache)
      {
         // get parameters
         TimeAndMoneyParameters parms = (TimeAndMoneyParameters)this.Parameters;

         // get the data series we are interested in
         IList<double> data = cache.GetDataSeries(this, parms.Price);

         // With no input series, every line is cleared so that stale bands from an earlier
         // calculation are not drawn.
         if (data == null)
         {
            foreach (StudyLine line in this.Lines)
            {
               line.DataArray = null;
            }
            return;
         }

         int count = data.Count;
         List<double> top1 = new List<double>(count);
         List<double> top2 = new List<double>(count);
         List<double> top3 = new List<double>(count);
         List<double> bottom1 = new List<double>(count);
         List<double> bottom2 = new List<double>(count);
         List<double> bottom3 = new List<double>(count);

         // Both series are read at each index below data.Count, so each must be at least as long
         // as data.
         IList<double> volSeries = TimeAndMoneyVolatility.Calculate(data, (TimeAndMoneyParameters)this.Parameters);
         IList<double> maSeries = MovingAverage.CalculateMovingAverage(data, parms.AverageType, parms.AveragePeriod, parms.GapFill);

         for (int j = 0; j < count; j++)
         {
            double ma = maSeries[j];
            double vol = volSeries[j];

            if (!double.IsNaN(ma) && !double.IsNaN(vol))
            {
               // Bands sit at 1, 2 and 3 volatility percent above and below the average. For
               // example, with ma 100 and vol 2, top1 to top3 are 106, 104 and 102 and bottom1 to
               // bottom3 are 98, 96 and 94. Lines[0] is therefore the outermost upper band and
               // Lines[5] the outermost lower band.
               top1.Add((1 + 3 * vol / 100) * ma);
               top2.Add((1 + 2 * vol / 100) * ma);
               top3.Add((1 + 1 * vol / 100) * ma);
               bottom1.Add((1 - 1 * vol / 100) * ma);
               bottom2.Add((1 - 2 * vol / 100) * ma);
               bottom3.Add((1 - 3 * vol / 100) * ma);
            }
            else
            {
               top1.Add(double.NaN);
               top2.Add(double.NaN);
               top3.Add(double.NaN);
               bottom1.Add(double.NaN);
               bottom2.Add(double.NaN);
               bottom3.Add(double.NaN);
            }
         }
         this.Lines[0].DataArray = top1;
         this.Lines[1].DataArray = top2;
         this.Lines[2].DataArray = top3;
         this.Lines[3].DataArray = bottom1;
         this.Lines[4].DataArray = bottom2;
         this.Lines[5].DataArray = bottom3;
      }
   }

   /// <summary>
   /// TimeAndMoneyChannels is a function marking six bands that signify 
   /// the maximum and minimum levels a fixed percentage above and below a moving average.
   /// </summary>
   [DataContract]
   [Overlay(true)]
   public class TimeAndMoneyChannels : Study
   {
      /// <summary> 
      /// Constructs TimeAndMoneyChannels function.
      /// </summary>
      public TimeAndMoneyChannels()
      {
         Parameters = new TimeAndMoneyChannelsParameters();
         Lines.AddRange(new[] 
         {  new StudyLine(Resources.Tam1, 1, ThemeColor.Midtop, PlotType.Line),
            new StudyLine(Resources.Tam2, 1, ThemeColor.Top, PlotType.Line),
            new StudyLine(Resources.Tam3, 1, ThemeColor.Mid, PlotType.Line),
            new StudyLine(Resources.Tam4, 1, ThemeColor.Mid, PlotType.Line),
            new StudyLine(Resources.Tam5, 1, ThemeColor.Top, PlotType.Line),
            new StudyLine(Resources.Tam6, 1, ThemeColor.Midtop, PlotType.Line)   
         });
      }

      public override void Calculate(StudyCache cache)
      {
         // get parameters
         TimeAndMoneyChannelsParameters parms = (TimeAndMoneyChannelsParameters)this.Parameters;

         // get the data series we are interested in
         IList<double> data = cache.GetDataSeries(this, parms.Price);

         if (data == null)
         {
            StudyLine line0 = this.Lines[0];
            StudyLine line1 = this.Lines[1];
            StudyLine line2 = this.Lines[2];
            StudyLine line3 = this.Lines[3];
            StudyLine line4 = this.Lines[4];
            StudyLine line5 = this.Lines[5];
            // Clears all six lines when there is no input, as TimeAndMoneyArms does.
            line5.DataArray = line4.DataArray = line3.DataArray = line2.DataArray = line1.DataArray = line0.DataArray = null;
            return;
         }

         IList<double> maSeries = MovingAverage.CalculateMovingAverage(
            data, 
            parms.AverageType, 
            parms.Period, 
            parms.GapFill);
         
         // The loop length comes from the moving-average series rather than from data.
         int count = maSeries.Count;
         double shift = parms.Multiplier;
         
         List<double> top1 = new List<double>(count);
         List<double> top2 = new List<double>(count);
         List<double> top3 = new List<double>(count);
         List<double> bottom1 = new List<double>(count);
         List<double> bottom2 = new List<double>(count);
         List<double> bottom3 = new List<double>(count);

         for (int j = 0; j < count; j++)
         {
            double ma = maSeries[j];
            if (!double.IsNaN(ma))
            {
               // shift is a plain fraction of the average. The default of 0.05 with ma 100 gives
               // 115, 110, 105, 95, 90 and 85. For a positive average, a multiplier above 1/3 puts
               // bottom3 below zero.
               top1.Add((1 + 3 * shift) * ma);
               top2.Add((1 + 2 * shift) * ma);
               top3.Add((1 + 1 * shift) * ma);
               bottom1.Add((1 - 1 * shift) * ma);
               bottom2.Add((1 - 2 * shift) * ma);
               bottom3.Add((1 - 3 * shift) * ma);
            }
            else
            {
               top1.Add(double.NaN);
               top2.Add(double.NaN);
               top3.Add(double.NaN);
               bottom1.Add(double.NaN);
               bottom2.Add(double.NaN);
               bottom3.Add(double.NaN);
            }
         }
         this.Lines[0].DataArray = top1;
         this.Lines[1].DataArray = top2;
         this.Lines[2].DataArray = top3;
         this.Lines[3].DataArray = bottom1;
         this.Lines[4].DataArray = bottom2;
         this.Lines[5].DataArray = bottom3;
      }
   }

   [DataContract]
   public class TimeAndMoneyChannelsParameters : StudyParameters
   {
      private MovingAverageType averageType;
      private DataSeries price = DataSeries.FirstStudy;
      private double period = 25;
      private double multiplier = 0.05;

      [DataMember]
      public DataSeries Price
      {
         get { return this.price; }
         set { this.price = value; }
      }

      /// <value>The time and money multiplier.</value>
      [DataMember]
      public double Multiplier
      {
         get { return this.multiplier; }
         set
         {
            // Values outside 0.01 to 10 are dropped without notice, and the previous multiplier is
            // kept.
            if (value >= 0.01 && value <= 10)
            {
               this.multiplier = value;
            }
         }
      }

      [DataMember]
      public double Period
      {
         get { return this.period; }
         set { this.period = value; }
      }

      [DataMember]
      public MovingAverageType AverageType
      {
         get { return averageType; }
         set { averageType = value; }
      }

      public override int Delay
      {
         // The delay depends only on the average type and the period, not on the multiplier.
         get { return MovingAverage.CalculateDelay(this.averageType, this.period); }
      }

      public override string GetParamValueLabel()
      {
         return string.Format("{0},{1}", this.Multiplier.ToString(), this.Period.ToString());
      }
   }

   [DataContract]
   public class TimeAndMoneyVolatility : Study
   {
      /// <summary>
      /// Constructs TimeAndMoneyVolatility function.
      /// </summary>
      public TimeAndMoneyVolatility()
      {
         Parameters = new TimeAndMoneyParameters();
         DefaultScale = SelreVel.Core.API.Price.AspenScale.AspenScaleDecimal3;
         this.Lines.Add(new StudyLine(Resources.Tsm, 1, ThemeColor.Up1, PlotType.Line, LineType.Connected));
      }

      public override void Calculate(StudyCache cache)
      {
         // get parameters
         TimeAndMoneyParameters parms = (TimeAndMoneyParameters)this.Parameters;

         this.Line.DataArray = Calculate(cache.GetDataSeries(this, parms.Price), parms);
      }

      public static IList<double> Calculate(IList<double> input, TimeAndMoneyParameters parms)
      {
         if (input == null)
         {
            return null;
         }

         int count = input.Count;
         // First pass: the moving average that each price is compared with lookback bars later.
         IList<double> tmpSeries = MovingAverage.CalculateMovingAverage(input, parms.AverageType, parms.AveragePeriod, parms.GapFill);
         
         List<double> tmpResult1 = new List<double>(count);
         List<double> tmpResult2 = new List<double>(count);
         int num4;
         double num5 = 0;
         int lookback = parms.LookBack;
         for (int i = 0; i < count; i++)
         {
            // Bars before lookback have no earlier average to compare with and stay NaN.
            if (i >= lookback)
            {
               double x = input[i];
               if (!double.IsNaN(x))
               {
                  num4 = i - lookback;
                  // Steps back past NaN averages but stops at index 0, so index 0 is used even if
                  // its average is NaN.
                  while (num4 > 0 && double.IsNaN(tmpSeries[num4]))
                  {
                     num4--;
                  }
                  // Percentage distance of the current price from the average lookback bars
                  // earlier. For example, with lookback 12, tmpSeries[8] of 50 and input[20] of
                  // 55, bar 20 gets 10.
                  num5 = 100 * ((x - tmpSeries[num4]) / tmpSeries[num4]);
                  tmpResult1.Add(num5);
               }
               else
               {
                  tmpResult1.Add(double.NaN);
               }
            }
            else
            {
               tmpResult1.Add(double.NaN);
            }
         }
         for (int i = 0; i < count; i++)
         {
            double num6 = tmpResult1[i];
            double num7 = (num6 + 50) / 50;
            // A NaN num6 carries through to num8. Example: num6 of 10 gives num7 = 1.2 and (100 +
            // 50) / 50 - 1.44 = 1.56, so num8 is about 1.249.
            double num8 = Math.Sqrt(Math.Abs(((num6 * num6) + 50) / 50 - (num7 * num7)));
            if (i >= lookback)
            {
               tmpResult2.Add(num8);
            }
            else
            {
               tmpResult2.Add(double.NaN);
            }
         }

         // Second pass: the same kind of moving average smooths the deviation measure, this time
         // with the parameters' Delay.
         return MovingAverage.CalculateMovingAverage(tmpResult2, parms.AverageType, parms.AveragePeriod, parms.Delay, parms.GapFill);
      }
   }

   [DataContract]
   public class TimeAndMoneyParameters : StudyParameters
   {
      private DataSeries price = DataSeries.FirstStudy;
      private int lookBack = 12;
      private double averagePeriod = 25;
      private MovingAverageType averageType;

      [DataMember]
      public DataSeries Price
      {
         get { return this.price; }
         set { this.price = value; }
      }

      [DataMember]
      public int LookBack
      {
         get { return this.lookBack; }
         set { this.lookBack = value; }
      }

      [DataMember]
      public double AveragePeriod
      {
         get { return this.averagePeriod; }
         set { this.averagePeriod = value; }
      }

      [DataMember]
      public MovingAverageType AverageType
      {
         get { return this.averageType; }
         set { this.averageType = value; }
      }

      public override int Delay
      {
         // Counts the lookback offset plus one moving-average delay for each of the two averaging
         // passes in TimeAndMoneyVolatility.Calculate.
         get { return this.LookBack + MovingAverage.CalculateDelay(this.averageType, this.averagePeriod) * 2; }
      }

      public override string GetParamValueLabel()
      {
         return string.Format("{0},{1}", this.LookBack.ToString(), this.AveragePeriod.ToString());
      }
   }

   /// <summary>
   /// TimeSeriesForecast is a function to predict future values bases upon linear modeling.
   /// </summary>
   [DataContract]
   [Overlay(true)]
   public class TimeSeriesForecast : Study
   {
      /// <summary>
      /// Constructs TimeSeriesForecast function.
      /// </summary>
      public TimeSeriesForecast()
      {
         Parameters = new TimeSeriesForecastParameters();
         Lines.Add(new StudyLine(Resources.Tsf, 1, ThemeColor.Bottom, PlotType.Line));
      }

      public override void Calculate(StudyCache cache)
      {
         // get parameters
         TimeSeriesForecastParameters parms = (TimeSeriesForecastParameters)this.Parameters;

         this.Line.DataArray = Calculate(cache.GetDataSeries(this, parms.Price), parms.Period);
      }

      public static IList<double> Calculate(IList<double> prices, int period)
      {
         if (prices == null)
         {
            return null;
         }

         // Both regressions use the same period over the same prices, and their results are passed
         // to Function.Add to build the forecast line.
         List<double> intercepts = LinearRegressionIntercept.Calculate(prices, period);
         IList<double> slopes = LinearRegressionSlope.Calculate(prices, period);
         return Function.Add(intercepts, slopes);
      }
   }

   [DataContract]
   public class TimeSeriesForecastParameters : StudyParameters
   {
      private int period = 50;
      private DataSeries price = DataSeries.FirstStudy;

      [DataMember]
      public int Period
      {
         get { return this.period; }
         set
         {
            // A zero or negative period is ignored and the previous value is kept, so period stays
            // positive.
            if (value > 0)
            {
               this.period = value;
            }
         }
      }

      [DataMember]
      public DataSeries Price
      {
         get { return this.price; }
         set { this.price = value; }
      }

      public override int Delay
      {
         // The delay equals the regression period.
         get { return this.period; }
      }

      public override string ToString()
      {
         return this.period.ToString();
      }

      public override string GetParamValueLabel()
      {
         return this.Period.ToString();
      }
   }
}
