namespace EPlatby.Communication
{
    /// <summary>
    /// The device a device response reports input from (Input InDeviceTarget attribute). The names are the protocol's attribute values (written with ToString, read with Enum.Parse).
    /// </summary>
    public enum DeviceResponseInputInDeviceTargetEnum
    {
        CashierKeyboard,
        CustomerKeyboard,
        CashierTerminal,
        CashierDisplay
    }
}
