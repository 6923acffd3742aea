// Stand-in for the game's web server, shop part: characters (mount, gold gacha, cash buy) and the emoticon market,
// answered as PlayerManager's ParseCharMountData, ParseShopBuyData, ParseCharBuyData and ParseMarketBuyData read them.
// Prices come from src/Resources/Csv: const CHARACTER_GACHA_GOLD, character (rate = gacha weight, buyCashGoogle > 0 =
// sold for cash), item_emoticon (buyGold). A cash purchase needs the store's receipt (inAppPaidObj) that a test's own
// call has marked paid (StandInServer.MarkPaid); the purchase spends it. Nothing else marks one: unpaid is the answer.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn;

public partial class WebServer
{
    const string MarketSpecialPack = "1";  // item/buy type 2 refId: market_good_001, every emoticon

    partial void AddShopRoutes()
    {
        m_kIngame["character/mount"] = CharacterMount;
        m_kIngame["character/gacha"] = CharacterGacha;
        m_kIngame["character/buy"] = CharacterBuy;
        m_kIngame["item/buy"] = ItemBuy;
    }

    Dictionary<string, string> Row(string table, string id)
    {
        foreach (Dictionary<string, string> row in m_server.Tables.Read(table))
            if (row["id"] == id) return row;
        throw new Fail(FailBadRequest, "no " + table + " " + id);
    }

    static void Pay(Player u, int gold)
    {
        if (u.Gold < gold) throw new Fail(FailBadRequest, "not enough gold");
        u.Gold -= gold;
    }

    void NeedReceipt(JsonElement p)
    {
        if (!p.TryGetProperty("inAppPaidObj", out JsonElement receipt) || receipt.ValueKind != JsonValueKind.Object)
            throw new Fail(FailBadRequest, "no receipt");
        if (!m_server.SpendReceipt(Str(receipt, "originalJson"))) throw new Fail(FailBadRequest, "receipt not paid");
    }

    static JsonObject AddCharacter(Player u, int id)
    {
        u.Characters[id] = u.Characters.GetValueOrDefault(id) + 1;
        return new JsonObject { ["character"] = new JsonObject { ["characterCsvId"] = id, ["cnt"] = u.Characters[id] } };
    }

    // p: {csvId}
    JsonObject CharacterMount(Player u, JsonElement p)
    {
        int id = Int(p, "csvId", 0);
        if (!u.Characters.ContainsKey(id)) throw new Fail(FailBadRequest, "character not owned");
        u.MountCharacterCsvId = id;
        return new JsonObject();
    }

    // no p: one character drawn by the table's rate, for CHARACTER_GACHA_GOLD gold
    JsonObject CharacterGacha(Player u, JsonElement p)
    {
        int price = 0, total = 0;
        foreach (Dictionary<string, string> row in m_server.Tables.Read("const"))
            if (row["key"] == "CHARACTER_GACHA_GOLD") price = int.Parse(row["value"]);
        List<Dictionary<string, string>> chars = m_server.Tables.Read("character");
        foreach (Dictionary<string, string> row in chars) total += int.Parse(row["rate"]);
        Pay(u, price);
        int pick = Random.Shared.Next(total);
        foreach (Dictionary<string, string> row in chars)
        {
            pick -= int.Parse(row["rate"]);
            if (pick < 0) { u.CharacterGachaCnt++; return AddCharacter(u, int.Parse(row["id"])); }
        }
        throw new Fail(FailBadRequest, "nothing to draw");
    }

    // p: {csvId, inAppPaidObj}
    JsonObject CharacterBuy(Player u, JsonElement p)
    {
        NeedReceipt(p);
        Dictionary<string, string> row = Row("character", Str(p, "csvId"));
        if (double.Parse(row["buyCashGoogle"], System.Globalization.CultureInfo.InvariantCulture) <= 0)
            throw new Fail(FailBadRequest, "not sold for cash");
        return AddCharacter(u, int.Parse(row["id"]));
    }

    // p: {type:1, refId:<emoticon id>} for gold, {type:2, refId:1, inAppPaidObj} for the special pack
    JsonObject ItemBuy(Player u, JsonElement p)
    {
        string type = Str(p, "type"), refId = Str(p, "refId");
        List<int> ids = new List<int>();
        if (type == "1" && refId != "0")
        {
            Dictionary<string, string> row = Row("item_emoticon", refId);
            Pay(u, int.Parse(row["buyGold"]));
            ids.Add(int.Parse(refId));
        }
        else if (type == "2" && refId == MarketSpecialPack)
        {
            NeedReceipt(p);
            foreach (Dictionary<string, string> row in m_server.Tables.Read("item_emoticon"))
                if (row["id"] != "0") ids.Add(int.Parse(row["id"]));
        }
        else throw new Fail(FailBadRequest, "no such item");
        foreach (int id in ids)
            if (!u.Emoticons.Contains(id)) u.Emoticons.Add(id);
        return new JsonObject { ["item"] = new JsonObject { ["type"] = int.Parse(type), ["refId"] = int.Parse(refId) } };
    }
}
