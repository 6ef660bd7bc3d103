namespace EPlatby.Communication
{
    /// <summary>
    /// The overall result of a device response (DeviceResponse OverallResult attribute). The names are the protocol's attribute values (written with ToString, read with Enum.Parse).
    /// </summary>
    public enum DeviceResponseOverallResultEnum
    {
        Success,
        PartialFailure,
        Failure,
        DeviceUnavailable,
        Busy,
        Aborted,
        TimedOut,
        FormatError,
        ParsingError,
        ValidationError,
        MissingMandatoryData
    }
}
