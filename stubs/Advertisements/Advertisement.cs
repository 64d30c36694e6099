// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ready unless a test sets
// Advertisement.TestAdReady. Show answers at once: Failed when no ad is ready, otherwise Finished.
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
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>Test hook: whether an ad is ready, for every placement.</summary>
        public static bool TestAdReady;

        public static bool IsReady(string placementId)
        {
            return TestAdReady;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            showOptions.resultCallback(TestAdReady ? ShowResult.Finished : ShowResult.Failed);
        }
    }
}
