/*
 * A Separator that only sets its default style key to its own type, so a style keyed to that type
 * applies.
 */
namespace SelreVel.Ribbon {
    using System.Windows;
    using System.Windows.Controls;

    public class RibbonSeparator : Separator {
        static RibbonSeparator( ) {
            var ownerType = typeof( RibbonSeparator );
            DefaultStyleKeyProperty.OverrideMetadata( ownerType, new FrameworkPropertyMetadata( ownerType ) );
        }
    }
}
