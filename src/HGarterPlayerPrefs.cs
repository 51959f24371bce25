/*
 * Keeps account data and per-game data in Unity PlayerPrefs, each value paired with a hash string
 * under a sibling key. Game keys are "g_" plus the game id plus a suffix: "_d" for data, "_h" for
 * hash, "_e" for events. Only Clear calls PlayerPrefs.Save.
 */
using System;
using UnityEngine;

[HideInInspector]
public class HGarterPlayerPrefs {
  public string[] GetAccountData() {
    return new string[] {
      PlayerPrefs.GetString("u_account"),
      PlayerPrefs.GetString("u_account_h")
    };
  }

  public void SetAccountData(string data, string hash) {
    PlayerPrefs.SetString("u_account", data);
    PlayerPrefs.SetString("u_account_h", hash);
  }

  public string[] GetGameData(string gameId) {
    return new string[] {
      PlayerPrefs.GetString("g_" + gameId + "_d"),
      PlayerPrefs.GetString("g_" + gameId + "_h")
    };
  }

  public void SetGameData(string gameId, string data, string hash, string[] events) {
    PlayerPrefs.SetString("g_" + gameId + "_d", data);
    PlayerPrefs.SetString("g_" + gameId + "_h", hash);
    // Events ["a","b"] are stored as "a,b", which GetSaveEvents splits back apart.
    string str = String.Join(",", events);
    PlayerPrefs.SetString("g_" + gameId + "_e", str);
  }

  public string[] GetSaveEvents(string gameId) {
    string s = PlayerPrefs.GetString("g_" + gameId + "_e");
    // A missing key reads back as an empty string, so a game with no stored events yields null,
    // not an empty array.
    if (String.IsNullOrEmpty(s)) {
      return null;
    }
    return s.Split(',');
  }

  /// <summary>
  /// Removes the account keys as well as this game's keys.
  /// </summary>
  public void Clear(string gameId) {
    PlayerPrefs.DeleteKey("g_" + gameId + "_d");
    PlayerPrefs.DeleteKey("g_" + gameId + "_h");
    PlayerPrefs.DeleteKey("g_" + gameId + "_e");
    PlayerPrefs.DeleteKey("u_account");
    PlayerPrefs.DeleteKey("u_account_h");
    PlayerPrefs.Save();
  }
}
