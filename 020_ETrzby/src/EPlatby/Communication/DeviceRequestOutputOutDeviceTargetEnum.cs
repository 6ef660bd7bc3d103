namespace EPlatby.Communication
{
    /// <summary>
    /// The device a device request writes its output to (Output OutDeviceTarget attribute). The names are the protocol's attribute values (written with ToString, read with Enum.Parse).
    /// </summary>
    public enum DeviceRequestOutputOutDeviceTargetEnum
    {
        CashierDisplay,
        CustomerDisplay,
        Printer,
        PrinterReceipt,
        JournalPrinter,
        CashierTerminal
    }
}
