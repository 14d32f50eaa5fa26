/*
 * Abstract base whose Clone is a shallow MemberwiseClone; TrendObject overrides it to copy the
 * segments.
 */
using System.Runtime.Serialization;

namespace SelreVel.TrendLines.Models
{
    [DataContract]
    public abstract class TrendModel
    {
        public virtual TrendModel Clone()
        {
            return (TrendModel)this.MemberwiseClone();
        }
    }
}
