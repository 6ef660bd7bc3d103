namespace EPlatby.Communication
{
    /// <summary>
    /// The input commands of a device request (Input/Command element). The names are the protocol's attribute values (written with ToString, read with Enum.Parse).
    /// </summary>
    public enum DeviceRequestInputCommandEnum
    {
        GetAnyKey,
        GetConfirmation,
        GetDecimals,
        GetMenu,
        GetChar,
        GetAmount,
        GetSignature
    }
}
