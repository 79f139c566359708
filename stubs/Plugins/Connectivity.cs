// Stand-in for the Xam.Plugin.Connectivity package (not served here): the phone that hosts the app
// sets Current, and says through it whether the device is connected.
namespace Plugin.Connectivity
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }

    public static class CrossConnectivity
    {
        public static bool IsSupported => Current != null;

        public static IConnectivity Current { get; set; }
    }
}
