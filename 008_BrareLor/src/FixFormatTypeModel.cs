/*
 * Page formats numbered 0 to 4; NonSpecify is 0 and so the default.
 */
namespace BrareLor
{
    public enum FixFormatTypeModel : int
    {
        NonSpecify = 0x0,
        TextPage = 0x1,
        ThaiFixedFormatPage = 0x2,
        QuotePage = 0x3,
        RealTimeQuotePage = 0x4
    }

}
