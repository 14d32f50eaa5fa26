/*
 * Pairs a quote field with its field update. FieldName and ToString read through the field object,
 * and Symbol is a public field that the constructor leaves for callers to set.
 */
using SelreVel.Core.API.Price;


namespace AM.SelreVel.Core.API.Instruments
{
    /// <summary>
    /// Wrapper for fieldupdates with instFields instead of ints
    /// </summary>
    public class InstFieldUpdate
    {

        private IQuoteField instField;
        private BaseFieldUpdate fieldUpdate;

        public string Symbol;
        public string FieldName
        {
            // Throws if the instance was built with a null field.
            get { return instField.FormulaString; }
        }

        public InstFieldUpdate(IQuoteField instField, BaseFieldUpdate fieldUpdate)
        {
            this.instField = instField;
            this.fieldUpdate = fieldUpdate;
        }

        public IQuoteField InstrumentField
        {
            get { return instField; }
        }

        public BaseFieldUpdate FieldUpdate
        {
            get { return fieldUpdate; }
        }

        /// <summary>
        /// Produces the same text as ToString.
        /// </summary>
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
