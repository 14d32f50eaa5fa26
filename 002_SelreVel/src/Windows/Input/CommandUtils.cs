/*
 * Helpers for parsing command arguments; ToBoolean maps common on/off words to a bool.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SelreVel.Windows.Input
{
    ///<summary>
    /// Utility methods for the command framework
    ///</summary>
    public static class CommandUtils
    {
        ///<summary>
        /// Converts a text token to a boolean value.
        ///</summary>
        public static bool ToBoolean ( string str )
        {
            // Each row holds a false token then a true token; matching ignores case, so "yes" or
            // "Y" returns true and "off" returns false.
            for ( int type = 0; type < BooleanTokens.GetLength ( 0 ); type++ )
            {
                for ( int match = 0; match < BooleanTokens.GetLength ( 1 ); match++ )
                {
                    if ( BooleanTokens[type,match].Equals ( str, StringComparison.OrdinalIgnoreCase ) )
                    {
                        return ( match == 1 );
                    }
                }
            }

            // Any text not in the table, null included, ends here.
            throw new ArgumentException ( "Invalid boolean string" );
        }

        // Allowable boolean tokens
        static string[,] BooleanTokens = new string[,]
            {
                { "OFF", "ON" },
                { "NO", "YES" },
                { "FALSE", "TRUE" },
                { "N", "Y" },
                { "0", "1" },
            };
    }
}
