/// <summary>
/// One round's letters, categories, answers, challenges and responses. Each pair is held from the
/// local player's point of view.
/// </summary>
public class WKGameRound {

    public string m_requiredLetters                     = null;
    public string m_bonusLetters                        = null;
    public string[] m_categories                        = null;
    public string[] m_yourAnswers                       = null;
    public string[] m_theirAnswers                      = null;
    /// <summary>
    /// m_yourChallenges are indices the local player challenged in the opponent's answers.
    /// m_theirChallenges are the reverse.
    /// </summary>
    public int[] m_yourChallenges                       = null;
    public int[] m_theirChallenges                      = null;
    public string[] m_yourChallengeMessages             = null;
    public string[] m_theirChallengeMessages            = null;
    /// <summary>
    /// m_yourChallengeRejections are indices of challenges against the local player's answers that
    /// the local player rejected. An entry that failed to parse is -1.
    /// </summary>
    public int[] m_yourChallengeRejections              = null;
    public int[] m_theirChallengeRejections             = null;
    public string[] m_yourChallengeResponseMessages     = null;
    public string[] m_theirChallengeResponseMessages    = null;
    /// <summary>
    /// -1 until the round is scored for that player.
    /// </summary>
    public int m_yourScore                              = -1;
    public int m_theirScore                             = -1;
    public int m_yourTimeBonus = 0;
    public int m_theirTimeBonus = 0;

	public WKGameRound() : this(null, null, null)
	{
	}

    public WKGameRound (string requiredLetters, string bonusLetters, string[] categories)
    {
        m_requiredLetters = requiredLetters;
        m_bonusLetters = bonusLetters;
        m_categories = categories;
        m_yourAnswers = null;
        m_theirAnswers = null;
        m_yourChallenges = null;
        m_theirChallenges = null;
        m_yourChallengeMessages = null;
        m_theirChallengeMessages = null;
        m_yourChallengeRejections = null;
        m_theirChallengeRejections = null;
        m_yourChallengeResponseMessages = null;
        m_theirChallengeResponseMessages = null;
        m_yourScore = -1;
        m_theirScore = -1;
        m_yourTimeBonus = 0;
        m_theirTimeBonus = 0;
    }

    /// <summary>
    /// m_categories must be non-null here. Unlike the fields below it has no null branch, so a
    /// round made with the parameterless constructor throws.
    /// </summary>
    public string ToJsonString()
    {
        string jsonStr = "{";
        jsonStr += "\"m_requiredLetters\":\"" + m_requiredLetters + "\",";
        jsonStr += "\"m_bonusLetters\":\"" + m_bonusLetters + "\",";

        jsonStr += "\"m_categories\":[";
        int j = 0, k = m_categories.Length;
        while (j < k) {
            string escapedString = FCUtility.EscapeJson(m_categories[j]);
            jsonStr += "\"" + escapedString + "\"";
            if (j + 1 < k) {
                jsonStr += ",";
            }
            j++;
        }
        jsonStr += "],";

        // Null arrays are written as JSON null and kept distinct from empty arrays, because a null
        // challenge list means "no challenge".
        jsonStr += "\"m_yourAnswers\":";
        if (m_yourAnswers == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int a = 0, b = m_yourAnswers.Length;
            while (a < b) {
                string escapedString = FCUtility.EscapeJson(m_yourAnswers[a]);
                jsonStr += "\"" + escapedString + "\"";
                if (a + 1 < b) {
                    jsonStr += ",";
                }
                a++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_theirAnswers\":";
        if (m_theirAnswers == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int c = 0, d = m_theirAnswers.Length;
            while (c < d) {
                string escapedString = FCUtility.EscapeJson(m_theirAnswers[c]);
                jsonStr += "\"" + escapedString + "\"";
                if (c + 1 < d) {
                    jsonStr += ",";
                }
                c++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_yourChallenges\":";
        if (m_yourChallenges == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int e = 0, f = m_yourChallenges.Length;
            while (e < f) {
                string challengeIndex = "" + m_yourChallenges[e];
                jsonStr += challengeIndex;
                if (e + 1 < f) {
                    jsonStr += ",";
                }
                e++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_theirChallenges\":";
        if (m_theirChallenges == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int g = 0, h = m_theirChallenges.Length;
            while (g < h) {
                string challengeIndex = "" + m_theirChallenges[g];
                jsonStr += challengeIndex;
                if (g + 1 < h) {
                    jsonStr += ",";
                }
                g++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_yourChallengeMessages\":";
        if (m_yourChallengeMessages == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int m = 0, n = m_yourChallengeMessages.Length;
            while (m < n) {
                string escapedString = FCUtility.EscapeJson(m_yourChallengeMessages[m]);
                jsonStr += "\"" + escapedString + "\"";
                if (m + 1 < n) {
                    jsonStr += ",";
                }
                m++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_theirChallengeMessages\":";
        if (m_theirChallengeMessages == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int o = 0, p = m_theirChallengeMessages.Length;
            while (o < p) {
                string escapedString = FCUtility.EscapeJson(m_theirChallengeMessages[o]);
                jsonStr += "\"" + escapedString + "\"";
                if (o + 1 < p) {
                    jsonStr += ",";
                }
                o++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_yourChallengeRejections\":";
        if (m_yourChallengeRejections == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int q = 0, r = m_yourChallengeRejections.Length;
            while (q < r) {
                string challengeIndex = "" + m_yourChallengeRejections[q];
                jsonStr += challengeIndex;
                if (q + 1 < r) {
                    jsonStr += ",";
                }
                q++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_theirChallengeRejections\":";
        if (m_theirChallengeRejections == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int s = 0, t = m_theirChallengeRejections.Length;
            while (s < t) {
                string challengeIndex = "" + m_theirChallengeRejections[s];
                jsonStr += challengeIndex;
                if (s + 1 < t) {
                    jsonStr += ",";
                }
                s++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_yourChallengeResponseMessages\":";
        if (m_yourChallengeResponseMessages == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int u = 0, v = m_yourChallengeResponseMessages.Length;
            while (u < v) {
                string escapedString = FCUtility.EscapeJson(m_yourChallengeResponseMessages[u]);
                jsonStr += "\"" + escapedString + "\"";
                if (u + 1 < v) {
                    jsonStr += ",";
                }
                u++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_theirChallengeResponseMessages\":";
        if (m_theirChallengeResponseMessages == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int w = 0, x = m_theirChallengeResponseMessages.Length;
            while (w < x) {
                string escapedString = FCUtility.EscapeJson(m_theirChallengeResponseMessages[w]);
                jsonStr += "\"" + escapedString + "\"";
                if (w + 1 < x) {
                    jsonStr += ",";
                }
                w++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_yourScore\":" + m_yourScore + ",";
        jsonStr += "\"m_theirScore\":" + m_theirScore + ",";
        jsonStr += "\"m_yourTimeBonus\":" + m_yourTimeBonus + ",";
        // The last field has no trailing comma, so any new field must go before it or move the
        // comma.
        jsonStr += "\"m_theirTimeBonus\":" + m_theirTimeBonus;
        jsonStr += "}";
        return jsonStr;
    }

}
