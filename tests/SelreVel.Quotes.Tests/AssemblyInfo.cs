using Xunit;

// One test at a time: the core starts its own thread (UberMgr), and the logger cache of
// SelreVel.Logging is not safe for first lookups from two threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
