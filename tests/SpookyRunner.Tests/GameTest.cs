// The tests' part of the host: a fresh game state for each test, the servers' stand-in in-process behind the proxy
// setting, and frames stepped by hand.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    static StandInServer s_pServer;
    static readonly WebProxy s_kProxy = new WebProxy();
    protected const float FRAME_TIME = 1.0f / 30;

    protected static StandInServer Server
    {
        get
        {
            if (s_pServer == null)
            {
                s_pServer = StandInServer.Start();
                HttpClient.DefaultProxy = s_kProxy;
                // the stand-in's sync timer and the sockets' callbacks share the thread pool with the test's busy thread
                System.Threading.ThreadPool.SetMinThreads(16, 16);
            }
            // Set on every access, which undoes a NoServer() from an earlier test.
            s_kProxy.Address = new Uri("http://127.0.0.1:" + s_pServer.WebPort);
            return s_pServer;
        }
    }

    protected GameTest()
    {
        // Each test gets its own prefs file, so no saved localId or tutorial flag leaks between
        // tests.
        Restart();
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "spooky-test-prefs-" + Guid.NewGuid() + ".json");
    }

    // A fresh game state, as at a new start of the game; the saved PlayerPrefs stay.
    protected static void Restart()
    {
        // The socket is closed while the old instance is still reachable, before the singletons
        // below are cleared.
        if (MatchServerOpen()) MatchServer.GetInst().CloseSocket();
        EngineLoop.Reset();
        // Every type with a static m_pInst is reset to null, so the next GetInst builds a fresh
        // one.
        foreach (Type type in typeof(PlayerManager).Assembly.GetTypes())
        {
            FieldInfo pInst = type.GetField("m_pInst", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            if (pInst != null) pInst.SetValue(null, null);
        }
        Scenes.Register();
    }

    static bool MatchServerOpen()
    {
        return typeof(MatchServer).GetField("m_pInst", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) != null;
    }

    public virtual void Dispose()
    {
        // Deletes this test's prefs file.
        if (File.Exists(PlayerPrefs.path)) File.Delete(PlayerPrefs.path);
    }

    // Points the game's web host at a port where nothing listens.
    protected static void NoServer()
    {
        s_kProxy.Address = new Uri("http://127.0.0.1:9");
    }

    protected static void Frames(float fSeconds)
    {
        // For example, 0.5 s gives about 15 frames of 1/30 s; the float sum decides the last one.
        for (float t = 0; t < fSeconds; t += FRAME_TIME) EngineLoop.Frame(FRAME_TIME);
    }

    // Steps frames until the condition holds (web answers arrive on other threads, so it also waits in real time).
    protected static void RunUntil(Func<bool> condition, float fMaxSeconds = 20)
    {
        // The limit is in wall-clock time, not in game time.
        DateTime kLimit = DateTime.UtcNow.AddSeconds(fMaxSeconds);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < kLimit, "timed out");
            EngineLoop.Frame(FRAME_TIME);
            // Gives the threads that deliver web answers time to run.
            System.Threading.Thread.Sleep(1);
        }
    }

    protected static string UniqueNick()
    {
        // "P" plus 8 hex digits.
        return "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
    }

    // A first start: the nickname typed into the Login scene registers a new player, who reaches the lobby (as one who
    // has played the tutorial).
    protected static void RegisterNewPlayer(string strNick)
    {
        PlayerPrefs.SetInt("tutorial", 1);
        Register(strNick);
        RunUntil(() => Application.loadedLevelName == "SLobby" && PlayerManager.GetInst().GetEquipList().Count > 0);
    }

    // The nickname typed into the Login scene registers a new player.
    protected static void Register(string strNick)
    {
        Server.ToString();
        EngineLoop.LoadScene("Login");
        RunUntil(() => GameObject.Find("/SceneMaker/m_pInputBg").activeSelf);
        GameObject.Find("/SceneMaker/m_pIdInput").GetComponent<UIInput>().value = strNick;
        GameObject.Find("/SceneMaker").SendMessage("RegistUser");
    }

    protected static string Label(string strPath)
    {
        return GameObject.Find(strPath).GetComponent<UILabel>().text;
    }
}
