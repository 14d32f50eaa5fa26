/*
 * Holds one mark placed along an axis: its position, a set of type flags, an attached object, a
 * measured size and a priority. Grid, Major, Minor and Arrow each test one bit of the type, so a
 * single mark can be, for example, a major tick with a grid line at once.
 */
using System;
using System.Windows;

namespace SelreVel.Charts.Models
{
    public class AxisMark
    {
        private double location;
        private AxisMarkType type;
        private object obj;
        private Size size;
        private int priority;

        /// <summary>
        /// Priority defaults to 0 when it is not given.
        /// </summary>
        public AxisMark(double location, AxisMarkType type, object obj)
            : this(location, type, obj, 0)
        {
        }

        public AxisMark(double location, AxisMarkType type, object obj, int priority)
        {
            this.location = location;
            this.type = type;
            this.obj = obj;
            // Size stays Size.Empty until a caller measures the mark and stores the result through
            // the Size setter.
            this.size = Size.Empty;
            this.priority = priority;
        }

        public double Location
        {
            get { return this.location; }
            set { this.location = value; }
        }

        public AxisMarkType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public bool Grid
        {
            // Tests only the Grid bit; a type of Grid combined with Major makes both Grid and
            // Major true.
            get { return (this.type & AxisMarkType.Grid) != 0; }
        }

        public bool Major
        {
            get { return (this.type & AxisMarkType.Major) != 0; }
        }

        public bool Minor
        {
            get { return (this.type & AxisMarkType.Minor) != 0; }
        }

        public bool Arrow
        {
            get { return (this.type & AxisMarkType.Arrow) != 0; }
        }

        public object Object
        {
            get { return this.obj; }
        }

        public Size Size
        {
            get { return this.size; }
            set { this.size = value; }
        }
    }
}
