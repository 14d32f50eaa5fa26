/*
 * Holds the one look-back period for the highest/lowest study, serialized with a default of 20,
 * and returns that same period as the study's Delay and as its label.
 */
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    [DataContract]
    public class HHLLParameters : StudyParameters
    {
        private int period = 20;

        [DataMember]
        public virtual int Period { get { return period; } set { period = value; } }
        public override int Delay { get { return period; } }

        public override string GetParamValueLabel()
        {
            return Period.ToString();
        }
    }


}
