// Stand-in for the Firebase SDK (an analytics service, not rebuilt): dependencies are always
// available and analytics calls print what they were given. Not the SDK's code.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther,
    }

    public class FirebaseApp
    {
        public static FirebaseApp Create()
        {
            UnityEngine.Debug.Log("Firebase stand-in: app created");
            return new FirebaseApp();
        }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>Stand-in only: what was last set, for a host or a test to read.</summary>
        public static bool collectionEnabled { get; private set; }
        public static string userId { get; private set; }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            collectionEnabled = enabled;
            UnityEngine.Debug.Log("Firebase stand-in: analytics collection enabled = " + enabled);
        }

        public static void SetUserId(string id)
        {
            userId = id;
            UnityEngine.Debug.Log("Firebase stand-in: user id = " + id);
        }

        internal static void Reset()
        {
            collectionEnabled = false;
            userId = null;
        }
    }
}
