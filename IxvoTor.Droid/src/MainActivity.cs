/*
 * The launcher activity initializes Xamarin.Essentials and then Forms, and loads the shared App.
 * An intent delivered to the running activity is passed on to the registered notification manager.
 * The title and message extras go with it, and a missing extra arrives as null.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace IxvoTor.Droid
{
    [Activity(Label = "IxvoTor", MainLauncher = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            Xamarin.Forms.DependencyService.Get<INotificationManager>()
                .ReceiveNotification(intent.GetStringExtra("title"), intent.GetStringExtra("message"));
        }
    }
}
