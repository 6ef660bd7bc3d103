namespace EPlatby.Communication
{
    /// <summary>
    /// The kinds of device request the terminal sends to the cash register (DeviceRequest RequestType attribute). The names are the protocol's attribute values (written with ToString, read with Enum.Parse).
    /// </summary>
    public enum DeviceRequestTypeEnum
    {
        Output,
        Input,
        AbortInput,
        SecureInput
    }
}
