// Stand-in for the game's server (not rebuilt), part two: the games. A game is an append-only action
// log (ids from 1) as the client's SocialCoreGameData applies it; turns move along the client's own step
// order (WKGameData.m_wkCurrentGameStep 0..18), and each round's letters and categories are dealt here
// from a small category list of the stand-in's own when the round begins.

using System.Collections.Specialized;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class GameServerStandIn
    {
        // Action types (GameAction.ActionType), turn/non-turn subtypes (WKActionType), player statuses
        // (SocialCorePlayerStatus) and game statuses (SocialCoreGameStatus), as the client's numbers.
        public const int ActGameState = 0, ActPlayerState = 1, ActPlayerList = 2, ActTurn = 3, ActNonTurnState = 4,
            ActMessage = 5, ActMatchType = 6;
        public const int SubRoundStart = 1, SubAnswer = 2, SubReview = 3, SubReviewWithChallenges = 4,
            SubChallengeResponse = 5, SubCategoryIds = 6;
        public const int WaitingToInvite = 0, Invited = 1, DeclinedInvitation = 2, Waiting = 4, TakingTurn = 5,
            Resigned = 6, Won = 9;
        public const int MatchInvitation = 0, MatchRandom = 1;
        public const int GameFinished = 2;
        public const int Rounds = 3, LastStep = 18;

        public int CategoriesPerRound = 6;
        public int RequiredLetterCount = 2;
        public int BonusLetterCount = 2;
        const string RequiredAlphabet = "ABCDEFGHIJKLMNOPRSTW";
        const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>Category packs by pack id. Pack 0 is everyone's; 1..N are bought with tokens.</summary>
        public static readonly string[][] CategoryPacks =
        {
            new[] { "Fruits", "Vegetables", "Countries", "Cities", "Animals", "Colors", "Sports", "Jobs",
                    "Things in a kitchen", "Musical instruments", "Boy's names", "Girl's names", "Drinks",
                    "Clothing", "Things at school", "Body parts", "Vehicles", "Furniture", "Birds", "Flowers" },
            new[] { "Movies", "TV shows", "Board games", "Cartoon characters", "Hobbies", "Toys",
                    "Things at a party", "Dances" },
            new[] { "Rivers", "Mountains", "Islands", "Capital cities", "Oceans and seas", "Languages",
                    "Things in a forest", "Weather words" },
            new[] { "Desserts", "Breakfast foods", "Cheeses", "Spices", "Things on a pizza", "Snacks",
                    "Kitchen tools", "Pasta shapes" },
            new[] { "Fish", "Insects", "Trees", "Dog breeds", "Reptiles", "Farm animals",
                    "Things in the sea", "Zoo animals" },
            new[] { "Famous scientists", "Inventions", "Tools", "Computer words", "Things with wheels",
                    "Things that fly", "Metals", "Things in space" },
        };

        public class Player
        {
            public string UserId;
            public string DisplayName;
            public string FacebookId;
            public int Status;
        }

        public class LoggedAction
        {
            public int playerId;
            public int actionType;
            public int actionSubtype;
            public long timeStamp;
            public string actionData;
        }

        public class Round
        {
            public string Letters;          // "REQUIRED|BONUS"
            public string[] Categories;
        }

        public class Game
        {
            public string GameId;
            public int MatchType;
            public List<Player> Players = new List<Player>();   // index = player id; 0 is the host
            public int[] PackIds;
            public List<LoggedAction> Actions = new List<LoggedAction>();   // action id = index + 1
            public List<Round> Rounds = new List<Round>();
            public int TurnId = 1;
            public long LastActionTime;
            public bool Active = true;
            public int Step;                                     // as WKGameData.m_wkCurrentGameStep
            public bool HostChallenged, NonHostChallenged;
        }

        readonly List<Game> m_games = new List<Game>();
        int m_nextGameId = 1;

        /// <summary>The game with this id, or null (for tests).</summary>
        public Game FindGame(string gameId) { lock (m_lock) return GameById(gameId); }
        /// <summary>Every game the server keeps, oldest first (for tests).</summary>
        public IReadOnlyList<Game> Games { get { lock (m_lock) return m_games.ToList(); } }
        /// <summary>Drops a game, as a server that no longer keeps it (for tests).</summary>
        public void ForgetGame(string gameId) { lock (m_lock) m_games.RemoveAll(g => g.GameId == gameId); }

        Game GameById(string gameId) => m_games.FirstOrDefault(g => g.GameId == gameId);
        static int PlayerIndex(Game game, User user) => game.Players.FindIndex(p => p.UserId == user.UserId);
        int ActiveGameCount(User user) => m_games.Count(g => g.Active && PlayerIndex(g, user) >= 0);

        // ---- the step order (WKGameData) ----
        /// <summary>0 = host, 1 = nonhost, -1 = nobody (game over).</summary>
        static int ActorForStep(int step)
        {
            switch (step)
            {
                case 0: case 3: case 4: case 5: case 9: case 10: case 11: case 15: case 16: return 0;
                case 1: case 2: case 6: case 7: case 8: case 12: case 13: case 14: case 17: return 1;
                default: return -1;
            }
        }

        static int TurnTypeForStep(int step)
        {
            switch (step)
            {
                case 0: case 1: case 5: case 7: case 11: case 13: return SubAnswer;
                case 2: case 3: case 8: case 9: case 14: case 15: return SubReview;
                case 4: case 6: case 10: case 12: case 16: case 17: return SubChallengeResponse;
                default: return -1;
            }
        }

        /// <summary>Moves the step as WKGameData's Apply*Action do. A review challenges when its
        /// m_challengeIndices is not null (even an empty list).</summary>
        static void AdvanceStep(Game g, int turnType, bool challenged)
        {
            int s = g.Step;
            if (turnType == SubAnswer)
            {
                if (s == 0) g.Step = 1;
                else if (s == 5 || s == 11) g.Step += g.NonHostChallenged ? 1 : 2;
                else g.Step++;
            }
            else if (turnType == SubReview)
            {
                if (s == 3 || s == 9 || s == 15)
                {
                    if (challenged) g.NonHostChallenged = true;
                    if (s == 15) g.Step = g.HostChallenged ? 16 : g.NonHostChallenged ? 17 : 18;
                    else g.Step += g.HostChallenged ? 1 : 2;
                }
                else
                {
                    if (challenged) g.HostChallenged = true;
                    g.Step++;
                }
            }
            else
            {
                if (s == 4 || s == 10 || s == 16)
                {
                    g.HostChallenged = false;
                    if (s == 16) g.Step = g.NonHostChallenged ? 17 : 18;
                    else g.Step++;
                }
                else
                {
                    g.NonHostChallenged = false;
                    g.Step++;
                }
            }
        }

        /// <summary>Checks the turn data's shape for the turn type; tells whether a review challenged.</summary>
        static bool ReadTurnData(string turnData, int turnType, out bool challenged)
        {
            challenged = false;
            JObject o;
            try { o = JToken.Parse(turnData ?? "") as JObject; }
            catch (JsonException) { return false; }
            if (o == null) return false;
            if (turnType == SubAnswer) return o["m_answers"] is JArray;
            string key = turnType == SubReview ? "m_challengeIndices" : "m_rejectedIndices";
            JToken list = o[key];
            if (list != null && list.Type != JTokenType.Null && !(list is JArray)) return false;
            challenged = list is JArray;
            return true;
        }

        // ---- the log ----
        void Append(Game g, int playerId, int type, int subtype, string data)
        {
            long now = NowMs();
            g.Actions.Add(new LoggedAction { playerId = playerId, actionType = type, actionSubtype = subtype, timeStamp = now, actionData = data });
            g.LastActionTime = now;
        }

        static JObject PlayerJson(int index, Player p, bool whole)
        {
            var o = new JObject { ["playerId"] = "" + index };
            if (whole)
            {
                o["userId"] = p.UserId;
                if (p.FacebookId != null) o["facebookId"] = p.FacebookId;
                o["displayName"] = p.DisplayName;
            }
            o["playerStatus"] = p.Status;
            return o;
        }

        /// <summary>Sets the statuses and logs one PlayerList action with the players that changed.</summary>
        void SetStatuses(Game g, int actingPlayer, params (int index, int status)[] changes)
        {
            var list = new JArray();
            foreach (var (index, status) in changes)
            {
                if (index >= g.Players.Count || g.Players[index].Status == status) continue;
                g.Players[index].Status = status;
                list.Add(PlayerJson(index, g.Players[index], false));
            }
            if (list.Count > 0) Append(g, actingPlayer, ActPlayerList, 0, list.ToString(Formatting.None));
        }

        /// <summary>The status a player gets when the step's actor is (or is not) them.</summary>
        static int StatusFor(Game g, int index)
        {
            int actor = ActorForStep(g.Step);
            if (actor != index) return Waiting;
            int current = g.Players[index].Status;
            // An invitee who has not played yet is Invited (their "your turn"), not TakingTurn.
            return index > 0 && current == WaitingToInvite ? Invited : TakingTurn;
        }

        void DealRound(Game g)
        {
            var required = RequiredAlphabet.OrderBy(_ => m_random.Next()).Take(RequiredLetterCount).ToArray();
            var bonus = Alphabet.Except(required).OrderBy(_ => m_random.Next()).Take(BonusLetterCount).ToArray();
            var used = new HashSet<string>(g.Rounds.SelectMany(r => r.Categories));
            var all = g.PackIds.SelectMany(id => CategoryPacks[id]).Distinct().ToList();
            var fresh = all.Where(c => !used.Contains(c)).OrderBy(_ => m_random.Next()).ToList();
            if (fresh.Count < CategoriesPerRound)
                fresh.AddRange(all.Where(c => !fresh.Contains(c)).OrderBy(_ => m_random.Next()));
            var round = new Round { Letters = new string(required) + "|" + new string(bonus), Categories = fresh.Take(CategoriesPerRound).ToArray() };
            g.Rounds.Add(round);
            var data = new JObject { ["letters"] = round.Letters, ["categories"] = new JArray(round.Categories) };
            Append(g, 0, ActNonTurnState, SubRoundStart, data.ToString(Formatting.None));
        }

        /// <summary>The actions after afterActionId. A client that is ahead gets an empty update that
        /// starts right after its id (never a lower start with an empty list).</summary>
        static JObject UpdateJson(Game g, int afterActionId)
        {
            if (afterActionId < 0) afterActionId = 0;
            var actions = new JArray();
            for (int i = afterActionId; i < g.Actions.Count; i++) actions.Add(JObject.FromObject(g.Actions[i]));
            return new JObject
            {
                ["gameId"] = g.GameId,
                ["turnId"] = g.TurnId,
                ["actionStartId"] = afterActionId + 1,
                ["actionEndId"] = Math.Max(afterActionId, g.Actions.Count),
                ["actionUpdates"] = actions,
                ["lastActionTime"] = g.LastActionTime
            };
        }

        static JObject WithUpdate(int status, Game g, int afterActionId) =>
            new JObject { ["status"] = status, ["gameUpdate"] = UpdateJson(g, afterActionId) };

        Game NewGame(User host, int matchType, int[] packIds)
        {
            var g = new Game { GameId = "" + m_nextGameId++, MatchType = matchType, PackIds = packIds };
            g.Players.Add(new Player { UserId = host.UserId, DisplayName = host.Username, FacebookId = host.FacebookId, Status = TakingTurn });
            m_games.Add(g);
            return g;
        }

        void LogStart(Game g)
        {
            var players = new JArray();
            for (int i = 0; i < g.Players.Count; i++) players.Add(PlayerJson(i, g.Players[i], true));
            Append(g, 0, ActPlayerList, 0, players.ToString(Formatting.None));
            Append(g, 0, ActMatchType, 0, new JObject { ["matchType"] = g.MatchType }.ToString(Formatting.None));
            Append(g, 0, ActNonTurnState, SubCategoryIds, string.Join("|", g.PackIds));
            DealRound(g);
        }

        // ---- endpoints ----
        JObject CreateGame(User user, NameValueCollection f)
        {
            var invitees = new List<User>();
            var invalid = new JArray();
            string[] kinds = { "userId", "username", "email", "facebookId" };
            for (int kind = 0; kind < kinds.Length; kind++)
            {
                for (int n = 1; f[kinds[kind] + n] != null; n++)
                {
                    string key = f[kinds[kind] + n];
                    User found = kind == 0 ? UserById(key) : kind == 1 ? UserByUsername(key) : kind == 2 ? UserByEmail(key) : UserByFacebookId(key);
                    if (found == null || found == user) invalid.Add(new JObject { ["inviteType"] = kind, ["displayName"] = key });
                    else if (!invitees.Contains(found)) invitees.Add(found);
                }
            }
            if (invalid.Count > 0) return new JObject { ["status"] = InvalidInvite, ["invalidInvites"] = invalid };
            if (invitees.Count != 1) return Status(InvalidRequest);   // a game is for two players
            if (ActiveGameCount(user) >= MaxActiveGames) return Status(MaxActiveGamesReached);

            var g = NewGame(user, MatchInvitation, PackIdsFrom(f["categories"]));
            User other = invitees[0];
            g.Players.Add(new Player { UserId = other.UserId, DisplayName = other.Username, FacebookId = other.FacebookId, Status = WaitingToInvite });
            LogStart(g);
            return WithUpdate(Success, g, 0);
        }

        /// <summary>"0|3|5" into known, distinct pack ids; pack 0 when none is left.</summary>
        static int[] PackIdsFrom(string categories)
        {
            var ids = (categories ?? "").Split('|')
                .Select(s => int.TryParse(s, out int v) ? v : -1)
                .Where(v => v >= 0 && v < CategoryPacks.Length).Distinct().ToArray();
            return ids.Length > 0 ? ids : new[] { 0 };
        }

        JObject FindRandomMatch(User user, NameValueCollection f)
        {
            if (ActiveGameCount(user) >= MaxActiveGames) return Status(MaxActiveGamesReached);
            Game g = m_games.FirstOrDefault(x => x.Active && x.MatchType == MatchRandom && x.Players.Count == 1 && x.Players[0].UserId != user.UserId);
            if (g == null)
            {
                g = NewGame(user, MatchRandom, new[] { 0 });
                LogStart(g);
                return WithUpdate(Success, g, 0);
            }
            // Join as the nonhost: TakingTurn if the host has already answered, else Waiting.
            var p = new Player { UserId = user.UserId, DisplayName = user.Username, FacebookId = user.FacebookId };
            g.Players.Add(p);
            p.Status = ActorForStep(g.Step) == 1 ? TakingTurn : Waiting;
            Append(g, 1, ActPlayerState, 0, PlayerJson(1, p, true).ToString(Formatting.None));
            return WithUpdate(Success, g, 0);
        }

        // The active game the form names, with the user's index in it; else the status that refuses the request.
        JObject ActiveGame(User user, NameValueCollection f, out Game g, out int me)
        {
            g = GameById(f["gameId"]);
            me = g == null ? -1 : PlayerIndex(g, user);
            if (g == null) return Status(GameNotFound);
            if (me < 0) return Status(UserNotInGame);
            return g.Active ? null : Status(GameIsInactive);
        }

        JObject TakeTurn(User user, NameValueCollection f)
        {
            JObject refused = ActiveGame(user, f, out Game g, out int me);
            if (refused != null) return refused;
            int after = IntField(f, "actionId", 0);
            var answer = new JObject { ["status"] = Success, ["numTokens"] = user.Tokens };

            int myStatus = g.Players[me].Status;
            if (ActorForStep(g.Step) != me || (myStatus != TakingTurn && myStatus != Invited))
                answer["status"] = NotUsersTurn;
            else if (IntField(f, "turnId", -1) != g.TurnId)
                answer["status"] = InvalidTurnId;
            if ((int)answer["status"] != Success)
            {
                answer["gameUpdate"] = UpdateJson(g, after);
                return answer;
            }

            int turnType = IntField(f, "turnType", -1);
            int kind = turnType == SubReviewWithChallenges ? SubReview : turnType;
            string turnData = f["turnData"];
            if (kind != TurnTypeForStep(g.Step) || !ReadTurnData(turnData, kind, out bool challenged))
                return new JObject { ["status"] = InvalidTurnData, ["numTokens"] = user.Tokens };
            int usedTokens = IntField(f, "usedTokens", 0);
            if (usedTokens < 0) return new JObject { ["status"] = InvalidRequest, ["numTokens"] = user.Tokens };
            if (usedTokens > user.Tokens) return new JObject { ["status"] = NotEnoughTokens, ["numTokens"] = user.Tokens };

            user.Tokens -= usedTokens;
            Append(g, me, ActTurn, turnType, turnData);
            AdvanceStep(g, kind, challenged);
            g.TurnId++;
            if ((g.Step == 5 && g.Rounds.Count == 1) || (g.Step == 11 && g.Rounds.Count == 2)) DealRound(g);
            if (g.Step >= LastStep)
            {
                SetStatuses(g, me, (0, Waiting), (1, Waiting));
                g.Active = false;
                Append(g, me, ActGameState, 0, new JObject { ["gameStatus"] = GameFinished }.ToString(Formatting.None));
            }
            else if (g.Players.Count > 1)
                SetStatuses(g, me, (0, StatusFor(g, 0)), (1, StatusFor(g, 1)));
            else
                SetStatuses(g, me, (0, StatusFor(g, 0)));   // random game still waiting for an opponent
            answer["numTokens"] = user.Tokens;
            answer["gameUpdate"] = UpdateJson(g, after);
            return answer;
        }

        JObject SendGameChat(User user, NameValueCollection f)
        {
            JObject refused = ActiveGame(user, f, out Game g, out int me);
            if (refused != null) return refused;
            string message = f["message"];
            if (string.IsNullOrWhiteSpace(message)) return Status(InvalidRequest);
            Append(g, me, ActMessage, 0, message);
            return WithUpdate(Success, g, IntField(f, "actionId", 0));
        }

        JObject GetGameUpdates(User user, NameValueCollection f)
        {
            var updates = new JArray();
            var invalid = new JArray();
            var listed = new HashSet<string>();
            for (int n = 1; f["gameId" + n] != null; n++)
            {
                string id = f["gameId" + n];
                listed.Add(id);
                Game g = GameById(id);
                if (g == null || PlayerIndex(g, user) < 0) { invalid.Add(id); continue; }
                int after = IntField(f, "actionId" + n, 0);
                if (after < g.Actions.Count) updates.Add(UpdateJson(g, after));
            }
            bool includeInactive = string.Equals(f["includeInactive"], "true", StringComparison.OrdinalIgnoreCase);
            foreach (Game g in m_games)
            {
                int me = PlayerIndex(g, user);
                // An invitee sees the game once the host has played (WaitingToInvite -> Invited).
                if (me < 0 || listed.Contains(g.GameId) || g.Players[me].Status == WaitingToInvite) continue;
                if (!g.Active && !includeInactive) continue;
                updates.Add(UpdateJson(g, 0));
            }
            int badges = m_games.Count(g => g.Active && PlayerIndex(g, user) is int i && i >= 0 &&
                                            (g.Players[i].Status == TakingTurn || g.Players[i].Status == Invited));
            long timeOffset = long.TryParse(f["clientTime"], out long clientTime) ? clientTime - NowMs() : 0;
            return new JObject
            {
                ["status"] = Success,
                ["timeOffset"] = timeOffset,
                ["gameUpdates"] = updates,
                ["invalidGameIds"] = invalid,
                ["numBadges"] = badges,
                ["numTokens"] = user.Tokens,
                ["facebookLinkId"] = user.FacebookId ?? "",
                ["facebookPosting"] = user.FacebookPosting
            };
        }

        JObject Resign(User user, NameValueCollection f)
        {
            JObject refused = ActiveGame(user, f, out Game g, out int me);
            if (refused != null) return refused;
            var changes = new List<(int, int)> { (me, Resigned) };
            for (int i = 0; i < g.Players.Count; i++) if (i != me) changes.Add((i, Won));
            SetStatuses(g, me, changes.ToArray());
            g.Active = false;
            Append(g, me, ActGameState, 0, new JObject { ["gameStatus"] = GameFinished }.ToString(Formatting.None));
            return WithUpdate(Success, g, IntField(f, "actionId", 0));
        }

        JObject DeclineInvitation(User user, NameValueCollection f)
        {
            JObject refused = ActiveGame(user, f, out Game g, out int me);
            if (refused != null) return refused;
            int status = g.Players[me].Status;
            if (me == 0 || (status != WaitingToInvite && status != Invited)) return Status(UserNotInvited);
            SetStatuses(g, me, (me, DeclinedInvitation));
            g.Active = false;
            Append(g, me, ActGameState, 0, new JObject { ["gameStatus"] = GameFinished }.ToString(Formatting.None));
            return WithUpdate(Success, g, IntField(f, "actionId", 0));
        }
    }
}
