/*
 * 020 (assembly ETrzby) overrides the internal NcHitTest of NcPaintFrm in its own forms; the tests
 * drive the internal forms (bubble, error report, certificate pickers).
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ETrzby")]
[assembly: InternalsVisibleTo("VALVIVEX.Tools.UI.Tests")]
