// Stand-in for WIA.DeviceManager and WIA.DeviceInfos (Windows Image Acquisition): lists the stand-in scanner.
namespace WIA
{
    public class DeviceManager
    {
        public DeviceInfos DeviceInfos => new DeviceInfos();
    }

    public class DeviceInfos
    {
        public int Count => Scanner.IsPresent ? 1 : 0;
    }
}
