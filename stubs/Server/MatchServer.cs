// Stand-in for the game's match server (the TCP server that room/join names): frames `<length>:<json>` both ways,
// the length counting the JSON's characters (UTF-16 units), as the client's MatchServer.Send and Update count them.
// Rooms of up to 4 humans; the bots are the clients' own (MatchServer.AddBot). Messages:
//   ping                 -> res:ping
//   match {ticket,brief} -> res:match {data:{users:[{srl,brief}]}} to the joiner (users[0] is the room's master),
//                           evt:match {srl,brief} to the others; the joiner goes into the first room not started
//   bc {...}             -> evt:bc {userSrl, data:{...}} to the others
//   start {share}        -> kept as the sender's share; once every human in the room has sent one (users[0]'s with the
//                           master part), evt:start {<srl>:{share}} to all, and each human pays the gold of the ready
//                           items (Csv/item) in its itemCsvIds
//   sync {share}         -> kept as the sender's latest input (the movement message, sent by Unit); a press in it
//                           (itemUse true, emoticonUse not 0) stays in the inputs that follow until a sync relays it
//   standby              -> once every human has sent it, evt:sync {<srl>:{ddt,share}} every 100 ms to all, with each
//                           human's latest input; the syncs stop once every human has sent end, or after the
//                           sync that follows an evt:out leaving one human (who finishes it as a single game)
//   end {rank,...}       -> res:end {data:{rewardSrl}}; Results keeps the end under that srl (for room/reward)
//   a closed socket      -> evt:out {outUserSrl} to the others
// heartbeat and anything else are ignored. Results is read by the web server's threads (room/reward).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace StandIn;

public class MatchServer
{
    public const int RoomSize = 4, SyncMs = 100;

    // One connection: a human in a room.
    class Client
    {
        public TcpClient Tcp;
        public string Srl;
        public JsonNode Brief, Share, Input;
        public bool IsStandby, IsEnded, IsPressKept;
        public Room Room;
        public Player Player;
    }

    class Room
    {
        public readonly List<Client> Users = new List<Client>();
        public bool IsStarted, IsOver, IsLeft;
        public Timer Sync;
    }

    readonly Players m_players;
    readonly Tables m_tables;
    readonly List<Room> m_kRooms = new List<Room>();
    readonly List<Client> m_kClients = new List<Client>();
    // rewardSrl -> the player's srl and the end's ref {rank, remainHp, sec, acquireSp, killCnt}
    public readonly System.Collections.Concurrent.ConcurrentDictionary<string, KeyValuePair<string, JsonNode>> Results = new System.Collections.Concurrent.ConcurrentDictionary<string, KeyValuePair<string, JsonNode>>();
    TcpListener m_listener;

    public MatchServer(Players players, Tables tables) { m_players = players; m_tables = tables; }

    // Listens on 127.0.0.1:port (0 = a free port) and returns the real port.
    public int Start(int port)
    {
        m_listener = new TcpListener(IPAddress.Loopback, port);
        m_listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
        return ((IPEndPoint)m_listener.LocalEndpoint).Port;
    }

    public void Stop()
    {
        m_listener.Stop();
        lock (this) foreach (Client c in m_kClients.ToArray()) c.Tcp.Close();
    }

    // The users in the room that a quick start joins now (0: a new room).
    public int OpenRoomUserCount()
    {
        lock (this) return OpenRoom()?.Users.Count ?? 0;
    }

    Room OpenRoom() { return m_kRooms.FirstOrDefault(r => !r.IsStarted && r.Users.Count < RoomSize); }

