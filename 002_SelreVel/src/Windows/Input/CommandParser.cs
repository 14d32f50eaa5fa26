using System;
using System.Windows;
using System.Windows.Input;


namespace SelreVel.Windows.Input
{   
    //
    // <summary>
    // Command Parser class wrapper.
    // </summary>

    public class CommandParser
    {
        /// <summary>
        /// A process-wide table shared by every caller; keys are stored in upper case.
        /// </summary>
        private static CommandList commands;

        private static RoutedCommand inputCommand;
        private static RoutedCommand pageCommand;
        
        /// <summary>
        /// Both default commands and the table exist before any Parse or AddCommand call.
        /// </summary>
        static CommandParser()
        {
            inputCommand = new RoutedCommand( "Input", typeof ( CommandParser ) );
            pageCommand = new RoutedCommand( "Page", typeof ( CommandParser ) );
            commands = new CommandList ();
        } // CommandParser ()


        //
        // Allow command creators access to these routed commands
        //

        public static RoutedCommand InputCommand
        {
            get { return inputCommand; }
        }

        public static RoutedCommand PageCommand
        {
            get { return pageCommand; }
        }


        
        // <summary>
        // Adds a command string and its associated command.
        // </summary>

        public static void AddCommand( string key, RoutedCommand command )
        {
            // Upper-casing makes registration case-insensitive and matches the upper-cased lookup
            // in Parse.
            key = key.ToUpper();        

            // The first registration of a key wins, and later duplicates are silently ignored.
            if ( !commands.ContainsKey( key ) )
            {
                commands.Add( key, command );
            }
        } // AddCommand()

        public static void RemoveCommand( string key, RoutedCommand command )
        {
            key = key.ToUpper();        

            int index = commands.IndexOfKey( key );
            // A key is removed only when it maps to the same command instance, so one owner cannot
            // remove another owner's entry.
            if ( index >= 0 && commands[key] == command )
            {
                commands.RemoveAt( index );
            }
        } // RemoveCommand()

        
        // <summary>
        // Parses a command to its keyword and arguments.
        // The format for commands is "Keyword [arg1...argn]" where
        // words are separated by spaces, commas, tabs or line breaks.
        //
        // The text is a command if it starts out with a backslash.
        // A command is raised as a global command that bubbles up
        // from the target (or the focused element).
        //
        // If the text starts off with two backslashes, it is
        // raised as a global command as well.
        //
        // If the text starts out with "." the keyword is looked up in the
        // table of mapped commands; an unambiguous abbreviation matches too.
        // If no mapped command matches, the text is changed to ".TEXT"
        // in all caps and quoted, and sent to the input command.
        //
        // If the text starts out with ";" the command gets sent to the
        // page command instead of the input command so the users input
        // box will not be contaminated.
        // </summary>

        public static void Parse( string text, IInputElement target )
        {
            if ( text == null )
            {
                throw new ArgumentNullException ( "text" );
            }

            // After trimming, whitespace-only text does nothing.
            text = text.Trim(); 
       
            if ( text.Length > 0 )
            {
                bool allPages = false;
                bool global = false;
                bool table = false;
                bool input = false;

                // Every prefix check needs at least two characters, so a lone "\\", "." or ";" is
                // kept as literal text.
                if ( text.Length >= 2 && text[0] == '\\' ) // is command?
                {
                    global = true;
                    // Prefixes are removed in a fixed order, backslash, backslash, dot, semicolon,
                    // so "\\.;x" sets every flag.
                    text = text.Substring( 1 );
        
                    if ( text.Length >= 2 && text[0] == '\\' ) // is global command?
                    {
                        allPages = true;
                        text = text.Substring( 1 );
                    } // if global command ...
                } // if command ...
        
                if ( text.Length >= 2 && text[0] == '.' ) // is mapped?
                {
                    table = true;
                    text = text.Substring( 1 );
                } // if mapped ...
        
                if ( text.Length >= 2 && text[0] == ';' ) // page command ?
                {
                    input = true;
                    text = text.Substring( 1 );
                } // if input ...
        
                // turn text into args, etc
                CommandArgs args = new CommandArgs( text );
 
                // decide if its one of our mapped commands
                RoutedCommand command = null;
                if ( table ) 
                {
                    // The keyword is upper-cased to match the stored keys, and prefix matching is
                    // enabled.
                    int index = CommandParser.commands.FindIndex( args.Args[0].ToUpper(), table );
                    if ( index >= 0 )
                    { 
                        // Values shares its index with Keys in SortedList, so the found index
                        // selects the paired command.
                        command = CommandParser.commands.Values[index];
                    } 
                    else if ( index == CommandList.NoMatch )
                    {            
                        // throw out table result and use the input object instead
                        text = "\"." + text.ToUpper() + "\"";
                        // The args are rebuilt, so the quoted upper-case text becomes the only
                        // argument. An ambiguous prefix (MultiMatch) skips this and keeps the
                        // original args.
                        args = new CommandArgs( text );
                    } // no match
                } // if table mapping

                // set default routed command if we still don't have one
                if ( command == null )
                {
                    // A semicolon prefix routes to the page command so the input box is not
                    // affected.
                    command = input ? pageCommand : inputCommand;                                                                      
                }
                
                if ( allPages )
                {
                    // Both backslash forms raise the same bubbling event.
                    GlobalCommandManager.ExecuteGlobalCommand ( command, args, target );
                }
                else if ( global )
                {
                    // bubble event up from the target
                    GlobalCommandManager.ExecuteGlobalCommand ( command, args, target );
                }
                else
                {              
                    // Without a backslash prefix, the command is executed directly on the target
                    // as a routed command.
                    command.Execute ( args, target );
                } // single command
            } // positive length     
        } // Parse()

        
        //
        // For calling without input filtering (using a text box)
        //

        public static void Parse (string text)
        {
            // A null target means the routed command falls back to keyboard focus.
            Parse (text, null);
        }
    } // CommandParser
} // SelreVel.Windows.Input
