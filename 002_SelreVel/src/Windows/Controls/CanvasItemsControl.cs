/*
 * Positions each item container through the ItemsCanvas Left and Top attached properties, plus its
 * alignment, by binding them to properties of the item. By default the bound property names are
 * Left and Top; a CanvasItemAttribute on the item's class or a base class renames them. Items that
 * are already framework elements serve as their own containers.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelreVel.Windows.Controls
{
    ///<summary>
    /// Control that items with Left, Top properties laid out like an ItemsControl, extensible for custom data structures
    ///</summary>
    public class CanvasItemsControl : ItemsControl
    {
		///<summary>
		/// Properly initialize canvas item properties
		///</summary>
        protected override void PrepareContainerForItemOverride ( DependencyObject element, object item )
        {
            FrameworkElement con = element as FrameworkElement;
            string leftPath = "Left";
            string topPath = "Top";

            // Inherited attributes are searched too, so an attribute on a base model class applies
            // to derived items; only the first one found is used.
            object[] customAttributes = item.GetType().GetCustomAttributes ( typeof( CanvasItemAttribute ), true );
            if ( customAttributes != null && customAttributes.Length > 0 )
            {
                CanvasItemAttribute attr = ( CanvasItemAttribute ) customAttributes[0];
                leftPath = attr.Left;
                topPath = attr.Top;
            }


            // The bindings have no explicit source, so each path is resolved against the
            // container's data context.
            Binding left = new Binding ( leftPath );
            Binding top = new Binding ( topPath );
            con.SetBinding ( ItemsCanvas.LeftProperty, left );
            con.SetBinding ( ItemsCanvas.TopProperty, top );
            
            // Alignment is bound as well because ItemsCanvas uses it to decide which point of the
            // element Left and Top refer to.
            Binding horzAlign = new Binding( "HorizontalAlignment");
            Binding vertAlign = new Binding ( "VerticalAlignment");
            con.SetBinding ( FrameworkElement.HorizontalAlignmentProperty, horzAlign );
            con.SetBinding ( FrameworkElement.VerticalAlignmentProperty, vertAlign );

            base.PrepareContainerForItemOverride ( element, item );
        }
            
        					
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            if (item is FrameworkElement)
            {
                return true;
            }

            return base.IsItemItsOwnContainerOverride ( item );
        }
    }


    ///<summary>
    /// Attribute class to help CanvasItemsControl bind to a model
    ///</summary>
    [AttributeUsage ( AttributeTargets.Class )]
    public class CanvasItemAttribute : Attribute
    {
        private string left;
        private string top;

        public CanvasItemAttribute(string left, string top)
        {
            this.left = left;
            this.top = top;
        }

        public string Left
        {
            get { return left; }
        }

        public string Top
        {
            get { return top; }
        }
    }
}
