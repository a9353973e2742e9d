// Stand-in for the Unity Ads service: no ad is fetched; once initialized an ad is ready, and one shown is reported as watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;

        public static void Initialize(string gameId)
        {
            initialized = true;
        }

        public static bool IsReady()
        {
            return initialized;
        }

        public static void Show(ShowOptions options)
        {
            options.resultCallback(initialized ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}
