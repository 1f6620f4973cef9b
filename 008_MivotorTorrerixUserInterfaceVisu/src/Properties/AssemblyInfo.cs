using System.Runtime.CompilerServices;

// The program's start and the tests drive the sequence generator and the conflicts view, which are internal.
[assembly: InternalsVisibleTo("Start")]
[assembly: InternalsVisibleTo("Embedded.Tests")]
