// Stand-in for the services that are not rebuilt: sign-in (UnityEngine.Social and SocialPlatforms, GooglePlayGames,
// Facebook's FB) reports not signed in and refuses a login; Unity Analytics and Unity Ads send or show nothing. Also the placeholders the game's usings need (Facebook.MiniJSON, Relation) and
// IReuseCellData, the interface src/Friend.cs implements.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    // Nobody signs in: Authenticate answers false; reports fail through their callbacks.
    public static class Social
    {
        sealed class LocalUser : SocialPlatforms.ILocalUser
        {
            public string id { get { return ""; } }
            public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
        }
        static readonly LocalUser s_pUser = new LocalUser();

        public static SocialPlatforms.ILocalUser localUser { get { return s_pUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
        public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static readonly PlayGamesPlatform s_pInstance = new PlayGamesPlatform();
        PlayGamesPlatform() { }
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Activate() { return s_pInstance; }
    }
}

namespace UnityEngine.Analytics
{
    // Sends nothing.
    public static class Analytics
    {
        public static void SetUserId(string userId) { }
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) { }
        public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) { }
    }
}

namespace UnityEngine.Advertisements
{
    // Shows nothing.
    public static class Advertisement
    {
        public enum DebugLevel { NONE, ERROR, WARNING, INFO, DEBUG }

        public static DebugLevel debugLevel;
        public static void Initialize(string appId, bool testMode) { }
    }
}

// Facebook SDK: Init calls back at once; nobody is logged in; Login refuses through its callback; Feed only logs.
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public FBResult(string error) { Error = error; }
    public string Error { get; private set; }
}

public static class FB
{
    public static bool IsLoggedIn { get { return false; } }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        if (onInitComplete != null) onInitComplete();
    }
    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        if (callback != null) callback(new FBResult("Facebook login is not available"));
    }
    public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
        string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
        Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
    {
        UnityEngine.Debug.Log("FB.Feed " + linkName + " " + link + " (not posted)");
    }
}

// Imported by Tutorial.cs and unused: a placeholder so the using compiles.
namespace Facebook.MiniJSON { public static class Json { } }

// Imported by equip_sceneMaker.cs and unused: a placeholder so the using compiles.
namespace Relation { public static class RelationPlaceholder { } }

// A cell's data in a reusing scroll list (src/Friend.cs's FriendSlotData).
public interface IReuseCellData
{
    int Index { get; set; }
}
