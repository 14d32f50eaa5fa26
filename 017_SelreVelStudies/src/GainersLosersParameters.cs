
/*
 * Parameters for GainersLosers. They hold the symbol prefix, which is uppercased on assignment and
 * defaults to "SET"; a null prefix throws from ToUpper.
 */
namespace SelreVel.Studies
{
    public class GainersLosersParameters : StudyMultipleTSCParameters
    {
        #region FIELD
        private string prefix;
        #endregion
        #region PROPERTIES
        public string Prefix
        {
            get { return prefix; }
            set { prefix = value.ToUpper(); }
        }
        #endregion
        public GainersLosersParameters() : base()
        {
            prefix = "SET";
        }
        #region PUBLIC OVERIDE
        public override string GetParamValueLabel()
        {
            return "";
        }
        #endregion
    }
}
