/*
 * Shows three lines: the positive and negative directional indicators and the average directional
 * movement index. All three are computed from the cache's high, low and close series with one
 * shared DirectionalMovementParameters object.
 */
namespace SelreVel.Studies
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using SelreVel.Core.API.Price;
    using SelreVel.Studies.Properties;
    using SelreVel.Windows.Media;

    /// <summary>
    /// Represents an AdxAndDirectionalIndicator.
    /// </summary>
    [DataContract]
    public class AdxAndDirectionalIndicator : Study
    {
        private AverageDirectionalMovementIndex adx;

        /// <summary>
        /// Initializes a new instance of the AdxAndDirectionalIndicator class
        /// </summary>
        public AdxAndDirectionalIndicator()
        {
            // This parameters object is the one cast and passed to both calculations, so its
            // settings drive all three lines.
            Parameters = new DirectionalMovementParameters();
            DefaultScale = AspenScale.AspenScaleDecimal2;
            Lines.AddRange(
                new StudyLine[]
                    {
                        new StudyLine(Resources.DIPos, 1, ThemeColor.StudyLine1, PlotType.Line),
                        new StudyLine(Resources.DINeg, 1, ThemeColor.StudyLine2, PlotType.Line),
                        new StudyLine(Resources.Adx, 1, ThemeColor.StudyLine3, PlotType.Line)
                    });
        }

        private DirectionalMovementIndex dx;

        private DirectionalMovementParameters dx_param = new DirectionalMovementParameters();

        #region Study

        /// <summary>
        /// The study calculation method invoked when the data is updated.
        /// </summary>
        /// <param name="cache">
        /// An cache containing the current data.
        /// </param>
        public override void Calculate(StudyCache cache)
        {
            List<double> dmPos;
            List<double> dmNeg;

            // The directional method returns both indicators through out parameters. They go to
            // Lines[0] and Lines[1], whose order matches the DIPos and DINeg lines added in the
            // constructor.
            DirectionalMovementIndex.Calculate(
                cache.HighSeries,
                cache.LowSeries,
                cache.CloseSeries,
                (DirectionalMovementParameters)Parameters,
                out dmPos,
                out dmNeg);

            Lines[0].DataArray = dmPos;
            Lines[1].DataArray = dmNeg;

            // The average index comes from a separate call with the same parameters, not from
            // dmPos and dmNeg.
            Lines[2].DataArray = AverageDirectionalMovementIndex.Calculate(
                cache.HighSeries, cache.LowSeries, cache.CloseSeries, (DirectionalMovementParameters)Parameters);
        }

        #endregion
    }
}
