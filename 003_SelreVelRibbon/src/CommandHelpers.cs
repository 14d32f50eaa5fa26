/*
 * Invokes the command of an ICommandSource with a given parameter, and executes it only after
 * CanExecute agrees.
 */
namespace SelreVel.Ribbon {
    using System.Windows;
    using System.Windows.Input;

    internal static class CommandHelpers {
        internal static void ExecuteCommandSource( object parameter, ICommandSource commandSource ) {
            var command = commandSource.Command;
            if ( command != null ) {
                var target = commandSource.CommandTarget;
                // The type check chooses between the targeted RoutedCommand calls and the plain
                // ICommand calls.
                var rc = command as RoutedCommand;

                // Known RoutedCommand
                if ( rc != null ) {
                    if ( target == null ) {
                        // When no CommandTarget is set, the routed command starts from the source
                        // element itself if it is an IInputElement; otherwise the target stays
                        // null.
                        target = commandSource as IInputElement;
                    }
                    if ( rc.CanExecute( parameter, target ) ) {
                        rc.Execute( parameter, target );
                    }
                }
                // Unknown type of ICommand, call both CanExecute and Execute
                else if ( command.CanExecute( parameter ) ) {
                    command.Execute( parameter );
                }
            }
        }
    }
}
