// Stand-in for the Unity Ads service: no ads are fetched. Initialize records the game id, the service is
// ready once initialised, and the banner's placement is kept while it is shown, for the host to show.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static string GameId { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            GameId = gameId;
        }

        public static bool IsReady(string placementId) => GameId != null;

        public static class Banner
        {
            public static string Shown { get; private set; }

            public static void Show(string placementId)
            {
                Shown = placementId;
            }

            public static void Hide(bool destroy)
            {
                Shown = null;
            }
        }
    }
}
