// Stand-in for the game's server: not the real server; answers the endpoints the client calls with plain, consistent
// answers. State is kept as JSON files in the data folder: clients.json maps each client id to its profile id, and
// profiles/<profile id>.json holds one profile (save, links, friends, follows, likes, mailboxes, gifts). Purchases are
// never verified, the admin call is refused, and a social account is linked only when a client linked it. The server
// cannot read saves, so it knows no levels or scores and leaves them out.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace GameServer
{
    public sealed class NetworkLink
    {
        public string Network { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class Profile
    {
        public string Id { get; set; }
        public string Save { get; set; }
        public DateTime ClientTime { get; set; }
        public DateTime ProfileSaved { get; set; }
        public DateTime LinkSaved { get; set; }
        public string LastCid { get; set; }
        public string ActiveCid { get; set; }
        public bool ConsentRevoked { get; set; }
        public List<NetworkLink> Networks { get; set; } = new List<NetworkLink>();
        /// <summary>Network name -> the player's friends' ids in that network, as the client sent them.</summary>
        public Dictionary<string, List<string>> Friends { get; set; } = new Dictionary<string, List<string>>();
        public List<string> Followees { get; set; } = new List<string>();
        public List<string> LikedBy { get; set; } = new List<string>();
        /// <summary>Private messages (EquipmentFixed) and public ones visitors read (EquipmentBroken).</summary>
        public List<JsonObject> Mailbox { get; set; } = new List<JsonObject>();
        public List<JsonObject> PublicMailbox { get; set; } = new List<JsonObject>();
        /// <summary>Friend profile id -> when the last Xmas gift went to that friend.</summary>
        public Dictionary<string, DateTime> GiftsGiven { get; set; } = new Dictionary<string, DateTime>();
    }

    public sealed class StandInServer : IDisposable
    {
        public const string MinimalVersion = "1.0.0";
        private const int LeaderboardPage = 20;
        private const int SuggestionsTtl = 300;
        private static readonly JsonSerializerOptions AnswerJson = new JsonSerializerOptions { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

        private readonly record struct Reply(int Status, string Body = null, string ContentType = "application/json");
        private sealed class Request
        {
            public string[] Args;
            public JsonNode Json;
            public string Text;
            public NameValueCollection Query;
        }

        private readonly string dataDir;
        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly Dictionary<string, string> clients;
        private readonly Dictionary<string, Profile> profiles = new Dictionary<string, Profile>();
        private readonly List<(string Method, string[] Pattern, Func<Request, Reply> Handle)> routes;
        private Task loop;

        public string BaseUrl { get; }
        public Action<string> Log { get; set; }

        public StandInServer(int port, string dataDir)
        {
            this.dataDir = dataDir;
            BaseUrl = $"http://127.0.0.1:{port}";
            listener.Prefixes.Add(BaseUrl + "/");
            Directory.CreateDirectory(Path.Combine(dataDir, "profiles"));
            var clientsFile = Path.Combine(dataDir, "clients.json");
            clients = File.Exists(clientsFile) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(clientsFile)) : new Dictionary<string, string>();
            foreach (var file in Directory.GetFiles(Path.Combine(dataDir, "profiles"), "*.json"))
            {
                var profile = JsonSerializer.Deserialize<Profile>(File.ReadAllText(file));
                profiles[profile.Id] = profile;
            }

            routes = new List<(string, string[], Func<Request, Reply>)>();
            Route("GET", "data/mygym-boot.json", Boot);
            Route("POST", "api/login/*", Login);
            Route("GET", "api/profile/friend/*", FriendSave);
            Route("POST", "api/profile/delete/*", DeleteAccount);
            Route("POST", "api/profile/revoke/*", r => WithClient(r, p => { p.ConsentRevoked = true; Store(p); return new Reply(200); }));
            Route("GET", "api/profile/*", GetProfile);
            Route("POST", "api/profile/*", PostProfile);
            Route("POST", "api/verify/*", r => WithClient(r, p => new Reply(204)));
            Route("POST", "api/admin/getcid", r => new Reply(403));
            Route("GET", "api/leaderboard/*/*", Leaderboard);
            Route("GET", "api/mailbox/public/*", r => profiles.TryGetValue(r.Args[0], out var p) ? Messages(p.PublicMailbox, r) : new Reply(404));
            Route("GET", "api/mailbox/*", r => WithClient(r, p => Messages(p.Mailbox, r)));
            Route("POST", "api/mailbox/*/*/remove", RemoveMessage);
            Route("POST", "api/help/*/request/equip/*", AskForHelp);
            Route("POST", "api/help/*/*/provide/equip/*", ProvideHelp);
            Route("GET", "api/friends/*", GetFriends);
            Route("POST", "api/friends/*", PostFriends);
            Route("POST", "api/friends/*/*", SendFriends);
            Route("GET", "api/followers/find/*", FindFollowees);
            Route("POST", "api/followers/follow/*/*", r => Follow(r, true));
            Route("POST", "api/followers/unfollow/*/*", r => Follow(r, false));
            Route("GET", "api/likes/*/*", r => Likes(r, false));
            Route("POST", "api/like/*/*", r => Likes(r, true));
            Route("GET", "api/social/*/*/*", SocialStatus);
            Route("POST", "api/social/link/*/*/*", r => Link(r, false));
            Route("POST", "api/social/relink/*/*/*", r => Link(r, true));
            Route("POST", "api/social/restore/*/*/*", Restore);
            Route("GET", "api/xmas/cangivegift/*/*", r => WithClient(r, p => Answer(200, new { status = GaveToday(p, r.Args[1]) ? "AlreadyGivenToday" : "CanGive" })));
            Route("GET", "api/xmas/givegift/*/*", r => WithClient(r, p => { p.GiftsGiven[r.Args[1]] = DateTime.UtcNow; Store(p); return new Reply(200); }));
        }

        public void Start()
        {
            listener.Start();
            loop = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Serve(context));
                }
            });
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
            listener.Close();
            loop?.Wait(2000);
        }

        private void Route(string method, string pattern, Func<Request, Reply> handle) => routes.Add((method, pattern.Split('/'), handle));

        private void Serve(HttpListenerContext context)
        {
            var method = context.Request.HttpMethod;
            var path = context.Request.Url.AbsolutePath;
            Reply reply;
            try
            {
                string text;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
                reply = Handle(method, path, text, context.Request.QueryString);
            }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException)
            {
                reply = new Reply(400);
            }
            catch (Exception e)
            {
                Log?.Invoke($"{method} {path}: {e}");
                reply = new Reply(500);
            }
            Log?.Invoke($"{method} {path} -> {reply.Status}");
            try
            {
                context.Response.StatusCode = reply.Status;
                var bytes = reply.Body == null ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(reply.Body);
                if (reply.Body != null) context.Response.ContentType = reply.ContentType + "; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
            {
                // The client went away.
            }
        }

        private Reply Handle(string method, string path, string text, NameValueCollection query)
        {
            var segments = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            foreach (var (routeMethod, pattern, handle) in routes)
            {
                if (routeMethod != method || pattern.Length != segments.Length) continue;
                var args = new List<string>();
                var match = true;
                for (var i = 0; i < pattern.Length && match; i++)
                {
                    if (pattern[i] == "*") args.Add(segments[i]);
                    else match = pattern[i] == segments[i];
                }
                if (!match) continue;
                var request = new Request { Args = args.ToArray(), Text = text, Query = query };
                // Bodies that are JSON objects are parsed; the verify receipt and other text stay text.
                if (text.TrimStart().StartsWith("{")) request.Json = JsonNode.Parse(text);
                lock (sync) return handle(request);
            }
            return new Reply(404);
        }

        #region Handlers

        /// <summary>The boot file: the data folder's boot.json as it is when there is one (e.g. a maintenance
        /// answer), else one with no maintenance that every version passes.</summary>
        private Reply Boot(Request r) => File.Exists(Path.Combine(dataDir, "boot.json"))
            ? new Reply(200, File.ReadAllText(Path.Combine(dataDir, "boot.json")))
            : Answer(200, new
        {
            maintenance = false,
            message = "",
            force_update_to = MinimalVersion,
            versions = new { android = new { minimal = MinimalVersion, required = MinimalVersion } },
            servers = new Dictionary<string, string> { ["default"] = BaseUrl }
        });

        /// <summary>201 and a new profile for a client id seen the first time, 200 for a known one. "switch" makes the
        /// client the profile's active one, the one whose uploads are taken.</summary>
        private Reply Login(Request r)
        {
            var cid = r.Args[0];
            var status = 200;
            if (!clients.TryGetValue(cid, out var pid) || !profiles.ContainsKey(pid))
            {
                var created = new Profile { Id = Guid.NewGuid().ToString("N").Substring(0, 24), ActiveCid = cid };
                profiles[created.Id] = created;
                clients[cid] = pid = created.Id;
                status = 201;
            }
            var p = profiles[pid];
            p.LastCid = cid;
            if (r.Json?["switch"]?.GetValue<bool>() == true) p.ActiveCid = cid;
            Store(p);
            return Answer(status, new { profile_id = p.Id, last_cid = p.LastCid, active_cid = p.ActiveCid, profile_saved = p.ProfileSaved, link_saved = p.LinkSaved });
        }

        private Reply GetProfile(Request r) => WithClient(r, p => string.IsNullOrEmpty(p.Save)
            ? new Reply(404)
            : Answer(200, new { save = p.Save, client_time = p.ClientTime, profile_saved = p.ProfileSaved }));

        /// <summary>404 for an unknown client, 409 when another client of the same profile is the active one.</summary>
        private Reply PostProfile(Request r) => WithClient(r, p =>
        {
            if (p.ActiveCid != r.Args[0]) return new Reply(409);
            var save = r.Json?["save"]?.GetValue<string>();
            if (string.IsNullOrEmpty(save)) return new Reply(400);
            Convert.FromBase64String(save);
            p.Save = save;
            p.ClientTime = r.Json["client_time"]?.GetValue<DateTime>() ?? DateTime.UtcNow;
            p.ProfileSaved = DateTime.UtcNow;
            Store(p);
            return Answer(200, new { profile_saved = p.ProfileSaved });
        });

        private Reply FriendSave(Request r) => profiles.TryGetValue(r.Args[0], out var p) && !string.IsNullOrEmpty(p.Save)
            ? new Reply(200, p.Save, "text/plain")
            : new Reply(404);

        /// <summary>Forgets the profile and its client ids: the next login of such a client starts a new profile.</summary>
        private Reply DeleteAccount(Request r) => WithClient(r, p =>
        {
            profiles.Remove(p.Id);
            foreach (var cid in clients.Where(c => c.Value == p.Id).Select(c => c.Key).ToList()) clients.Remove(cid);
            File.Delete(ProfileFile(p.Id));
            Store();
            return new Reply(200);
        });

        /// <summary>Leaderboard of the profiles with a save, ordered by profile id as no scores are known; the
        /// friends-only board needs a linked network (416 for a player without one). Places count from 1 and a page
        /// holds 20.</summary>
        private Reply Leaderboard(Request r) => WithClient(r, p =>
        {
            var friendsOnly = r.Json?["friendsOnly"]?.GetValue<bool>() ?? false;
            if (friendsOnly && p.Networks.Count == 0) return new Reply(416);
            var start = Math.Max(1, r.Json?["startIndex"]?.GetValue<int>() ?? 1);
            var board = profiles.Values.Where(q => !string.IsNullOrEmpty(q.Save) && (!friendsOnly || q == p || IsFriend(p, q) || p.Followees.Contains(q.Id)))
                .OrderBy(q => q.Id, StringComparer.Ordinal).ToList();
            object Record(Profile q) => new
            {
                index = board.IndexOf(q) + 1, name = q.Networks.FirstOrDefault()?.Name, profileId = q.Id, isFriend = IsFriend(p, q),
                isFollowee = p.Followees.Contains(q.Id), SocialNetwork = q.Networks.FirstOrDefault()?.Network ?? "Error", networkId = q.Networks.FirstOrDefault()?.Id
            };
            return Answer(200, new
            {
                records = board.Skip(start - 1).Take(LeaderboardPage).Select(Record).ToArray(),
                myRecord = Record(p),
                hasMoreRecords = board.Count > start - 1 + LeaderboardPage
            });
        }, 1);

        /// <summary>Messages newer than the "date" the client sent (all when it sent none).</summary>
        private Reply Messages(List<JsonObject> box, Request r)
        {
            var from = r.Json?["date"]?.GetValue<DateTime>().ToUniversalTime() ?? DateTime.MinValue;
            var messages = box.Where(m => m["date"].GetValue<DateTime>().ToUniversalTime() > from).Select(m => m.DeepClone()).ToArray();
            return new Reply(200, new JsonObject { ["messages"] = new JsonArray(messages) }.ToJsonString());
        }

        private Reply RemoveMessage(Request r) => WithClient(r, p =>
        {
            p.Mailbox.RemoveAll(m => (string)m["id"] == r.Args[1]);
            p.PublicMailbox.RemoveAll(m => (string)m["id"] == r.Args[1]);
            Store(p);
            return new Reply(200);
        });

        /// <summary>A help request is an EquipmentBroken message in the asker's public mailbox, which visitors read.</summary>
        private Reply AskForHelp(Request r) => WithClient(r, p =>
        {
            var eid = int.Parse(r.Args[1]);
            p.PublicMailbox.RemoveAll(m => (int)m["equipment_id"] == eid);
            p.PublicMailbox.Add(NewMessage("EquipmentBroken", eid));
            Store(p);
            return new Reply(200);
        });

        /// <summary>Help given ends the friend's request and leaves an EquipmentFixed message in the friend's mailbox.</summary>
        private Reply ProvideHelp(Request r) => WithClient(r, p =>
        {
            if (!profiles.TryGetValue(r.Args[1], out var friend)) return new Reply(404);
            var eid = int.Parse(r.Args[2]);
            friend.PublicMailbox.RemoveAll(m => (int)m["equipment_id"] == eid);
            var fixedMessage = NewMessage("EquipmentFixed", eid);
            var link = p.Networks.FirstOrDefault();
            fixedMessage["helper_name"] = link?.Name;
            fixedMessage["helper_social_id"] = link?.Id;
            fixedMessage["helper_network"] = link?.Network ?? "Error";
            fixedMessage["profile_id"] = p.Id;
            friend.Mailbox.Add(fixedMessage);
            Store(friend);
            return new Reply(200);
        });

        /// <summary>Friends are the profiles linked to an id either side listed as a network friend, plus followees.</summary>
        private Reply GetFriends(Request r) => WithClient(r, p => Answer(200, new
        {
            friends = profiles.Values.Where(q => q != p && (IsFriend(p, q) || p.Followees.Contains(q.Id))).Select(q => FriendInfo(p, q)).ToArray(),
            networks = p.Networks.Select(n => new { title_network = n.Network, id_network = n.Id, name = n.Name }).ToArray()
        }));

        private Reply PostFriends(Request r) => WithClient(r, p =>
        {
            var network = r.Json?["Network"]?.GetValue<string>();
            if (string.IsNullOrEmpty(network)) return new Reply(400);
            p.Friends[network] = r.Json["FriendIds"]?.AsArray().Select(id => (string)id).ToList() ?? new List<string>();
            Store(p);
            return new Reply(200);
        });

        /// <summary>Links the network id and stores the friends: 201 with the other profile's save when that id is
        /// linked elsewhere, 403 when this profile already has another id in that network.</summary>
        private Reply SendFriends(Request r) => WithClient(r, p =>
        {
            var network = r.Args[1];
            var id = r.Json?["id"]?.GetValue<string>();
            if (string.IsNullOrEmpty(id)) return new Reply(400);
            var owner = LinkOwner(network, id);
            if (owner != null && owner != p) return Answer(201, new { conflicted_profile = owner.Save });
            var own = p.Networks.FirstOrDefault(n => n.Network == network);
            if (own != null && own.Id != id) return new Reply(403);
            if (own == null) p.Networks.Add(own = new NetworkLink { Network = network, Id = id });
            own.Name = r.Json["name"]?.GetValue<string>();
            p.Friends[network] = r.Json["friends"]?.AsArray().Select(f => (string)f).ToList() ?? new List<string>();
            p.LinkSaved = DateTime.UtcNow;
            Store(p);
            return new Reply(200);
        });

        /// <summary>Suggestions: up to 10 other profiles with a save that the player neither follows nor is friends with.</summary>
        private Reply FindFollowees(Request r)
        {
            clients.TryGetValue(r.Args[0], out var pid);
            var p = pid == null ? null : profiles.GetValueOrDefault(pid);
            var suggestions = profiles.Values
                .Where(q => q != p && !string.IsNullOrEmpty(q.Save) && (p == null || (!p.Followees.Contains(q.Id) && !IsFriend(p, q))))
                .OrderByDescending(q => q.ProfileSaved).Take(10).Select(q => FriendInfo(p, q)).ToArray();
            return Answer(200, new { suggestions, expires_in = DateTime.UtcNow.AddSeconds(SuggestionsTtl), seconds_till_expire = SuggestionsTtl });
        }

        private Reply Follow(Request r, bool follow) => WithClient(r, p =>
        {
            var target = r.Args[1];
            if (follow && !profiles.ContainsKey(target)) return new Reply(404);
            p.Followees.Remove(target);
            if (follow && target != p.Id) p.Followees.Add(target);
            Store(p);
            return new Reply(200);
        });

        /// <summary>A like post toggles the player's like (the client sends one only when the state changed).</summary>
        private Reply Likes(Request r, bool toggle) => WithClient(r, p =>
        {
            if (!profiles.TryGetValue(r.Args[1], out var q)) return new Reply(404);
            if (toggle)
            {
                if (!q.LikedBy.Remove(p.Id)) q.LikedBy.Add(p.Id);
                Store(q);
            }
            return Answer(200, new { likes = q.LikedBy.Count, liked = q.LikedBy.Contains(p.Id) });
        });

        private Reply SocialStatus(Request r) => WithClient(r, p =>
        {
            var owner = LinkOwner(r.Args[1], r.Args[2]);
            var detailed = string.Equals(r.Query["detailed"], "True", StringComparison.OrdinalIgnoreCase);
            return Answer(200, new { IsLinked = owner != null, Id = owner?.Id, RawSave = detailed ? owner?.Save : null });
        });

        /// <summary>Link: 409 when the id belongs to another profile. Relink: the id moves to this profile.</summary>
        private Reply Link(Request r, bool relink) => WithClient(r, p =>
        {
            string network = r.Args[1], id = r.Args[2];
            var owner = LinkOwner(network, id);
            var name = r.Json?["Name"]?.GetValue<string>() ?? owner?.Networks.First(n => n.Network == network && n.Id == id).Name;
            if (owner != null && owner != p)
            {
                if (!relink) return new Reply(409);
                owner.Networks.RemoveAll(n => n.Network == network);
                Store(owner);
            }
            p.Networks.RemoveAll(n => n.Network == network);
            p.Networks.Add(new NetworkLink { Network = network, Id = id, Name = name });
            p.LinkSaved = DateTime.UtcNow;
            Store(p);
            return new Reply(200);
        });

        /// <summary>The client moves to the profile the network id is linked to and becomes its active client.</summary>
        private Reply Restore(Request r) => WithClient(r, p =>
        {
            var owner = LinkOwner(r.Args[1], r.Args[2]);
            if (owner == null) return new Reply(404);
            clients[r.Args[0]] = owner.Id;
            owner.ActiveCid = owner.LastCid = r.Args[0];
            Store(owner);
            return new Reply(200);
        });

        #endregion

        #region State

        /// <summary>Runs the handler with the profile of the client id in the path (the first argument unless "at" says
        /// another); 404 for an unknown client.</summary>
        private Reply WithClient(Request r, Func<Profile, Reply> handle, int at = 0)
            => clients.TryGetValue(r.Args[at], out var pid) && profiles.TryGetValue(pid, out var p) ? handle(p) : new Reply(404);

        private static Reply Answer(int status, object body) => new Reply(status, JsonSerializer.Serialize(body, AnswerJson));

        private Profile LinkOwner(string network, string id)
            => profiles.Values.FirstOrDefault(q => q.Networks.Any(n => n.Network == network && n.Id == id));

        private static bool IsFriend(Profile p, Profile q)
            => p != null && q != p && (Lists(p, q) || Lists(q, p));

        private static bool Lists(Profile p, Profile q)
            => q.Networks.Any(n => p.Friends.TryGetValue(n.Network, out var ids) && ids.Contains(n.Id));

        private bool GaveToday(Profile p, string friendId)
            => p.GiftsGiven.TryGetValue(friendId, out var when) && when.Date == DateTime.UtcNow.Date;

        private static object FriendInfo(Profile p, Profile q)
        {
            var link = q.Networks.FirstOrDefault();
            return new
            {
                profile_id = q.Id, title_network = link?.Network ?? "Error", id_network = link?.Id, name = link?.Name,
                is_friend = IsFriend(p, q), is_followee = p != null && p.Followees.Contains(q.Id), need_help = q.PublicMailbox.Count > 0
            };
        }

        private static JsonObject NewMessage(string type, int equipmentId) => new JsonObject
        {
            ["type"] = type, ["id"] = Guid.NewGuid().ToString("N"), ["date"] = DateTime.UtcNow, ["equipment_id"] = equipmentId
        };

        private string ProfileFile(string pid) => Path.Combine(dataDir, "profiles", pid + ".json");

        /// <summary>Writes the client map and the given profiles (each file replaced whole).</summary>
        private void Store(params Profile[] changed)
        {
            Write(Path.Combine(dataDir, "clients.json"), JsonSerializer.Serialize(clients));
            foreach (var p in changed) Write(ProfileFile(p.Id), JsonSerializer.Serialize(p));
        }

        private static void Write(string file, string json)
        {
            File.WriteAllText(file + ".tmp", json);
            File.Move(file + ".tmp", file, true);
        }

        #endregion
    }
}
