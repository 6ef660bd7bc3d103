using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("VALVIVEX.Tools.Tests")]
