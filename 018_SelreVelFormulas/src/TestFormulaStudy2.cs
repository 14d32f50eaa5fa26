/*
 * FormulaStudy2 preset with an expression averaging the first bar's High and Low.
 */
namespace SelreVel.Formulas
{
    public class TestFormulaStudy2 : FormulaStudy2
    {
        public TestFormulaStudy2(FormulaManager formulaMgr) : base(formulaMgr)
        {
            this.Code = "(High[0] + Low[0]) / 2";
        }
    }
}
