/*
 * Declares an empty class, with no members, in the formulas namespace.
 */
namespace SelreVel.Formulas
{
    public class FormulaCommands
    {
    }
}
