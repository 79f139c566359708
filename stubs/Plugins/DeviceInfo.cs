// Stand-in for the Xam.Plugin.DeviceInfo package (not served here): the phone that hosts the app
// sets Current, which gives the device id.
namespace Plugin.DeviceInfo
{
    public interface IDeviceInfo
    {
        string Id { get; }
    }

    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; set; }
    }
}
