/*
 * Abstract base for the typed field values. Each subclass passes its FieldType tag to the
 * constructor, reports whether it is the gap marker, and exposes a primitive form that the default
 * ordering compares as text.
 */
using System;

namespace AM.SelreVel.Core.API.Price
{
   public abstract class BaseFieldUpdate : IComparable
   {
      private FieldType fieldType;

      public enum FieldType
      {
         ASPEN_PRICE,
         BATE,
         BOOLEAN,
         COLOR,
         DIRECTION,
         DOUBLE,
         FULLTICK,
         INT,
         INSTRUMENT_TYPE,
         MULTIPRICE,
         SCALE,
         STRING,
         TIME
      }

      public abstract bool IsGap { get; }

      public abstract Object ToPrimitiveObject();

      protected BaseFieldUpdate(FieldType fieldType)
      {
         this.fieldType = fieldType;
      }

      public FieldType FieldUpdateType
      {
         get { return fieldType; }
      }

      #region IComparable Members

      public virtual int CompareTo(object o)
      {
         BaseFieldUpdate p2 = o as BaseFieldUpdate;
         if (p2 != null)
         {
            // Compares the string forms with the current culture, so a DoubleField 10 against an
            // IntField 9 compares "10" with "9" and sorts first.
            return (this.ToPrimitiveObject().ToString()).CompareTo(p2.ToPrimitiveObject().ToString());
         }
         // Anything that is not a BaseFieldUpdate, null included, makes this instance sort first.
         return -1;
      }

      #endregion
   }
}
