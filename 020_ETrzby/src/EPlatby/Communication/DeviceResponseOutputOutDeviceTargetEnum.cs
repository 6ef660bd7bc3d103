namespace EPlatby.Communication
{
    /// <summary>
    /// The device a device response reports output for (Output OutDeviceTarget attribute). The names are the protocol's attribute values (written with ToString, read with Enum.Parse).
    /// </summary>
    public enum DeviceResponseOutputOutDeviceTargetEnum
    {
        CashierDisplay,
        CustomerDisplay,
        Printer,
        PrinterReceipt,
        JournalPrinter,
        CashierTerminal
    }
}
