/*
 * Keeps the state of a three-round, two-player word game on top of SocialCoreGameData: the rounds,
 * a step counter from 0 to 18, and two pending-challenge flags. Server actions come in through
 * ApplyTurnAction and ApplyNonTurnStateAction and are deserialized from JSON by subtype.
 * RoundStart appends a round, while Answer, Review and ChallengeResponse write into the round
 * picked by GameRoundForCurrentStep, advance the step and score answers once no challenge is open.
 * UpdateCurrentRoundIndex then derives the round index from the step. Player "0" is the host, and
 * every your/their field is seen from the local player.
 */
using System.Collections.Generic;
using UnityEngine;

public class WKGameData : SocialCoreGameData {

    // fields -----------
    public List<WKGameRound> m_wkGameRounds   = null;
    /// <summary>
    /// Null unless a CategoryIds action carried a non-empty string. ToJsonString then leaves the
    /// key out.
    /// </summary>
    public int[] m_wkCategoryPackIds          = null;
    public int m_wkCurrentRoundIndex          = 0;
    public int m_wkCurrentGameStep            = 0; // Starts at 0, reaches 18
    /// <summary>
    /// Set by a review at step 2, 8 or 14 that carries challenges against the host's answers, and
    /// cleared by the response at step 4, 10 or 16. While it is set, step 3, 9 or 15 advances by
    /// one into that response step.
    /// </summary>
    public bool m_wkHostChallenged            = false;
    /// <summary>
    /// Set by a review at step 3, 9 or 15 that carries challenges against the non-host's answers,
    /// and cleared by the response at step 6, 12 or 17. It decides whether the next host answer at
    /// step 5 or 11 advances by one or by two.
    /// </summary>
    public bool m_wkNonHostChallenged         = false;

    // constructor -----------
    public WKGameData() : this(null)
    {
    }

    public WKGameData(string gameId) : base(gameId)
    {
        m_wkGameRounds = new List<WKGameRound>();
        m_wkCurrentRoundIndex = 0;
        m_wkCurrentGameStep = 0;
        m_wkHostChallenged = false;
        m_wkNonHostChallenged = false;
        m_wkCategoryPackIds = null;
    }

    public class WKGamePhase
    {
        public const int HostAnswer = 0;
        public const int NonHostAnswer = 1;
        public const int NonHostReview = 2;
        public const int HostReview = 3;
        public const int HostChallengeResponse = 4;
        public const int NonHostChallengeResponse = 5;
    }

    /// <summary>
    /// Results returned by GetGameStatus, always from the local player's side.
    /// </summary>
    public class WKGameStatus
    {
        public const int InProgress     = 0;
        public const int YouWon         = 1;
        public const int YouLost        = 2;
        public const int TieGame        = 3;
        public const int OpponentResigned = 4;
        public const int YouResigned    = 5;
        public const int OpponentDeclined = 6;
        public const int YouDeclined    = 7;
    }

