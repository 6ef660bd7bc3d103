namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Where the invoker puts the body of an HTTP error answer.
    /// </summary>
    public interface ICgmserverInvokerExtendedCore3
    {
        string WebExceptionResponseBody { get; set; }
    }
}
