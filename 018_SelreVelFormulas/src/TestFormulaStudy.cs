/*
 * Sample study script that computes each bar's High and Low midpoint.
 */
using SelreVel.Windows.Media;

namespace SelreVel.Formulas
{
    public class TestFormulaStudy : FormulaStudyScript
    {
        public TestFormulaStudy()
        {
            this.Code = @"for (var i=0; i < BarCount; i++) {
                        Output.Add((High[i] + Low[i]) / 2);
                    }";

            // This second assignment replaces the first, so the script kept is the one that calls
            // study.plot with the midpoints.
            this.Code = @"var i, output = [];
                for (i=0; i < BarCount; i++) {
                    output.push((High[i] + Low[i]) / 2);
                }
                study.plot(output)";
        }
    }
}