    /// <summary>
    /// A finished game (round index 3) or one aborted by timeout is never active. Otherwise the
    /// game is active only when the local player is taking a turn or has been invited.
    /// </summary>
    public override bool IsGameActive()
    {
        SocialCorePlayerStatus localPlayerStatus = m_players[m_playerId].m_playerStatus;
        if (m_wkCurrentRoundIndex == 3 || m_gameStatus == SocialCoreGameStatus.AbortedByTimeout) {
            return false;
        }
        // my turn
        if (localPlayerStatus == SocialCorePlayerStatus.TakingTurn ||
            localPlayerStatus == SocialCorePlayerStatus.Invited) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds the JSON by hand. Top-level values are concatenated as they are, while players,
    /// messages and rounds each write themselves through their own ToJsonString.
    /// </summary>
    public override string ToJsonString ()
    {
        string jsonStr = "{" +
                            "\"m_gameId\":\"" + m_gameId + "\"," +
                            "\"m_gameStatus\":\"" + m_gameStatus + "\"," +
                            "\"m_playerId\":\"" + m_playerId + "\"," +
                            "\"m_players\":{";
        int i = 0;
        int playerCount = m_players.Count;
        // Players are looked up by the string of their position, so the keys must run "0", "1", …
        // up to Count-1.
        while (i < playerCount) {
            string index = "" + i;
            jsonStr += "\"" + index + "\"" + ":" + m_players[index].ToJsonString();
            if (i + 1 < playerCount) {
                jsonStr += ",";
            }
            i++;
        }
        jsonStr += "}," +
                    "\"m_turnId\":" + m_turnId + "," +
                    "\"m_actionId\":" + m_actionId + "," +
                    "\"m_lastActionTime\":" + m_lastActionTime + "," +
                    "\"m_matchType\":\"" + m_matchType + "\"," +
                    "\"m_acceptedInvitation\":\"" + m_acceptedInvitation + "\"," +
                    "\"m_recentlyFinishedPurgeTime\":" + m_recentlyFinishedPurgeTime + "," +
                    "\"m_messages\":[";
        int messageIndex = 0, messageCount = m_messages.Count;
        while (messageIndex < messageCount) {
            jsonStr += m_messages[messageIndex].ToJsonString();
            if (messageIndex + 1 < messageCount) {
                jsonStr += ",";
            }
            messageIndex++;
        }
        jsonStr += "]," +
                    "\"m_wkGameRounds\":[";
        int roundIndex = 0, roundCount = m_wkGameRounds.Count;
        while (roundIndex < roundCount) {
            jsonStr += m_wkGameRounds[roundIndex].ToJsonString();
            if (roundIndex + 1 < roundCount) {
                jsonStr += ",";
            }
            roundIndex++;
        }
        jsonStr += "],";
        if (m_wkCategoryPackIds != null) {
            jsonStr += "\"m_wkCategoryPackIds\":[";
            int packIndex = 0, packCount = m_wkCategoryPackIds.Length;
            while (packIndex < packCount) {
                jsonStr += m_wkCategoryPackIds[packIndex];
                if (packIndex + 1 < packCount) {
                    jsonStr += ",";
                }
                packIndex++;
            }
            jsonStr += "],";
        }
        // Concatenating a bool gives True or False, so both flags come out as quoted strings
        // rather than JSON booleans.
        jsonStr += "\"m_wkCurrentGameStep\":" + m_wkCurrentGameStep + "," +
                   "\"m_wkHostChallenged\":\"" + m_wkHostChallenged + "\"," +
                   "\"m_wkNonHostChallenged\":\"" + m_wkNonHostChallenged + "\"," +
                   "\"m_wkCurrentRoundIndex\":" + m_wkCurrentRoundIndex + "}";
        return jsonStr;
    }

    /// <summary>
    /// Checks run in a fixed order: declined or expired invitations, then resignations or expired
    /// turns, then explicit win, loss or tie, then round progress, and finally the score totals.
    /// Player "0" is tested before player "1" in each pair, so if both declined, player 0's case
    /// decides.
    /// </summary>
    public int GetGameStatus()
    {
        bool isHost = IsLocalPlayerHost();
        SocialCorePlayerStatus firstPlayerStatus = m_players["0"].m_playerStatus;
        SocialCorePlayerStatus secondPlayerStatus = SocialCorePlayerStatus.NoPlayerFound;
        // With one player, the second status stays NoPlayerFound, so only player 0 can trigger the
        // checks below.
        if (m_players.Count > 1) {
            secondPlayerStatus = m_players["1"].m_playerStatus;
        }
        if (firstPlayerStatus == SocialCorePlayerStatus.DeclinedInvitation ||
            firstPlayerStatus == SocialCorePlayerStatus.InvitationExpired) {
            if (isHost) {
                return WKGameStatus.YouDeclined;
            } else {
                return WKGameStatus.OpponentDeclined;
            }
        }
        if (secondPlayerStatus == SocialCorePlayerStatus.DeclinedInvitation ||
            secondPlayerStatus == SocialCorePlayerStatus.InvitationExpired) {
            if (isHost) {
                return WKGameStatus.OpponentDeclined;
            } else {
                return WKGameStatus.YouDeclined;
            }
        }
        if  (firstPlayerStatus == SocialCorePlayerStatus.Resigned ||
             firstPlayerStatus == SocialCorePlayerStatus.TurnExpired) {
            if (isHost) {
                return WKGameStatus.YouResigned;
            } else {
                return WKGameStatus.OpponentResigned;
            }
        }
        if  (secondPlayerStatus == SocialCorePlayerStatus.Resigned ||
             secondPlayerStatus == SocialCorePlayerStatus.TurnExpired) {
            if (isHost) {
                return WKGameStatus.OpponentResigned;
            } else {
                return WKGameStatus.YouResigned;
            }
        }
        // Either the host won or the non-host lost. For example, a second player marked Lost makes
        // a non-host local player see YouLost.
        if (firstPlayerStatus == SocialCorePlayerStatus.Won ||
            secondPlayerStatus == SocialCorePlayerStatus.Lost) {
            if (isHost) {
                return WKGameStatus.YouWon;
            } else {
                return WKGameStatus.YouLost;
            }
        }
        if (secondPlayerStatus == SocialCorePlayerStatus.Won ||
            firstPlayerStatus == SocialCorePlayerStatus.Lost) {
            if (isHost) {
                return WKGameStatus.YouLost;
            } else {
                return WKGameStatus.YouWon;
            }
        }
        if (firstPlayerStatus == SocialCorePlayerStatus.Tied ||
            secondPlayerStatus == SocialCorePlayerStatus.Tied) {
            return WKGameStatus.TieGame;
        }
        // Without an explicit outcome, the game counts as in progress until step 18 sets the round
        // index to 3.
        if (m_wkCurrentRoundIndex < 3) {
            return WKGameStatus.InProgress;
        }

        // The totals cover rounds 0–2. For example, 40 against 35 gives YouWon, and 38 against 38
        // gives TieGame.
        int yourTotalScore = GetYourTotalScore();
        int theirTotalScore = GetTheirTotalScore();
        if (yourTotalScore > theirTotalScore) {
            return WKGameStatus.YouWon;
        } else if (yourTotalScore < theirTotalScore) {
            return WKGameStatus.YouLost;
        } else {
            return WKGameStatus.TieGame;
        }
    }

    /// <summary>
    /// The host is player id "0", and a null id counts as not host.
    /// </summary>
    public bool IsLocalPlayerHost ()
    {
        return m_playerId != null && m_playerId.Equals("0");
    }

    public SocialCoreGamePlayer GetYourGamePlayer() {
        return IsLocalPlayerHost() ? m_players["0"] : m_players["1"];
    }

    /// <summary>
    /// In a random match with fewer than two players there is no opponent yet, and null is
    /// returned. The name getters below return the "&lt;Random Opponent&gt;" placeholder in the
    /// same case.
    /// </summary>
    public SocialCoreGamePlayer GetTheirGamePlayer() {
        if (m_matchType.Equals(MatchType.Random) && m_players.Count < 2) {
            return null;
        }
        return IsLocalPlayerHost() ? m_players["1"] : m_players["0"];
    }

    public string GetTheirUserId() {
        if (m_matchType.Equals(MatchType.Random) && m_players.Count < 2) {
            return null;
        }
        return GetTheirGamePlayer().m_userId;
    }

    public string GetYourDisplayName() {
        return GetYourGamePlayer().m_displayName;
    }

    public string GetTheirDisplayName() {
        if (m_matchType.Equals(MatchType.Random) && m_players.Count < 2) {
            return "<Random Opponent>";
        }
        return GetTheirGamePlayer().m_displayName;
    }

    public string GetTheirFacebookName() {
        string theirFacebookId = GetTheirFacebookId();
        if (theirFacebookId == null) {
            return null;
        }
        FacebookCacheEntry cacheEntry = FCFacebookManager.GetInstance().GetCacheEntry(theirFacebookId);
        if (cacheEntry != null) {
            return cacheEntry.m_displayName;
        }
        return null;
    }

    public string GetYourFacebookId() {
        return GetYourGamePlayer().m_facebookId;
    }

    public string GetTheirFacebookId() {
        SocialCoreGamePlayer gamePlayer = GetTheirGamePlayer();
        if (gamePlayer == null) {
            return null;
        }
        return gamePlayer.m_facebookId;
    }

    /// <summary>
    /// "0" gives the host's name; any other id is treated as player "1".
    /// </summary>
    public string GetDisplayName(string playerId) {
        if (playerId.Equals("0")) {
            return m_players["0"].m_displayName;
        }
        if (m_matchType.Equals(MatchType.Random) && m_players.Count < 2) {
            return "<Random Opponent>";
        }
        return m_players["1"].m_displayName;
    }

    /// <summary>
    /// Sums only the rounds before the current index. A round whose score has not been calculated
    /// adds its initial -1. For example, at step 6 round 0 counts even though its non-host score is
    /// resolved only by that step.
    /// </summary>
    public int GetYourTotalScore() {
        int yourTotalScore = 0;
        int currentRoundIndex = m_wkCurrentRoundIndex;
        for (int i = 0; i < currentRoundIndex; i++) {
            yourTotalScore += m_wkGameRounds[i].m_yourScore;
        }
        return yourTotalScore;
    }

    public int GetTheirTotalScore() {
        int theirTotalScore = 0;
        int currentRoundIndex = m_wkCurrentRoundIndex;
        for (int i = 0; i < currentRoundIndex; i++) {
            theirTotalScore += m_wkGameRounds[i].m_theirScore;
        }
        return theirTotalScore;
    }

    //// ------- public methods ----------
    public WKGameRound CurrentGameRound {
        // Follows m_wkCurrentRoundIndex. At steps 5–6 and 11–12 this already points to the next
        // round, while GameRoundForCurrentStep may still return the previous one.
        get {
            return m_wkGameRounds[m_wkCurrentRoundIndex];
        }
    }

    public int CurrentRoundIndex {
        get {
            return m_wkCurrentRoundIndex;
        }
    }

    public WKGameRound GetGameRound(int roundIndex) {
        return m_wkGameRounds[roundIndex];
    }

    /// <summary>
    /// Review and ReviewWithChallenges share one handler. Other subtypes are ignored, leaving the
    /// state untouched.
    /// </summary>
    public override void ApplyTurnAction(GameAction action) {
        if (action.actionSubtype == WKActionType.Answer) {
            ApplyAnswerAction(action.playerId, Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<WKAnswerAction>(action.actionData));
        } else if (action.actionSubtype == WKActionType.Review || action.actionSubtype == WKActionType.ReviewWithChallenges) {
            ApplyReviewAction(action.playerId, Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<WKReviewAction>(action.actionData));
        } else if (action.actionSubtype == WKActionType.ChallengeResponse) {
            ApplyChallengeResponseAction(action.playerId, Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<WKChallengeResponseAction>(action.actionData));
        }
    }

    /// <summary>
    /// RoundStart data is deserialized, while CategoryIds data is passed on as the raw
    /// pipe-separated string.
    /// </summary>
    public override void ApplyNonTurnStateAction(GameAction action) {
        if (action.actionSubtype == WKActionType.RoundStart) {
            ApplyRoundStartAction(Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<WKRoundStartAction>(action.actionData));
        } else if (action.actionSubtype == WKActionType.CategoryIds) {
            ApplyCategoryIdsAction(action.actionData);
        }
    }

    // NonTurn ------------
    public void ApplyCategoryIdsAction(string data) {
        m_wkCategoryPackIds = ParseCategoryPackIds(data);
    }

    public void ApplyRoundStartAction(WKRoundStartAction action) {
        string lettersRaw = action.letters;
        // The letters must hold a pipe. For example, "ABCD|XY" gives required "ABCD" and bonus
        // "XY". Without a pipe, IndexOf returns -1 and Substring throws.
        int pipeIndex = lettersRaw.IndexOf("|");
        string normalLetters = lettersRaw.Substring(0, pipeIndex);
        string bonusLetters = lettersRaw.Substring(pipeIndex+1);
        m_wkGameRounds.Add(new WKGameRound(normalLetters, bonusLetters, action.categories));
        // Points at the round just added. The next turn action overwrites this through
        // UpdateCurrentRoundIndex.
        m_wkCurrentRoundIndex = m_wkGameRounds.Count-1;
    }

    /// <summary>
    /// Entries that do not parse as ints are dropped. For example, "0|4|x|7" gives [0, 4, 7], and a
    /// null or empty string gives null.
    /// </summary>
    private int[] ParseCategoryPackIds(string packStr) {
        if (string.IsNullOrEmpty(packStr)) {
            return null;
        }
        string[] separated = packStr.Split('|');
        if (separated == null || separated.Length == 0) {
            return null;
        }
        int length = separated.Length;
        List<int> intList = new List<int>();
        int packId = 0;
        for (int i = 0; i < length; i++) {
            if (int.TryParse(separated[i], out packId)) {
                intList.Add(packId);
            }
        }
        return intList.ToArray();
    }

    // Turn ------------
    public void ApplyAnswerAction(int playerId, WKAnswerAction action) {
        // Steps 0, 5 and 11 are the host's answer steps for rounds 0, 1 and 2. Steps 1, 7 and 13
        // are the non-host's. The step, not playerId, decides which slot receives the data.
        if (m_wkCurrentGameStep == 0 || m_wkCurrentGameStep == 5 || m_wkCurrentGameStep == 11) {
            if (IsLocalPlayerHost()) {
                GameRoundForCurrentStep.m_yourAnswers = action.m_answers;
                GameRoundForCurrentStep.m_yourTimeBonus = action.m_timeBonus;
            } else {
                GameRoundForCurrentStep.m_theirAnswers = action.m_answers;
                GameRoundForCurrentStep.m_theirTimeBonus = action.m_timeBonus;
            }

            // transition to player that needs to respond to the challenge or the nonhost phase
            if (m_wkCurrentGameStep == 0) {
                m_wkCurrentGameStep++;
            }
            // transition to player reviewing the opponent's answers
            else if (m_wkCurrentGameStep == 5 || m_wkCurrentGameStep == 11) {
                // skip challengeResponseStep if nonhost player requested a review
                if (m_wkNonHostChallenged) {
                    m_wkCurrentGameStep++;
                } else {
                    // For example, with no challenge pending against the non-host, step 5 jumps to
                    // step 7, the non-host answer for round 1, and skips response step 6.
                    m_wkCurrentGameStep += 2;
                }
            }
        } else {
            if (IsLocalPlayerHost()) {
                GameRoundForCurrentStep.m_theirAnswers = action.m_answers;
                GameRoundForCurrentStep.m_theirTimeBonus = action.m_timeBonus;
            } else {
                GameRoundForCurrentStep.m_yourAnswers = action.m_answers;
                GameRoundForCurrentStep.m_yourTimeBonus = action.m_timeBonus;
            }
            m_wkCurrentGameStep++;
        }
        // Run after every turn action so that the round index always follows the new step.
        UpdateCurrentRoundIndex();
    }

    /// <summary>
    /// A review stores the reviewer's challenge indices and messages against the opponent's
    /// answers. Without challenges, the reviewed answers are scored at once; otherwise scoring
    /// waits for the challenge response.
    /// </summary>
    public void ApplyReviewAction(int playerId, WKReviewAction action) {
        bool isHost = IsLocalPlayerHost();
        int[] parsedIndices = StrArrayToIntArray(action.m_challengeIndices);
        // Only a null list means no challenge. An empty array still counts as a challenge and
        // leaves the score unset until a response arrives.
        bool challenged = (null != parsedIndices);
        // transition from nonHostReview to hostAnswer stage
        if (m_wkCurrentGameStep == 3 || m_wkCurrentGameStep == 9 || m_wkCurrentGameStep == 15) {
            if (challenged) {
                m_wkNonHostChallenged = true;
            }
            if (isHost) {
                GameRoundForCurrentStep.m_yourChallenges = parsedIndices;
                GameRoundForCurrentStep.m_yourChallengeMessages = action.m_challengeMessages;
            } else {
                GameRoundForCurrentStep.m_theirChallenges = parsedIndices;
                GameRoundForCurrentStep.m_theirChallengeMessages = action.m_challengeMessages;
            }
            if (!challenged) {
                CalculateScore(m_wkCurrentRoundIndex, !isHost);
            }
            // skip challengeResponseStep if there wasn't a challenge
            if (m_wkCurrentGameStep == 3 || m_wkCurrentGameStep == 9) {
                if (m_wkHostChallenged) {
                    m_wkCurrentGameStep++;
                } else {
                    m_wkCurrentGameStep += 2;
                }
            } else if (m_wkCurrentGameStep == 15) { // if gameStep is 15 (NonHostReview)
                // At step 15, a pending host challenge leads to 16. Otherwise a pending non-host
                // challenge leads to 17. With neither, the step goes to 18 and the game ends.
                if (m_wkHostChallenged) {
                    m_wkCurrentGameStep++;
                } else if (m_wkNonHostChallenged) {
                    m_wkCurrentGameStep += 2;
                } else {
                    m_wkCurrentGameStep += 3;
                }
            }
        } else {
            // Steps 2, 8 and 14 are the non-host's review of the host's answers. The indices go to
            // the non-host's slot and the host is scored.
            if (challenged) {
                m_wkHostChallenged = true;
            }
            if (isHost) {
                GameRoundForCurrentStep.m_theirChallenges = parsedIndices;
                GameRoundForCurrentStep.m_theirChallengeMessages = action.m_challengeMessages;
            } else {
                GameRoundForCurrentStep.m_yourChallenges = parsedIndices;
                GameRoundForCurrentStep.m_yourChallengeMessages = action.m_challengeMessages;
            }
            if (!challenged) {
                CalculateScore(m_wkCurrentRoundIndex, isHost);
            }
            m_wkCurrentGameStep++;
        }
        UpdateCurrentRoundIndex();
    }

    /// <summary>
    /// A challenge response stores rejected indices and messages in the slot of the player whose
    /// answers were challenged. It then scores that player for a fixed round and clears that side's
    /// challenge flag.
    /// </summary>
    public void ApplyChallengeResponseAction(int playerId, WKChallengeResponseAction action) {
        bool isHost = IsLocalPlayerHost();
        int[] parsedIndices = StrArrayToIntArray(action.m_rejectedIndices);
        // transition from challengeResponseHost stage to the next roundStart stage
        if (m_wkCurrentGameStep == 4 || m_wkCurrentGameStep == 10 || m_wkCurrentGameStep == 16) {
            m_wkHostChallenged = false;
            if (isHost) {
                GameRoundForCurrentStep.m_yourChallengeRejections = parsedIndices;
                GameRoundForCurrentStep.m_yourChallengeResponseMessages = action.m_messages;
            } else {
                GameRoundForCurrentStep.m_theirChallengeRejections = parsedIndices;
                GameRoundForCurrentStep.m_theirChallengeResponseMessages = action.m_messages;
            }
            if (m_wkCurrentGameStep == 4) {
                // The round is given explicitly, because the step alone would not name it.
                CalculateScore(0, isHost);
                m_wkCurrentGameStep++;
            } else if (m_wkCurrentGameStep == 10) {
                CalculateScore(1, isHost);
                m_wkCurrentGameStep++;
            } else if (m_wkCurrentGameStep == 16) {
                CalculateScore(2, isHost);
                // After the last host response, a pending non-host challenge still needs step 17.
                // Otherwise 16 + 2 = 18 ends the game.
                if (m_wkNonHostChallenged) {
                    m_wkCurrentGameStep++;
                } else {
                    m_wkCurrentGameStep += 2;
                }
            }
        }
        // transition from challengeResponseNonHost stage to the roundStart stage
        else {
            // Steps 6, 12 and 17 answer challenges against the non-host's answers. At steps 6 and
            // 12 they resolve the previous round after the next round's host answer.
            m_wkNonHostChallenged = false;
            if (isHost) {
                GameRoundForCurrentStep.m_theirChallengeRejections = parsedIndices;
                GameRoundForCurrentStep.m_theirChallengeResponseMessages = action.m_messages;
            } else {
                GameRoundForCurrentStep.m_yourChallengeRejections = parsedIndices;
                GameRoundForCurrentStep.m_yourChallengeResponseMessages = action.m_messages;
            }
            // Step 6 scores round 0 even though the round index is already 1.
            if (m_wkCurrentGameStep == 6) {
                CalculateScore(0, !isHost);
                m_wkCurrentGameStep++;
            } else if (m_wkCurrentGameStep == 12) {
                CalculateScore(1, !isHost);
                m_wkCurrentGameStep++;
            } else if (m_wkCurrentGameStep == 17) {
                CalculateScore(2, !isHost);
                m_wkCurrentGameStep++;
            }
        }
        UpdateCurrentRoundIndex();
    }

    /// <summary>
    /// Steps 0–4 map to round 0, 5–10 to round 1, 11–17 to round 2, and 18 to 3, the end marker.
    /// For example, step 6 gives index 1.
    /// </summary>
    private void UpdateCurrentRoundIndex() {
        if (m_wkCurrentGameStep <= 4) {
            m_wkCurrentRoundIndex = 0;
        } else if (m_wkCurrentGameStep <= 10) {
            m_wkCurrentRoundIndex = 1;
        } else if (m_wkCurrentGameStep <= 17) {
            m_wkCurrentRoundIndex = 2;
        } else {
            m_wkCurrentRoundIndex = 3; // end of game
        }
    }

    // Util
    private int[] StrArrayToIntArray(string[] strArray) {
        // A null input stays null, which the review handler reads as no challenge. Each entry that
        // does not parse becomes -1. For example, ["2", "a"] gives [2, -1].
        if (strArray == null) {
            return null;
        }
        int[] intArray = new int[strArray.Length];
        int i = 0;
        int l = strArray.Length;
        while (i < l) {
            // TryParse writes 0 on failure, so -1 is stored explicitly afterwards.
            if (!int.TryParse(strArray[i], out intArray[i])) {
                intArray[i] = -1;
            }
            i++;
        }
        return intArray;
    }

    /// <summary>
    /// Scores one player's answers in a round. The challenges used are the opponent's challenges
    /// against those answers, and the rejections are this player's replies to them. The player's
    /// time bonus is then added to the FCUtility result.
    /// </summary>
    private void CalculateScore(int gameRoundIndex, bool isLocalPlayer) {
        WKGameRound gameRound = m_wkGameRounds[gameRoundIndex];
        string requiredLetters = gameRound.m_requiredLetters;
        string bonusLetters = gameRound.m_bonusLetters;
        string[] answers = isLocalPlayer ? gameRound.m_yourAnswers : gameRound.m_theirAnswers;
        int[] challenges = isLocalPlayer ? gameRound.m_theirChallenges : gameRound.m_yourChallenges;
        int[] rejections = isLocalPlayer ? gameRound.m_yourChallengeRejections : gameRound.m_theirChallengeRejections;
        int score = FCUtility.CalculateScore(gameRoundIndex, answers, challenges, rejections, requiredLetters, bonusLetters);
        // change the score depending on the player
        if (isLocalPlayer) {
            gameRound.m_yourScore = score + gameRound.m_yourTimeBonus;
        } else {
            gameRound.m_theirScore = score + gameRound.m_theirTimeBonus;
        }
    }

    // private methods
    private WKGameRound GameRoundForCurrentStep {
        // Steps 0–4 and 6 map to round 0; steps 5, 7–10 and 12 to round 1; every later step to
        // round 2. Steps 6 and 12 stay on the earlier round because their responses follow the
        // next round's host answer.
        get {
            if (m_wkCurrentGameStep <= 4 || m_wkCurrentGameStep == 6) {
                return m_wkGameRounds[0];
            } else if (m_wkCurrentGameStep <= 10 || m_wkCurrentGameStep == 12) {
                return m_wkGameRounds[1];
            } else {
                return m_wkGameRounds[2];
            }
        }
    }

}
