// Stand-in for the phone: starts the activity marked MainLauncher, as Android does, then reads one command a line
// until `quit` or the end of input: type TEXT, press TEXT, yes, no, back, open HREF, notify TITLE|MESSAGE, network on|off.
using System;
using Android.Content;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

var activity = FormsAppCompatActivity.Start();
string line;
while ((line = Console.ReadLine()) != null && line != "quit")
{
    var words = line.Split(' ', 2);
    var argument = words.Length > 1 ? words[1] : "";
    switch (words[0])
    {
        case "": break;
        case "type": activity.Type(argument); break;
        case "press": activity.Press(argument); break;
        case "yes": activity.Answer(true); break;
        case "no": activity.Answer(false); break;
        case "back": activity.OnBackPressed(); break;
        case "open": activity.Open(argument); break;
        case "notify":
            var parts = argument.Split('|', 2);
            activity.SendIntent(new Intent().PutExtra("title", parts[0]).PutExtra("message", parts.Length > 1 ? parts[1] : ""));
            break;
        case "network": Connectivity.SetNetworkAccess(argument == "off" ? NetworkAccess.None : NetworkAccess.Internet); break;
        default: Console.WriteLine("unknown command: " + line); break;
    }
}
