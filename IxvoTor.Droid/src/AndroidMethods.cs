/*
 * Android service, registered for the DependencyService, whose CloseApp ends the app by killing
 * its own process.
 */
[assembly: Xamarin.Forms.Dependency(typeof(IxvoTor.Droid.AndroidMethods))]
namespace IxvoTor.Droid
{
    public class AndroidMethods : IAndroidMethods
    {
        public void CloseApp()
        {
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }
    }
}
