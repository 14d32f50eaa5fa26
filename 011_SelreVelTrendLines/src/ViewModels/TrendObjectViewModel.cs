/*
 * Wraps one TrendObject for the view model list; TrendViewModel.UpdateItem swaps the model in
 * place through the internal setter.
 */
using SelreVel.TrendLines.Models;

namespace SelreVel.TrendLines.ViewModels
{
    public class TrendObjectViewModel
    {
        private TrendObject model;

        public TrendObjectViewModel(TrendObject model)
        {
            this.model = model;
        }

        public TrendObject TrendObject
        {
            get { return this.model; }
            internal set { this.model = value; }
        }
    }
}
