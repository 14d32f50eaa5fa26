using System;
using System.Windows;
using System.Windows.Input;

namespace SelreVel.Windows.Input
{
    ///<summary>
    /// Event arguments for global commands
    ///</summary>
    public sealed class GlobalCommandEventArgs : RoutedEventArgs
    {
        RoutedCommand _command;
        object _parameter;
        
        /// <summary>
        /// Only GlobalCommandManager creates these arguments, so the routed event is always set
        /// before raising.
        /// </summary>
        internal GlobalCommandEventArgs ( RoutedCommand command, object parameter )
        {
            // Handlers read Command without a null check, so it must be present.
            if ( command == null )
            {
                throw new ArgumentNullException ( "command" );
            }

            _command = command;
            _parameter = parameter;
        }


        ///<summary>
        ///Invokes event handler with a GlobalCommandEventArgs 
        ///instance and source object.
        ///</summary>
        protected override void InvokeEventHandler ( Delegate genericHandler, object target )
        {
            ( ( GlobalCommandEventHandler ) genericHandler ).Invoke ( target as DependencyObject, this );
        }

        
        ///<summary>
        /// The command whose execution initiated this event
        ///</summary>
        public RoutedCommand Command
        {
            get
            {
                return _command;
            }
        }

        
        ///<summary>
        /// The parameter associated with the command
        ///</summary>
        public object Parameter
        {
            get
            {
                return _parameter;
            }
        }
    }
}
