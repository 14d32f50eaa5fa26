/*
 * Two snapshots of a BarWidthVal that both copy the numeric width. BarWidth1 stores the width type
 * as text, while BarWidth keeps the enum value itself.
 */
using SelreVel.Core.API.TSC;
using System;

namespace SelreVel.Charts.DataModels
{
    public class BarWidth1
    {
        #region Constructors

        public BarWidth1(BarWidthVal bw)
        {
            // Enum ToString gives the member's name, or its number if the value is not a named
            // member.
            Type = bw.WidthType.ToString();
            Width = bw.BarWidth;
        }

        #endregion

        #region Properties

        public String Type
        {
            get;
            set;
        }

        public int Width
        {
            get;
            set;
        }

        #endregion
    }

    public class BarWidth
    {
        #region Constructors

        public BarWidth(BarWidthVal bw)
        {
            // Both values are copied once at construction, so later changes to bw are not
            // reflected.
            Type = bw.WidthType;
            Width = bw.BarWidth;
        }

        #endregion

        #region Properties

        public BarWidthVal.BarWidthType Type
        {
            get;
            set;
        }

        public int Width
        {
            get;
            set;
        }

        #endregion
    }
}
