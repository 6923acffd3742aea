// Stand-in for the game's web server, its equipment and pet requests (equip_sceneMaker, pet_sceneMaker):
// mount, sell and upgrade equipment; buy, level up, sell and mount a pet. Prices and rates come from the tables
// (equip, equip_grade, equip_level, pet, pet_level, const EQUIP_GRADE_GAP<n>_UPGRADE_RATE).
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn;

public partial class WebServer
{
    readonly Random m_kUpgradeRandom = new Random();

    partial void AddEquipPetRoutes()
    {
        m_kIngame["equip/mount"] = EquipMount;
        m_kIngame["equip/sell"] = EquipSell;
        m_kIngame["equip/upgrade"] = EquipUpgrade;
        m_kIngame["pet/buy"] = PetBuy;
        m_kIngame["pet/upgrade"] = PetUpgrade;
        m_kIngame["pet/sell"] = PetSell;
        m_kIngame["pet/mount"] = PetMount;
    }

    static OwnedItem Owned(List<OwnedItem> list, string id)
    {
        OwnedItem o = list.Find(x => x.Id == id);
        if (o == null) throw new Fail(FailBadRequest, "no such item: " + id);
        return o;
    }

    Dictionary<string, string> Row(string table, string key, string value)
    {
        Dictionary<string, string> row = m_server.Tables.Read(table).Find(r => r[key] == value);
        if (row == null) throw new Fail(FailBadRequest, "no " + table + " row " + value);
        return row;
    }

    string EquipGrade(OwnedItem o) { return Row("equip", "id", o.CsvId.ToString())["grade"]; }

    // p: {slot:{"<slotNo>":"<equip id>",...}}; the slots not named are emptied.
    JsonObject EquipMount(Player u, JsonElement p)
    {
        Dictionary<int, string> mounts = new Dictionary<int, string>();
        foreach (JsonProperty slot in p.GetProperty("slot").EnumerateObject())
            mounts[int.Parse(slot.Name)] = Owned(u.Equips, slot.Value.GetString()).Id;
        u.MountEquips = mounts;
        return new JsonObject();
    }

    // p: {sellGold, ids:[...]}; each pays its grade's sellGold.
    JsonObject EquipSell(Player u, JsonElement p)
    {
        JsonArray removed = new JsonArray();
        foreach (JsonElement id in p.GetProperty("ids").EnumerateArray())
        {
            OwnedItem o = Owned(u.Equips, id.GetString());
            u.Gold += int.Parse(Row("equip_grade", "grade", EquipGrade(o))["sellGold"]);
            RemoveEquip(u, o);
            removed.Add(o.Id);
        }
        return new JsonObject { ["userGold"] = u.Gold, ["removeEquipIds"] = removed };
    }

    static void RemoveEquip(Player u, OwnedItem o)
    {
        u.Equips.Remove(o);
        foreach (KeyValuePair<int, string> m in new List<KeyValuePair<int, string>>(u.MountEquips))
            if (m.Value == o.Id) u.MountEquips.Remove(m.Key);
    }

    // p: {equipId, materialEquipId}: the target's level price is paid and the material used up; the level rises with
    // the chance EQUIP_GRADE_GAP<max(0, vp(target) - vp(material))>_UPGRADE_RATE percent.
    JsonObject EquipUpgrade(Player u, JsonElement p)
    {
        OwnedItem target = Owned(u.Equips, Str(p, "equipId")), material = Owned(u.Equips, Str(p, "materialEquipId"));
        string grade = EquipGrade(target);
        Pay(u, int.Parse(m_server.Tables.Read("equip_level").Find(r => r["grade"] == grade && r["level"] == target.Level.ToString())["upgradeGold"]));
        int gap = Math.Max(0, int.Parse(Row("equip_grade", "grade", grade)["vp"]) - int.Parse(Row("equip_grade", "grade", EquipGrade(material))["vp"]));
        bool isSuccess = m_kUpgradeRandom.Next(100) < int.Parse(Row("const", "key", "EQUIP_GRADE_GAP" + gap + "_UPGRADE_RATE")["value"]);
        if (isSuccess) target.Level++;
        RemoveEquip(u, material);
        return new JsonObject
        {
            ["userGold"] = u.Gold, ["isSuccess"] = isSuccess, ["removeEquipId"] = material.Id,
            ["equip"] = new JsonObject { ["_id"] = target.Id, ["level"] = target.Level },
        };
    }

    // p: {csvId, resourceType: 1 gem | 2 gold}
    JsonObject PetBuy(Player u, JsonElement p)
    {
        Dictionary<string, string> pet = Row("pet", "id", Str(p, "csvId"));
        int csvId = int.Parse(pet["id"]);
        if (Int(p, "resourceType", 2) == 1)
        {
            int gem = int.Parse(pet["gem"]);
            if (u.Gem < gem) throw new Fail(FailBadRequest, "not enough gem");
            u.Gem -= gem;
        }
        else Pay(u, int.Parse(pet["gold"]));
        OwnedItem o = new OwnedItem { Id = m_players.NewId(), CsvId = csvId, Level = 1 };
        u.Pets.Add(o);
        return new JsonObject
        {
            ["user"] = new JsonObject { ["gold"] = u.Gold, ["gem"] = u.Gem },
            ["pet"] = new JsonObject { ["_id"] = o.Id, ["petCsvId"] = o.CsvId, ["level"] = o.Level },
        };
    }

    int PetLevelGold(OwnedItem o, int level)
    {
        return int.Parse(m_server.Tables.Read("pet_level").Find(r => r["petId"] == o.CsvId.ToString() && r["level"] == level.ToString())["upgradeGold"]);
    }

    // p: {id}
    JsonObject PetUpgrade(Player u, JsonElement p)
    {
        OwnedItem o = Owned(u.Pets, Str(p, "id"));
        Pay(u, PetLevelGold(o, o.Level));
        o.Level++;
        return new JsonObject { ["userGold"] = u.Gold, ["pet"] = new JsonObject { ["_id"] = o.Id, ["level"] = o.Level } };
    }

    // p: {id, sellGold}; pays the pet's gold price and the gold of its level-ups.
    JsonObject PetSell(Player u, JsonElement p)
    {
        OwnedItem o = Owned(u.Pets, Str(p, "id"));
        u.Gold += int.Parse(Row("pet", "id", o.CsvId.ToString())["gold"]);
        for (int level = 1; level < o.Level; level++) u.Gold += PetLevelGold(o, level);
        u.Pets.Remove(o);
        if (u.MountPetId == o.Id) u.MountPetId = "";
        return new JsonObject { ["userGold"] = u.Gold, ["removePetId"] = o.Id };
    }

    // p: {id}
    JsonObject PetMount(Player u, JsonElement p)
    {
        u.MountPetId = Owned(u.Pets, Str(p, "id")).Id;
        return new JsonObject();
    }
}
