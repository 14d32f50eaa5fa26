using System;
using System.Windows;
using System.Windows.Input;

namespace SelreVel.Windows.Input
{	
	/// <summary>
	/// Think of this as a mini-behavior for mouse drag.  
	/// Usage: 
	/// var dragHelper = new DragHelper(someElement);
	/// </summary>
	public class DragHelper
	{	
		/// <summary>
		/// Set only while the left button is held after a press on the attached element.
		/// </summary>
		public bool IsDragging { get; private set; }
		/// <summary>
		/// This is the movement since the previous mouse move, not since the drag started.
		/// </summary>
		public double DeltaX { get; private set; }
		public double DeltaY { get; private set; }
		
		private UIElement element;
		/// <summary>
		/// Window-relative position of the last press or move, used as the base for the next delta.
		/// </summary>
		private Point dragPoint;
		
        /// <summary>
        /// Initializes a new instance of the DragHelper class
        /// </summary>
		public DragHelper()
		{}

        /// <summary>
        /// Initializes a new instance of the DragHelper class
        /// </summary>
		public DragHelper(UIElement element)
		{
			// Only this constructor hooks events; the parameterless one leaves the handlers to be
			// wired by the caller.
			if (element == null)
				throw new ArgumentNullException();
			this.element = element;
			
			element.MouseLeftButtonDown  += HandleMouseLeftButtonDown;
			element.MouseLeftButtonUp    += HandleMouseLeftButtonUp;
			element.MouseMove            += HandleMouseMove;
		}

		/// <summary>
		/// Handler for mouse left button down events
		/// </summary>
		public void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			IsDragging = true;
			// A null argument gives the position relative to the window, so the deltas stay steady
			// while the element itself moves.
			dragPoint = e.GetPosition(null);
			// Capturing the mouse keeps move and up events arriving after the pointer leaves the
			// element.
			Mouse.Capture(sender as UIElement);
		}

		/// <summary>
		/// Handler for mouse left button up events
		/// </summary>
		public void HandleMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (IsDragging)
			{
				IsDragging = false;
				// Releasing capture here lets other elements receive mouse input again.
				Mouse.Capture(null);
			}
		}
		
		/// <summary>
		/// Handler for mouse move events
		/// </summary>
		public void HandleMouseMove(object sender, MouseEventArgs e)
		{
			if (IsDragging)
			{
				// Calculate deltas
				var pos = e.GetPosition(null);
				// For example, moving from (10,5) to (13,9) gives DeltaX 3 and DeltaY 4.
				DeltaX = pos.X - dragPoint.X;
				DeltaY = pos.Y - dragPoint.Y;
			
				// Preserve the last drag point
				dragPoint = pos;
			}
		}
	}
}
