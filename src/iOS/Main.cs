using UIKit;

namespace PelmeLin.iOS
{
    public static class Application
    {
        static void Main(string[] args)
        {
            // "AppDelegate" is the name AppDelegate registers with [Register].
            UIApplication.Main(args, null, "AppDelegate");
        }
    }
}
