// Stand-in for the game's server and patch server: answers every URL that Constants.URLs, Notice and BriterenPatchManager
// build, in the format each caller parses, and stores what is posted. It listens on 127.0.0.1 only, at the port and path
// of CRAZYTOWER_SERVER_URL (default http://127.0.0.1:5080/); its data folder is CRAZYTOWER_SERVER_DATA (default
// ./ServerData), seeded at start with the files of the shipped ServerData that it lacks. In the data folder:
//   users.json        ctid -> tower info {fcode, ctname, floor, fb, fbname, tw, twname}, read from each uploaded save
//                     (MiscellEntity, FloorEntity count) and from account/change
//   friends.json      ctid -> {friend ctid: type};  requests.json  [{from_ctid, to_ctid, type}]
//   saves/<ctid>.zip  the last uploaded save: sent by friend/visit, account/change (take over) and account/renew
//   renew.json        tower code -> target tower code whose save it may take (set by the operator, used up once taken)
//   gift/ and assist/ all.json (everyone) + <ctid>.json: arrays;  jewelbox/<ctid>.json  [{_id, gift_type, message, point}]
//   gift/done/<ctid>.json  the gift ids already listed to a tower: listed again with "done": true
//   min_version.txt   optional: older app versions get {"status":"version"} from friend/visit and account/change
//   analytics/<tower code>.jsonl, visits.log   what was posted / visited
//   purchase/inquiry  the purchase server's inquiry: the shop is open;  tower/info  a tower's summary (a new tower gets its ctid and code)
//   notice/<file>     Notice's info file;  patch/<platform>/version_info.txt and bundles (<name>.csv: a zip, or a folder sent zipped)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

static class Program
{
	const int MaxFriends = 50;
	static string root;
	static readonly object gate = new object();

	class Call
	{
		public IQueryCollection Query;
		public IFormCollection Form;

		public string this[string key]
		{
			get { return Query.ContainsKey(key) ? Query[key].ToString() : Form != null && Form.ContainsKey(key) ? Form[key].ToString() : ""; }
		}
	}

	static readonly Dictionary<string, Func<Call, object>> routes = new Dictionary<string, Func<Call, object>>
	{
		{ "analytic/post", Analytic },
		{ "save/upload", Upload },
		{ "account/change", AccountChange },
		{ "account/renew", AccountRenew },
		{ "gift/all", GiftAll },
		{ "avatar/assist", c => Lists("assist", c["ctid"]) },
		{ "jewelbox/get", JewelGet },
		{ "jewelbox/commit", JewelCommit },
		{ "friend/list", FriendList },
		{ "friend/request", FriendRequest },
		{ "friend/sns_request", SnsRequest },
		{ "friend/request_check", RequestCheck },
		{ "friend/accept", Accept },
		{ "friend/delete", Delete },
		{ "friend/visit", Visit },
		{ "purchase/inquiry", c => Status("ok") },
		{ "tower/info", TowerInfo },
	};

	static void Main(string[] args)
	{
		string url = Environment.GetEnvironmentVariable("CRAZYTOWER_SERVER_URL");
		Uri baseUri = new Uri(string.IsNullOrEmpty(url) ? "http://127.0.0.1:5080/" : url.EndsWith("/") ? url : url + "/");
		root = Path.GetFullPath(Environment.GetEnvironmentVariable("CRAZYTOWER_SERVER_DATA") ?? "ServerData");
		string seed = Path.Combine(AppContext.BaseDirectory, "ServerData");
		if (Directory.Exists(seed))
		{
			foreach (string file in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(root, Path.GetRelativePath(seed, file));
				if (!File.Exists(target))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					File.Copy(file, target);
				}
			}
		}
		Directory.CreateDirectory(root);

		WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
		builder.Logging.ClearProviders();
		builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, baseUri.Port));
		WebApplication app = builder.Build();
		app.Run(async context =>
		{
			HttpRequest request = context.Request;
			string path = request.Path.Value ?? "";
			Call call = new Call { Query = request.Query, Form = request.HasFormContentType ? await request.ReadFormAsync() : null };
			object reply = null;
			if (path.StartsWith(baseUri.AbsolutePath, StringComparison.OrdinalIgnoreCase))
			{
				path = path.Substring(baseUri.AbsolutePath.Length);
				lock (gate)
				{
					reply = routes.TryGetValue(path, out Func<Call, object> handler) ? handler(call)
						: path.StartsWith("notice/") || path.StartsWith("patch/") ? Static(path) : null;
				}
			}
			byte[] body = reply as byte[] ?? (reply == null ? Encoding.UTF8.GetBytes("not found") : Encoding.UTF8.GetBytes(reply.ToString()));
			context.Response.StatusCode = reply == null ? 404 : 200;
			context.Response.ContentType = reply is string ? "text/plain; charset=utf-8" : "application/octet-stream";
			Console.WriteLine(request.Method + " " + path + request.QueryString + " -> " + context.Response.StatusCode + ", " + body.Length + " bytes");
			await context.Response.Body.WriteAsync(body);
		});
		app.Start();
		Console.WriteLine("GameServer on http://127.0.0.1:" + baseUri.Port + baseUri.AbsolutePath + ", data " + root);
		app.WaitForShutdown();
	}

	// Ids and codes name files: only letters, digits, '-' and '_' pass.
	static string Safe(string id)
	{
		return id != null && Regex.IsMatch(id, "^[A-Za-z0-9_-]+$") ? id : null;
	}

	static string Status(string status, string info = null)
	{
		JsonObject o = new JsonObject { ["status"] = status };
		if (info != null)
		{
			o["info"] = info;
		}
		return o.ToJsonString();
	}

	static JsonNode Load(string name)
	{
		string file = Path.Combine(root, name);
		return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) : null;
	}

	static JsonObject Obj(string name)
	{
		return Load(name) as JsonObject ?? new JsonObject();
	}

	static JsonArray Arr(string name)
	{
		return Load(name) as JsonArray ?? new JsonArray();
	}

	static void Store(string name, JsonNode node)
	{
		string file = Path.Combine(root, name);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		// Written aside, then moved in place: a reader of the data folder never sees a half-written file.
		File.WriteAllText(file + ".new", node.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
		File.Move(file + ".new", file, true);
	}

	static string Text(JsonNode node, string key)
	{
		return node?[key]?.ToString() ?? "";
	}

	static JsonObject User(JsonObject users, string ctid)
	{
		if (users[ctid] is not JsonObject u)
		{
			users[ctid] = u = new JsonObject { ["fcode"] = "", ["ctname"] = "", ["floor"] = 0, ["fb"] = "", ["fbname"] = "", ["tw"] = "", ["twname"] = "" };
		}
		return u;
	}

	static string OwnerOf(JsonObject users, string key, string value)
	{
		return users.Where(u => value != "" && string.Equals(Text(u.Value, key), value, StringComparison.OrdinalIgnoreCase)).Select(u => u.Key).FirstOrDefault();
	}

	// A tower as the friend lists read it. The first property comes first because UIFriendTowerMenuController skips it.
	static JsonObject Tower(JsonObject users, string ctid, int no)
	{
		JsonObject t = new JsonObject { ["no"] = no, ["ctid"] = ctid };
		foreach (string key in new[] { "fcode", "ctname", "fb", "fbname", "tw", "twname" })
		{
			t[key] = Text(users[ctid], key);
		}
		t["floor"] = int.TryParse(Text(users[ctid], "floor"), out int floor) ? floor : 0;
		return t;
	}

	static byte[] SaveOf(string ctid)
	{
		string file = Path.Combine(root, "saves", Safe(ctid) + ".zip");
		return Safe(ctid) != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
	}

	static bool TooOld(string version)
	{
		string file = Path.Combine(root, "min_version.txt");
		return File.Exists(file) && Version.TryParse(File.ReadAllText(file).Trim(), out Version min) && (!Version.TryParse(version, out Version v) || v < min);
	}

	static object Static(string path)
	{
		string file = Path.GetFullPath(Path.Combine(root, path));
		if (!file.StartsWith(root + Path.DirectorySeparatorChar))
		{
			return null;
		}
		if (File.Exists(file))
		{
			return File.ReadAllBytes(file);
		}
		if (!Directory.Exists(file))
		{
			return null;
		}
		MemoryStream zip = new MemoryStream();
		ZipFile.CreateFromDirectory(file, zip);
		return zip.ToArray();
	}

	static object Analytic(Call c)
	{
		string code = "unknown";
		try
		{
			code = Safe(Text(JsonNode.Parse(c["history"]), "tower_cd")) ?? code;
		}
		catch (JsonException)
		{
		}
		Directory.CreateDirectory(Path.Combine(root, "analytics"));
		File.AppendAllText(Path.Combine(root, "analytics", code + ".jsonl"), c["history"].Replace("\n", " ") + "\n");
		return Status("ok");
	}

	// A new tower (no ctid yet) is given its ctid and tower code; the summary is kept in users.json.
	static object TowerInfo(Call c)
	{
		JsonObject users = Obj("users.json");
		string ctid = Safe(c["ctid"]) ?? Guid.NewGuid().ToString("N");
		JsonObject u = User(users, ctid);
		if (Text(u, "fcode") == "")
		{
			u["fcode"] = (users.Count + 100000).ToString();
		}
		u["ctname"] = c["name"];
		u["floor"] = int.TryParse(c["floor"], out int floor) ? floor : 0;
		u["fb"] = c["fbid"];
		u["tw"] = c["twid"];
		Store("users.json", users);
		return new JsonObject { ["ctid"] = ctid, ["fcode"] = Text(u, "fcode") }.ToJsonString();
	}

	static object Upload(Call c)
	{
		string ctid = Safe(c["ctid"]);
		IFormFile data = c.Form?.Files["data"];
		if (ctid == null || data == null)
		{
			return null;
		}
		MemoryStream bytes = new MemoryStream();
		data.CopyTo(bytes);
		Directory.CreateDirectory(Path.Combine(root, "saves"));
		File.WriteAllBytes(Path.Combine(root, "saves", ctid + ".zip"), bytes.ToArray());
		JsonObject users = Obj("users.json");
		JsonObject u = User(users, ctid);
		try
		{
			using (ZipArchive zip = new ZipArchive(new MemoryStream(bytes.ToArray())))
			{
				JsonArray misc = Rows(zip, "GameTables.MiscellEntity.GameTables.esqo");
				JsonArray floors = Rows(zip, "GameTables.FloorEntity.GameTables.esqo");
				foreach ((string from, string to) in new[] { ("user_name", "ctname"), ("tower_code", "fcode"), ("facebook_id", "fb"), ("facebook_name", "fbname"), ("twitter_id", "tw"), ("twitter_name", "twname") })
				{
					if (misc != null && misc.Count > 0 && Text(misc[0], from) != "")
					{
						u[to] = Text(misc[0], from);
					}
				}
				if (floors != null)
				{
					u["floor"] = floors.Count;
				}
			}
		}
		catch (Exception e) when (e is InvalidDataException || e is JsonException)
		{
			Console.WriteLine("save of " + ctid + " kept, its tower info unread: " + e.Message);
		}
		Store("users.json", users);
		return Status("ok");
	}

	static JsonArray Rows(ZipArchive zip, string entry)
	{
		ZipArchiveEntry e = zip.GetEntry(entry);
		if (e == null)
		{
			return null;
		}
		using (Stream s = e.Open())
		{
			return JsonNode.Parse(s)?["rows"] as JsonArray;
		}
	}

	// agree=no links the SNS id to this account; agree=yes sends the save of the account that holds the id (a take-over).
	static object AccountChange(Call c)
	{
		string ctid = Safe(c["ctid"]);
		string key = c["fbid"] != "" ? "fb" : "tw";
		string id = c["fbid"] != "" ? c["fbid"] : c["twid"];
		if (ctid == null || id == "")
		{
			return null;
		}
		JsonObject users = Obj("users.json");
		if (c["agree"] == "yes")
		{
			if (TooOld(c["version"]))
			{
				return Status("version");
			}
			string owner = users.Where(u => u.Key != ctid && Text(u.Value, key) == id && SaveOf(u.Key) != null).Select(u => u.Key).FirstOrDefault();
			return owner == null ? Status("error", "No account") : SaveOf(owner);
		}
		foreach (KeyValuePair<string, JsonNode> u in users.Where(u => Text(u.Value, key) == id).ToList())
		{
			u.Value[key] = "";
		}
		User(users, ctid)[key] = id;
		Store("users.json", users);
		return Status("ok");
	}

	static object AccountRenew(Call c)
	{
		JsonObject renew = Obj("renew.json");
		string fcode = c["fcode"];
		string target = Text(renew, fcode);
		if (target == "")
		{
			return Status("none");
		}
		if (c["target_fcode"] == "")
		{
			return new JsonObject { ["now_fcode"] = fcode, ["target_fcode"] = target }.ToJsonString();
		}
		byte[] save = c["target_fcode"] == target ? SaveOf(OwnerOf(Obj("users.json"), "fcode", target)) : null;
		if (save == null)
		{
			return Status("error");
		}
		renew.Remove(fcode);
		Store("renew.json", renew);
		return save;
	}

	static object Lists(string folder, string ctid)
	{
		JsonArray all = Arr(Path.Combine(folder, "all.json"));
		if (Safe(ctid) != null)
		{
			foreach (JsonNode n in Arr(Path.Combine(folder, ctid + ".json")))
			{
				all.Add(n?.DeepClone());
			}
		}
		return all.ToJsonString();
	}

	// A gift is delivered once: a tower's later lists show it done (the game then looks in its own record of opened gifts).
	static object GiftAll(Call c)
	{
		JsonArray gifts = JsonNode.Parse(Lists("gift", c["ctid"]).ToString()).AsArray();
		if (Safe(c["ctid"]) == null)
		{
			return gifts.ToJsonString();
		}
		string name = Path.Combine("gift", "done", c["ctid"] + ".json");
		JsonArray done = Arr(name);
		foreach (JsonNode gift in gifts)
		{
			string id = Text(gift, "giftid");
			if (done.Any(d => d?.ToString() == id))
			{
				gift["done"] = true;
			}
			else
			{
				done.Add(id);
			}
		}
		Store(name, done);
		return gifts.ToJsonString();
	}

	static object JewelGet(Call c)
	{
		if (Safe(c["ctid"]) == null)
		{
			return null;
		}
		JsonNode box = Arr(Path.Combine("jewelbox", c["ctid"] + ".json")).FirstOrDefault(j => Text(j, "done") != "true");
		return box == null ? "null" : box.ToJsonString();
	}

	// A box stays on file, marked done, so that committing it again still succeeds.
	static object JewelCommit(Call c)
	{
		if (Safe(c["ctid"]) == null)
		{
			return null;
		}
		string name = Path.Combine("jewelbox", c["ctid"] + ".json");
		JsonArray boxes = Arr(name);
		JsonNode box = boxes.FirstOrDefault(j => Text(j, "_id") == c["dbid"]);
		if (box == null)
		{
			return Status("error");
		}
		box["done"] = true;
		Store(name, boxes);
		return Status("success");
	}

	static JsonObject FriendsOf(JsonObject friends, string ctid)
	{
		if (friends[ctid] is not JsonObject f)
		{
			friends[ctid] = f = new JsonObject();
		}
		return f;
	}

	static object FriendList(Call c)
	{
		JsonObject users = Obj("users.json");
		JsonObject mine = FriendsOf(Obj("friends.json"), c["ctid"]);
		return new JsonArray(mine.Select((f, i) => { JsonObject t = Tower(users, f.Key, i); t["ftype"] = f.Value.ToString(); return (JsonNode)t; }).ToArray()).ToJsonString();
	}

	static object FriendRequest(Call c)
	{
		string ctid = c["ctid"];
		JsonObject users = Obj("users.json");
		JsonObject friends = Obj("friends.json");
		JsonArray requests = Arr("requests.json");
		string target = OwnerOf(users, "fcode", c["fcode"]);
		if (target == null || target == ctid || ctid == "")
		{
			return Status("error", "User ID error");
		}
		if (FriendsOf(friends, ctid).ContainsKey(target))
		{
			return Status("error", "Friend already");
		}
		if (requests.Any(r => Text(r, "from_ctid") == ctid && Text(r, "to_ctid") == target))
		{
			return Status("error", "Duplicate request");
		}
		if (FriendsOf(friends, ctid).Count >= MaxFriends)
		{
			return Status("error", "MAX friends");
		}
		if (FriendsOf(friends, target).Count >= MaxFriends)
		{
			return Status("error", "Request user MAX friends");
		}
		requests.Add(new JsonObject { ["from_ctid"] = ctid, ["to_ctid"] = target, ["type"] = c["type"] });
		Store("requests.json", requests);
		return Status("ok");
	}

	static object SnsRequest(Call c)
	{
		JsonNode f;
		try
		{
			f = JsonNode.Parse(c["f"]);
		}
		catch (JsonException)
		{
			return Status("error");
		}
		string key = Text(f, "snstype") == "Facebook" ? "fb" : "tw";
		HashSet<string> ids = new HashSet<string>((f?["idlist"] as JsonArray ?? new JsonArray()).Select(n => n?.ToString()));
		JsonObject users = Obj("users.json");
		List<string> found = users.Where(u => u.Key != Text(f, "ctid") && ids.Contains(Text(u.Value, key))).Select(u => u.Key).ToList();
		return new JsonArray(found.Select((ctid, i) => (JsonNode)Tower(users, ctid, i)).ToArray()).ToJsonString();
	}

	static object RequestCheck(Call c)
	{
		JsonObject users = Obj("users.json");
		IEnumerable<JsonNode> mine = Arr("requests.json").Where(r => Text(r, "to_ctid") == c["ctid"]);
		return new JsonArray(mine.Select(r => (JsonNode)new JsonObject
		{
			["from_ctid"] = Text(r, "from_ctid"),
			["to_ctid"] = Text(r, "to_ctid"),
			["type"] = Text(r, "type"),
			["ctname"] = Text(users[Text(r, "from_ctid")], "ctname"),
			["floor"] = Tower(users, Text(r, "from_ctid"), 0)["floor"].DeepClone(),
		}).ToArray()).ToJsonString();
	}

	static object Accept(Call c)
	{
		string me = c["ctid"];
		string from = c["from_ctid"];
		JsonObject friends = Obj("friends.json");
		JsonArray requests = Arr("requests.json");
		JsonNode request = requests.FirstOrDefault(r => Text(r, "from_ctid") == from && Text(r, "to_ctid") == me);
		if (request == null)
		{
			return Status("error", "No request");
		}
		if (c["ans"] == "agree")
		{
			if (FriendsOf(friends, me).Count >= MaxFriends || FriendsOf(friends, from).Count >= MaxFriends)
			{
				return Status("error", "MAX friends");
			}
			FriendsOf(friends, me)[from] = Text(request, "type");
			FriendsOf(friends, from)[me] = Text(request, "type");
			Store("friends.json", friends);
		}
		foreach (JsonNode r in requests.Where(r => (Text(r, "from_ctid") == from && Text(r, "to_ctid") == me) || (c["ans"] == "agree" && Text(r, "from_ctid") == me && Text(r, "to_ctid") == from)).ToList())
		{
			requests.Remove(r);
		}
		Store("requests.json", requests);
		return Status("ok", c["ans"]);
	}

	static object Delete(Call c)
	{
		JsonObject friends = Obj("friends.json");
		FriendsOf(friends, c["ctid"]).Remove(c["from_ctid"]);
		FriendsOf(friends, c["from_ctid"]).Remove(c["ctid"]);
		Store("friends.json", friends);
		return Status("ok");
	}

	static object Visit(Call c)
	{
		if (TooOld(c["version"]))
		{
			return Status("version");
		}
		byte[] save = SaveOf(c["ctid"]);
		if (save == null)
		{
			return Status("error", "No tower");
		}
		File.AppendAllText(Path.Combine(root, "visits.log"), DateTime.Now.ToString("s") + " " + c["ctid"] + " " + c["version"] + "\n");
		return save;
	}
}
