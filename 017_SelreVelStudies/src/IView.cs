/*
 * Links a view to its Study, exposes the study's collection of data arrays and a base array, and
 * adds display-colour support.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace SelreVel.Studies
{
    public interface IView : IDisplayColor
    {
        #region Data Elements
        Study Study { get; }
        Collection<IList<double>> DataArrays { get; }
        IList<double> BaseArray { get; }
        #endregion
    }
}
