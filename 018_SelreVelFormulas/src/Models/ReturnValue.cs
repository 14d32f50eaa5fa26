/*
 * Pairs an integer result value with a text message.
 */
namespace SelreVel.Formulas.Models
{
    public class ReturnValue
    {
        public int Value
        {
            get;
            set;
        }
        public string Message
        {
            get;
            set;
        }
    }
}
