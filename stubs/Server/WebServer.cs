// Stand-in for the game's web server (http://game-web.example), reached by the client as its HTTP proxy.
// GET /public/<api>/?p=<json> and /ingame/<api>/?ticket=<ticket>[&p=<json>] answer {"data":{...}}
// or {"fail":{"type":N,"msg":"..."}} (HTTP 200 both); anything else is a plain 404.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace StandIn;

// A refused request: answered as {"fail":{"type":Type,"msg":Message}}.
public class Fail : Exception
{
    public readonly int Type;
    public Fail(int type, string msg) : base(msg) { Type = type; }
}

public partial class WebServer
{
    public const int StartGold = 1000, StartGem = 0, StartCharacter = 100, StartEquipCount = 3;
    // fail types the client tells apart (login_sceneMaker): 1 bad channel, 2 no such user / user exists,
    // 3 nickname too long, 4 special characters, 5 nickname taken, 93 update needed, 94 server message + quit
    public const int FailBadTicket = 90, FailBadRequest = 99;

    static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    readonly StandInServer m_server;
    readonly Players m_players;
    readonly Dictionary<string, Func<JsonElement, JsonObject>> m_kPublic;
    readonly Dictionary<string, Func<Player, JsonElement, JsonObject>> m_kIngame;
    WebApplication m_app;

    public WebServer(StandInServer server)
    {
        m_server = server;
        m_players = server.Players;
        m_kPublic = new Dictionary<string, Func<JsonElement, JsonObject>>
        {
            ["login"] = Login,
            ["regist"] = Regist,
        };
        m_kIngame = new Dictionary<string, Func<Player, JsonElement, JsonObject>>
        {
            ["character/gets"] = CharacterGets,
            ["pet/gets"] = PetGets,
            ["equip/gets"] = EquipGets,
        };
        AddShopRoutes();

        AddEquipPetRoutes();

        AddRoomRoutes();

        AddTutorialRoutes();
    }

    // Each part of the game adds its requests to m_kIngame in a file of its own.
    partial void AddShopRoutes();       // WebServer.Shop.cs: characters, gacha, emoticon market

    partial void AddEquipPetRoutes();   // WebServer.EquipPet.cs: equipment and pets

    partial void AddRoomRoutes();       // WebServer.Room.cs: matchmaking and rewards

    partial void AddTutorialRoutes();   // WebServer.Tutorial.cs: once rewards (the tutorial's)

