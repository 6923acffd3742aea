/*
 * Covers the Login scene: the build label, a first start that registers a nickname and stores a
 * local id in PlayerPrefs, and a next start that logs in with that id. It also covers the
 * registration error dialogs and the failure shown when no web server answers.
 */
using UnityEngine;
using Xunit;

public class LoginTests : GameTest
{
    [Fact]
    public void LoginSceneShowsItsBuild()
    {
        EngineLoop.LoadScene("Login");
        Frames(0.1f);
        Assert.Equal("Spooky Runner ver 1.6.4.0 Test Build(" + BuildSequenceNum.sequence + ")", Label("/SceneMaker/m_pPanel1/buildInfo"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void FirstStartRegistersAndNextStartLogsIn()
    {
        string strNick = UniqueNick();
        RegisterNewPlayer(strNick);
        string strLocalId = PlayerPrefs.GetString("localId");
        Assert.NotEqual("", strLocalId);
        Assert.Equal(strNick, UserManager.GetInst().m_pMe.m_strId);
        // A new player starts with character 100.
        Assert.Equal(100, PlayerManager.GetInst().GetCurCharacter().GetChar().GetId());

        // Restart keeps localId in PlayerPrefs, so the next start logs in and the server's player
        // count stays the same.
        int iPlayers = Server.Players.ByChannel.Count;
        Restart();
        EngineLoop.LoadScene("Login");
        RunUntil(() => Application.loadedLevelName == "SLobby");
        Assert.Equal(iPlayers, Server.Players.ByChannel.Count);
        Assert.Equal(strNick, UserManager.GetInst().m_pMe.m_strId);
        Assert.Empty(EngineLoop.Errors);
    }

    void ShowInput()
    {
        // Touching Server starts the test server on first use and points the proxy at it.
        Server.ToString();
        EngineLoop.LoadScene("Login");
        RunUntil(() => GameObject.Find("/SceneMaker/m_pInputBg").activeSelf);
    }

    void Regist(string strNick)
    {
        GameObject.Find("/SceneMaker/m_pIdInput").GetComponent<UIInput>().value = strNick;
        GameObject.Find("/SceneMaker").SendMessage("RegistUser");
    }

    [Fact]
    public void RegistrationErrors()
    {
        ShowInput();
        int iPlayers = Server.Players.ByChannel.Count;
        // A nickname with a space and '!' is refused before any request: the count is unchanged a
        // second later.
        Regist("bad nick!");
        Assert.Equal(LanguageManager.GetInst().GetText("NOT_SPECIAL_CHAR"), Label("/SceneMaker/m_pOkPanel/Dialog/body"));
        Frames(1);
        Assert.Equal(iPlayers, Server.Players.ByChannel.Count);

        string strTaken = UniqueNick();
        RegisterNewPlayer(strTaken);
        // Clearing PlayerPrefs drops the local id, so the next start asks for a nickname again and
        // the taken one is refused.
        PlayerPrefs.DeleteAll();
        Restart();
        ShowInput();
        Regist(strTaken);
        RunUntil(() => GameObject.Find("/SceneMaker/m_pOkPanel").activeSelf);
        Assert.Equal(LanguageManager.GetInst().GetText("NICK_OVERLAP"), Label("/SceneMaker/m_pOkPanel/Dialog/body"));

        // Cancelling the dialog still reaches the lobby with a local id stored.
        GameObject.Find("/SceneMaker").SendMessage("OnCancelRegistUser");
        RunUntil(() => Application.loadedLevelName == "SLobby");
        Assert.NotEqual("", PlayerPrefs.GetString("localId"));
    }

    [Fact]
    public void NoServerShowsConnectFailedAndQuits()
    {
        Server.ToString();
        NoServer();
        // With a saved local id the start goes straight to the server, which NoServer made
        // unreachable; the OK button then quits.
        PlayerPrefs.SetString("localId", "someone");
        EngineLoop.LoadScene("Login");
        RunUntil(() => GameObject.Find("/SceneMaker/m_pOkPanel").activeSelf);
        Assert.Equal(LanguageManager.GetInst().GetText("CONNECT_FAILED"), Label("/SceneMaker/m_pOkPanel/Dialog/body"));
        GameObject.Find("/SceneMaker").SendMessage("OnOkPanelOkBtn");
        Assert.True(Application.isQuitting);
    }
}
