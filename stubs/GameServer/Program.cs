// Stand-in for the game's web server: it is not the real service. It answers the game's redeem, account transfer
// and leaderboard requests from memory (redeem codes from codes.json), on the address given by --urls, e.g.
//   dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5080
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace GameServer
{
    public static class Program
    {
        private sealed class Code
        {
            public string type;
            public string items;
        }

        private sealed class Transfer
        {
            public string content;
            public string md5;
            public int version;
            public string device_info;
            public string user_info;
        }

        private sealed class Line
        {
            public string PlayerName;
            public int Score;
            public string Extra;
        }

        private static readonly object Gate = new object();
        private static Dictionary<string, Code> _codes;
        private static readonly HashSet<string> UsedCodes = new HashSet<string>();
        private static readonly HashSet<string> UsedTypes = new HashSet<string>();
        private static readonly Dictionary<string, Transfer> Transfers = new Dictionary<string, Transfer>();
        private static readonly Dictionary<string, List<Line>> Boards = new Dictionary<string, List<Line>>();
        private static DateTime _today = DateTime.Today;
        private static readonly Random Random = new Random();

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>Builds the server on the addresses of --urls (tests start it on a free port).</summary>
        public static WebApplication Build(string[] args)
        {
            var app = WebApplication.CreateBuilder(args).Build();
            _codes = JsonConvert.DeserializeObject<Dictionary<string, Code>>(
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "codes.json")));
            app.MapGet("/code/exchange.php", (Func<HttpContext, Task>)Redeem);
            app.MapPost("/transfer/upload", (Func<HttpContext, Task>)Upload);
            app.MapPost("/transfer/download", (Func<HttpContext, Task>)Download);
            app.MapGet("/leaderboard/{board}", (Func<HttpContext, Task>)Page);
            app.MapGet("/leaderboard/{board}/player", (Func<HttpContext, Task>)Player);
            app.MapPost("/leaderboard/rename", (Func<HttpContext, Task>)Rename);
            app.MapPost("/leaderboard/{board}", (Func<HttpContext, Task>)Submit);
            return app;
        }

        private static Task Reply(HttpContext http, object body)
        {
            http.Response.ContentType = "application/json";
            return http.Response.WriteAsync(JsonConvert.SerializeObject(body));
        }

        /// <summary>0 granted, 100 no such code, 101 this player used it, 102 this player used a code of its type.</summary>
        private static Task Redeem(HttpContext http)
        {
            var uid = (string)http.Request.Query["uid"];
            var name = ((string)http.Request.Query["code"] ?? "").Trim().ToUpperInvariant();
            lock (Gate)
            {
                Code code;
                if (!_codes.TryGetValue(name, out code)) return Reply(http, new { code = 100, items = "" });
                if (UsedCodes.Contains(uid + "|" + name)) return Reply(http, new { code = 101, items = "" });
                if (UsedTypes.Contains(uid + "|" + code.type)) return Reply(http, new { code = 102, items = "" });
                UsedCodes.Add(uid + "|" + name);
                UsedTypes.Add(uid + "|" + code.type);
                return Reply(http, new { code = 0, items = code.items });
            }
        }

        private static async Task Upload(HttpContext http)
        {
            var form = await http.Request.ReadFormAsync();
            var transfer = new Transfer
            {
                content = form["content"],
                md5 = form["md5"],
                version = int.Parse(form["version"]),
                device_info = form["device_info"],
                user_info = form["user_info"]
            };
            string transferCode;
            lock (Gate)
            {
                do
                {
                    transferCode = Random.Next(10000000, 99999999).ToString();
                } while (Transfers.ContainsKey(transferCode));
                Transfers[transferCode] = transfer;
            }
            await Reply(http, new { code = 0, transfer_code = transferCode });
        }

        private static async Task Download(HttpContext http)
        {
            var form = await http.Request.ReadFormAsync();
            Transfer t;
            lock (Gate)
            {
                Transfers.TryGetValue((string)form["transfer_code"] ?? "", out t);
            }
            if (t == null)
            {
                await Reply(http, new { code = 1 });
                return;
            }
            await Reply(http, new { code = 0, t.content, t.md5, t.version, t.device_info, t.user_info });
        }

        private static List<Line> Board(string name)
        {
            if (DateTime.Today != _today)
            {
                _today = DateTime.Today;
                foreach (var key in Boards.Keys.Where(k => k.EndsWith("Today")).ToList()) Boards[key].Clear();
            }
            List<Line> lines;
            if (!Boards.TryGetValue(name, out lines))
            {
                lines = new List<Line>();
                Boards[name] = lines;
            }
            return lines;
        }

        private static object Entry(Line line, int rank)
        {
            return new { rank, score = line.Score, playerName = line.PlayerName, extra = JsonConvert.DeserializeObject(line.Extra ?? "null") };
        }

        private static Task Page(HttpContext http)
        {
            var start = int.Parse((string)http.Request.Query["start"] ?? "0");
            var count = int.Parse((string)http.Request.Query["count"] ?? "10");
            lock (Gate)
            {
                var lines = Board((string)http.Request.RouteValues["board"]);
                var page = lines.Skip(start).Take(count).Select((l, i) => Entry(l, start + i + 1)).ToList();
                return Reply(http, new { code = 0, start, scores = page });
            }
        }

        private static Task Player(HttpContext http)
        {
            var name = (string)http.Request.Query["name"];
            lock (Gate)
            {
                var lines = Board((string)http.Request.RouteValues["board"]);
                var index = lines.FindIndex(l => l.PlayerName == name);
                var scores = index < 0 ? new List<object>() : new List<object> { Entry(lines[index], index + 1) };
                return Reply(http, new { code = 0, start = 0, scores });
            }
        }

        /// <summary>Keeps the player's best on the board and today's best on its Today board.</summary>
        private static async Task Submit(HttpContext http)
        {
            var form = await http.Request.ReadFormAsync();
            var board = (string)http.Request.RouteValues["board"];
            var line = new Line { PlayerName = form["playerName"], Score = int.Parse(form["score"]), Extra = form["extra"] };
            lock (Gate)
            {
                foreach (var name in new[] { board, board + "Today" })
                {
                    var lines = Board(name);
                    var old = lines.FirstOrDefault(l => l.PlayerName == line.PlayerName);
                    if (old != null && old.Score >= line.Score) continue;
                    if (old != null) lines.Remove(old);
                    lines.Add(new Line { PlayerName = line.PlayerName, Score = line.Score, Extra = line.Extra });
                    lines.Sort((a, b) => b.Score.CompareTo(a.Score));
                }
            }
            await Reply(http, new { code = 0 });
        }

        private static async Task Rename(HttpContext http)
        {
            var form = await http.Request.ReadFormAsync();
            lock (Gate)
            {
                foreach (var line in Boards.Values.SelectMany(l => l).Where(l => l.PlayerName == form["oldName"]))
                {
                    line.PlayerName = form["newName"];
                }
            }
            await Reply(http, new { code = 0 });
        }
    }
}
