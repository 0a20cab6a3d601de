/*
 * Reads and writes the player's name straight through PlayerPrefs on every access, with no cached
 * copy; a name never saved reads as an empty string.
 */
using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// The player's name, kept in PlayerPrefs.
    /// </summary>
    public static class UsernameManager
    {
        static string playerUsername_saveKey = "PlayerUsername";

        public static string PlayerUsername
        {
            get
            {
                return PlayerPrefs.GetString(playerUsername_saveKey, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(playerUsername_saveKey, value);
            }
        }
    }
}
