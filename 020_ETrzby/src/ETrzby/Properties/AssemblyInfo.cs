using System.Runtime.CompilerServices;

// the rules the jobs rest on (contract-version gate, filter and CSV forms) are tested on the module's own classes
[assembly: InternalsVisibleTo("ETrzby.Tests")]
