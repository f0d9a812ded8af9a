/// <summary>
/// Holds one round: its required and bonus letters, categories, both players' answers, challenge
/// indices and messages, rejections and response messages, plus scores and time bonuses. "Your" and
/// "their" are from the local player's side, as WKGameData fills them. Scores start at -1 and array
/// fields at null until the matching action arrives. ToJsonString writes null for an unset array
/// and escapes string entries with FCUtility.EscapeJson, while int arrays are written bare. It
/// reads m_categories without a null check, so categories must be set before serializing.
/// </summary>
public class WKGameRound {

    public string m_requiredLetters                     = null;
    public string m_bonusLetters                        = null;
    public string[] m_categories                        = null;
    public string[] m_yourAnswers                       = null;
    public string[] m_theirAnswers                      = null;
    public int[] m_yourChallenges                       = null;
    public int[] m_theirChallenges                      = null;
    public string[] m_yourChallengeMessages             = null;
    public string[] m_theirChallengeMessages            = null;
    public int[] m_yourChallengeRejections              = null;
    public int[] m_theirChallengeRejections             = null;
    public string[] m_yourChallengeResponseMessages     = null;
    public string[] m_theirChallengeResponseMessages    = null;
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

    public string ToJsonString()
    {
        string jsonStr = "{";
        jsonStr += "\"m_requiredLetters\":\"" + m_requiredLetters + "\",";
        jsonStr += "\"m_bonusLetters\":\"" + m_bonusLetters + "\",";

        jsonStr += "\"m_categories\":[";
        int categoryIndex = 0, categoryCount = m_categories.Length;
        while (categoryIndex < categoryCount) {
            string escapedString = FCUtility.EscapeJson(m_categories[categoryIndex]);
            jsonStr += "\"" + escapedString + "\"";
            if (categoryIndex + 1 < categoryCount) {
                jsonStr += ",";
            }
            categoryIndex++;
        }
        jsonStr += "],";

        jsonStr += "\"m_yourAnswers\":";
        if (m_yourAnswers == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int i = 0, count = m_yourAnswers.Length;
            while (i < count) {
                string escapedString = FCUtility.EscapeJson(m_yourAnswers[i]);
                jsonStr += "\"" + escapedString + "\"";
                if (i + 1 < count) {
                    jsonStr += ",";
                }
                i++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_theirAnswers\":";
        if (m_theirAnswers == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int i = 0, count = m_theirAnswers.Length;
            while (i < count) {
                string escapedString = FCUtility.EscapeJson(m_theirAnswers[i]);
                jsonStr += "\"" + escapedString + "\"";
                if (i + 1 < count) {
                    jsonStr += ",";
                }
                i++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_yourChallenges\":";
        if (m_yourChallenges == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int i = 0, count = m_yourChallenges.Length;
            while (i < count) {
                string challengeIndex = "" + m_yourChallenges[i];
                jsonStr += challengeIndex;
                if (i + 1 < count) {
                    jsonStr += ",";
                }
                i++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_theirChallenges\":";
        if (m_theirChallenges == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int i = 0, count = m_theirChallenges.Length;
            while (i < count) {
                string challengeIndex = "" + m_theirChallenges[i];
                jsonStr += challengeIndex;
                if (i + 1 < count) {
                    jsonStr += ",";
                }
                i++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_yourChallengeMessages\":";
        if (m_yourChallengeMessages == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int i = 0, count = m_yourChallengeMessages.Length;
            while (i < count) {
                string escapedString = FCUtility.EscapeJson(m_yourChallengeMessages[i]);
                jsonStr += "\"" + escapedString + "\"";
                if (i + 1 < count) {
                    jsonStr += ",";
                }
                i++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_theirChallengeMessages\":";
        if (m_theirChallengeMessages == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int i = 0, count = m_theirChallengeMessages.Length;
            while (i < count) {
                string escapedString = FCUtility.EscapeJson(m_theirChallengeMessages[i]);
                jsonStr += "\"" + escapedString + "\"";
                if (i + 1 < count) {
                    jsonStr += ",";
                }
                i++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_yourChallengeRejections\":";
        if (m_yourChallengeRejections == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int i = 0, count = m_yourChallengeRejections.Length;
            while (i < count) {
                string challengeIndex = "" + m_yourChallengeRejections[i];
                jsonStr += challengeIndex;
                if (i + 1 < count) {
                    jsonStr += ",";
                }
                i++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_theirChallengeRejections\":";
        if (m_theirChallengeRejections == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int i = 0, count = m_theirChallengeRejections.Length;
            while (i < count) {
                string challengeIndex = "" + m_theirChallengeRejections[i];
                jsonStr += challengeIndex;
                if (i + 1 < count) {
                    jsonStr += ",";
                }
                i++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_yourChallengeResponseMessages\":";
        if (m_yourChallengeResponseMessages == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int i = 0, count = m_yourChallengeResponseMessages.Length;
            while (i < count) {
                string escapedString = FCUtility.EscapeJson(m_yourChallengeResponseMessages[i]);
                jsonStr += "\"" + escapedString + "\"";
                if (i + 1 < count) {
                    jsonStr += ",";
                }
                i++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_theirChallengeResponseMessages\":";
        if (m_theirChallengeResponseMessages == null) {
            jsonStr += "null,";
        } else {
            jsonStr += "[";
            int i = 0, count = m_theirChallengeResponseMessages.Length;
            while (i < count) {
                string escapedString = FCUtility.EscapeJson(m_theirChallengeResponseMessages[i]);
                jsonStr += "\"" + escapedString + "\"";
                if (i + 1 < count) {
                    jsonStr += ",";
                }
                i++;
            }
            jsonStr += "],";
        }

        jsonStr += "\"m_yourScore\":" + m_yourScore + ",";
        jsonStr += "\"m_theirScore\":" + m_theirScore + ",";
        jsonStr += "\"m_yourTimeBonus\":" + m_yourTimeBonus + ",";
        jsonStr += "\"m_theirTimeBonus\":" + m_theirTimeBonus;
        jsonStr += "}";
        return jsonStr;
    }

}
