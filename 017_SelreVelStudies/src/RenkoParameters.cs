using System.Runtime.Serialization;
using SelreVel.Core.API.TSC;

namespace SelreVel.Studies
{
    /// <summary>
    /// Represents the parameters object for the renko study.
    /// </summary>
    [DataContract]
    public class RenkoParameters : StudyParameters
    {
        #region - Ownership Properties

        /// <summary>
        /// Non-positive values are ignored, so the box size stays above zero.
        /// </summary>
        private decimal boxSize = 1;
        /// <summary>
        /// Gets Bar Period param.
        /// </summary>
        [DataMember]
        public decimal BoxSize
        {
            get
            {
                return this.boxSize;
            }
            set
            {
                if (value > 0)
                    this.boxSize = value;
            }
        }

        /// <summary>
        /// Averaging period for the ATR that sizes the box when the method is ATR or TRADITIONAL.
        /// </summary>
        private int period = 14;
        /// <summary>
        /// Gets Bar Period param for the ATR of the input bars.
        /// </summary>
        [DataMember]
        public int Period
        {
            get
            {
                return this.period;
            }
            set
            {
                this.period = value;
            }
        }

        /// <summary>
        /// This is a percentage of one box; 100 means a full box. Non-positive values are ignored.
        /// Without DataMember it is not serialized, and neither is OpenPercent.
        /// </summary>
        private int reversalPercent = 100;
        /// <summary>
        /// The box size percentage of reversal
        /// </summary>
        public int ReversalPercent
        {
            get { return reversalPercent; }
            set
            {
                if(value > 0)
                    reversalPercent = value;
            }
        }

        /// <summary>
        /// Distance beyond the brick's edge, as a percentage of one box, needed to continue in the
        /// same direction.
        /// </summary>
        private int openPercent = 100;
        /// <summary>
        /// The box size percentage of open
        /// </summary>
        public int OpenPercent
        {
            get { return openPercent; }
            set
            {
                if (value > 0)
                    openPercent = value;
            }
        }

        private BarWidthVal.PointAndFigureMethod method;
        /// <summary>
        /// Price method
        /// </summary>
        [DataMember]
        public BarWidthVal.PointAndFigureMethod Method
        {
            get
            {
                return method;
            }
            set
            {
                method = value;
            }
        }
        #endregion

        #region - Methods
        /// <summary>
        /// Restores the defaults of the members that are not serialized.
        /// </summary>
        [OnDeserializing]
        private void OnRenkoDeserializing(StreamingContext context)
        {
            this.reversalPercent = 100;
            this.openPercent = 100;
        }

        /// <summary>
        /// Returns a string representing the Parameter of this object
        /// </summary>
        /// <returns>A string representing the label of this object.</returns>
        public override string GetParamValueLabel()
        {
            // The renko study shows no parameter text in its label.
            return "";
        }
        #endregion
    }
}
