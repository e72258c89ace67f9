// Stands in for the two web services the game talks to: the leaderboard API (Scoreoid's /v1/getPlayer,
// createPlayer, createScore, getPlayerData, setPlayerData) and the analytics collector (/collect).
// A small HTTP server on 127.0.0.1 that keeps players and hits in memory while it runs and logs each request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace WebServices
{
	/// <summary>A request as received: method, path and its fields (query and form merged).</summary>
	public sealed class RecordedRequest
	{
		public string Method { get; internal set; }
		public string Path { get; internal set; }
		public IReadOnlyDictionary<string, string> Fields { get; internal set; }
	}

	/// <summary>A copy of a leaderboard player as the server holds it.</summary>
	public sealed class LeaderboardPlayer
	{
		public string Username { get; internal set; }
		public int BestScore { get; internal set; }
		public IReadOnlyList<int> Scores { get; internal set; }
		/// <summary>Player data by dotted key, e.g. "skills.MachineGun" → "2".</summary>
		public IReadOnlyDictionary<string, string> Data { get; internal set; }
	}

	public sealed class WebServicesServer : IDisposable
	{
		// The player fields of the leaderboard's player object (numbers and strings).
		static readonly string[] IntFields = { "bonus", "gold", "money", "kills", "lives", "time_played", "current_time",
			"current_bonus", "current_kills", "current_gold", "current_unlocked_levels", "current_lives" };
		static readonly string[] StringFields = { "unique_id", "first_name", "last_name", "email", "achievements",
			"unlocked_levels", "unlocked_items", "inventory", "last_level", "current_level", "current_achievements",
			"current_unlocked_items", "xp", "energy", "boost", "latitude", "longtitude", "game_state" };

		class Player
		{
			public Dictionary<string, object> Fields = new Dictionary<string, object>();
			public List<int> Scores = new List<int>();
			public int BestScore;
			public string Created, Updated;
			public Dictionary<string, string> Data = new Dictionary<string, string>();
		}

		readonly HttpListener listener = new HttpListener();
		readonly TextWriter log;
		readonly object gate = new object();
		readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
		readonly List<RecordedRequest> requests = new List<RecordedRequest>();
		readonly List<IReadOnlyDictionary<string, string>> hits = new List<IReadOnlyDictionary<string, string>>();

		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

		WebServicesServer(int port, TextWriter log)
		{
			Port = port;
			this.log = log;
		}

		/// <summary>Starts listening on 127.0.0.1:port (port 0 picks a free port). Log lines go to log (stdout by default).</summary>
		public static WebServicesServer Start(int port, TextWriter log = null)
		{
			if (port == 0) {
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			var server = new WebServicesServer(port, TextWriter.Synchronized(log ?? Console.Out));
			server.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server.listener.Prefixes.Add("http://localhost:" + port + "/");
			server.listener.Start();
			Task.Run(server.Serve);
			return server;
		}

		public void Stop()
		{
			try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
		}

		public void Dispose()
		{
			Stop();
		}

		public IReadOnlyList<RecordedRequest> Requests { get { lock (gate) return requests.ToList(); } }

		/// <summary>Each analytics hit posted to /collect, as its fields.</summary>
		public IReadOnlyList<IReadOnlyDictionary<string, string>> AnalyticsHits { get { lock (gate) return hits.ToList(); } }

		public IReadOnlyList<LeaderboardPlayer> Players { get { lock (gate) return players.Keys.Select(Copy).ToList(); } }

		/// <summary>The player of that username, or null.</summary>
		public LeaderboardPlayer FindPlayer(string username)
		{
			lock (gate) return username != null && players.ContainsKey(username) ? Copy(username) : null;
		}

		LeaderboardPlayer Copy(string username)
		{
			Player p = players[username];
			return new LeaderboardPlayer { Username = username, BestScore = p.BestScore, Scores = p.Scores.ToList(),
				Data = new Dictionary<string, string>(p.Data) };
		}

		async Task Serve()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = await listener.GetContextAsync();
				} catch (Exception) {
					return;
				}
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			int status = 200;
			string body = "";
			string path = context.Request.Url.AbsolutePath;
			Dictionary<string, string> fields = ReadFields(context.Request);
			try {
				lock (gate) {
					requests.Add(new RecordedRequest { Method = context.Request.HttpMethod, Path = path, Fields = fields });
					if (path == "/collect") {
						// The hit gets an empty 200 reply, unlike the Google Analytics Measurement
						// Protocol collector, which answers with a small GIF image.
						hits.Add(fields);
					} else if (path.StartsWith("/v1/")) {
						body = Leaderboard(path.Substring(4), fields);
						if (body == null)
							status = 404;
					} else {
						status = 404;
					}
				}
			} catch (Exception e) {
				status = 500;
				body = e.Message;
			}
			if (status == 404)
				body = "Not found";
			string shown = body.Length > 200 ? body.Substring(0, 200) + "..." : body;
			log.WriteLine(context.Request.HttpMethod + " " + path + " " +
				string.Join(" ", fields.Select(f => f.Key + "=" + f.Value)) + " -> " + status + " " + shown);
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			try {
				context.Response.StatusCode = status;
				context.Response.ContentType = status == 200 && body.Length > 0 ? "application/json" : "text/plain";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			} catch (Exception) {
			}
		}

		// The leaderboard calls, with the caller's lock held. Null for an unknown call.
		string Leaderboard(string call, Dictionary<string, string> fields)
		{
			// Only username, score, key, value and the player fields are read. The api_key,
			// game_id and response parameters that Scoreoid requires are neither checked nor
			// honoured, so replies are always JSON.
			string username;
			fields.TryGetValue("username", out username);
			Player player = username != null && players.ContainsKey(username) ? players[username] : null;
			string now = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
			switch (call) {
			case "createPlayer":
				if (string.IsNullOrEmpty(username))
					return Error("Username is required");
				if (player != null)
					return Error("Player already exists");
				player = new Player { Created = now, Updated = now };
				foreach (string f in IntFields) {
					int n;
					player.Fields[f] = fields.ContainsKey(f) && int.TryParse(fields[f], out n) ? n : 0;
				}
				foreach (string f in StringFields)
					player.Fields[f] = fields.ContainsKey(f) ? fields[f] : "";
				players[username] = player;
				return Success("The player has been created");
			case "getPlayer":
			case "createScore":
			case "getPlayerData":
			case "setPlayerData":
				if (player == null)
					return Error("Player not found");
				break;
			default:
				return null;
			}
			string key, value;
			fields.TryGetValue("key", out key);
			switch (call) {
			case "getPlayer":
				var obj = new Dictionary<string, object> { { "username", username }, { "best_score", player.BestScore },
					{ "rank", 1 + players.Values.Count(p => p.BestScore > player.BestScore) } };
				foreach (var f in player.Fields)
					obj[f.Key] = f.Value;
				obj["created"] = player.Created;
				obj["updated"] = player.Updated;
				return JsonSerializer.Serialize(new[] { new Dictionary<string, object> { { "Player", obj } } });
			case "createScore":
				int score;
				if (!fields.ContainsKey("score") || !int.TryParse(fields["score"], out score))
					return Error("Score is required");
				player.Scores.Add(score);
				player.BestScore = Math.Max(player.BestScore, score);
				player.Updated = now;
				return Success("The score has been saved");
			case "getPlayerData":
				if (string.IsNullOrEmpty(key))
					return Error("Key is required");
				return JsonSerializer.Serialize(new Dictionary<string, object> { { key, DataAt(player, key) } });
			default: // setPlayerData
				if (string.IsNullOrEmpty(key) || !fields.TryGetValue("value", out value))
					return Error("Key and value are required");
				foreach (string k in player.Data.Keys.Where(k => k.StartsWith(key + ".") || key.StartsWith(k + ".")).ToList())
					player.Data.Remove(k);
				player.Data[key] = value;
				player.Updated = now;
				return Success("The player data has been saved");
			}
		}

		// The value under a dotted key: a string, an object built from the keys below it, or null.
		static object DataAt(Player player, string key)
		{
			if (player.Data.ContainsKey(key))
				return player.Data[key];
			var below = player.Data.Where(d => d.Key.StartsWith(key + ".")).ToList();
			if (below.Count == 0)
				return null;
			var tree = new Dictionary<string, object>();
			foreach (string child in below.Select(d => d.Key.Substring(key.Length + 1).Split('.')[0]).Distinct())
				tree[child] = DataAt(player, key + "." + child);
			return tree;
		}

		static string Error(string message)
		{
			return JsonSerializer.Serialize(new Dictionary<string, string> { { "error", message } });
		}

		static string Success(string message)
		{
			return JsonSerializer.Serialize(new Dictionary<string, string> { { "success", message } });
		}

		// Query fields and the body's form fields (url-encoded, as WWWForm sends them).
		static Dictionary<string, string> ReadFields(HttpListenerRequest request)
		{
			var fields = new Dictionary<string, string>();
			ParseUrlEncoded(request.Url.Query.TrimStart('?'), fields);
			if (request.HasEntityBody)
				using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
					ParseUrlEncoded(reader.ReadToEnd(), fields);
			return fields;
		}

		static void ParseUrlEncoded(string text, Dictionary<string, string> fields)
		{
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				string name = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? "" : pair.Substring(eq + 1);
				fields[WebUtility.UrlDecode(name)] = WebUtility.UrlDecode(value);
			}
		}
	}
}
