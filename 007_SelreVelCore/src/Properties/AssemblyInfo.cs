using System.Runtime.CompilerServices;

// The program compiles its own core copy (AM.SelreVel.Core), which reaches the core's internal wire
// classes (BytePacker, VSPConstants, Services, ...); the tests read the message classes.
[assembly: InternalsVisibleTo("velritix")]
[assembly: InternalsVisibleTo("SelreVel.Core.Tests")]
