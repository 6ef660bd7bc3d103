namespace VALVIVEX.Tools.UI.Bubble
{
    /// <summary>
    /// Represents the method that handles an exception event.
    /// </summary>
    public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);
}
