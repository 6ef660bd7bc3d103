namespace EPlatby.Communication
{
    /// <summary>
    /// The result of the output of a device response (Output OutResult attribute). The names are the protocol's attribute values (written with ToString, read with Enum.Parse).
    /// </summary>
    public enum DeviceResponseOutputOutResultEnum
    {
        Success,
        Failure,
        Timeout,
        Aborted,
        PrinterError
    }
}
