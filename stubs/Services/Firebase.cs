// Stand-in for the Firebase Analytics service: prints each logged event and screen.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";

        public static void LogEvent(string pName)
        {
            EngineHost.Print("Firebase Analytics: event " + pName);
        }

        public static void SetCurrentScreen(string pScreenName, string pScreenClass)
        {
            EngineHost.Print("Firebase Analytics: screen " + pScreenName + " (" + pScreenClass + ")");
        }
    }
}
