// Stand-in for the game's server (not rebuilt): a plain HTTP server on 127.0.0.1 that answers the form
// POSTs the game's SocialCoreManager sends to <root>users/..., games/... and categorical/..., with all
// state in memory. It keeps accounts and games (append-only action logs), deals letters and categories
// from a small list of its own, and follows the client's step order (WKGameData) to move the players'
// TakingTurn/Waiting status. Usable in-process: Start(0) picks a free port, Root is the API root, Stop().
// This file: listener, request plumbing, accounts, purchases. GameServerStandIn.Games.cs: the games.

using System.Collections.Specialized;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class GameServerStandIn : IDisposable
    {
        // Status codes as the client's SocialCoreStatus numbers.
        public const int Success = 0, InvalidRequest = 1, InvalidPassword = 4, InvalidAuthToken = 5,
            UnknownServerError = 6, AppHandlerNotFound = 7, NotEnoughTokens = 8, IsFacebookAccount = 9,
            ItemAlreadyOwned = 10, ItemNotFound = 11, AccountAlreadyExists = 101, UserNotFound = 102,
            EmailAddressUnavailable = 103, InvalidEmailFormat = 104, UsernameUnavailable = 105,
            InvalidUsernameFormat = 106, InvalidPasswordFormat = 107, InvalidPushTokenFormat = 108,
            InvalidFacebookAccessToken = 109, LinkedToDifferentAccount = 110, InvalidInvite = 201,
            GameNotFound = 202, GameIsInactive = 203, UserNotInGame = 204, UserNotInvited = 205,
            NotUsersTurn = 207, InvalidTurnId = 208, InvalidTurnData = 209, MaxActiveGamesReached = 210;

        // Account types as the client's AccountType (guest accounts, made with no e-mail and no
        // Facebook token, are Unknown).
        public const int AccountUnknown = -1, AccountEmail = 0, AccountFacebook = 1;

        public class User
        {
            public string UserId;
            public string Email;            // null for Facebook and guest accounts
            public string Username;
            public string Password;         // null until changepassword or a reset sets one
            public int AccountType;
            public int Tokens;
            public List<int> OwnedItems = new List<int>();
            public HashSet<string> AuthTokens = new HashSet<string>();
            public string FacebookId;       // the linked Facebook user, or null
            public bool FacebookPosting;
            public List<string> PushTokens = new List<string>();
            public int BadgeCount;
            public bool AdsRemoved;
        }

        // ---- settings (tests may change them before use) ----
        public int StartingTokens = 10;
        public int PackCost = 50;
        public int MaxActiveGames = 20;
        /// <summary>The Facebook stand-in's users file (see FacebookStandIn): names Facebook accounts
        /// after their users; with a file, tokens of users not in it are invalid.</summary>
        public string FacebookUsersFile = Environment.GetEnvironmentVariable("FACEBOOK_STANDIN_FILE");
        /// <summary>Maps a Facebook access token to the Facebook user id it names; null = invalid token.
        /// By default the token is "fbtoken-" and the id, as the Facebook stand-in makes them.</summary>
        public Func<string, string> FacebookIdForToken;

        // ---- state ----
        readonly object m_lock = new object();
        readonly Random m_random;
        readonly List<User> m_users = new List<User>();
        readonly List<string> m_passwordResets = new List<string>();
        readonly List<string> m_suggestedCategories = new List<string>();
        readonly HashSet<string> m_tokenOrders = new HashSet<string>();
        readonly List<string> m_tokenOrderRequests = new List<string>();
        readonly HashSet<string> m_adFreeOrders = new HashSet<string>();
        int m_nextUserId = 1001;
        HttpListener m_listener;

        public GameServerStandIn() : this(new Random()) { }
        public GameServerStandIn(int seed) : this(new Random(seed)) { }
        GameServerStandIn(Random random) { m_random = random; FacebookIdForToken = FacebookIdInToken; }

        public int Port { get; private set; }
        /// <summary>The API root the client's server root setting takes, e.g. http://127.0.0.1:PORT/api/1/</summary>
        public string Root => "http://127.0.0.1:" + Port + "/api/1/";

        // ---- accessors for tests ----
        /// <summary>The user with this user id, e-mail or username (case ignored), or null.</summary>
        public User FindUser(string idEmailOrUsername)
        {
            lock (m_lock)
                return m_users.FirstOrDefault(u => u.UserId == idEmailOrUsername || Same(u.Email, idEmailOrUsername) || Same(u.Username, idEmailOrUsername));
        }
        /// <summary>User ids that asked for a password reset, in order.</summary>
        public IReadOnlyList<string> PasswordResetRequests { get { lock (m_lock) return m_passwordResets.ToList(); } }
        public IReadOnlyList<string> SuggestedCategories { get { lock (m_lock) return m_suggestedCategories.ToList(); } }
        /// <summary>Order ids of remove-ads purchases received (each once).</summary>
        public IReadOnlyCollection<string> AdFreeOrders { get { lock (m_lock) return m_adFreeOrders.ToList(); } }
        /// <summary>Order ids of the addpurchasedtokens requests, in the order they came (repeats too).</summary>
        public IReadOnlyList<string> TokenOrderRequests { get { lock (m_lock) return m_tokenOrderRequests.ToList(); } }

        // ---- listener ----
        /// <summary>Starts serving on 127.0.0.1:port; 0 picks a free port. Returns the port.</summary>
        public int Start(int port = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try { listener.Start(); }
                catch (HttpListenerException) when (port == 0 && attempt < 10) { listener.Close(); continue; }
                m_listener = listener;
                Port = p;
                Task.Run(() => Serve(listener));
                return p;
            }
        }

        public void Stop()
        {
            var listener = m_listener;
            m_listener = null;
            if (listener == null) return;
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        public void Dispose() => Stop();

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        async Task Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }   // stopped
                _ = Task.Run(() => Answer(ctx));
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            try
            {
                NameValueCollection form;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                    form = HttpUtility.ParseQueryString(reader.ReadToEnd(), Encoding.UTF8);
                var query = ctx.Request.QueryString;
                foreach (string key in query.AllKeys)
                    if (key != null && form[key] == null) form[key] = query[key];

                string path = ctx.Request.Url.AbsolutePath;
                JObject answer;
                if (!path.StartsWith("/api/1/", StringComparison.OrdinalIgnoreCase))
                    answer = Status(AppHandlerNotFound);
                else
                {
                    try { answer = Handle(path.Substring("/api/1/".Length).Trim('/').ToLowerInvariant(), form); }
                    catch (Exception e) { Console.Error.WriteLine("server stand-in: " + e); answer = Status(UnknownServerError); }
                }

                byte[] body = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                string acceptEncoding = ctx.Request.Headers["Accept-Encoding"] ?? "";
                if (acceptEncoding.IndexOf("gzip", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    var zipped = new MemoryStream();
                    using (var gz = new GZipStream(zipped, CompressionLevel.Fastest, true))
                        gz.Write(body, 0, body.Length);
                    body = zipped.ToArray();
                    ctx.Response.AddHeader("Content-Encoding", "gzip");
                }
                ctx.Response.StatusCode = 200;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception) { try { ctx.Response.Abort(); } catch (Exception) { } }
        }

        JObject Handle(string endpoint, NameValueCollection f)
        {
            lock (m_lock)
            {
                switch (endpoint)
                {
                    case "users/createuser": return CreateUser(f);
                    case "users/getauthtoken": return GetAuthToken(f);
                    case "users/requestpasswordreset": return RequestPasswordReset(f);
                    case "users/unregisterpushtoken": return UnregisterPushToken(f);
                    case "categorical/suggestcategory": return SuggestCategory(f);
                    case "categorical/addpurchasedtokens": return AddPurchasedTokens(f);
                    case "categorical/removeads": return RemoveAds(f);
                }
                Func<User, NameValueCollection, JObject> authed = endpoint switch
                {
                    "users/changeemail" => ChangeEmail,
                    "users/changeusername" => ChangeUsername,
                    "users/changepassword" => ChangePassword,
                    "users/getpurchases" => GetPurchases,
                    "users/purchaseitem" => PurchaseItem,
                    "users/registerpushtoken" => RegisterPushToken,
                    "users/setbadgecount" => SetBadgeCount,
                    "users/setfacebooklink" => SetFacebookLink,
                    "users/setfacebookposting" => SetFacebookPosting,
                    "games/creategame" => CreateGame,
                    "games/findrandommatch" => FindRandomMatch,
                    "games/taketurn" => TakeTurn,
                    "games/sendgamechat" => SendGameChat,
                    "games/getgameupdates" => GetGameUpdates,
                    "games/resign" => Resign,
                    "games/declineinvitation" => DeclineInvitation,
                    _ => null
                };
                if (authed == null) return Status(AppHandlerNotFound);
                // A known userId with one of its auth tokens, or a Facebook token naming its linked
                // Facebook user; anything else is 5.
                User user = UserById(f["userId"]);
                if (user == null) return Status(InvalidAuthToken);
                string token = f["authToken"];
                bool valid = !string.IsNullOrEmpty(token) && user.AuthTokens.Contains(token);
                if (!valid && user.FacebookId != null && !string.IsNullOrEmpty(f["facebookToken"]))
                    valid = FacebookIdForToken(f["facebookToken"]) == user.FacebookId;
                if (!valid) return Status(InvalidAuthToken);
                return authed(user, f);
            }
        }

        // ---- helpers ----
        static JObject Status(int status) => new JObject { ["status"] = status };
        static bool Same(string a, string b) => a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        static long NowMs() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        static int IntField(NameValueCollection f, string key, int fallback) => int.TryParse(f[key], out int v) ? v : fallback;
        static bool FlagField(NameValueCollection f, string key) => f[key] == "1" || string.Equals(f[key], "true", StringComparison.OrdinalIgnoreCase);
        static bool ValidEmail(string email) => email != null && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        static int UsernameStatus(string name) => name == null || name.Trim().Length < 4 || name.Trim().Length > 32 ? InvalidUsernameFormat : Success;

        User UserById(string userId) => string.IsNullOrEmpty(userId) ? null : m_users.FirstOrDefault(u => u.UserId == userId);
        User UserByEmail(string email) => m_users.FirstOrDefault(u => Same(u.Email, email?.Trim()));
        User UserByUsername(string name) => m_users.FirstOrDefault(u => Same(u.Username, name?.Trim()));
        User UserByFacebookId(string fbId) => fbId == null ? null : m_users.FirstOrDefault(u => u.FacebookId == fbId);

        string FacebookIdInToken(string token)
        {
            string id = string.IsNullOrWhiteSpace(token) ? null : Regex.Replace(token.Trim(), "^fbtoken-", "");
            // Without a users file, any token that is not blank passes, and its id is the token
            // with a leading "fbtoken-" removed. Facebook, by contrast, accepts only access tokens
            // it issued and gives the user id from its own records.
            return id == null || !File.Exists(FacebookUsersFile ?? "") || FacebookName(id) != null ? id : null;
        }

        /// <summary>The name of a user in the Facebook users file, or null.</summary>
        string FacebookName(string fbId)
        {
            if (FacebookUsersFile == null || !File.Exists(FacebookUsersFile)) return null;
            var users = JObject.Parse(File.ReadAllText(FacebookUsersFile))["users"] as JArray;
            var user = users?.FirstOrDefault(u => (string)u["id"] == fbId);
            return user == null ? null : (string)user["name"] ?? fbId;
        }

        string NewAuthToken(User user)
        {
            string token = Guid.NewGuid().ToString("N");
            user.AuthTokens.Add(token);
            return token;
        }

        User NewUser(int accountType, string email, string wantedUsername)
        {
            var user = new User { UserId = "" + m_nextUserId++, AccountType = accountType, Email = email?.Trim(), Tokens = StartingTokens };
            if (wantedUsername != null && UsernameStatus(wantedUsername) == Success && UserByUsername(wantedUsername) == null)
                user.Username = wantedUsername.Trim();
            else
            {
                string name = "player" + user.UserId;
                for (int i = 2; UserByUsername(name) != null; i++) name = "player" + user.UserId + "_" + i;
                user.Username = name;
            }
            m_users.Add(user);
            return user;
        }

        /// <summary>The whole account as createuser and getauthtoken answer it, with a new auth token.</summary>
        JObject Account(int status, User user)
        {
            return new JObject
            {
                ["status"] = status,
                ["userId"] = user.UserId,
                ["accountType"] = user.AccountType,
                ["emailAddress"] = user.Email,
                ["username"] = user.Username,
                ["authToken"] = NewAuthToken(user),
                ["numTokens"] = user.Tokens,
                ["ownedItems"] = new JArray(user.OwnedItems),
                ["facebookLinkId"] = user.FacebookId ?? "",
                ["facebookPosting"] = user.FacebookPosting
            };
        }

        void AddPushToken(User user, string pushToken)
        {
            if (string.IsNullOrEmpty(pushToken)) return;
            foreach (var other in m_users) other.PushTokens.Remove(pushToken);   // a device belongs to one user
            user.PushTokens.Add(pushToken);
        }

        // ---- accounts ----
        JObject CreateUser(NameValueCollection f)
        {
            string fbToken = f["facebookToken"], email = f["email"], username = f["username"];
            User user;
            if (!string.IsNullOrEmpty(fbToken))
            {
                // Sign in the Facebook user (101) or sign it up (0); both answer with a session.
                string fbId = FacebookIdForToken(fbToken);
                if (fbId == null) return Status(InvalidFacebookAccessToken);
                user = UserByFacebookId(fbId);
                int status = AccountAlreadyExists;
                if (user == null)
                {
                    user = NewUser(AccountFacebook, null, username ?? FacebookName(fbId));
                    user.FacebookId = fbId;
                    status = Success;
                }
                AddPushToken(user, f["pushToken"]);
                return Account(status, user);
            }
            if (!string.IsNullOrEmpty(email))
            {
                if (!ValidEmail(email)) return Status(InvalidEmailFormat);
                user = UserByEmail(email);
                if (user != null)
                    return new JObject { ["status"] = AccountAlreadyExists, ["userId"] = user.UserId, ["accountType"] = user.AccountType };
                user = NewUser(AccountEmail, email, username);
            }
            else
            {
                if (!string.IsNullOrEmpty(username))
                {
                    if (UsernameStatus(username) != Success) return Status(InvalidUsernameFormat);
                    if (UserByUsername(username) != null) return Status(UsernameUnavailable);
                }
                user = NewUser(AccountUnknown, null, username);
            }
            AddPushToken(user, f["pushToken"]);
            return Account(Success, user);
        }

        JObject GetAuthToken(NameValueCollection f)
        {
            User user = UserById(f["userId"]);
            if (user == null) return Status(UserNotFound);
            if (user.Password == null || f["password"] != user.Password) return Status(InvalidPassword);
            AddPushToken(user, f["pushToken"]);
            return Account(Success, user);
        }

        JObject RequestPasswordReset(NameValueCollection f)
        {
            User user = UserById(f["userId"]);
            if (user == null) return Status(UserNotFound);
            if (user.AccountType == AccountFacebook) return Status(IsFacebookAccount);
            m_passwordResets.Add(user.UserId);
            // The reset mail: a new password, printed on the console where the real server would send it.
            user.Password = new string(Enumerable.Range(0, 8).Select(_ => "abcdefghjkmnpqrstuvwxyz23456789"[m_random.Next(31)]).ToArray());
            Console.WriteLine("[mail] " + user.Email + ": your new password is " + user.Password);
            return Status(Success);
        }

        JObject ChangeEmail(User user, NameValueCollection f)
        {
            string email = f["email"];
            if (!ValidEmail(email)) return Status(InvalidEmailFormat);
            User owner = UserByEmail(email);
            if (owner != null && owner != user) return Status(EmailAddressUnavailable);
            user.Email = email.Trim();
            return new JObject { ["status"] = Success, ["newEmailAddress"] = user.Email };
        }

        JObject ChangeUsername(User user, NameValueCollection f)
        {
            string name = f["username"];
            if (UsernameStatus(name) != Success) return Status(InvalidUsernameFormat);
            User owner = UserByUsername(name);
            if (owner != null && owner != user) return Status(UsernameUnavailable);
            user.Username = name.Trim();
            return new JObject { ["status"] = Success, ["newUsername"] = user.Username };
        }

        JObject ChangePassword(User user, NameValueCollection f)
        {
            // An account with no password yet accepts a missing (or any) old password.
            if (user.Password != null && f["oldPassword"] != user.Password) return Status(InvalidPassword);
            string newPassword = f["newPassword"];
            if (newPassword == null || newPassword.Length < 4) return Status(InvalidPasswordFormat);
            user.Password = newPassword;
            user.AuthTokens.Clear();
            return new JObject { ["status"] = Success, ["newAuthToken"] = NewAuthToken(user) };
        }

        JObject RegisterPushToken(User user, NameValueCollection f)
        {
            if (string.IsNullOrWhiteSpace(f["pushToken"])) return Status(InvalidPushTokenFormat);
            AddPushToken(user, f["pushToken"]);
            return Status(Success);
        }

        JObject UnregisterPushToken(NameValueCollection f)
        {
            User user = UserById(f["userId"]);
            if (user == null) return Status(UserNotFound);
            if (!string.IsNullOrEmpty(f["pushToken"])) user.PushTokens.Remove(f["pushToken"]);
            return Status(Success);
        }

        JObject SetBadgeCount(User user, NameValueCollection f)
        {
            user.BadgeCount = IntField(f, "numBadges", 0);
            return Status(Success);
        }

        JObject FacebookSettings(User user) =>
            new JObject { ["status"] = Success, ["facebookLinkId"] = user.FacebookId ?? "", ["facebookPosting"] = user.FacebookPosting };

        JObject SetFacebookLink(User user, NameValueCollection f)
        {
            if (FlagField(f, "linkEnabled"))
            {
                string fbId = string.IsNullOrEmpty(f["facebookToken"]) ? null : FacebookIdForToken(f["facebookToken"]);
                if (fbId == null) return Status(InvalidFacebookAccessToken);
                User owner = UserByFacebookId(fbId);
                if (owner != null && owner != user) return Status(LinkedToDifferentAccount);
                user.FacebookId = fbId;
            }
            else
            {
                if (user.AccountType == AccountFacebook) return Status(IsFacebookAccount);
                user.FacebookId = null;
                user.FacebookPosting = false;
            }
            if (f["postingEnabled"] != null) user.FacebookPosting = FlagField(f, "postingEnabled");
            return FacebookSettings(user);
        }

        JObject SetFacebookPosting(User user, NameValueCollection f)
        {
            user.FacebookPosting = FlagField(f, "postingEnabled");
            return FacebookSettings(user);
        }

        JObject SuggestCategory(NameValueCollection f)
        {
            if (string.IsNullOrWhiteSpace(f["category"])) return Status(InvalidRequest);
            m_suggestedCategories.Add(f["category"].Trim());
            return Status(Success);
        }

        // ---- purchases ----
        JObject GetPurchases(User user, NameValueCollection f) =>
            new JObject { ["status"] = Success, ["itemIds"] = new JArray(user.OwnedItems) };

        /// <summary>Items are the category packs 1..N (pack 0 is everyone's), each PackCost tokens.</summary>
        JObject PurchaseItem(User user, NameValueCollection f)
        {
            if (!int.TryParse(f["itemId"], out int itemId)) return Status(InvalidRequest);
            var answer = new JObject { ["status"] = Success, ["itemId"] = itemId, ["numTokens"] = user.Tokens };
            if (itemId < 0 || itemId >= CategoryPacks.Length) answer["status"] = ItemNotFound;
            else if (itemId == 0 || user.OwnedItems.Contains(itemId)) answer["status"] = ItemAlreadyOwned;
            else if (user.Tokens < PackCost) answer["status"] = NotEnoughTokens;
            else
            {
                user.Tokens -= PackCost;
                user.OwnedItems.Add(itemId);
                answer["numTokens"] = user.Tokens;
            }
            return answer;
        }

        /// <summary>Reads the store's purchase data JSON: product id and order id (or purchase token). The data must
        /// carry the store's signature (the billing stand-in signs with base64 SHA-256 of the data).</summary>
        static bool ReadOrder(string data, string signature, out string productId, out string orderId)
        {
            productId = orderId = null;
            string signed = Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(Encoding.UTF8.GetBytes(data ?? "")));
            if (signature != signed) return false;
            try
            {
                if (!(JToken.Parse(data ?? "") is JObject o)) return false;
                productId = (string)o["productId"];
                orderId = (string)o["orderId"] ?? (string)o["purchaseToken"] ?? data;
                return !string.IsNullOrEmpty(productId);
            }
            catch (JsonException) { return false; }
        }

        /// <summary>Token products are named "....tokens.N" and grant N tokens.</summary>
        static int TokensForProduct(string productId)
        {
            var m = Regex.Match(productId ?? "", @"(^|\.)tokens\.(\d+)$");
            return m.Success ? int.Parse(m.Groups[2].Value) : 0;
        }

        JObject AddPurchasedTokens(NameValueCollection f)
        {
            User user = UserById(f["userId"]);
            if (user == null) return Status(UserNotFound);
            if (!ReadOrder(f["data"], f["signature"], out string productId, out string orderId)) return Status(InvalidRequest);
            m_tokenOrderRequests.Add(orderId);
            int tokens = TokensForProduct(productId);
            if (tokens <= 0) return Status(ItemNotFound);
            if (m_tokenOrders.Add(orderId)) user.Tokens += tokens;   // each order counts once
            return new JObject { ["status"] = Success, ["numTokens"] = user.Tokens, ["signature"] = f["signature"] };
        }

        JObject RemoveAds(NameValueCollection f)
        {
            if (!ReadOrder(f["data"], f["signature"], out string productId, out string orderId)) return Status(InvalidRequest);
            if (!productId.EndsWith(".removeads", StringComparison.OrdinalIgnoreCase) && productId != "removeads")
                return Status(ItemNotFound);
            m_adFreeOrders.Add(orderId);
            // The client sends no user; one that does send a userId is marked ad-free.
            User user = UserById(f["userId"]);
            if (user != null) user.AdsRemoved = true;
            return Status(Success);
        }
    }
}
