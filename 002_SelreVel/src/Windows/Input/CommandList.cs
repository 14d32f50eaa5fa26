using System;
using System.Collections.Generic;
using System.Windows.Input;


namespace SelreVel.Windows.Input
{
    
    /// <summary>
    /// Keys stay sorted by the default comparer, which FindIndex relies on for its binary search.
    /// </summary>
    public class CommandList : SortedList <string, RoutedCommand>
    { 
        ///<summary>
        /// Constant value to indicate no matching command text
        ///</summary>
        public const int NoMatch = -1;

        ///<summary>
        /// Constant value to indicate multiple matching command text
        ///</summary>
        public const int MultiMatch = -2;

        public CommandList()
        {
        }

        public CommandList ( int capacity)
        : base ( capacity)
        {
        }

        public CommandList (IDictionary<string, RoutedCommand> dictionary)
        : base ( dictionary)
        {
        }



        ///<summary>
        /// Support two match conditions:
        ///
        /// 1) match==false
        /// This method performs a binary search and returns the 
        /// index of an exact match.
        ///
        /// 2) match==true
        /// This method performs a binary search and returns the
        /// index of a value that matches at the front of the string.
        /// Returns CommandList.NoMatch if search failed or
        /// CommandList.MultiMatch if the front of string matches
        /// more than one table entry.
        ///</summary>
        public virtual int FindIndex (string text, bool match)
        { 
            // An empty list cannot match, and returning here skips the search bounds on an empty
            // key list.
            if ( Count == 0)
            {
                return CommandList.NoMatch;
            }

            bool multiMatch = false;
            IList<string> keys = this.Keys;            
            int high = keys.Count - 1;
            int low = 0;
            
            while ( low <= high)
            { 
                int mid = ( low + high) / 2;
                string candidate = keys[mid];
                // Ordering uses the culture comparison, and StartsWith below is culture-sensitive
                // too.
                int result = candidate.CompareTo( text);
                
                if ( result == 0)
                {
                    // An exact key match always wins, even when other keys share the prefix.
                    return mid;
                }
                else if ( match && candidate.StartsWith ( text ) )
                { 
                   // only check against one list entry in front or behind, not two

                    if ( mid > 0 && keys[mid - 1].StartsWith ( text ) )
                    {
                        multiMatch = true;
                    }

                    if ( mid < keys.Count -1 && keys[mid + 1].StartsWith ( text ) )
                    {
                        multiMatch = true;
                    }

                    // If the prefix was ambiguous, the search carries on narrowing and may still
                    // find an exact key.
                    if ( !multiMatch )
                    {
                        return mid;
                    }
                }
                
                if ( result > 0)
                {
                   high = mid - 1;
                }
                else
                {
                    low = mid + 1;
                }
            }

            // MultiMatch is reported only when no exact match was found and some prefix was
            // ambiguous.
            return multiMatch ? CommandList.MultiMatch : CommandList.NoMatch;
        } // FindIndex


    } // class

} // SelreVel.Windows.Input
