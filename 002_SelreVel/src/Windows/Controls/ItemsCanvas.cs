/*
 * A panel that places each child at an absolute point given by the Left and Top attached
 * properties, like Canvas. Alignment changes which point of the child that is: Right or Bottom
 * make the position the far edge, Center the middle. Changing either property on a child
 * invalidates the arrangement of its parent panel, so moved children are laid out again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelreVel.Windows.Controls
{
    ///<summary>
    /// ItemsCanvas - Canvas clone that bases on ItemsControl.
    ///</summary>
    public class ItemsCanvas : Panel
    {
        public static readonly DependencyProperty LeftProperty;
        public static readonly DependencyProperty TopProperty;

        static ItemsCanvas()
        {
            // No default value is given, so an unset Left or Top reads as 0.0 for the double type.
            LeftProperty = DependencyProperty.RegisterAttached (
                "Left",
                typeof ( double ),
                typeof ( ItemsCanvas ),
                new PropertyMetadata ( new PropertyChangedCallback ( OnPositionChanged ) ) );

            TopProperty = DependencyProperty.RegisterAttached (
                "Top",
                typeof ( double ),
                typeof ( ItemsCanvas ),
                new PropertyMetadata ( new PropertyChangedCallback ( OnPositionChanged ) ) );
        }

        ///<summary>
        /// Gets Left attached dependency property.
        ///</summary>
        public static double GetLeft ( FrameworkElement element )
        {
            return ( double ) element.GetValue ( LeftProperty );
        }

        ///<summary>
        /// Sets Left attached dependency property.
        ///</summary>
        public static void SetLeft ( FrameworkElement element, object value )
        {
            // The value is typed object here but must be a double, the type the property is
            // registered with; SetValue rejects other types.
            element.SetValue ( LeftProperty, value );
        }

        ///<summary>
        /// Gets Top attached dependency property.
        ///</summary>
        public static double GetTop ( FrameworkElement element )
        {
            return ( double ) element.GetValue ( TopProperty );
        }

        ///<summary>
        /// Sets Top attached dependency property.
        ///</summary>
        public static void SetTop ( FrameworkElement element, object value )
        {
            element.SetValue ( TopProperty, value );
        }


		///<summary>
		/// Measure children
		///</summary>
        protected override Size MeasureOverride ( Size availableSize )
        {
            foreach ( object obj in this.Children )
            {
                FrameworkElement element = ( FrameworkElement ) obj;
                // Each child is offered the whole available size; the resulting DesiredSize is
                // what ArrangeOverride uses.
                element.Measure ( availableSize );
            }
            
            return Size.Empty;
        }

		///<summary>
		/// Arrange control
		///</summary>
        protected override Size ArrangeOverride ( Size finalSize )
        {
            // Children are expected to be FrameworkElement instances; the loop casts each one.
            foreach ( FrameworkElement child in this.Children )
            {
                double x = 0;
                double y = 0;
                double left = ItemsCanvas.GetLeft ( child );

                // A NaN set explicitly leaves the coordinate at 0.
                if ( !double.IsNaN ( left ) )
                {
                    x = left;
                }

                // Example: Left 100 and a desired width of 40 give x 100 for Left or Stretch, 60
                // for Right and 80 for Center.
                if ( child.HorizontalAlignment == HorizontalAlignment.Right )
                {
                    x -= child.DesiredSize.Width;
                }
               
				else if ( child.HorizontalAlignment == HorizontalAlignment.Center )
                {
                    x -= child.DesiredSize.Width / 2.0;
                }

                double top = ItemsCanvas.GetTop ( child );

                if ( !double.IsNaN ( top ) )
                {
                    y = top;
                }
                
				// Vertical works the same way: Top 50 and a desired height of 20 give y 30 for
				// Bottom and 40 for Center.
				if ( child.VerticalAlignment == VerticalAlignment.Bottom )
                {
                    y -= child.DesiredSize.Height;
                }
                else if ( child.VerticalAlignment == VerticalAlignment.Center )
                {
                    y -= child.DesiredSize.Height / 2.0;
                }

                // Children always get their desired size, never a stretched one, and the panel
                // reports the full finalSize as its own.
                child.Arrange(new Rect(new Point(x, y), child.DesiredSize));
            }

            return finalSize;
        } // ArrangeOverride
        


		///<summary>
		/// Re-arrange the parent canvas when a position value changes
		///</summary>
        private static void OnPositionChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            FrameworkElement elem = d as FrameworkElement;
            if ( elem != null )
            {
                // Only the element's direct visual parent is checked; an element nested deeper, or
                // not yet in the visual tree, triggers no re-arrange.
                ItemsCanvas panel = VisualTreeHelper.GetParent ( elem ) as ItemsCanvas;
                if ( panel != null )
                {
                    panel.InvalidateArrange();
                }
            }
        }
    }
}
