/*
 * Abstract data-contract base for control data models, with no members of its own.
 */
using System.Runtime.Serialization;

namespace SelreVel.Controls
{
	[DataContract]
	public abstract class ControlDataModel
	{
		protected ControlDataModel()
		{
		}
	}
}
