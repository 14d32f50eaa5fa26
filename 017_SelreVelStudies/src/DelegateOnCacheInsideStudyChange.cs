/*
 * Signature of a callback that receives the Study whose cache-inside setting changed.
 */
namespace SelreVel.Studies
{
    public delegate void DelegateOnCacheInsideStudyChange(Study study);
}
