/*
 * Draws candles as a price overlay whose body and shadow visibility come from the nested
 * parameters class. Calculate copies both flags onto the study before calling the base CandleStudy
 * calculation, so parameter changes take effect on the next calculation.
 */
using SelreVel.Core;
using SelreVel.Core.API;
using SelreVel.Studies.Properties;
using SelreVel.Windows;
using System.Runtime.Serialization;
using System.Windows;

namespace SelreVel.Studies
{
    [DataContract]
    [Overlay(true)]
    [Primitive(false)]
    public class XrayCandles : CandleStudy
    {
        public XrayCandles()
            : base()
        {
            this.Parameters = new XrayCandlesParameters();
            XrayCandlesParameters param = (XrayCandlesParameters)this.Parameters;

            // These constructor values last only until the first Calculate. The parameters default
            // to no shadow, so shadows turn off at that point unless DrawShadow is set.
            this.DrawBody = true;
            this.DrawShadow = true;
        }

        #region override

        #region study contract

        public override void Calculate(StudyCache cache)
        {
            XrayCandlesParameters param = (XrayCandlesParameters)this.Parameters;
            this.DrawBody = param.DrawBody;
            this.DrawShadow = param.DrawShadow;
            base.Calculate(cache);
        }
        #endregion

        #endregion

        #region nested types
        /// <summary>
        /// Parameters holding only the two drawing flags, both serialized.
        /// </summary>
        [DataContract]
        public class XrayCandlesParameters : StudyParameters
        {
            #region fields
            private bool drawBody = true;
            private bool drawShadow = false;
            #endregion
            #region properties
            [DataMember]
            public bool DrawBody
            {
                get { return this.drawBody; }
                set { this.drawBody = value; }
            }
            [DataMember]
            public bool DrawShadow
            {
                get { return this.drawShadow; }
                set { this.drawShadow = value; }
            }
            #endregion
            #region Override
            /// <summary>
            /// There is no numeric setting to show, so the label carries no value.
            /// </summary>
            public override string GetParamValueLabel()
            {
                return string.Format("");
            }
            #endregion
        }
        #endregion
    }
}
