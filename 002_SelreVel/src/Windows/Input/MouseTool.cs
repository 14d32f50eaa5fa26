using System.Windows;
using System.Windows.Input;

namespace SelreVel.Windows.Input
{
	///<summary>
	/// Pluggable logic for handling mouse events
	///</summary>
	public abstract class MouseTool
	{
		///<summary>
		/// Current mouse mode (arrow, pan, zoom, whatever this tool is about)
		///</summary>
		public abstract object Cursor { get; }

		///<summary>
		/// OnKeyDown
		///</summary>
		public abstract void OnKeyDown ( object sender, KeyEventArgs e );

		///<summary>
		/// OnKeyUp
		///</summary>
		public abstract void OnKeyUp ( object sender, KeyEventArgs e );
		
		///<summary>
		/// OnMouseLeftButtonDown
		///</summary>
		public abstract void OnMouseLeftButtonDown ( object sender, MouseButtonEventArgs e );
		
		///<summary>
		/// OnMouseLeftButtonUp
		///</summary>
		public abstract void OnMouseLeftButtonUp ( object sender, MouseButtonEventArgs e );
		
		///<summary>
		/// OnMouseMove
		///</summary>
		public abstract void OnMouseMove ( object sender, MouseEventArgs e );
		
		///<summary>
		/// OnMouseWheel
		///</summary>
		public abstract void OnMouseWheel ( object sender, MouseWheelEventArgs e );

		
		/// <summary>
		/// This is an attached property, so any FrameworkElement can hold one tool, and replacing
		/// it swaps the handlers.
		/// </summary>
		public static readonly DependencyProperty ToolProperty =
            DependencyProperty.RegisterAttached (
                "Tool",
				typeof ( MouseTool ),
				typeof ( MouseTool ),
                new PropertyMetadata (
                    null,
                    new PropertyChangedCallback ( OnToolChanged )
                    )
                );

        
        ///<summary>
        /// Gets the ToolProperty
        ///</summary>
		public static MouseTool GetTool ( FrameworkElement element )
		{
			return ( MouseTool ) element.GetValue ( ToolProperty );
		}
		
        
        ///<summary>
        /// Sets the ToolProperty
        ///</summary>
		public static void SetTool ( FrameworkElement element, MouseTool tool )
		{
			element.SetValue ( ToolProperty, tool );
		}


        /// <summary>
        /// This runs on every change, so the old tool is always unhooked before the new one is
        /// hooked, and no element gets double events.
        /// </summary>
        private static void OnToolChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            // A direct cast: attaching to an element that is not a FrameworkElement throws here.
            FrameworkElement element = ( FrameworkElement ) d;
            
            MouseTool oldTool = ( MouseTool ) e.OldValue;
            MouseTool newTool = ( MouseTool ) e.NewValue;
            
            if ( oldTool != null )
            { 
                DetachTool ( element, oldTool );
            }

            if ( newTool != null )
            {
                AttachTool ( element, newTool );
            }

			// Event handlers must be set prior to changing the cursor
            SetCursor ( element, newTool != null ? newTool.Cursor : null );
        }

        /// <summary>
        /// The element keeps references to the tool through these handlers until DetachTool runs.
        /// </summary>
        private static void AttachTool ( FrameworkElement element, MouseTool tool )
        {
            element.KeyDown           += tool.OnKeyDown;
			element.KeyUp             += tool.OnKeyUp;
            element.MouseLeftButtonDown += tool.OnMouseLeftButtonDown;
            element.MouseLeftButtonUp   += tool.OnMouseLeftButtonUp;
            element.MouseMove         += tool.OnMouseMove;
			element.MouseWheel        += tool.OnMouseWheel;
        }

        /// <summary>
        /// Must remove exactly the set added in AttachTool, or the stale tool keeps receiving
        /// events.
        /// </summary>
        private static void DetachTool ( FrameworkElement element, MouseTool tool )
        {
            element.KeyDown           -= tool.OnKeyDown;
			element.KeyUp             -= tool.OnKeyUp;
            element.MouseLeftButtonDown -= tool.OnMouseLeftButtonDown;
            element.MouseLeftButtonUp   -= tool.OnMouseLeftButtonUp;
            element.MouseMove         -= tool.OnMouseMove;
			element.MouseWheel        -= tool.OnMouseWheel;
        }


        ///<summary>
        /// Sets the cursor to a 'native' type cursor.  Supports stock mouse cursors and cursors
		/// instantiated from .cur files.
        ///</summary>
        ///<param name="element">The element on which to set the cursor</param>
        ///<param name="cursor">The cursor image data</param>
        public static void SetCursor ( FrameworkElement element, object cursor )
        {
			if ( element == null )
			{
				return;
			}

			// A cursor that is not a WPF Cursor becomes null, which resets the element to its
			// default cursor.
			element.Cursor = cursor as Cursor;
        }
	}
}
