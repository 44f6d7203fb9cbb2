/*
 * Asks for an institute code and looks it up through ClassSQL.GetJson. On a match, the first
 * matching institute's settings are copied into ConnectionClass and saved in Preferences, and then
 * MainPage replaces the main page. An empty code, a failed lookup or no match each show an alert
 * and leave the user on this page.
 */
using System;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IxvoTor
{
    public partial class WelcomePage : ContentPage
    {
        public WelcomePage()
        {
            InitializeComponent();
        }

        private async void BtnNext_Clicked(object sender, EventArgs e)
        {
            // Null text counts as empty, and spaces around the code are dropped, so " DEMO1 " is
            // looked up as "DEMO1".
            string code = (txtCode.Text ?? "").Trim();
            if (code == "")
            {
                await DisplayAlert("CONTOSO INFO", "Please enter the institute code.", "OK");
                return;
            }
            string result = await new ClassSQL().GetJson(code);
            // The results -1, -2 and -3 are checked before parsing; any other text is parsed as a
            // JSON array of institutes.
            if (result == "-1")
            {
                await DisplayAlert("CONTOSO INFO", "No internet connection.", "OK");
                return;
            }
            if (result == "-2" || result == "-3")
            {
                await DisplayAlert("CONTOSO INFO", "The server could not be reached.", "OK");
                return;
            }
            var institutes = JArray.Parse(result);
            if (institutes.Count == 0)
            {
                await DisplayAlert("CONTOSO INFO", "No institute has this code.", "OK");
                return;
            }
            // When several rows share the code, only the first is used.
            var institute = institutes[0];
            ConnectionClass.strSchoolName = (string)institute["SchoolName"];
            ConnectionClass.strURL = (string)institute["URL"];
            ConnectionClass.strWebURL = (string)institute["WebURL"];
            ConnectionClass.sDb = (string)institute["DB"];
            ConnectionClass.strUserType = (string)institute["UserType"];
            Preferences.Set("strSchoolName", ConnectionClass.strSchoolName);
            Preferences.Set("strURL", ConnectionClass.strURL);
            Preferences.Set("strWebURL", ConnectionClass.strWebURL);
            Preferences.Set("sDb", ConnectionClass.sDb);
            Preferences.Set("strUserType", ConnectionClass.strUserType);
            // The fields are saved before the page changes, so the next App start finds strURL set
            // and opens MainPage.
            Application.Current.MainPage = new MainPage();
        }
    }
}
