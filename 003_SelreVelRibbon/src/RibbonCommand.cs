namespace SelreVel.Ribbon {
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// A routed UI command carrying what the ribbon, menus and tooltips show for it: labels,
    /// tooltip texts and images, a help context, and the text code (ID) it is registered under.
    /// </summary>
    public class RibbonCommand : RoutedUICommand {
        private CanExecuteRoutedEventHandler canExecute;

        public RibbonCommand( ) {
        }

        public RibbonCommand( string name, Type ownerType )
            : base( name, name, ownerType ) {
        }

        public RibbonCommand( string name, Type ownerType, string id )
            : this( name, ownerType ) {
            ID = id;
        }

        public string ID { get; set; }
        public string LabelTitle { get; set; }
        public string LabelDescription { get; set; }
        public string ToolTipTitle { get; set; }
        public string ToolTipDescription { get; set; }
        public string ToolTipFooterTitle { get; set; }
        public string ToolTipFooterDescription { get; set; }
        public string HelpContext { get; set; }
        public string MenuLabel { get; set; }
        public ImageSource SmallImageSource { get; set; }
        public ImageSource ToolTipImageSource { get; set; }
        public ImageSource ToolTipFooterImageSource { get; set; }

        /// <summary>
        /// Answers the command's CanExecute queries wherever it is routed: the first handler added
        /// registers a class command binding that forwards the query to the handlers.
        /// </summary>
        public new event CanExecuteRoutedEventHandler CanExecute {
            add {
                if ( canExecute == null ) {
                    CommandManager.RegisterClassCommandBinding( typeof( UIElement ), new CommandBinding( this, null, OnCanExecute ) );
                }
                canExecute += value;
            }
            remove { canExecute -= value; }
        }

        private void OnCanExecute( object sender, CanExecuteRoutedEventArgs e ) {
            var handler = canExecute;
            if ( handler != null ) {
                handler( sender, e );
            }
        }
    }
}
