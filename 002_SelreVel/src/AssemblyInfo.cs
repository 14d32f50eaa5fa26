using System.Runtime.CompilerServices;

// The test project reaches the internal file systems (local, isolated storage, server).
[assembly: InternalsVisibleTo("SelreVel.Tests")]
