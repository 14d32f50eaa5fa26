/*
 * Zero and 1000 report success; negative values report failure.
 */
namespace BrareLor
{
    public enum NewsErrorCode : int
    {
        Success = 0,
        SuccessAndHaveData = 1000,
        EngineNotReady = -1000,
        SessionExpired = -2000
    }
}
