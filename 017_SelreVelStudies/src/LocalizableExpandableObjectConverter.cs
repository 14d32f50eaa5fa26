namespace SelreVel.ComponentModel
{
    using SelreVel.Core.API.Util;

    /// <summary>
    /// Expandable converter for study lines in a property grid: the nested properties are listed
    /// with their names translated from the LocalizationResourceType resources, as
    /// LocalizableTypeConverter does.
    /// </summary>
    public class LocalizableExpandableObjectConverter : LocalizableTypeConverter
    {
    }
}
