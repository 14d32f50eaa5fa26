/*
 * A MenuItem that fills in a header, a 16-by-16 icon and a mouse-placed RibbonToolTip from its
 * Command when that Command is a RibbonCommand. Each value is filled in only where the property is
 * left null. The three coercion callbacks are registered in the static constructor. A Command
 * change re-runs all three, so the derived values follow the new command.
 */
namespace SelreVel.Ribbon {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    public class RibbonMenuItem : MenuItem {
        public static Object CoerceToolTip( DependencyObject d, Object value ) {
            // Give RibbonToolTip when Command is a RibbonCommand
            if ( value == null ) {
                var command = ( ( RibbonMenuItem ) d ).Command as RibbonCommand;
                // A tooltip is built only if the command carries a title, a description or an
                // image; otherwise the value stays null.
                if ( command != null &&
                    ( !String.IsNullOrEmpty( command.ToolTipTitle ) || !String.IsNullOrEmpty( command.ToolTipDescription ) ||
                    command.ToolTipImageSource != null ) ) {
                    value = new RibbonToolTip( command ) { Placement = PlacementMode.Mouse };
                }
            }
            return value;
        }

        public static Object CoerceHeader( DependencyObject d, Object value ) {
            if ( value == null ) {
                var command = ( ( RibbonMenuItem ) d ).Command as RibbonCommand;
                if ( command != null ) {
                    // Example: with Header unset and a command whose LabelTitle is "Copy", the
                    // item shows "Copy". An explicit Header wins, because only null is replaced.
                    value = command.LabelTitle;
                }
            }
            return value;
        }

        public static Object CoerceIcon( DependencyObject d, Object value ) {
            if ( value == null ) {
                var command = ( ( RibbonMenuItem ) d ).Command as RibbonCommand;
                if ( command != null ) {
                    // The image is built for any RibbonCommand, even one with no SmallImageSource.
                    // Nearest-neighbour scaling avoids blurring the bitmap at the fixed size.
                    var image = new Image { Source = command.SmallImageSource };
                    RenderOptions.SetBitmapScalingMode( image, BitmapScalingMode.NearestNeighbor );
                    image.Width = 16;
                    image.Height = 16;
                    value = image;
                }
            }
            return value;
        }

        protected override void OnClick( ) {
            base.OnClick( );
        }

        static RibbonMenuItem( ) {
            var ownerType = typeof( RibbonMenuItem );
            DefaultStyleKeyProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( ownerType ) );
            CommandProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( OnCommandChanged ) );
            ToolTipProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( null, CoerceToolTip ) );
            HeaderProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( null, CoerceHeader ) );
            IconProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( null, CoerceIcon ) );
            ToolTipService.ShowOnDisabledProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( true ) );
        }

        private static void OnCommandChanged( DependencyObject d, DependencyPropertyChangedEventArgs e ) {
            // Coercion otherwise runs only when each property is itself set, so it has to be
            // triggered here for all three.
            d.CoerceValue( ToolTipProperty );
            d.CoerceValue( HeaderProperty );
            d.CoerceValue( IconProperty );
        }
    }
}
