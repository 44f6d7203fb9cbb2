/*
 * Restores the saved institute settings from Preferences into ConnectionClass, then picks the
 * first page. WelcomePage is chosen while no server URL is saved (the default is empty); otherwise
 * the app opens MainPage.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxvoTor
{
    public class App : Application
    {
        public App()
        {
            ConnectionClass.sDb = Preferences.Get("sDb", "");
            ConnectionClass.strURL = Preferences.Get("strURL", "");
            ConnectionClass.strSchoolName = Preferences.Get("strSchoolName", "");
            ConnectionClass.strWebURL = Preferences.Get("strWebURL", "");
            ConnectionClass.strUserType = Preferences.Get("strUserType", "");
            if (ConnectionClass.strURL == "")
            {
                MainPage = new WelcomePage();
            }
            else
            {
                MainPage = new MainPage();
            }
        }
    }
}
