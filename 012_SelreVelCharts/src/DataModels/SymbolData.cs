/*
 * Describes a symbol shown on the chart: the symbol and its description, a display color string, a
 * scale, an integer state and an error message. Each is null or 0 until set.
 */
namespace SelreVel.Charts.DataModels
{
    public class SymbolData
    {
        #region Properties

        public string Symbol
        {
            get;
            set;
        }

        public string Desc
        {
            get;
            set;
        }

        public string Color
        {
            get;
            set;
        }

        public int Scale
        {
            get;
            set;
        }

        public int State
        {
            get;
            set;
        }

        public string ErrorMessage
        {
            get;
            set;
        }

        #endregion
    }
}
