/*
 * Holds the window length Day, default 5, and the ForceSumVol flag, default false, which makes
 * each sum include the current bar; both are serialized and the label shows Day.
 */
using System.Runtime.Serialization;


namespace SelreVel.Studies
{
    [DataContract]
    public class SumPreviousVolumeParameters : StudyParameters
    {
        private int noOfDays = 5;
        private bool forceSumVol;

        [DataMember]
        public int Day { get { return noOfDays; } set { noOfDays = value; } }

        [DataMember]
        public bool ForceSumVol { get { return forceSumVol; } set { forceSumVol = value; } }

        public override string GetParamValueLabel()
        {
            return Day.ToString();
        }
    }
}
