/*
 * Holds one or more up, down or flat directions as a field value. The single-direction constructor
 * wraps its value in a one-element array, the array constructor keeps the caller's array, and the
 * Gap marker holds one FLAT entry. Ordering looks only at the first entry, while the text forms
 * render the whole array as a string of signs.
 */
using System;
using System.Text;

namespace AM.SelreVel.Core.API.Price
{
   public sealed class DirectionField : BaseFieldUpdate
   {
      /// <summary>
      /// CompareTo subtracts these underlying values, 1, -1 and 0.
      /// </summary>
      public enum Direction
      {
         UP = 1,
         DOWN = -1,
         FLAT = 0
      }

      public static DirectionField Gap = new DirectionField();

      private Direction[] dirValue;

      public override bool IsGap
       {
           get
           {
               return this == Gap;
           }
       }

      private DirectionField() : base(FieldType.DIRECTION)
      {
         // Array elements start at zero, which is FLAT, so the gap still has a readable first
         // direction.
         dirValue = new Direction[1];
      }

      public DirectionField(Direction dir)
         : base(FieldType.DIRECTION)
      {
         dirValue = new Direction[1];
         dirValue[0] = dir;
      }

      /// <summary>
      /// Stores the array reference itself, so later changes to that array show through. The array
      /// must hold at least one element for DirectionValue and CompareTo to work.
      /// </summary>
      public DirectionField(Direction[] dir) : base(FieldType.DIRECTION)
      {
         dirValue = dir;
      }

      public Direction DirectionValue
      {
         get { return dirValue[0]; }
      }

      public Direction[] DirectionArrayValue
      {
         get { return dirValue; }
      }

      #region IComparable Members

      /// <summary>
      /// Compares first entries by subtracting their values, so UP against DOWN gives 2 and DOWN
      /// against UP gives -2. Results are not limited to -1, 0 and 1.
      /// </summary>
      public override int CompareTo(object o)
      {
         DirectionField p2 = o as DirectionField;
         if (p2 == null)                  return base.CompareTo(o);
         else if (IsGap && !p2.IsGap)   return -1;
         else if (!IsGap && p2.IsGap)   return 1;
         else return (int) DirectionValue - (int) p2.DirectionValue;

      }

      #endregion

      /// <summary>
      /// Maps each entry to one character in array order: UP to "+", DOWN to "-", and anything else
      /// to "=". UP, DOWN, FLAT therefore gives "+-=".
      /// </summary>
      private String BuildDirectionString()
      {
         System.Text.StringBuilder sbr = new StringBuilder();        

         foreach (DirectionField.Direction d in DirectionArrayValue)
         {
            if (d == DirectionField.Direction.UP)
            {
               sbr.Append("+");
            }
            else if (d == DirectionField.Direction.DOWN)
            {
               sbr.Append("-");
            }
            else
            {
               sbr.Append("=");
            }
         }

         return sbr.ToString();
      }

      public override object ToPrimitiveObject()
      {
         if (IsGap) return "";
         return BuildDirectionString();
      }

      public override string ToString()
      {
         if (IsGap)
         {
            return "Gap";
         }
         return BuildDirectionString();
      }
   }
}
