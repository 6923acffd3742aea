// Stand-in for the game's web server, matchmaking: room/join names the match server (MatchServer.cs) to connect to.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace StandIn;

public partial class WebServer
{
    partial void AddRoomRoutes()
    {
        m_kIngame["room/join"] = RoomJoin;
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
}
