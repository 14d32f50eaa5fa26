/*
 * Line model extended with an ID, plot and line types, a horizontal value, a field type from
 * BaseFieldUpdate and a stack index. Disposal is inherited, so Dispose still clears only the base
 * data lists.
 */
using SelreVel.Core.API.Price;
using SelreVel.Studies;
using System;

namespace SelreVel.Charts.DataModels
{
    public class StudyLineFullUpdate: StudyLineData
    {
        #region Properties

        public String ID 
        {get;set;}

        public PlotType PlotType
        {
            get;
            set;
        }

        public LineType LineType
        {
            get;
            set;
        }

        public double HorizontalVal
        {
            get;
            set;
        }

        public BaseFieldUpdate.FieldType FieldType
        {
            get;
            set;
        }

        public int StackIndex
        {
            get;
            set;
        }

        #endregion
    }
}
