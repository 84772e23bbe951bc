// Stands in for UnityEngine.Advertisements: no ad is ever ready; Show answers Failed at once.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions { public System.Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        public static bool IsReady() => false;
        public static void Show(ShowOptions options) => options?.resultCallback?.Invoke(ShowResult.Failed);
    }
}