    // Starts Kestrel on 127.0.0.1:port (0 = a free port) and returns the real port.
    public int Start(int port)
    {
        WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
        builder.WebHost.UseKestrelCore().ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port, l => l.Protocols = HttpProtocols.Http1));
        m_app = builder.Build();
        m_app.Run(Handle);
        m_app.StartAsync().GetAwaiter().GetResult();
        foreach (string address in m_app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses)
            return new Uri(address).Port;
        return port;
    }

    public void Stop() { m_app.StopAsync().GetAwaiter().GetResult(); ((IDisposable)m_app).Dispose(); }

    public void WaitForShutdown() { m_app.WaitForShutdown(); }

    // Routes on the path; the target may be in proxy (absolute) form, Kestrel gives the path and the raw query either way.
    async Task Handle(HttpContext ctx)
    {
        string path = ctx.Request.Path.Value.Trim('/');
        int slash = path.IndexOf('/');
        string area = slash < 0 ? path : path.Substring(0, slash), api = slash < 0 ? "" : path.Substring(slash + 1);
        Func<JsonElement, JsonObject> pub = null;
        Func<Player, JsonElement, JsonObject> ingame = null;
        if (ctx.Request.Method != "GET" || !(area == "public" && m_kPublic.TryGetValue(api, out pub) || area == "ingame" && m_kIngame.TryGetValue(api, out ingame)))
        {
            ctx.Response.StatusCode = 404;
            ctx.Response.ContentType = "text/plain";
            await ctx.Response.WriteAsync("Not Found");
            return;
        }
        JsonObject answer;
        try
        {
            JsonElement p = ReadP(ctx.Request.QueryString.Value);
            lock (m_players)
            {
                if (pub != null)
                    answer = new JsonObject { ["data"] = pub(p) };
                else
                {
                    string ticket = ctx.Request.Query["ticket"];
                    if (ticket == null || !m_players.ByTicket.TryGetValue(ticket, out Player player))
                        throw new Fail(FailBadTicket, "invalid ticket");
                    answer = new JsonObject { ["data"] = ingame(player, p) };
                }
            }
        }
        catch (Fail f) { answer = new JsonObject { ["fail"] = new JsonObject { ["type"] = f.Type, ["msg"] = f.Message } }; }
        catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException || e is KeyNotFoundException)
        { answer = new JsonObject { ["fail"] = new JsonObject { ["type"] = FailBadRequest, ["msg"] = "bad request: " + e.Message } }; }
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(answer.ToJsonString(s_json));
    }

    // p is always the last parameter; take it raw (Uri.EscapeUriString leaves & + = as they are in nicknames).
    static JsonElement ReadP(string query)
    {
        int at = query == null ? -1 : query.IndexOf("?p=");
        if (at < 0 && query != null) at = query.IndexOf("&p=");
        string json = at < 0 ? "{}" : Uri.UnescapeDataString(query.Substring(at + 3));
        using (JsonDocument doc = JsonDocument.Parse(json)) return doc.RootElement.Clone();
    }

    static string Str(JsonElement p, string key)
    {
        if (p.ValueKind != JsonValueKind.Object || !p.TryGetProperty(key, out JsonElement v)) return "";
        return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ToString();
    }

    static int Int(JsonElement p, string key, int def)
    {
        string s = Str(p, key);
        return s == "" ? def : int.Parse(s);
    }

    // ---------------------------------------------------------------- public

    // p: {platformType, channelType, channelRefId, lang, ver}
    JsonObject Login(JsonElement p)
    {
        if (Int(p, "ver", 14) < 14) throw new Fail(93, "A new version is out. Please update the game.");
        if (!m_players.ByChannel.TryGetValue(Str(p, "channelRefId"), out Player player))
            throw new Fail(2, "no such user");
        m_players.NewTicket(player);
        return LoginData(player);
    }

    // p: {platformType, [channel:[channelType, channelRefId]], [name], ver}
    JsonObject Regist(JsonElement p)
    {
        if (Int(p, "ver", 14) < 14) throw new Fail(93, "A new version is out. Please update the game.");
        string name = Str(p, "name");
        int channelType = 0;
        string channelRefId = null;
        if (p.TryGetProperty("channel", out JsonElement channel))
        {
            if (channel.ValueKind != JsonValueKind.Array || channel.GetArrayLength() < 2 || channel[1].ToString() == "")
                throw new Fail(1, "bad channel");
            channelType = int.Parse(channel[0].ToString());
            channelRefId = channel[1].ToString();
            if (m_players.ByChannel.ContainsKey(channelRefId)) throw new Fail(2, "user already exists");
        }
        if (name != "" && m_players.FindByName(name) != null) throw new Fail(5, "nickname taken");
        if (channelRefId == null) channelRefId = m_players.NewId();  // a guest: the client keeps this as its localId

        Player player = new Player
        {
            Srl = m_players.NewId(), ChannelType = channelType, ChannelRefId = channelRefId,
            Name = name, IsNaming = name != "" ? 1 : 0, Gold = StartGold, Gem = StartGem,
            MountCharacterCsvId = StartCharacter,
        };
        if (name == "") player.Name = "Guest" + player.Srl.Substring(player.Srl.Length - 6);
        player.Characters[StartCharacter] = 1;
        // a starting set: the first rows of Csv/equip, one per series (so all can be worn together)
        HashSet<string> series = new HashSet<string>();
        foreach (Dictionary<string, string> row in m_server.Tables.Read("equip"))
        {
            if (player.Equips.Count == StartEquipCount) break;
            if (!series.Add(row.GetValueOrDefault("seriesNo", row["id"]))) continue;
            player.Equips.Add(new OwnedItem { Id = m_players.NewId(), CsvId = int.Parse(row["id"]), Level = 1 });
        }
        m_players.Add(player);
        m_players.NewTicket(player);
        return LoginData(player);
    }

    // What ParseLoginData reads (and gem); mountEquipIds: {"<slotNo>":"<equip _id>"}, as equip/mount sends them.
    static JsonObject LoginData(Player u)
    {
        JsonArray items = new JsonArray();
        foreach (int id in u.Emoticons) items.Add(new JsonObject { ["type"] = 1, ["refId"] = id });
        JsonObject mountEquips = new JsonObject();
        foreach (KeyValuePair<int, string> m in u.MountEquips) mountEquips[m.Key.ToString()] = m.Value;
        return new JsonObject
        {
            ["ticket"] = u.Ticket,
            ["user"] = new JsonObject
            {
                ["srl"] = u.Srl, ["name"] = u.Name, ["isNaming"] = u.IsNaming,
                ["channelType"] = u.ChannelType, ["channelRefId"] = u.ChannelRefId,
                ["gold"] = u.Gold, ["gem"] = u.Gem, ["rankPoint"] = u.RankPoint, ["bestRankPoint"] = u.BestRankPoint,
                ["repeatVictoryCnt"] = u.RepeatVictoryCnt, ["bestRepeatVictoryCnt"] = u.BestRepeatVictoryCnt,
                ["timeRewardTime"] = u.TimeRewardTime, ["timeRewardCnt"] = u.TimeRewardCnt, ["killCnt"] = u.KillCnt,
                ["adRewardTime"] = u.AdRewardTime, ["characterGachaCnt"] = u.CharacterGachaCnt,
                ["mountCharacterCsvId"] = u.MountCharacterCsvId, ["mountPetId"] = u.MountPetId, ["mountEquipIds"] = mountEquips,
                ["equipMaxCount"] = StartEquipCount,   // no table gives a bag size; nothing here hands out more than the starting set
            },
            ["items"] = items,
            ["time"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
        };
    }

    // ---------------------------------------------------------------- ingame

    JsonObject CharacterGets(Player u, JsonElement p)
    {
        JsonArray list = new JsonArray();
        foreach (KeyValuePair<int, int> c in u.Characters) list.Add(new JsonObject { ["characterCsvId"] = c.Key, ["cnt"] = c.Value });
        return new JsonObject { ["characters"] = list };
    }

    JsonObject PetGets(Player u, JsonElement p)
    {
        JsonArray list = new JsonArray();
        foreach (OwnedItem o in u.Pets) list.Add(new JsonObject { ["_id"] = o.Id, ["petCsvId"] = o.CsvId, ["level"] = o.Level });
        return new JsonObject { ["pets"] = list };
    }

    JsonObject EquipGets(Player u, JsonElement p)
    {
        JsonArray list = new JsonArray();
        foreach (OwnedItem o in u.Equips) list.Add(new JsonObject { ["_id"] = o.Id, ["equipCsvId"] = o.CsvId, ["level"] = o.Level });
        return new JsonObject { ["equips"] = list };
    }
}
