/*
 * Chooses midpoint, mean or both for Tirone levels; converted through LocalizableEnumConverter.
 */
using System.ComponentModel;

using SelreVel.Core.API.Util;

namespace SelreVel.Studies
{
    [TypeConverter(typeof(LocalizableEnumConverter))]
    public enum TironeMethod
    {
        Midpoint,
        Mean,
        MidpointAndMean,
    }
}
