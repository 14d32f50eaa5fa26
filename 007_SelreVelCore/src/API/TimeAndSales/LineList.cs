/*
 * Groups a time-ordered stream of ticks into display lines, where each line holds ticks from one
 * minute and at most LineWindowState.MaxTicksPerLine of them, so a busy minute spills over several
 * lines. AddTick appends ticks and keeps refLineIndex on the last line holding a tick at or before
 * the window's reference time, and it drops new-minute ticks once the forward side of the window
 * is full. The pruning checks tell a caller when lines fall outside the window, and
 * PrunedLineListFactory then builds a new list holding only the lines from LinesBack before to
 * LinesForward after the reference line.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.TimeServices;
using SelreVel.Logging;

namespace SelreVel.Core.API.TimeAndSales
{
   public class LineList
   {
      private static readonly ILog log = LogManager.GetLogger
        (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// Starts below any real minute, so the first tick always counts as a new minute and opens
      /// the first line.
      /// </summary>
      private long prevMin = long.MinValue;

      private readonly List<List<BaseBar>> linesList;
      private readonly LineWindowState lineWindow;

      /// <summary>
      /// Index of the line holding the latest tick at or before RefBarTime; it stays 0 if no such
      /// tick was added.
      /// </summary>
      private int refLineIndex;

      private int numTicks;

      /// <summary>
      /// Counts minute changes rather than lines, so one minute split over three full lines adds
      /// one.
      /// </summary>
      private int numMinutes;

      internal LineList(LineWindowState lineWindow)
      {
          this.lineWindow = lineWindow;
          this.linesList = new List<List<BaseBar>>();
      }

      internal static LineList PrunedLineListFactory(LineList that)
      {
         LineList prunedList = new LineList(that.LineWindow);

         int start = Math.Max(that.refLineIndex - that.LineWindow.LinesBack, 0);
         // end may equal LineCount, one past the last line; GetLine returns null there and the
         // loop skips it.
         int end = Math.Min(that.refLineIndex + that.LineWindow.LinesForward, that.LineCount);
         for (int index = start; index <= end; index++)
         {
            List<BaseBar> line = that.GetLine(index);
            if (line != null)
            {
               if (index == that.refLineIndex)
               {
                  // Set before the Add, so the current count is the index the reference line is
                  // about to take.
                  prunedList.refLineIndex = prunedList.LineCount;
               }
               prunedList.linesList.Add(line);
               // Each copied line overwrites this, leaving the minute of the last copied line so
               // that later AddTick calls compare against it.
               prunedList.prevMin = AspenDate.getMinsSince1900(line[0].Time);
            }
         }
         return prunedList;
      }

      public BaseBar GetTick(int lineNumber, int tickNumber)
      {
         List<BaseBar> line = GetLine(lineNumber);

         return line != null ?
            (tickNumber >= 0 && tickNumber < line.Count ?
               line[tickNumber] : null) :
            null;
      }

      public LineWindowState LineWindow
      {
         get
         {
            return lineWindow;
         }
      }
      internal bool AddTick(BaseBar curTick, bool isUpdate = true)
      {
         long curMin = AspenDate.getMinsSince1900(curTick.Time);
         // curLine is null for an empty list, which forces the first line to be opened.
         var curLine = GetLine(linesList.Count - 1);

         //new line if curLine is null, full or the minute changed
         if (curLine == null || curLine.Count >= lineWindow.MaxTicksPerLine || curMin != prevMin)
         {
            if (curMin != prevMin)
            {
               // Ticks must arrive in ascending minute order; a tick from an earlier minute is
               // rejected with false and nothing changes.
               if (curMin < prevMin)
               {
                  //error!!! should always be ascending
                  return false;
               }
               //testing this logic to drop updates and tick on new lines
               if (LineCount - RefLineIndex >= lineWindow.LinesForward)
               {
                  //for data updates, remove new ticks outside of window
                  if (curTick.Time > lineWindow.RefBarTime)
                  {
                     // Reached only when the forward side already has LinesForward lines after the
                     // reference line and the tick is later than RefBarTime, which never happens
                     // with RefBarTime at DateTime.MaxValue. With LinesForward 0 and a set
                     // reference time, a later tick that starts a new minute is dropped even on an
                     // empty list, since 0 - 0 >= 0.
                     return false;
                  }
               }
               numMinutes++;
            }

            // A full line in the same minute also lands here, opening a new line without counting
            // a new minute.
            curLine = new List<BaseBar>(LineWindow.MaxTicksPerLine);
            linesList.Add(curLine);
         }

         // Every tick at or before the reference time moves the reference to its line, so the last
         // such tick wins.
         if (curTick.Time <= LineWindow.RefBarTime)
         {
            refLineIndex = linesList.IndexOf(curLine);
         }

         curLine.Add(curTick);
         numTicks++;
         prevMin = curMin;

         return true;
      }

      internal BaseBar CurTick
      {
         get
         {
            var lastLine = GetLine(linesList.Count - 1);
            return ( lastLine != null &&
                     lastLine.Count > 0)
                   ?
                     lastLine[lastLine.Count - 1]
                   :
                     null;
         }
      }

      internal BaseBar FirstTick
      {
         get
         {
            return GetTick(0, 0);
         }
      }

      private List<BaseBar> GetLine(int index)
      {
         return (index >= 0 && index < linesList.Count)
         ?
            linesList[index]
         :
            null;
      }

      internal int TickCount(int lineIndex)
      {
         List<BaseBar> line = GetLine(lineIndex);
         return (line == null) ? 0 : line.Count;
      }

      internal int TotalTickCount
      {
         get
         {
            return numTicks;
         }
      }

      internal int RefLineIndex
      {
         get
         {
            return refLineIndex;
         }
      }
      internal int LineCount
      {
         get
         {
            return linesList.Count;
         }
      }

      internal int MinuteCount
      {
         get
         {
            return numMinutes;
         }
      }

      internal int LastLineTickCount
      {
         get
         {
            return linesList.Count > 0 ? GetLine(linesList.Count - 1).Count : 0;
         }
      }

      #region Pruning
      private bool IsPrunningBackPossible()
      {
         // Back pruning needs more than LinesBack lines before the reference line, and the line
         // that would become first must start in a later minute than the current first line.
         int candidateIndex = RefLineIndex - LineWindow.LinesBack;
         if (candidateIndex <= 0)
         {
            return false;
         }
         var candidateMinute = AspenDate.getMinsSince1900(GetTick(candidateIndex, 0).Time);
         var firstMinute = AspenDate.getMinsSince1900(GetTick(0, 0).Time);
         return (firstMinute < candidateMinute);
      }

      private bool IsPrunningForwardPossible()
      {
         // A reference time of DateTime.MaxValue follows the newest data, so nothing lies ahead of
         // the window to prune.
         if (LineWindow.RefBarTime == DateTime.MaxValue)
         {
            return false;
         }
         int candidateIndex = RefLineIndex + LineWindow.LinesForward;
         // The line that would become last must not already be the last line, and the newest tick
         // must be in a later minute than that line's first tick.
         if (candidateIndex >= LineCount - 1)
         {
            return false;
         }
         var candidateMinute = AspenDate.getMinsSince1900(GetTick(candidateIndex, 0).Time);
         var last = AspenDate.getMinsSince1900(CurTick.Time);

         return (last > candidateMinute);
      }

      /// <summary>
      /// Back pruning is checked first, and forward pruning only when back pruning is not possible.
      /// </summary>
      internal bool IsPrunningPossible()
      {
         if (IsPrunningBackPossible())
         {
            return true;
         }
         else
         {
            return IsPrunningForwardPossible();
         }
      }
      #endregion Pruning

      public override string ToString()
      {
         return "LineWindowState[" + lineWindow + ']' +
                " NumLines:" + linesList.Count.ToString() +
                ", RefLineIndex:" + refLineIndex.ToString() +
                ", NumTicks:" + numTicks.ToString() +
                ", NumMinutes:" + MinuteCount.ToString() +
                ", FirstTick:" + FirstTick +
                ", LastTick:" + CurTick;
      }

   }
}
