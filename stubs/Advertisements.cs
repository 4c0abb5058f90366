// Stand-in for the ad service (UnityEngine.Advertisements), which can't be had here: no ad is fetched
// or played. A video is ready and a shown one reports its result to the callback at once; a test may
// set readiness and the result, and reads how many ads were shown.
namespace UnityEngine.Advertisements {

public enum ShowResult { Failed, Skipped, Finished }

public class ShowOptions {
    public System.Action<ShowResult> resultCallback;
}

public static class Advertisement {
    public static bool ready = true;
    public static ShowResult result = ShowResult.Finished;
    public static int shown;

    public static bool IsReady() => ready;
    public static bool IsReady(string placementId) => ready;

    public static void Show() => Show(null, new ShowOptions());

    public static void Show(string placementId, ShowOptions options) {
        shown++;
        options.resultCallback?.Invoke(result);
    }
}
}