    void Accept()
    {
        try
        {
            while (true)
            {
                Client c = new Client { Tcp = m_listener.AcceptTcpClient() };
                c.Tcp.NoDelay = true;
                lock (this) m_kClients.Add(c);
                new Thread(() => Read(c)) { IsBackground = true }.Start();
            }
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
    }

    // Reads frames until the socket closes; the UTF-8 decoder keeps a character split across reads.
    void Read(Client c)
    {
        Decoder kDecoder = Encoding.UTF8.GetDecoder();
        StringBuilder kRecv = new StringBuilder();
        byte[] kBytes = new byte[8192];
        char[] kChars = new char[8192];
        try
        {
            NetworkStream pStream = c.Tcp.GetStream();
            int n;
            while ((n = pStream.Read(kBytes, 0, kBytes.Length)) > 0)
            {
                kRecv.Append(kChars, 0, kDecoder.GetChars(kBytes, 0, n, kChars, 0));
                while (true)
                {
                    string strRecv = kRecv.ToString();
                    int iColon = strRecv.IndexOf(':');
                    if (iColon < 0) break;
                    int iLength = int.Parse(strRecv.Substring(0, iColon));
                    if (strRecv.Length < iColon + 1 + iLength) break;
                    kRecv.Remove(0, iColon + 1 + iLength);
                    lock (m_players) lock (this) Handle(c, JsonNode.Parse(strRecv.Substring(iColon + 1, iLength)));
                }
            }
        }
        catch (Exception e) when (e is System.IO.IOException || e is SocketException || e is ObjectDisposedException) { }
        catch (Exception e) { Console.WriteLine("match server: a bad message closes the connection: " + e.Message); }
        lock (m_players) lock (this) Out(c);   // the players before the rooms, as the web server takes them; Handle and Out
                                               // read and pay the players under it
    }

    static void Send(Client c, JsonObject kMsg)
    {
        string strJson = kMsg.ToJsonString();
        byte[] kData = Encoding.UTF8.GetBytes(strJson.Length + ":" + strJson);
        try { lock (c) c.Tcp.GetStream().Write(kData, 0, kData.Length); }
        catch (Exception e) when (e is System.IO.IOException || e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
    }

    static JsonObject Msg(string api, JsonNode pRef)
    {
        JsonObject kMsg = new JsonObject { ["api"] = api };
        if (pRef != null) kMsg["ref"] = pRef;
        return kMsg;
    }

    static JsonNode Copy(JsonNode pNode) { return pNode == null ? new JsonObject() : JsonNode.Parse(pNode.ToJsonString()); }

    void Handle(Client c, JsonNode pMsg)
    {
        JsonNode pRef = pMsg["ref"];
        switch ((string)pMsg["api"])
        {
            case "ping": Send(c, Msg("res:ping", null)); break;
            case "match": Match(c, pRef); break;
            case "bc":
                if (c.Room == null) break;
                foreach (Client o in c.Room.Users)
                    if (o != c) Send(o, Msg("evt:bc", new JsonObject { ["userSrl"] = c.Srl, ["data"] = Copy(pRef) }));
                break;
            case "start":
                if (c.Room == null || c.Room.IsStarted) break;
                c.Share = Copy(pRef?["share"]);
                CheckStart(c.Room);
                break;
            case "sync":
                JsonNode pKept = c.IsPressKept ? c.Input : null;
                c.Input = Copy(pRef?["share"]);
                if ((bool?)pKept?["itemUse"] == true) c.Input["itemUse"] = true;
                if (((int?)c.Input["emoticonUse"] ?? 0) == 0 && ((int?)pKept?["emoticonUse"] ?? 0) != 0) c.Input["emoticonUse"] = (int)pKept["emoticonUse"];
                c.IsPressKept = (bool?)c.Input["itemUse"] == true || ((int?)c.Input["emoticonUse"] ?? 0) != 0;
                break;
            case "standby":
                c.IsStandby = true;
                if (c.Room != null) CheckStandby(c.Room);
                break;
            case "end":
                string strReward = NewId();
                c.IsEnded = true;
                Results[strReward] = new KeyValuePair<string, JsonNode>(c.Srl, Copy(pRef));
                Send(c, Msg("res:end", new JsonObject { ["data"] = new JsonObject { ["rewardSrl"] = strReward } }));
                break;
        }
    }

    static string NewId() { return Guid.NewGuid().ToString("N").Substring(0, 24); }

    // The joiner goes into the first room not started and not full (a new one if none), after its users.
    void Match(Client c, JsonNode pRef)
    {
        if (c.Room != null) return;
        Player pPlayer;
        m_players.ByTicket.TryGetValue((string)pRef?["ticket"] ?? "", out pPlayer);
        if (pPlayer == null)
        {
            Send(c, Msg("res:match", new JsonObject { ["fail"] = new JsonObject { ["type"] = WebServer.FailBadTicket, ["msg"] = "invalid ticket" } }));
            return;
        }
        Room pRoom = OpenRoom();
        if (pRoom == null) m_kRooms.Add(pRoom = new Room());
        c.Srl = pPlayer.Srl;
        c.Player = pPlayer;
        c.Brief = Copy(pRef["brief"]);
        c.Room = pRoom;
        pRoom.Users.Add(c);

        JsonArray kUsers = new JsonArray();
        foreach (Client o in pRoom.Users) kUsers.Add(new JsonObject { ["srl"] = o.Srl, ["brief"] = Copy(o.Brief) });
        Send(c, Msg("res:match", new JsonObject { ["data"] = new JsonObject { ["users"] = kUsers } }));
        foreach (Client o in pRoom.Users)
            if (o != c) Send(o, Msg("evt:match", new JsonObject { ["srl"] = c.Srl, ["brief"] = Copy(c.Brief) }));
    }

    // Every human has sent start, the master's share among them: the round starts with each one's share and its ready items
    // are paid for.
    void CheckStart(Room pRoom)
    {
        if (pRoom.IsStarted || pRoom.Users.Any(o => o.Share == null) || pRoom.Users[0].Share["master"] == null) return;
        pRoom.IsStarted = true;
        JsonObject kShares = new JsonObject();
        foreach (Client o in pRoom.Users)
        {
            kShares[o.Srl] = new JsonObject { ["share"] = Copy(o.Share) };
            foreach (JsonNode pId in o.Share["itemCsvIds"]?.AsArray() ?? new JsonArray())
                o.Player.Gold -= int.Parse(m_tables.Read("item").First(r => r["id"] == pId.ToString())["gold"]);
        }
        foreach (Client o in pRoom.Users) Send(o, Msg("evt:start", Copy(kShares)));
    }

    // Every human has sent standby: the syncs start.
    void CheckStandby(Room pRoom)
    {
        if (pRoom.IsStarted && pRoom.Sync == null && pRoom.Users.All(o => o.IsStandby))
            pRoom.Sync = new Timer(_ => { lock (this) SyncRoom(pRoom); }, null, SyncMs, SyncMs);
    }

    void SyncRoom(Room pRoom)
    {
        if (pRoom.IsOver) return;
        JsonObject kInputs = new JsonObject();
        foreach (Client o in pRoom.Users)
            if (o.Input != null) kInputs[o.Srl] = new JsonObject { ["ddt"] = SyncMs, ["share"] = Copy(o.Input) };
        foreach (Client o in pRoom.Users) Send(o, Msg("evt:sync", Copy(kInputs)));
        foreach (Client o in pRoom.Users) o.IsPressKept = false;
        // once no other human is left the client finishes the round as a single game, after this last sync
        if (pRoom.Users.All(o => o.IsEnded) || pRoom.IsLeft && pRoom.Users.Count < 2) Over(pRoom);
    }

    static void Over(Room pRoom)
    {
        pRoom.IsOver = true;
        pRoom.Sync?.Dispose();
    }

    void Out(Client c)
    {
        c.Tcp.Close();
        m_kClients.Remove(c);
        Room pRoom = c.Room;
        if (pRoom == null || !pRoom.Users.Remove(c)) return;
        foreach (Client o in pRoom.Users) Send(o, Msg("evt:out", new JsonObject { ["outUserSrl"] = c.Srl }));
        pRoom.IsLeft = pRoom.IsStarted;
        if (pRoom.Users.Count > 0)
        {
            CheckStart(pRoom);
            CheckStandby(pRoom);
        }
        else
        {
            Over(pRoom);
            m_kRooms.Remove(pRoom);
        }
    }
}
