namespace EPlatby.Communication
{
    /// <summary>
    /// The device a device request reads its input from (Input InDeviceTarget attribute). The names are the protocol's attribute values (written with ToString, read with Enum.Parse).
    /// </summary>
    public enum DeviceRequestInputInDeviceTargetEnum
    {
        CashierKeyboard,
        CustomerKeyboard,
        CashierTerminal,
        CashierDisplay
    }
}
