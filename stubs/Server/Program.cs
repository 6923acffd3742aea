// Stand-in for the game's servers: the web server (WebServer.cs) and the match server (MatchServer.cs).
// All state is in memory; it listens on 127.0.0.1 only. Tables are read from src/Resources/Csv.
//   dotnet run --project stubs/Server [-- <webPort> [<csvDir>]]
using System;
using System.Collections.Generic;
using System.IO;
using StandIn;

public class StandInServer
{
    public const int DefaultWebPort = 5080;

    public int WebPort, MatchPort;
    public readonly Players Players = new Players();
    public readonly Tables Tables;
    WebServer m_web;
    internal MatchServer m_match;
    readonly HashSet<string> m_kPaidReceipts = new HashSet<string>();

    StandInServer(string csvDir) { Tables = new Tables(csvDir ?? Tables.FindCsvDir()); }

    // port 0 = a free port; WebPort and MatchPort hold the real ones afterwards.
    public static StandInServer Start(int webPort = 0, string csvDir = null, int matchPort = 0)
    {
        StandInServer s = new StandInServer(csvDir);
        s.m_web = new WebServer(s);
        s.WebPort = s.m_web.Start(webPort);
        s.m_match = new MatchServer(s.Players, s.Tables);
        s.MatchPort = s.m_match.Start(matchPort);
        return s;
    }

    public void Stop() { m_web.Stop(); m_match.Stop(); }

    // A store receipt (its originalJson) paid: only a test's own call marks one; a cash purchase spends it.
    public void MarkPaid(string strReceipt) { lock (Players) m_kPaidReceipts.Add(strReceipt); }

    internal bool SpendReceipt(string strReceipt) { lock (Players) return m_kPaidReceipts.Remove(strReceipt); }

    public void WaitForShutdown() { m_web.WaitForShutdown(); }
}

namespace StandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : StandInServer.DefaultWebPort;
            StandInServer server = StandInServer.Start(port, args.Length > 1 ? args[1] : null);
            Console.WriteLine("tables: " + (server.Tables.Dir ?? "(not found)"));
            Console.WriteLine("web port: " + server.WebPort + "  (http_proxy=http://127.0.0.1:" + server.WebPort + ")");
            Console.WriteLine("match port: " + server.MatchPort + "  (room/join gives it)");
            server.WaitForShutdown();
        }
    }

    // One player of the game, as the real server kept it.
    public class Player
    {
        public string Srl, Name, ChannelRefId, Ticket;
        public int ChannelType, IsNaming;
        public int Gold, Gem, RankPoint, BestRankPoint, RepeatVictoryCnt, BestRepeatVictoryCnt, KillCnt;
        public int CharacterGachaCnt, TimeRewardTime, TimeRewardCnt, AdRewardTime, WinCnt, LoseCnt;
        public Dictionary<int, int> Characters = new Dictionary<int, int>();  // characterCsvId -> cnt
        public int MountCharacterCsvId;
        public List<OwnedItem> Equips = new List<OwnedItem>();
        public Dictionary<int, string> MountEquips = new Dictionary<int, string>();  // slot -> equip uid
        public List<OwnedItem> Pets = new List<OwnedItem>();
        public string MountPetId = "";
        public List<int> Emoticons = new List<int>();
    }

    // An equipment or a pet a player owns.
    public class OwnedItem
    {
        public string Id;
        public int CsvId, Level;
    }

    // The players, by channel id and by ticket. Lock on this object around every use.
    public class Players
    {
        public readonly Dictionary<string, Player> ByChannel = new Dictionary<string, Player>();
        public readonly Dictionary<string, Player> ByTicket = new Dictionary<string, Player>();
        int m_iNextId;

        // A 24-hex id in the style of the real server's ids (srl, _id).
        public string NewId() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString("x8") + (++m_iNextId).ToString("x16"); }

        public Player FindByName(string name)
        {
            foreach (Player p in ByChannel.Values)
                if (p.Name == name) return p;
            return null;
        }

        public void Add(Player p) { ByChannel[p.ChannelRefId] = p; }

        public void NewTicket(Player p)
        {
            if (p.Ticket != null) ByTicket.Remove(p.Ticket);
            p.Ticket = Guid.NewGuid().ToString("N");
            ByTicket[p.Ticket] = p;
        }
    }

    // The game's tables (src/Resources/Csv/<name>.csv or .txt): header row, ';' separated, LF lines.
    public class Tables
    {
        public readonly string Dir;
        readonly Dictionary<string, List<Dictionary<string, string>>> m_kCache = new Dictionary<string, List<Dictionary<string, string>>>();

        public Tables(string dir) { Dir = dir; }

        public static string FindCsvDir()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string path = Path.Combine(d.FullName, "src", "Resources", "Csv");
                if (Directory.Exists(path)) return path;
            }
            string beside = Path.Combine(AppContext.BaseDirectory, "Resources", "Csv");
            return Directory.Exists(beside) ? beside : null;
        }

        // The rows of a table as column name -> value; rows whose first field is empty are skipped; no file = no rows.
        public List<Dictionary<string, string>> Read(string name)
        {
            lock (m_kCache)
            {
                if (m_kCache.TryGetValue(name, out List<Dictionary<string, string>> cached)) return cached;
                List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
                string file = Dir == null ? null : Path.Combine(Dir, name + ".csv");
                if (file != null && !File.Exists(file)) file = Path.Combine(Dir, name + ".txt");
                if (file == null || !File.Exists(file)) return rows;  // not cached: the file may come later
                string[] lines = File.ReadAllText(file).Replace("\r", "").Split('\n');
                string[] header = lines[0].Split(';');
                for (int i = 1; i < lines.Length; i++)
                {
                    string[] fields = lines[i].Split(';');
                    if (fields[0] == "") continue;
                    Dictionary<string, string> row = new Dictionary<string, string>();
                    for (int c = 0; c < header.Length && c < fields.Length; c++) row[header[c]] = fields[c];
                    rows.Add(row);
                }
                m_kCache[name] = rows;
                return rows;
            }
        }
    }
}
