namespace EPlatby.Communication
{
    /// <summary>
    /// The result of the input of a device response (Input InResult attribute). The names are the protocol's attribute values (written with ToString, read with Enum.Parse).
    /// </summary>
    public enum DeviceResponseInputInResultEnum
    {
        Success,
        Failure,
        Timeout,
        Aborted
    }
}
