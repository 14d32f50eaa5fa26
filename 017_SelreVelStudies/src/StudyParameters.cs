/*
 * Base for each study's settings. Subclasses must supply GetParamValueLabel, which ParamValLabel
 * exposes for display. They may also override Delay and Ahead, which are both 0 here. Clone uses
 * MemberwiseClone, so any reference-typed fields in a subclass are shared between the original and
 * the copy.
 */
using System.ComponentModel;
using SelreVel.ApplicationModel;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    [DataContract]
    public abstract class StudyParameters : Model
    {
        private bool gapFill;
        private bool autoPeriod = false;
        public abstract string GetParamValueLabel();
        public string ParamValLabel
        {
            get { return GetParamValueLabel(); }
        }

        /// <summary>
        /// Not marked as a data member, so it is not serialized.
        /// </summary>
        public bool AutoPeriod
        {
            get { return this.autoPeriod; }
            set { this.autoPeriod = value; }
        }

        [Browsable(false)]
        public virtual int Delay
        {
            get { return 0; }
        }

        [Browsable(false)]
        public virtual int Ahead
        {
            get { return 0; }
        }

        /// <summary>
        /// The only member this base class serializes.
        /// </summary>
        [Browsable(true)]
        [DataMember]
        public virtual bool GapFill
        {
            get { return gapFill; }
            set { gapFill = value; }
        }

        public virtual StudyParameters Clone()
        {
            return (StudyParameters)MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Empty;
        }

        public virtual string ToParmString()
        {
            return string.Empty;
        }
    }
}
