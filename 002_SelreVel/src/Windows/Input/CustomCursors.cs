using System.Windows.Input;

namespace SelreVel.Windows.Input
{
    
    ///<summary>
    /// Caches the custom cursors, one instance per cursor type.
    /// Each cursor is loaded on first use from the file
    /// named after its cursor type with a .png extension.
    ///</summary>
    public static class CustomCursors
    {
        //
        // Variables
        //

        static int _cursorTypeCount;
        /// <summary>
        /// Indexed by the numeric value of CustomCursorType, so each enum value must be below 10.
        /// </summary>
        static Cursor[] _stockCursors;

        static CustomCursors()
        {
            _cursorTypeCount = 10;
            // Every slot starts as null, which marks a cursor that has not been loaded yet.
            _stockCursors = new Cursor[_cursorTypeCount];
        }

        // Update the cache for this cursor type, using the type as an index to look up
        internal static Cursor EnsureCursor ( CustomCursorType cursorType )
        {
            // Loading is lazy and unsynchronized, so this should be called from the UI thread.
            if ( _stockCursors[ ( int ) cursorType ] == null )
            {
                // The file name comes from the enum name; for example Cross loads "Cross.png"
                // relative to the working directory. A missing file throws.
                Cursor cur = new Cursor ( string.Format ( "{0}.png", cursorType ) ); 
                // Caching means later calls return this same instance.
                _stockCursors[ ( int ) cursorType ] = cur;
            }

            return _stockCursors[ ( int ) cursorType ];
        }



        public static Cursor ArrowPlus
        {
            get
            {
                return EnsureCursor ( CustomCursorType.ArrowPlus );
            }
        }


        public static Cursor Cross
        {
            get
            {
                return EnsureCursor ( CustomCursorType.Cross );
            }
        }


        public static Cursor Drag
        {
            get
            {
                return EnsureCursor ( CustomCursorType.Drag );
            }
        }


        public static Cursor Move
        {
            get
            {
                return EnsureCursor ( CustomCursorType.Move );
            }
        }


        public static Cursor MoveArrow
        {
            get
            {
                return EnsureCursor ( CustomCursorType.MoveArrow );
            }
        }
    }
}
