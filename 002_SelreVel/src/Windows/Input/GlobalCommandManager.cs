using System;
using System.Windows;
using System.Windows.Input;


namespace SelreVel.Windows.Input
{
    /// <summary>
    /// Routes commands as a bubbling attached event, so any ancestor of the target can handle them.
    /// </summary>
    public class GlobalCommandManager
    {
        ///<summary>
        /// Attached event that propagates via bubbling strategy
        ///</summary>
        public static readonly RoutedEvent GlobalCommandEvent;
        
        static GlobalCommandManager()
        {
            // Registered once per AppDomain in the static constructor; registering the same name
            // again for this owner would throw.
            GlobalCommandEvent = EventManager.RegisterRoutedEvent ( 
                "GlobalCommand",
                RoutingStrategy.Bubble,
                typeof ( GlobalCommandEventHandler ),
                typeof ( GlobalCommandManager ) );
        }

        
        ///<summary>
        /// Set a handler for a global command on a particular UIElement
        ///</summary>
        ///<param name="element">Element to which the handler is added</param>
        ///<param name="handler">Handler for the attached event</param>
        public static void AddGlobalCommandHandler ( UIElement element, GlobalCommandEventHandler handler )
        {
            if ( element == null )
            {
                throw new ArgumentNullException ( "element" );
            }

            if ( handler == null )
            {
                throw new ArgumentNullException ( "handler" );
            }

            // Handlers are added through AddHandler, so they run only when this element or one of
            // its descendants raises the event.
            element.AddHandler ( GlobalCommandEvent, handler );
        }

        
        ///<summary>
        /// Executes a command 
        ///</summary>
        ///<param name="command">The command to execute</param>
        ///<param name="parameter">The parameter to pass to the command</param>
        ///<param name="target">The target (can be null)</param>
        public static void ExecuteGlobalCommand ( RoutedCommand command, object parameter, IInputElement target )
        {
            // With no explicit target, the event is raised from the element that has keyboard
            // focus.
            if ( target == null )
            {
                target = Keyboard.FocusedElement;
            }

            // If nothing has focus either, the command is dropped without any error.
            if ( target != null )
            {
                GlobalCommandEventArgs e = new GlobalCommandEventArgs ( command, parameter );
                // The routed event must be set before RaiseEvent, otherwise WPF throws.
                e.RoutedEvent = GlobalCommandEvent;
                target.RaiseEvent ( e );
            }
        }
    }
}
