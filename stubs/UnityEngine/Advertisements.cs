// Stands in for UnityEngine.Advertisements: no ad is ever ready.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady() => false;
    }
}
