// Part of the engine's stand-in (UnityEngine.Advertisements, Unity Ads): ready, and every ad shown
// counts as watched to the end, unless the start sets HostReady or HostResult.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool HostReady = true;
        public static ShowResult HostResult = ShowResult.Finished;

        public static bool IsReady(string placementId) { return HostReady; }

        public static void Show(string placementId) { Show(placementId, null); }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Console.Out.WriteLine("[Ads] shown " + placementId);
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(HostResult);
        }
    }
}
