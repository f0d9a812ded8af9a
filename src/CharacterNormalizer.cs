using System.Collections.Generic;
using System.Text;
using UnityEngine;

// This script normalizes 8 bit characters to 7 bit.
// Characters that aren't contained in the table are kept as they are.
// For example, the ä in Jänis will be changed to an a, resulting in Janis.
public class CharacterNormalizer : MonoBehaviour
{
    /// <summary>
    /// The table is built on the first call to either Normalize overload.
    /// </summary>
    private static bool s_initialized = false;
    private static Dictionary<char, char> s_charTable;

    private static void Initialize()
    {
        // Each mapped character becomes exactly one character, so the output always has the same
        // length and indices as the input.
        s_charTable = new Dictionary<char, char>();

        // Latin capital letters.
        s_charTable['\u00C0'] = 'A';  // À
        s_charTable['\u00C1'] = 'A';  // Á
        s_charTable['\u00C2'] = 'A';  // Â
        s_charTable['\u00C3'] = 'A';  // Ã
        s_charTable['\u00C4'] = 'A';  // Ä
        s_charTable['\u00C5'] = 'A';  // Å
        s_charTable['\u00C7'] = 'C';  // Ç
        s_charTable['\u00C8'] = 'E';  // È
        s_charTable['\u00C9'] = 'E';  // É
        s_charTable['\u00CA'] = 'E';  // Ê
        s_charTable['\u00CB'] = 'E';  // Ë
        s_charTable['\u00CC'] = 'I';  // Ì
        s_charTable['\u00CD'] = 'I';  // Í
        s_charTable['\u00CE'] = 'I';  // Î
        s_charTable['\u00CF'] = 'I';  // Ï
        s_charTable['\u00D0'] = 'D';  // Ð
        s_charTable['\u00D1'] = 'N';  // Ñ
        s_charTable['\u00D2'] = 'O';  // Ò
        s_charTable['\u00D3'] = 'O';  // Ó
        s_charTable['\u00D4'] = 'O';  // Ô
        s_charTable['\u00D5'] = 'O';  // Õ
        s_charTable['\u00D6'] = 'O';  // Ö
        // × maps to lowercase x even in the capital block.
        s_charTable['\u00D7'] = 'x';  // ×
        s_charTable['\u00D8'] = 'O';  // Ø
        s_charTable['\u00D9'] = 'U';  // Ù
        s_charTable['\u00DA'] = 'U';  // Ú
        s_charTable['\u00DB'] = 'U';  // Û
        s_charTable['\u00DC'] = 'U';  // Ü
        s_charTable['\u00DD'] = 'Y';  // Ý

        // Special characters.
        s_charTable['\u00DF'] = 'B';  // ß
        // ª maps to lowercase a even though it sits among the capitals.
        s_charTable['\u00AA'] = 'a';  // ª

        // Latin small letters.
        s_charTable['\u00E0'] = 'a';  // à
        s_charTable['\u00E1'] = 'a';  // á
        s_charTable['\u00E2'] = 'a';  // â
        s_charTable['\u00E3'] = 'a';  // ã
        s_charTable['\u00E4'] = 'a';  // ä
        s_charTable['\u00E5'] = 'a';  // å
        s_charTable['\u00E7'] = 'c';  // ç
        s_charTable['\u00E8'] = 'e';  // è
        s_charTable['\u00E9'] = 'e';  // é
        s_charTable['\u00EA'] = 'e';  // ê
        s_charTable['\u00EB'] = 'e';  // ë
        s_charTable['\u00EC'] = 'i';  // ì
        s_charTable['\u00ED'] = 'i';  // í
        s_charTable['\u00EE'] = 'i';  // î
        s_charTable['\u00EF'] = 'i';  // ï
        s_charTable['\u00F0'] = 'd';  // ð
        s_charTable['\u00F1'] = 'n';  // ñ
        s_charTable['\u00F2'] = 'o';  // ò
        s_charTable['\u00F3'] = 'o';  // ó
        s_charTable['\u00F4'] = 'o';  // ô
        s_charTable['\u00F5'] = 'o';  // õ
        s_charTable['\u00F6'] = 'o';  // ö
        s_charTable['\u00F8'] = 'o';  // ø
        s_charTable['\u00F9'] = 'u';  // ù
        s_charTable['\u00FA'] = 'u';  // ú
        s_charTable['\u00FB'] = 'u';  // û
        s_charTable['\u00FC'] = 'u';  // ü
        s_charTable['\u00FD'] = 'y';  // ý
        s_initialized = true;
    }

    /// <summary>
    /// Characters not in the table come back unchanged.
    /// </summary>
    public static char Normalize(char letter)
    {
        if (!s_initialized)
        {
            Initialize();
        }

        if (s_charTable.ContainsKey(letter))
        {
            return s_charTable[letter];
        }
        return letter;
    }

    public static string Normalize(string str)
    {
        if (!s_initialized)
        {
            Initialize();
        }

        // If the string is null, just return the string (which is null).
        if (str == null)
        {
            // An empty string also comes back as the same instance, because the loop never runs.
            return str;
        }

        // Don't start off with the string builder.  Only use it the first time a converted character is found.
        bool foundConvertedCharacter = false;
        // The builder is created lazily. A string with no mapped characters is returned as the
        // same instance with no allocation.
        StringBuilder result = null;

        // Otherwise, for each letter in the string.
        int strLength = str.Length;
        for (int i = 0; i < strLength; ++i)
        {
            // Get the current letter.
            char letter = str[i];

            // If this character exists in the table, find the new character that should replace in.
            if (s_charTable.ContainsKey(letter))
            {
                // If we haven't already changed any characters.
                if (!foundConvertedCharacter)
                {
                    // Remember that we've found a character that causes a change.
                    foundConvertedCharacter = true;

                    // Setup a StringBuilder for the new string, and start off w/ all the characters that haven't changed.
                    result = new StringBuilder();
                    // Copies the untouched prefix once. For "Jänis" at i = 1 this appends "J",
                    // then 'a', then "nis" one letter at a time, giving "Janis".
                    result.Append(str.Substring(0, i));
                }

                // Append the new letter to replace the old one.
                result.Append(s_charTable[letter]);
            }
            else
            {
                // If we've seen a converted character, add this letter to the change list.
                if (foundConvertedCharacter)
                {
                    // After the first mapped character every letter must be appended, or the rest
                    // of the string would be lost.
                    result.Append(letter);
                }
            }
        }

        if (result != null)
        {
            // Return the new string, with the unconverted characters replaced w/ their converted counterparts.
            return result.ToString();
        }
        else
        {
            // Otherwise, there were no converted characters, so just return the original string which doesn't have changes.
            return str;
        }
    }
}
