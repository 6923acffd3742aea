// Stand-in for the game's web server, matchmaking: room/join names the match server (MatchServer.cs) to connect to;
// room/reward pays a finished round (the end the match server kept under its rewardSrl) and a won round's hidden
// condition (ccId, a key of the client's HiddenConditionManager) with the character that it pairs with the key.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn;

public partial class WebServer
{
    // HiddenConditionManager's keys -> the character (its m_iRewardId) each one unlocks
    static readonly Dictionary<int, int> s_kHiddenRewards = new Dictionary<int, int> { [1] = 208, [2] = 206, [3] = 207, [4] = 205, [5] = 208 };

    partial void AddRoomRoutes()
    {
        m_kIngame["room/join"] = RoomJoin;
        m_kIngame["room/reward"] = RoomReward;
    }

    // p: {leagueCsvId, channel}. What mode_quickStartBtn.ParseMatchResult reads: the match server's address and the
    // room a quick start joins there (its users so far; a room that has started takes no one).
    JsonObject RoomJoin(Player u, JsonElement p)
    {
        return new JsonObject
        {
            ["room"] = new JsonObject
            {
                ["host"] = "127.0.0.1", ["port"] = m_server.MatchPort, ["isStart"] = false,
                ["userCnt"] = m_server.m_match.OpenRoomUserCount(),
            },
        };
    }

    // p: {srl, [ccId]}. Rank points as the client counts them (User.GameEndSetReward): Csv/rank's points for the rank,
    // the remaining HP, 100 a kill, the SP acquired and 500 a win in a row; a tenth of them in gold. What
    // PlayerManager.ParseRewardData reads: user {gold, rankPoint, loseCnt, victoryCnt}, and clearQuest {characters} once
    // for a hidden character.
    JsonObject RoomReward(Player u, JsonElement p)
    {
        KeyValuePair<string, JsonNode> kEnd;
        if (!m_server.m_match.Results.TryGetValue(Str(p, "srl"), out kEnd) || kEnd.Key != u.Srl || !m_server.m_match.Results.TryRemove(Str(p, "srl"), out kEnd))
            throw new Fail(FailBadRequest, "no such round");
        JsonNode pEnd = kEnd.Value;
        int iRank = (int)pEnd["rank"];
        if (iRank == 1)
        {
            u.WinCnt++;
            u.RepeatVictoryCnt++;
            u.BestRepeatVictoryCnt = Math.Max(u.BestRepeatVictoryCnt, u.RepeatVictoryCnt);
        }
        else
        {
            u.LoseCnt++;
            u.RepeatVictoryCnt = 0;
        }
        int iRankPoint = 0;
        foreach (Dictionary<string, string> row in m_server.Tables.Read("rank"))
            if (int.Parse(row["rank"]) == iRank) iRankPoint = int.Parse(row["rankPoint"]);
        int iGained = iRankPoint + (int)pEnd["remainHp"] + (int)pEnd["killCnt"] * 100 + (int)pEnd["acquireSp"] + u.RepeatVictoryCnt * 500;
        u.RankPoint += iGained;
        u.Gold += iGained / 10;
        u.KillCnt += (int)pEnd["killCnt"];
        JsonObject pAnswer = new JsonObject
        {
            ["user"] = new JsonObject { ["gold"] = u.Gold, ["rankPoint"] = u.RankPoint, ["loseCnt"] = u.LoseCnt, ["victoryCnt"] = u.WinCnt },
        };
        if (iRank == 1 && s_kHiddenRewards.TryGetValue(Int(p, "ccId", 0), out int iHidden) && !u.Characters.ContainsKey(iHidden))
        {
            u.Characters[iHidden] = 1;
            pAnswer["clearQuest"] = new JsonObject { ["characters"] = new JsonArray(new JsonObject { ["characterCsvId"] = iHidden }) };
        }
        return pAnswer;
    }
}
