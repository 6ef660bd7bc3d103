/*
 * Wraps ETrzby.Trzba in the generic BindableComponent base and adds no members of its own.
 */
using VALVIVEX.Tools.UI.Common;

namespace ETrzby.UI;

internal class TrzbaCmp : BindableComponent<ETrzby.Trzba> { }
