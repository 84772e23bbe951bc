// Stand-in for StuckPixel's Android share plug-in: the storage permission counts as granted and a
// screen share is written to the log.
using UnityEngine;

namespace StuckPixel
{
    public static class SPAndroidShare
    {
        public static bool CheckPermissions() { return true; }
        public static void AskPermission() { Debug.Log("SPAndroidShare: permission asked"); }

        public static void ShareScreenBytes(string subject, string text, bool withImage, bool chooser)
        {
            Debug.Log("SPAndroidShare: share screen \"" + subject + "\" \"" + text + "\"");
        }
    }
}
