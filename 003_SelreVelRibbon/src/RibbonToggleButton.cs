/*
 * A ToggleButton that adds an Image element and its Dock placement for templates to use. When no
 * tooltip is set, it derives a RibbonToolTip from a RibbonCommand. A Command change re-coerces
 * ToolTip, because the coercion reads Command.
 */
namespace SelreVel.Ribbon {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public class RibbonToggleButton : ToggleButton {
        #region Image

        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
            "Image", typeof( UIElement ), typeof( RibbonToggleButton ),
            new FrameworkPropertyMetadata( null ) );

        /// <summary>
        /// Gets or sets the <see cref="UIElement"/> used as image.
        /// </summary>
        public UIElement Image {
            get { return ( UIElement ) GetValue( ImageProperty ); }
            set { SetValue( ImageProperty, value ); }
        }

        #endregion Image

        #region ImagePlacement

        /// <summary>
        /// The default is Dock.Left. The value is only stored here; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty ImagePlacementProperty = DependencyProperty.Register(
            "ImagePlacement", typeof( Dock ), typeof( RibbonToggleButton ),
            new FrameworkPropertyMetadata( Dock.Left ) );

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Dock" /> enum position used to place the <see cref="Image" /> in the ribbon toggle button.
        /// </summary>
        public Dock ImagePlacement {
            get { return ( Dock ) GetValue( ImagePlacementProperty ); }
            set { SetValue( ImagePlacementProperty, value ); }
        }

        #endregion ImagePlacement

        public static object CoerceToolTip( DependencyObject d, object value ) {
            // Give RibbonToolTip when Command is a RibbonCommand
            if ( value == null ) {
                var command = ( ( RibbonToggleButton ) d ).Command as RibbonCommand;
                // Example: with no ToolTip and a command that has only a ToolTipTitle, a
                // RibbonToolTip built from the command is used. If the title, description and
                // image are all empty, the value stays null and no tooltip shows.
                if ( command != null &&
                    ( !string.IsNullOrEmpty( command.ToolTipTitle ) || !string.IsNullOrEmpty( command.ToolTipDescription ) || command.ToolTipImageSource != null ) ) {
                    value = new RibbonToolTip( command );
                }
            }
            return value;
        }

        private static void OnCommandChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            d.CoerceValue( ToolTipProperty );
        }

        static RibbonToggleButton( ) {
            var ownerType = typeof( RibbonToggleButton );
            DefaultStyleKeyProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( ownerType ) );
            CommandProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( OnCommandChanged ) );
            // A null default with coercion means an unset ToolTip is exactly the value
            // CoerceToolTip replaces.
            ToolTipProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( null, CoerceToolTip ) );
            // ShowOnDisabled lets the derived tooltip appear even when the command cannot execute
            // and the button is disabled.
            ToolTipService.ShowOnDisabledProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( true ) );
        }
    }
}
