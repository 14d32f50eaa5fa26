using System.Windows.Input;
using System;

namespace SelreVel.Windows.Input
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other
    /// objects by invoking delegates. The default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        /// <summary>
        /// Must never be null; the constructor enforces this.
        /// </summary>
        private readonly Action<object> _execute;
        /// <summary>
        /// A null predicate means the command can always execute.
        /// </summary>
        private readonly Predicate<object> _canExecute;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/> class
        /// that can always execute.
        /// </summary>
        /// <param name="execute">
        /// Delegate to execute when Execute is called on the command.
        /// Must not be null.
        /// </param>
        public DelegateCommand ( Action<object> execute )
            : this ( execute, null )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegateCommand"/> class.
        /// </summary>
        /// <param name="execute">Delegate to execute when Execute is called on the command.</param>
        /// <param name="canExecute">Delegate to execute when CanExecute is called on the command.</param>
        public DelegateCommand ( Action<object> execute, Predicate<object> canExecute )
        {
            if ( execute == null )
            {
                throw new ArgumentNullException ( "execute" );
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        /// <summary>
        /// Satisfies requirements of ICommand interface.
        /// </summary>
        public bool CanExecute ( object parameter )
        {
            // With no predicate, the result is always true.
            return _canExecute == null || _canExecute ( parameter );
        }

        /// <summary>
        /// Satisfies requirements of ICommand interface
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Without a predicate, CanExecute never changes, so subscribers are not hooked
                // into the requery event.
                if ( _canExecute != null )
                {
                    // RequerySuggested holds handlers weakly, so subscribers must keep their own
                    // references alive.
                    CommandManager.RequerySuggested += value;
                }
            }

            remove
            {
                if ( _canExecute != null )
                {
                    CommandManager.RequerySuggested -= value;
                }
            }
        }

        /// <summary>
        /// Satisfies requirements of ICommand interface.
        /// </summary>
        public void Execute ( object parameter )
        {
            // Exceptions from the delegate reach the caller unchanged.
            _execute ( parameter );
        }
    }
}
