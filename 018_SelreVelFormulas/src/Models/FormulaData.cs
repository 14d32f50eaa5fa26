/*
 * Plain holder for a formula study's name, script code and overlay flag, copied to and from
 * FormulaStudyScript by FormulaManager.
 */
using System;

namespace SelreVel.Formulas.Models
{
    public class FormulaData
    {
        public String Name
        {
            get;
            set;
        }

        public String Code
        {
            get;
            set;
        }

        public Boolean Overlay
        {
            get;
            set;
        }
    }
}
