/*
 * Byte flags on distinct bits, so 1|4 = 5 marks a response as both first and last.
 */
namespace BrareLor
{
    public enum ChartResponseFlag : byte
    {
        FirstResponse = 1,
        NextResponse = 2,
        LastResponse = 4,
        NoMoreData = 8,
    }
}
