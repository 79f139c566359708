/*
 * Android's managed Application entry, created by the runtime through its JNI handle constructor.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;

namespace PelmeLin.Droid
{
    [Application]
    public class MainApplication : Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership ownerShip)
        : base(handle, ownerShip)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
        }
    }
}
