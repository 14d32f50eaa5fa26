/*
 * Line drawing styles, with Normal as the default; text conversion goes through
 * LocalizableEnumConverter.
 */
using System.ComponentModel;

using SelreVel.Core.API.Util;

namespace SelreVel.Studies
{
    [TypeConverter(typeof(LocalizableEnumConverter))]
    public enum LineType
    {
        Normal,
        Connected,
        StairStep,
        Levels,
    }
}
