// Stand-in for the Facebook SDK (a sign-in service, not rebuilt): Init marks the SDK initialised
// and calls back at once; nobody is ever logged in. Not the SDK's code.
namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return false; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            UnityEngine.Debug.Log("FB stand-in: initialised");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
            UnityEngine.Debug.Log("FB stand-in: app activated");
        }

        internal static void Reset()
        {
            IsInitialized = false;
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get { return null; } }
    }
}
