using SelreVel.Charts.DataModels;
using SelreVel.Charts.Models;

namespace ELNODOR.ChartAdapter.Message
{
    /// <summary>
    /// FieldTemplate.FieldType values: they are the ChartTableFieldTemplate.FieldType numbers the
    /// table template takes. Study line fields carry lists of values going back in time.
    /// </summary>
    public static class FieldTemplateFieldType
    {
        public const int TableFieldType_SINGLE_BACKWARD_TIME = (int)ChartTableFieldTemplate.FieldType.StudyLine;
    }

    /// <summary>
    /// ChartTableData.Type values: the UpdateFlag a table was built with. A full update replaces
    /// the table's history.
    /// </summary>
    public enum ChartTableRequestType
    {
        CTRT_Replace = (int)UpdateFlag.FULL,
    }
}
