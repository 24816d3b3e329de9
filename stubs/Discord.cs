// Stand-in for the Discord Game SDK (rich presence): there is no Discord client here; the activity is kept in memory and every call succeeds. Own code.
using System;

namespace Discord
{
    public enum CreateFlags
    {
        Default = 0,
        NoRequireDiscord = 1,
    }

    public enum Result
    {
        Ok = 0,
    }

    public struct ActivityAssets
    {
        public string LargeImage;
        public string LargeText;
    }

    public struct ActivityTimestamps
    {
        public long Start;
    }

    public struct Activity
    {
        public string Details;
        public string State;
        public ActivityAssets Assets;
        public ActivityTimestamps Timestamps;
    }

    public class ActivityManager
    {
        public Activity current;

        public void UpdateActivity(Activity activity, Action<Result> callback)
        {
            current = activity;
            callback?.Invoke(Result.Ok);
        }
    }

    public class Discord : IDisposable
    {
        readonly ActivityManager activities = new ActivityManager();

        public Discord(long clientId, ulong flags) { }

        public void RunCallbacks() { }

        public ActivityManager GetActivityManager() => activities;

        public void Dispose() { }
    }
}
