/*
 * 020 (assembly ETrzby) and 021 (valvivex.eNeschopenka, GraphicBaseFrm) override the internal NcHitTest of
 * NcPaintFrm in their own forms; the tests drive the internal forms (bubble, error report, certificate pickers).
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ETrzby")]
[assembly: InternalsVisibleTo("valvivex.eNeschopenka")]
[assembly: InternalsVisibleTo("VALVIVEX.Tools.UI.Tests")]
