/*
 * Data-contract base for bindable models; NotifyPropertyChanged simply forwards a property name to
 * the inherited RaisePropertyChanged.
 */
using SelreVel.ApplicationModel;
using System.Runtime.Serialization;

namespace SelreVel.Windows.Data
{
    /// <summary>
    /// Binding object
    /// </summary>
	[DataContract]
    public class BindableObject : Model
    {
        protected BindableObject()
        {
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
