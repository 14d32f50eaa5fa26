/*
 * Carries one change notification from a time-and-sales line list: either an edit to the lines,
 * given as a ChangedVals kind plus the line and tick positions it touched, or a search completion
 * carrying only the found tick time and where a following search should start. The two
 * constructors fill separate halves of the fields and leave the other half at sentinel values.
 */
using System;
using SelreVel.Logging;

namespace SelreVel.Core.API.TimeAndSales
{
   public class TimeAndSalesEventArgs
   {
      private static readonly ILog log = LogManager.GetLogger
        (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

      LineList linesList;
      int lineIndex;
      int tickIndex;
      int refLineIndex; //result of prune. NOT read-only
      DateTime foundTickTime;   //completion
      DateTime findNextStartTime;

      ChangedVals changedVal;
      public enum ChangedVals
      {
         NEW_TICK_ADDED,
         NEW_LINE_ADDED,
         REPLACE,
         SEARCH_COMPLETE,
         CLEAR
      }

      internal TimeAndSalesEventArgs(ChangedVals changedVal,
                                     LineList linesList,
                                     int lineIndex,
                                     int tickIndex,
                                     int refLineIndex)
      {
         this.changedVal = changedVal;
         this.linesList = linesList;
         this.lineIndex = lineIndex;
         this.tickIndex = tickIndex;
         this.refLineIndex = refLineIndex;
         // Only foundTickTime is set here; findNextStartTime keeps its default, which is
         // DateTime.MinValue.
         foundTickTime = DateTime.MinValue;
      }

      /// <summary>
      /// Search completion events have no list, and the three indexes are set to Int32.MinValue so
      /// they cannot be mistaken for real positions.
      /// </summary>
      internal TimeAndSalesEventArgs(DateTime foundTickTime, DateTime findNextStartTime)
      {
         changedVal = ChangedVals.SEARCH_COMPLETE;
         linesList = null;
         lineIndex = Int32.MinValue;
         tickIndex = Int32.MinValue;
         refLineIndex = Int32.MinValue;
         this.foundTickTime = foundTickTime;
         this.findNextStartTime = findNextStartTime;
      }

      public ChangedVals ChangedVal
      {
         get
         {
            return changedVal;
         }
      }
      /// <summary>
      /// Is final linelist by time, unless found time
      /// is Minval, in which case the search call resets List
      /// to null
      /// </summary>
      public LineList LinesList
      {
         get
         {
            return linesList;
         }
      }
      public int LineIndex
      {
         get
         {
            return lineIndex;
         }
      }
      public int TickIndex
      {
         get
         {
            return tickIndex;
         }
      }
      public int RefLineIndex
      {
         get
         {
            return refLineIndex;
         }
      }
      public int LineCount
      {
         get
         {
            return lineIndex + 1;
         }
      }
      public DateTime FoundTickTime
      {
         get
         {
            return foundTickTime;
         }
      }
      public DateTime FindNextStartTime
      {
         get
         {
            return findNextStartTime;
         }
      }
      /// <summary>
      /// The event's own line reports ticks up to and including the changed tick, so tick index 2
      /// gives 3, while other lines are read live from the list; it needs a list, so it applies to
      /// change events only.
      /// </summary>
      public int TickCount(int lineNumber)
      {
         if (lineNumber == lineIndex)
         {
            return tickIndex + 1;
         }
         else
         {
            return linesList.TickCount(lineNumber);
         }
      }
      public override String ToString()
      {
         Object curTick = null;

         // Search completion events carry no list, so the tick stays null and prints as empty.
         if (linesList != null)
         {
            curTick = linesList.GetTick(lineIndex, tickIndex);
         }
         return "ChangedVal:" + ChangedVal.ToString() + ", lineIndex:" + lineIndex +
            ", tickIndex:" + tickIndex + ", curTick:" + curTick;
      }
   }
}
