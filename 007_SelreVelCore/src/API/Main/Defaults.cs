using SelreVel.IO;

namespace SelreVel.Core.API.Main
{
    /// <summary>The core's default file system, set by UberMgr at start (the server file system).</summary>
    internal static class Defaults
    {
        internal static IAspenFileSystem FileSystem { get; set; }
    }
}
