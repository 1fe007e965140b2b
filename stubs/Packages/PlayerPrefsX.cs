// Stand-in for the PlayerPrefsX helper script: booleans kept in PlayerPrefs as 1 or 0, and a
// boolean array as a string of 1s and 0s.
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool GetBool(string name) => PlayerPrefs.GetInt(name) == 1;
    public static bool SetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
        return true;
    }
    public static bool[] GetBoolArray(string key) => PlayerPrefs.GetString(key).Select(c => c == '1').ToArray();
}
