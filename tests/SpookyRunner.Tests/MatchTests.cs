/*
 * Tests the match flow from the lobby's quick start through the ready room to the round, speaking
 * the match protocol from the test's own TCP sockets. Other plays the second human: it adds a
 * player and ticket straight to the server, sends match, and reads framed messages with Recv,
 * which steps frames while it waits. Some tests instead move the server's MatchPort to a local
 * listener or a closed port, then restore it in finally so later tests reach the server's own
 * match port again.
 */
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using StandIn;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
    // A second player: the test's own socket speaking the match protocol.
    class Other : System.IDisposable
    {
        /// <summary>
        /// Connects to the server's match port when constructed.
        /// </summary>
        readonly TcpClient m_pTcp = new TcpClient("127.0.0.1", Server.MatchPort);
        /// <summary>
        /// Decoded text not yet parsed; Recv keeps any partial frame here for its next pass or
        /// call.
        /// </summary>
        string m_strRecv = "";
        public readonly string Srl;

        public Other(string strNick)
        {
            Player pPlayer = new Player { Srl = Server.Players.NewId(), Name = strNick, ChannelRefId = strNick };
            // Adding the player and issuing its ticket both happen under the Players lock.
            lock (Server.Players) { Server.Players.Add(pPlayer); Server.Players.NewTicket(pPlayer); }
            Srl = pPlayer.Srl;
            // The match request carries the ticket and a brief with character 100 and no
            // equipment.
            Send("match", "{\"ticket\":\"" + pPlayer.Ticket + "\",\"brief\":{\"_id\":\"" + strNick + "\",\"_level\":1,\"country\":\"KR\",\"charInfo\":{\"charId\":100,\"level\":1},\"equipList\":[]}}");
        }

        public void Dispose() { m_pTcp.Close(); }

        public void Send(string strApi, string strRef)
        {
            string strJson = "{\"api\":\"" + strApi + "\",\"ref\":" + strRef + "}";
            // Each message is framed as its length, a colon and the JSON, where the length is the
            // string's character count.
            m_pTcp.GetStream().Write(Encoding.UTF8.GetBytes(strJson.Length + ":" + strJson));
        }

        // The next message with that api (others are skipped); frames are stepped while it waits.
        public JsonNode Recv(string strApi)
        {
            while (true)
            {
                int iColon = m_strRecv.IndexOf(':');
                // With no colon yet, the end is int.MaxValue, so more bytes are read. Example:
                // 11:{"api":"x"} has iColon 2 and iEnd 2 + 1 + 11 = 14, the whole buffer.
                int iEnd = iColon < 0 ? int.MaxValue : iColon + 1 + int.Parse(m_strRecv.Substring(0, iColon));
                if (m_strRecv.Length < iEnd)
                {
                    // RunUntil steps engine frames while the bytes come in.
                    RunUntil(() => m_pTcp.Available > 0);
                    byte[] kData = new byte[m_pTcp.Available];
                    // Read may return fewer bytes than Available, so only its returned count is
                    // decoded.
                    m_strRecv += Encoding.UTF8.GetString(kData, 0, m_pTcp.GetStream().Read(kData));
                    continue;
                }
                JsonNode pMsg = JsonNode.Parse(m_strRecv.Substring(iColon + 1, iEnd - iColon - 1));
                // The parsed frame is cut from the buffer; if its api differs, the message is
                // dropped and the loop reads on.
                m_strRecv = m_strRecv.Substring(iEnd);
                if ((string)pMsg["api"] == strApi) return pMsg;
            }
        }
    }

    static void QuickStart()
    {
        RegisterNewPlayer(UniqueNick());
        GameObject.Find("/SceneMaker").SendMessage("OnPlay");
        Frames(0.5f);
        GameObject.Find("/SceneMaker/QuickStartBtn").SendMessage("OnClick");
    }

    static string Slot(int i)
    {
        // Slot i is the userId label of the ready room's i-th grid entry.
        return Label("/SceneMaker/m_pGrid/" + i + "/userId");
    }

    [Fact]
    public void QuickStartReachesTheReadyRoom()
    {
        QuickStart();
        RunUntil(() => Application.loadedLevelName == "Ready");
        Frames(0.5f);
        Assert.Equal(UserManager.GetInst().m_pMe.m_strId, Slot(0));
        // An empty slot reads "Waiting..".
        Assert.Equal("Waiting..", Slot(1));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TwoPlayersStartAGame()
    {
        QuickStart();
        RunUntil(() => Application.loadedLevelName == "Ready");
        string strNick = UniqueNick();
        using Other pOther = new Other(strNick);
        // The server's res:match lists the local player first and the joiner second.
        JsonArray kUsers = pOther.Recv("res:match")["ref"]["data"]["users"].AsArray();
        Assert.Equal(PlayerManager.GetInst().GetId(), (string)kUsers[0]["srl"]);
        Assert.Equal(pOther.Srl, (string)kUsers[1]["srl"]);
        RunUntil(() => Slot(1) == strNick);
        Assert.Equal(UserManager.GetInst().m_pMe.m_strId, Slot(0));

        GameObject.Find("/SceneMaker/m_pPlayBtn").SendMessage("OnClick");
        // Clicking play broadcasts start 1 to the other player.
        Assert.Equal(1, (int)pOther.Recv("evt:bc")["ref"]["data"]["start"]);
        pOther.Send("start", "{\"share\":{}}");
        // While waiting for the others, the loading panel shows WAITINGPLAYERS with "5".
        Assert.Equal(LanguageManager.GetInst().GetText("WAITINGPLAYERS", "5"), Label("/SceneMaker/m_pLoadingPanel/1"));
        // evt:start carries each user's share under that user's id; the local player's master
        // share holds mapName and seed.
        JsonNode pShare = pOther.Recv("evt:start")["ref"][PlayerManager.GetInst().GetId()]["share"]["master"];
        RunUntil(() => Application.loadedLevelName == "Game");
        Assert.Equal((string)pShare["mapName"], MapManager.GetInst().m_pMap.name);
        // Four users take part, though only two humans joined.
        Assert.Equal(4, UserManager.GetInst().GetUserCount());
        SubUtil.SetRandomSeed((int)pShare["seed"]);
        // Seeding the random generator with the share's seed and drawing one nick reproduces user
        // 2's name, so that name follows from the seed.
        Assert.Equal(SubUtil.GenerateRandomNick(), UserManager.GetInst().GetUser(2).m_strId);
    }

    // The round starts once both humans have sent start: the master's share sets it up, the joiner's brings its ready item.
    [Fact]
    public void TheJoinerFollowsTheMastersStart()
    {
        using Other pMaster = new Other(UniqueNick());
        // The master socket matches before the quick start, so the local player lands in slot 1
        // without a play button.
        QuickStart();
        RunUntil(() => Application.loadedLevelName == "Ready");
        Frames(0.1f);
        Assert.Equal(UserManager.GetInst().m_pMe.m_strId, Slot(1));
        Assert.False(GameObject.Find("/SceneMaker/m_pPlayBtn").activeSelf);
        GameObject.Find("/SceneMaker/Items/1").SendMessage("OnClick");     // HP +10 %

        pMaster.Send("bc", "{\"start\":1}");
        RunUntil(() => GameObject.Find("/SceneMaker/m_pLoadingPanel").activeSelf);
        // userSequence is read by slot: slot 1, the local player, gets userSequence[1] = 2.
        pMaster.Send("start", "{\"share\":{\"master\":{\"mapName\":\"debug_map\",\"userSequence\":[3,2,1,0],\"seed\":42}}}");
        RunUntil(() => Application.loadedLevelName == "Game");
        Assert.Equal("debug_map", MapManager.GetInst().m_pMap.name);
        Assert.Equal(2, UserManager.GetInst().m_pMe.m_iSequence);
        RunUntil(() => UserManager.GetInst().m_pMe.m_pUnit != null && UserManager.GetInst().m_pMe.m_pUnit.GetHp() > 0);
        // The maximum of 110 HP comes from the HP item chosen in the ready room.
        Assert.Equal(110, UserManager.GetInst().m_pMe.m_pUnit.GetHpMax());
    }

    [Fact]
    public void ReadyRoomChatItemsAndOut()
    {
        QuickStart();
        RunUntil(() => Application.loadedLevelName == "Ready");
        string strNick = UniqueNick();
        using Other pOther = new Other(strNick);
        RunUntil(() => Slot(1) == strNick);

        GameObject.Find("/SceneMaker").SendMessage("OpenChat");
        // Setting text and done on the current keyboard sends the chat as a bc message.
        TouchScreenKeyboard.current.text = "hello";
        TouchScreenKeyboard.current.done = true;
        Assert.Equal("hello", (string)pOther.Recv("evt:bc")["ref"]["data"]["chat"]);
        pOther.Send("bc", "{\"chat\":\"hi\"}");
        // Chat rows 2 and 3 hold the two lines in the order sent.
        RunUntil(() => Label("/SceneMaker/m_pChatGrid/3") == strNick + " : hi");
        Assert.Equal(UserManager.GetInst().m_pMe.m_strId + " : hello", Label("/SceneMaker/m_pChatGrid/2"));

        // Offsets gold by 100 minus the current amount, leaving exactly 100: from 1000 the offset
        // is -900.
        PlayerManager.GetInst().OffsetGold(100 - PlayerManager.GetInst().GetGold());
        GameObject pItem = GameObject.Find("/SceneMaker/Items/0");
        pItem.SendMessage("OnClick");
        Frames(0.1f);
        Assert.Equal("골드가 부족합니다.", Label("/SceneMaker/m_pOkPanel/Dialog/noticeLabel"));
        // With too little gold, the notice shows and the toggle stays off.
        Assert.False(pItem.GetComponent<UIToggle>().value);

        // Closing the other socket frees slot 1 again.
        pOther.Dispose();
        RunUntil(() => Slot(1) == "Waiting..");
        GameObject.Find("/SceneMaker").SendMessage("OnBack");
        Frames(0.5f);
        Assert.Equal("SLobby", Application.loadedLevelName);
        Assert.Empty(EngineLoop.Errors);
    }

    // A match server that writes chat as plain UTF-8, cut by TCP inside a character: the chat reads whole, the next one too.
    [Fact]
    public void AChatCutInsideACharacterReadsWhole()
    {
        // Port 0 lets the system pick a free port.
        TcpListener pListener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        pListener.Start();
        int iPort = Server.MatchPort;
        Server.MatchPort = ((System.Net.IPEndPoint)pListener.LocalEndpoint).Port;
        // MatchPort points at the listener only until the game has connected; finally restores it
        // even on a timeout.
        try { QuickStart(); RunUntil(() => pListener.Pending()); }
        finally { Server.MatchPort = iPort; }
        using TcpClient pTcp = pListener.AcceptTcpClient();
        pListener.Stop();
        string strBrief = "\"brief\":{\"_id\":\"유령\",\"_level\":1,\"country\":\"KR\",\"charInfo\":{\"charId\":100,\"level\":1},\"equipList\":[]}";
        System.Func<string, byte[]> Frame = s => Encoding.UTF8.GetBytes(s.Length + ":" + s);
        // Both users share one brief, so each shows the name 유령; the local player's srl comes
        // first.
        pTcp.GetStream().Write(Frame("{\"api\":\"res:match\",\"ref\":{\"data\":{\"users\":[{\"srl\":\"" + PlayerManager.GetInst().GetId() + "\"," + strBrief + "},{\"srl\":\"o\"," + strBrief + "}]}}}"));
        RunUntil(() => Application.loadedLevelName == "Ready");
        Frames(0.5f);
        byte[] kChat = Frame("{\"api\":\"evt:bc\",\"ref\":{\"userSrl\":\"o\",\"data\":{\"chat\":\"안녕\"}}}");
        // The frame ends with the three UTF-8 bytes of 녕 and then four bytes of quote and braces,
        // so cutting six from the end leaves only the first byte of 녕 in the first write.
        int iCut = kChat.Length - 6;    // inside 녕
        pTcp.GetStream().Write(kChat, 0, iCut);
        // The pause lets the first part arrive on its own before the rest.
        System.Threading.Thread.Sleep(200);
        pTcp.GetStream().Write(kChat, iCut, kChat.Length - iCut);
        pTcp.GetStream().Write(Frame("{\"api\":\"evt:bc\",\"ref\":{\"userSrl\":\"o\",\"data\":{\"chat\":\"hi\"}}}"));
        // The next chat, sent right after, must read as well; the wait is at most 5 s.
        RunUntil(() => Label("/SceneMaker/m_pChatGrid/3") == "유령 : hi", 5);
        Assert.Equal("유령 : 안녕", Label("/SceneMaker/m_pChatGrid/2"));
    }

    [Fact]
    public void ConnectionRefusedTellsThePlayer()
    {
        int iPort = Server.MatchPort;
        // Port 9 has no listener, so the connection is refused.
        Server.MatchPort = 9;
        try
        {
            QuickStart();
            RunUntil(() => GameObject.Find("/SceneMaker/m_pOkPanel").activeSelf);
        }
        finally { Server.MatchPort = iPort; }
        Assert.Equal(LanguageManager.GetInst().GetText("CONNECT_FAILED"), Label("/SceneMaker/m_pOkPanel/Dialog/body"));
        // After the failure, the loading panel is hidden and the scene stays Mode.
        Assert.False(GameObject.Find("/SceneMaker/QuickStartBtn/m_pLoadingPanel").activeSelf);
        Assert.Equal("Mode", Application.loadedLevelName);
    }
}
