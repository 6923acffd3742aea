/*
 * Drives whole rounds through the engine loop. A Master opens a TCP connection to the server's
 * match port and acts as the second human, while StartRound takes this player from the lobby into
 * the Game scene by quick start. Most tests then cut every unit's HP to shorten the round and use
 * RunUntil to wait for the tagger, out, rank and game-over state. PlayRoundAs skips the socket and
 * feeds match, start and sync messages straight into MatchServer.MsgProcess, recording one line
 * per sync so the two humans' views of the same round can be compared. Game, Me and Units look up
 * the SceneMaker again on every access, so they follow scene reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using StandIn;
using UnityEngine;
using Xunit;

// A round on graveyard_map between this player (quick start) and a master that is the test's own socket, with 2 bots.
public partial class RoundTests : GameTest
{
    /// <summary>
    /// The second human of a round: a server-side player whose messages go over its own socket,
    /// closed by Dispose.
    /// </summary>
    class Master : IDisposable
    {
        /// <summary>
        /// The field initializer connects, so the socket is open before the constructor sends the
        /// match request.
        /// </summary>
        readonly TcpClient m_pTcp = new TcpClient("127.0.0.1", Server.MatchPort);

        /// <summary>
        /// Adds a player under a fresh nick, issues it a ticket and asks to be matched with that
        /// ticket and a level-1 brief for character 100.
        /// </summary>
        public Master()
        {
            string strNick = UniqueNick();
            Player pPlayer = new Player { Srl = Server.Players.NewId(), Name = strNick, ChannelRefId = strNick };
            // Add and NewTicket run under one lock on Server.Players, so other code that locks the
            // same object never sees the player without a ticket.
            lock (Server.Players) { Server.Players.Add(pPlayer); Server.Players.NewTicket(pPlayer); }
            Send("match", "{\"ticket\":\"" + pPlayer.Ticket + "\",\"brief\":{\"_id\":\"" + strNick + "\",\"_level\":1,\"country\":\"KR\",\"charInfo\":{\"charId\":100,\"level\":1},\"equipList\":[]}}");
        }

        public void Send(string strApi, string strRef)
        {
            // Each message is framed as the JSON's character count, a colon, then the JSON. For
            // example, Send("standby", "{}") writes 26:{"api":"standby","ref":{}}. The count is
            // taken in characters but the bytes are UTF-8, so the two agree only while the text is
            // ASCII, as every message in these tests is.
            string strJson = "{\"api\":\"" + strApi + "\",\"ref\":" + strRef + "}";
            m_pTcp.GetStream().Write(Encoding.UTF8.GetBytes(strJson.Length + ":" + strJson));
        }

        /// <summary>
        /// Closing the socket is how a test makes the other human leave mid-round.
        /// </summary>
        public void Dispose() { m_pTcp.Close(); }
    }

    // Frames for that long in real time (the syncs come every 100 ms).
    static void Wait(float fSeconds)
    {
        // Counts wall-clock time rather than frames, so the number of frames that run depends on
        // how fast the loop goes.
        DateTime kEnd = DateTime.UtcNow.AddSeconds(fSeconds);
        RunUntil(() => DateTime.UtcNow >= kEnd);
    }

    static game_sceneMaker Game { get { return GameObject.Find("/SceneMaker").GetComponent<game_sceneMaker>(); } }
    static Unit Me { get { return Game.m_pMe; } }
    /// <summary>
    /// Units are listed in m_kCharList order. PlayRoundAs relies on that order being the same in
    /// both runs.
    /// </summary>
    static Unit[] Units { get { return Game.m_kCharList.Select(o => o.GetComponent<Unit>()).ToArray(); } }

    // Both humans stood by; returns once the syncs carry this player's input.
    static Master StartRound()
    {
        // The Master is made first, so its match request has already been sent when this player
        // presses quick start.
        Master pMaster = new Master();
        RegisterNewPlayer(UniqueNick());
        GameObject.Find("/SceneMaker").SendMessage("OnPlay");
        // Gives the lobby time to open the quick-start button before it is clicked.
        Frames(0.5f);
        GameObject.Find("/SceneMaker/QuickStartBtn").SendMessage("OnClick");
        RunUntil(() => Application.loadedLevelName == "Ready");
        pMaster.Send("bc", "{\"start\":1}");
        // userSequence has four slots: the two humans plus the two bots the round tests expect.
        // Seed 42 fixes the map's randomness.
        pMaster.Send("start", "{\"share\":{\"master\":{\"mapName\":\"graveyard_map\",\"userSequence\":[0,1,2,3],\"seed\":42}}}");
        pMaster.Send("standby", "{}");
        RunUntil(() => Application.loadedLevelName == "Game");
        return pMaster;
    }

    // The round as the human iMe sees it, fed by hand: the same match, start and syncs (the first five without the
    // joiner's input), at iFrames frames a sync. A line a sync: each unit's position, HP, SP acquired, tagger, out, rank
    // and held item; the boxes shown.
    static List<string> PlayRoundAs(int iMe, int iFrames)
    {
        // Starts from a clean client each time, so calling this twice in one test gives two
        // separate runs.
        Restart();
        RegisterNewPlayer(UniqueNick());
        string[] kSrl = { "human0", "human1" };
        // This player's real id replaces the placeholder in slot iMe; the other slot keeps its
        // fixed placeholder.
        kSrl[iMe] = PlayerManager.GetInst().GetId();
        MatchServer.GetInst().MsgProcess("{\"api\":\"res:match\",\"ref\":{\"data\":{\"users\":[" + string.Join(",", kSrl.Select((s, i) =>
            "{\"srl\":\"" + s + "\",\"brief\":{\"_id\":\"H" + i + "\",\"_level\":1,\"country\":\"KR\",\"charInfo\":{\"charId\":100,\"level\":1},\"equipList\":[]}}")) + "]}}}");
        RunUntil(() => Application.loadedLevelName == "Ready");
        // Only slot 0 carries the master share with the map, sequence and seed. Slot 1 brings item
        // 100.
        MatchServer.GetInst().MsgProcess("{\"api\":\"evt:start\",\"ref\":{\"" + kSrl[0] + "\":{\"share\":{\"master\":{\"mapName\":\"graveyard_map\",\"userSequence\":[0,1,2,3],\"seed\":42},\"itemCsvIds\":[]}},\""
            + kSrl[1] + "\":{\"share\":{\"itemCsvIds\":[100]}}}}");
        RunUntil(() => Application.loadedLevelName == "Game" && Game.m_pMe != null && Me.GetHp() > 0);
        // Sets every unit to 20 HP by offsetting the difference. A unit at 100 HP, for example,
        // gets OffsetHp(-80).
        foreach (Unit pUnit in Units) pUnit.OffsetHp(20 - pUnit.GetHp());     // a short round
        Vector2[] kPos = { MapManager.GetInst().GetStartPos(0), MapObj("sp 1").transform.position };    // the joiner stands on an SP tile
        // Invariant formatting keeps '.' as the decimal mark in any culture. ddt 100 matches a
        // sync every 100 ms.
        string[] kInputs = kSrl.Select((s, h) => FormattableString.Invariant($"\"{s}\":{{\"ddt\":100,\"share\":{{\"skill1\":false,\"skill2\":false,\"itemUse\":false,\"emoticonUse\":0,\"pos\":[{kPos[h].x},{kPos[h].y}],\"dir\":[0,0]}}}}")).ToArray();
        List<string> kRound = new List<string>();
        // Stops after 3000 syncs, at game over, or once the client has switched to a single game.
        for (int i = 0; i < 3000 && !Game.m_isGameOver && !PlayerManager.GetInst().SingleGame; i++)
        {
            // For i from 0 to 4, Take(1) sends only human 0's input; from the sixth sync on, both
            // inputs are sent.
            MatchServer.GetInst().MsgProcess("{\"api\":\"evt:sync\",\"ref\":{" + string.Join(",", kInputs.Take(i < 5 ? 1 : 2)) + "}}");
            kRound.Add(string.Join(" | ", Units.Select(u => FormattableString.Invariant($"{u.m_pUser.m_strId} {u.m_kStartNetPos.x:F3},{u.m_kStartNetPos.y:F3} {u.GetHp():F2} {u.GetAcquireSp()} {u.IsTagger()} {u.m_isOut} {u.m_pUser.m_iRank} {u.m_kOwnItem?.GetType()}")))
                + " | boxes " + string.Concat(MapManager.GetInst().m_pMapInst.GetComponentsInChildren<ItemBox_obj>().Select(b => b.IsEnable() ? 1 : 0)));
            // The master's run steps 1 frame per sync and the joiner's run steps 3. The lines can
            // only match if the result does not depend on frame rate.
            for (int f = 0; f < iFrames; f++) EngineLoop.Frame(FRAME_TIME);
        }
        RunUntil(() => Game.m_isGameOver);     // once no human is left, the bots finish it as a single game
        // The closing line holds the final ranks in unit order.
        kRound.Add(string.Join(" ", Units.Select(u => u.m_pUser.m_iRank)));
        return kRound;
    }

    [Fact]
    public void EachHumanPlaysTheSameRound()
    {
        // Equal needs the same number of lines and identical text in each, so the two views must
        // agree at every sync.
        List<string> kAsMaster = PlayRoundAs(0, 1), kAsJoiner = PlayRoundAs(1, 3);
        Assert.Equal(kAsMaster, kAsJoiner);
    }

    [Fact]
    public void ARoundRunsUntilTheLastOneStanding()
    {
        using Master pMaster = StartRound();
        // Lets one sync arrive so all four units are placed.
        Frames(0.1f);
        Assert.Equal(4, Units.Length);
        Assert.Equal(2, Units.Count(u => u is ComUnit));
        foreach (Unit pUnit in Units)
            Assert.Equal(MapManager.GetInst().GetStartPos(pUnit.m_pUser.m_iSequence), AABB.V2(pUnit.transform.position));

        RunUntil(() => Game.m_pStartCountSpr.spriteName == "game_count1");
        RunUntil(() => MapManager.GetInst().m_pTagger != null);
        RunUntil(() => Game.m_pNoticeLabel.enabled);
        Assert.Equal(LanguageManager.GetInst().GetText("TAGGER_NOTICE_0"), Game.m_pNoticeLabel.text);
        Assert.Equal(MapManager.GetInst().m_pTagger.m_strId, Game.m_pNoticeBox.transform.GetChild(1).GetComponent<UILabel>().text);
        // By the time the tagger notice shows, each bot has moved off its start position.
        Assert.All(Units.OfType<ComUnit>(), u => Assert.NotEqual(MapManager.GetInst().GetStartPos(u.m_pUser.m_iSequence), AABB.V2(u.m_kStartNetPos)));

        // At 3 HP each, the units run out quickly and the round ends soon.
        foreach (Unit pUnit in Units) pUnit.OffsetHp(3 - pUnit.GetHp());    // a short round
        RunUntil(() => Game.m_isGameOver);
        // The ranks must be exactly 1 to 4 with no duplicates.
        Assert.Equal(new[] { 1, 2, 3, 4 }, Units.Select(u => u.m_pUser.m_iRank).OrderBy(r => r));
        // Single throws unless exactly one unit holds rank 1.
        Unit pWinner = Units.Single(u => u.m_pUser.m_iRank == 1);
        Assert.True(pWinner.m_isWin && !pWinner.m_isOut);
        Assert.All(Units.Where(u => u != pWinner), u => Assert.True(u.m_isOut));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheEndShowsTheResultPaysTheRewardAndExits()
    {
        using Master pMaster = StartRound();
        RunUntil(() => Game.m_pMe != null && Me.GetHp() > 0);
        // Drops this player to 0 HP at once, so it is the first out of four.
        Me.OffsetHp(-Me.GetHp());
        RunUntil(() => GameObject.Find("/SceneMaker/m_pResultPanel/resultBg/rankImg").GetComponent<UISprite>().spriteName != null);
        // The reward is paid once the gold adder turns non-zero.
        RunUntil(() => PlayerManager.GetInst().GetGoldAdder() != 0);

        Assert.Equal(4, Me.m_pUser.m_iRank);
        Assert.Equal("lobby_medal4", GameObject.Find("/SceneMaker/m_pResultPanel/resultBg/rankImg").GetComponent<UISprite>().spriteName);
        // Rank 4 is worth 50 points. With no HP points added, 50 is also the total, and the gold
        // reward is 5.
        Assert.Equal("50", Label("/SceneMaker/m_pResultPanel/resultBg/DataGrid/rank/number"));
        Assert.Equal("0", Label("/SceneMaker/m_pResultPanel/resultBg/DataGrid/hpPoint/number"));
        Assert.Equal("50", Label("/SceneMaker/m_pResultPanel/resultBg/GetRp/getRP"));
        Assert.Equal("50", Label("/SceneMaker/m_pResultPanel/resultBg/TotalRP/totalRP"));
        Assert.Equal(50, PlayerManager.GetInst().GetTotalScore());
        Assert.Equal(5, PlayerManager.GetInst().GetGoldAdder());

        GameObject.Find("/SceneMaker").SendMessage("ExitBtn");
        RunUntil(() => Application.loadedLevelName == "SLobby");
        Frames(0.1f);
        // Back in the lobby, gold shows with a thousands separator: the 5 earned plus the 1000 the
        // player had.
        Assert.Equal("1,005", Label("PlayerStatus/GoldLabel"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AWonRoundThatMeetsAHiddenConditionUnlocksItsCharacter()
    {
        using Master pMaster = StartRound();
        RunUntil(() => MapManager.GetInst().m_pTagger != null);
        Sync(pMaster, AABB.V2(Other.m_kStartNetPos));     // the other human's unit steps, so its HP is checked
        // Units are put out one at a time, each waited for, so this player is the last one
        // standing.
        foreach (Unit pUnit in Units.Where(u => u != Me))
        {
            pUnit.OffsetHp(-pUnit.GetHp());
            RunUntil(() => pUnit.m_isOut);
        }
        Assert.Equal(1, Me.m_pUser.m_iRank);
        RunUntil(() => PlayerManager.GetInst().GetGoldAdder() != 0);   // NEVERMONSTERED: bravekid (206)
        GameObject.Find("/SceneMaker").SendMessage("ExitBtn");
        RunUntil(() => Application.loadedLevelName == "SLobby");
        GameObject.Find("/SceneMaker").SendMessage("OnChar");
        Frames(0.5f);
        Transform pGrid = GameObject.Find("/SceneMaker/m_pGrid").transform;
        // Child 10 of the carousel is the character that was just unlocked.
        pGrid.GetComponent<UICenterOnChild>().CenterOn(pGrid.GetChild(10));
        Assert.Equal(LanguageManager.GetInst().GetText("CHARNAME_206"), Label("/SceneMaker/m_pCharName"));
        // The player now owns 2 of 13 characters: the starting one and the unlocked one.
        Assert.Equal("2/13", Label("UI Root/Panel1/CharCount"));

        // A fresh login has to load character 206 from the server, which shows that the unlock was
        // stored there.
        Restart();
        EngineLoop.LoadScene("Login");
        RunUntil(() => Application.loadedLevelName == "SLobby");
        Assert.True(PlayerManager.GetInst().IsExistCharacter(206));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void APlayerWhoLeavesIsPutOutAndTheRoundEndsAsASingleGame()
    {
        // No using here, because the test disposes the Master itself.
        Master pMaster = StartRound();
        // Waits until play time has started, so the leave happens during the round rather than
        // before it.
        RunUntil(() => MatchServer.GetInst().m_fGamePlayTime > 0);
        Unit pOther = Units.Single(u => !(u is ComUnit) && u != Me);
        pMaster.Dispose();
        RunUntil(() => pOther.m_isOut);
        Assert.True(pOther.m_isNetOutUser);
        // A leaver is ranked last among four.
        Assert.Equal(4, pOther.m_pUser.m_iRank);
        Assert.True(PlayerManager.GetInst().SingleGame);

        RunUntil(() => MapManager.GetInst().m_pTagger != null);
        foreach (Unit pUnit in Units) pUnit.OffsetHp(3 - pUnit.GetHp());
        RunUntil(() => Game.m_isGameOver);
        Assert.Single(Units, u => u.m_isWin);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void WallsStopMovementAndSprintCostsSp()
    {
        using Master pMaster = StartRound();
        RunUntil(() => Game.m_pMe != null && Me.GetHp() > 0);
        // Puts this player on the centre of tile (2,20) and pushes left at half strength for a
        // second.
        Vector2 kStart = MapManager.GetInst().GetTileCenterPos(2, 20);
        Me.SetPosition(new Vector3(kStart.x, kStart.y, 0));
        CNJoystick.SetInput(-0.5f, 0);
        Wait(1);
        int iX, iY;
        MapManager.GetInst().GetIsoTilePos(Me.m_kStartNetPos, out iX, out iY);
        // Movement stops on tile 1, which is still a walkable tile, instead of going past it.
        Assert.Equal(1, iX);
        Assert.True(MapManager.GetInst().IsWay(iX, iY));

        Me.OffsetSp(5);
        // At full stick the unit runs, which spends SP. The 5 SP given here last about half a
        // second before it falls back to walking.
        CNJoystick.SetInput(1, 0);      // pushed to the end: a sprint while the SP lasts (half a second)
        SmoothMoves.BoneAnimation pAni = Me.GetComponent<SmoothMoves.BoneAnimation>();
        RunUntil(() => pAni.clip == "run");
        RunUntil(() => pAni.clip == "walk");
        // Spending SP on a sprint leaves the acquired-SP count at the 5 that was given.
        Assert.Equal(5, Me.GetAcquireSp());
    }

    [Fact]
    public void ATouchPassesTheTaggerRoleAndStunsTheNewTagger()
    {
        using Master pMaster = StartRound();
        RunUntil(() => MapManager.GetInst().m_pTagger != null);
        Unit pTagger = MapManager.GetInst().m_pTagger.m_pUnit;
        // If this player is the tagger, a bot plays the runner.
        Unit pRunner = pTagger == Me ? Units.OfType<ComUnit>().First() : Me;
        // Placing the runner on the tagger's position counts as a touch.
        pRunner.SetPosition(pTagger.m_kStartNetPos);
        RunUntil(() => pRunner.IsTagger());
        // The touch counts as one kill for the old tagger and marks the runner with tag type 1 and
        // a stun.
        Assert.Equal(1, pTagger.m_iKillCount);
        Assert.Equal(1, pRunner.m_iTagType);
        Assert.True(pRunner.m_bStun);

        // The names are swapped on purpose: fTaggerHp holds the new tagger's HP and fRunnerHp
        // holds the old tagger's.
        float fTaggerHp = pRunner.GetHp(), fRunnerHp = pTagger.GetHp();
        Wait(0.5f);
        Assert.True(pRunner.IsTagger());
        // Over half a second only the new tagger loses HP.
        Assert.True(pRunner.GetHp() < fTaggerHp);
        Assert.Equal(fRunnerHp, pTagger.GetHp());
        Assert.Equal(LanguageManager.GetInst().GetText("TAGGER_NOTICE_1"), Game.m_pNoticeLabel.text);
    }

    [Fact]
    public void ZeroHpPutsAUnitOutAndRanksIt()
    {
        using Master pMaster = StartRound();
        RunUntil(() => MapManager.GetInst().m_pTagger != null);
        Unit pTagger = MapManager.GetInst().m_pTagger.m_pUnit;
        // The runner is a bot that is not the tagger, so putting it out does not move the tagger
        // role.
        ComUnit pRunner = Units.OfType<ComUnit>().First(u => u != pTagger);
        pRunner.OffsetHp(-pRunner.GetHp());
        RunUntil(() => pRunner.m_isOut);
        // The first unit out of four gets rank 4; the tagger, out second, gets rank 3.
        Assert.Equal(4, pRunner.m_pUser.m_iRank);
        Vector3 kPos = pRunner.m_kStartNetPos;

        pTagger.OffsetHp(-pTagger.GetHp());
        RunUntil(() => pTagger.m_isOut);
        Assert.Equal(3, pTagger.m_pUser.m_iRank);
        // Losing the tagger passes the role to a unit still in play, with tag type 3.
        RunUntil(() => !pTagger.IsTagger());
        Assert.Equal(3, MapManager.GetInst().m_pTagger.m_pUnit.m_iTagType);
        Assert.False(MapManager.GetInst().m_pTagger.m_pUnit.m_isOut);
        // A unit that is out stays where it stopped.
        Assert.Equal(kPos, pRunner.m_kStartNetPos);
        // Two units remain, so the round goes on.
        Assert.False(Game.m_isGameOver);
    }
}
