// Stand-in for the game's web server, once rewards: lobby/getOnceReward pays a reward a player can get only once
// (id 1: the tutorial's, asked by Tutorial.Clear), answered as PlayerManager.ParseOnceRewardData reads it.
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn;

public partial class WebServer
{
    public const int OnceRewardGold = 500;   // the real server's amount is not known; every once reward pays this

    readonly HashSet<string> m_kOnceRewards = new HashSet<string>();   // srl + "/" + id, paid

    partial void AddTutorialRoutes()
    {
        m_kIngame["lobby/getOnceReward"] = GetOnceReward;
    }

    // p: {id}. Answers the player's new gold total (userGold); a reward already paid is refused.
    JsonObject GetOnceReward(Player u, JsonElement p)
    {
        if (!m_kOnceRewards.Add(u.Srl + "/" + Int(p, "id", 0))) throw new Fail(FailBadRequest, "already rewarded");
        u.Gold += OnceRewardGold;
        return new JsonObject { ["userGold"] = u.Gold };
    }
}
