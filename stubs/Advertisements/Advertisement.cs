// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is ready unless a test sets
// Advertisement.TestAdReady. Show answers at once: Failed when no ad is ready, otherwise
// Advertisement.TestShowResult (Finished unless a test says otherwise).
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

        /// <summary>Test hook: how a shown ad ends.</summary>
        public static ShowResult TestShowResult = ShowResult.Finished;

        public static bool IsReady(string placementId)
        {
            return TestAdReady;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            var result = TestAdReady ? TestShowResult : ShowResult.Failed;
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(result);
            }
        }
    }
}
