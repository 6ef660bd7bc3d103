/*
 * Wraps TrzbaFilter in the generic BindableComponent base and adds no members.
 */
using VALVIVEX.Tools.UI.Common;

namespace ETrzby.UI.Trzba;

internal class TrzbaFilterCmp : BindableComponent<TrzbaFilter> { }
