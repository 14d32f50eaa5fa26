/*
 * Holds the fixed settings of a line window: a reference bar time, how many lines to keep before
 * and after it, and how many ticks fit on one line. LineList reads these values to split ticks
 * into lines, place its reference line and decide what can be pruned.
 */
using System;

namespace SelreVel.Core.API.TimeAndSales
{
   public class LineWindowState
   {
      /// <summary>
      /// The seven f digits print the sub-second part down to single 100-nanosecond ticks.
      /// </summary>
      private const string TICK_COUNT_FORMAT = "MM/dd/yyyy HH:mm:ss #fffffff";

      private readonly DateTime refBarTime;
      private readonly int linesForward;
      private readonly int linesBack;
      private readonly int maxTicksPerLine;

      private const int DEFAULT_LINES_BACK = 20;
      private const int DEFAULT_LINES_FORWARD = 0;
      private const int DEFAULT_TICKS_PER_LINE = 8;

      public LineWindowState(DateTime refBarTime,
                              int linesBack,
                              int linesForward,
                              int maxTicksPerLine)
      {
         // A reference time of DateTime.MaxValue forces zero forward lines and DateTime.MinValue
         // forces zero back lines, because no data can lie after or before those times.
         if (refBarTime == DateTime.MaxValue)
         {
            linesForward = 0;
         }
         else if (refBarTime == DateTime.MinValue)
         {
            linesBack = 0;
         }
         this.refBarTime = refBarTime;
         this.linesForward = linesForward;
         this.linesBack = linesBack;
         this.maxTicksPerLine = maxTicksPerLine;
      }

      /// <summary>
      /// Defaults to a window anchored at DateTime.MaxValue with 20 lines back, none forward and 8
      /// ticks per line.
      /// </summary>
      public LineWindowState()
         : this(DateTime.MaxValue,
                  DEFAULT_LINES_BACK,
                  DEFAULT_LINES_FORWARD,
                  DEFAULT_TICKS_PER_LINE)
      {
      }

      public int MaxTicksPerLine
      {
         get
         {
            return maxTicksPerLine;
         }
      }

      public DateTime RefBarTime
      {
         get
         {
            return refBarTime;
         }
      }

      public int LinesBack
      {
         get
         {
            return linesBack;
         }
      }

      public int LinesForward
      {
         get
         {
            return linesForward;
         }
      }

      /// <summary>
      /// Counts only the lines before and after, not the reference line itself, so the default
      /// window gives 20.
      /// </summary>
      public int LineCount
      {
         get
         {
            return LinesForward + LinesBack;
         }
      }

      #region Object Overrides
      public override String ToString()
      {
         return GetType().FullName +
            " refBarTime : " + RefBarTime.ToString(TICK_COUNT_FORMAT) +
            ", linesForward : " + LinesForward +
            ", linesBack : " + LinesBack +
            ", maxTicksPerLine : " + MaxTicksPerLine;
      }
      public override Boolean Equals(System.Object obj)
      {
         LineWindowState that = obj as LineWindowState;
         if (that == null)
         {
            return false;
         }
         else
         {
            // Equals compares fields, and GetHashCode uses the same fields.
            return (this.RefBarTime == that.RefBarTime &&
               this.LinesForward == that.LinesForward &&
               this.LinesBack == that.LinesBack &&
               this.MaxTicksPerLine == that.MaxTicksPerLine);
         }
      }
      public override int GetHashCode()
      {
         // unchecked lets the multiply-by-31 combination wrap on overflow instead of throwing in a
         // checked build.
         unchecked
         {
            int hash = RefBarTime.GetHashCode();
            hash = hash * 31 + LinesForward;
            hash = hash * 31 + LinesBack;
            hash = hash * 31 + MaxTicksPerLine;
            return hash;
         }
      }
      #endregion Object Overrides
   }
}
