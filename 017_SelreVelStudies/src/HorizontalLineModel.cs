using System.Runtime.Serialization;
using SelreVel.ApplicationModel;

namespace SelreVel.Studies
{
	/// <summary>
	/// A model class that is be bound to a <see cref="HorizontalLineProperties"/> property grid object
	/// when editing a horizontal line object.
	/// </summary>
	[DataContract]
	public class HorizontalLineModel : Model
	{
		private double value = 0;

		/// <summary> Vertical Value of the line </summary>
		[DataMember]
		public double Value
		{
			get { return value; }
			set
			{
				// The change event is raised only when the value actually changes, so assigning
				// the same number again does not notify bindings.
				if (this.value != value)
				{
					this.value = value;
					RaisePropertyChanged("Value");
				}
			}
		}
	}
}
