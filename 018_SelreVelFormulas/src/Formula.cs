/*
 * Holds a formula's name and source text as two plain strings, both starting as empty strings
 * rather than null.
 */
using Microsoft.ClearScript;

namespace SelreVel.Formulas
{
    public class Formula
    {
        private string name;
        private string code;

        public Formula() {
            name = "";
            code = "";
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Code
        {
            get { return code; }
            set { code = value; }
        }
    }
}
