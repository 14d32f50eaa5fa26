/*
 * Pairs one quote field with its update value; InstrumentHandler.GetRequiredFieldUpdate returns
 * arrays of these. Both references are fixed at construction, and ToFullString and ToString build
 * the same text from them.
 */
using SelreVel.Core.API.Price;


namespace SelreVel.Core.API.Instruments
{
    public class InstFieldUpdate
    {
        private IQuoteField instField;
        private BaseFieldUpdate fieldUpdate;

        /// <summary>
        /// Neither argument is checked, so a null here makes both string methods throw
        /// NullReferenceException.
        /// </summary>
        public InstFieldUpdate(IQuoteField instField, BaseFieldUpdate fieldUpdate)
        {
            this.instField    = instField;
            this.fieldUpdate  = fieldUpdate;
        }

        public IQuoteField InstrumentField
        {
            get { return instField;}
        }

        public BaseFieldUpdate FieldUpdate
        {
            get { return fieldUpdate;}
        }

        public string ToFullString()
        {
            return "Field: " + instField.ToString() + " Value: " + fieldUpdate.ToString();
        }
        public override string ToString()
        {
            return "Field: " + instField.ToString() + " Value: " + fieldUpdate.ToString();
        }
    }
}
