/*
 * Holds game state that the scripts share as static fields, stores the player's identity in
 * PlayerPrefs, and gives the formulas for level-based limits, prices and waits.
 */
using System;
using UnityEngine;

public static class StaticData
{
    public static string username = PlayerPrefs.GetString("username", "Player");
    public static string email = PlayerPrefs.GetString("email", "");
    public static string localID = PlayerPrefs.GetString("localID", "");
    public static string version = "1";
    public static int ads = 0;
    public static int bonus = 0;
    public static long lastManageUser = 0;

    public static int nbGem = 0;
    public static int nbKnight = 0;
    public static int nbArcher = 0;
    public static int nbMage = 0;
    public static int myLevel = 0;
    public static int myLevelOld = -1;
    public static int castleTime = 0;
    public static int maxTroups = 0;
    public static int typeMusic = 0;

    public static int redKnight = 0;
    public static int redArcher = 0;
    public static int redMage = 0;
    public static int redLevel = 0;
    public static int redId = 0;
    public static string redName = "";
    public static int clashId = 0;

    /// <summary>
    /// Runs after the field initializers, so an empty localID means none was stored: a new
    /// 32-hex-digit GUID is made and saved at once, and later runs read it back.
    /// </summary>
    static StaticData()
    {
        if (localID == "")
        {
            localID = Guid.NewGuid().ToString("N");
            SaveData(0);
        }
    }

    /// <summary>
    /// Writes only the identity fields; gem, troop and level counts are not stored here.
    /// </summary>
    public static void SaveData(int type)
    {
        PlayerPrefs.SetString("localID", localID);
        PlayerPrefs.SetString("username", username);
        PlayerPrefs.SetString("email", email);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Level 0 gives 20 troops, level 2 gives 80.
    /// </summary>
    public static int MaxTroups(int level)
    {
        return 20 + 30 * level;
    }

    /// <summary>
    /// Integer division: levels 0 and 1 give 1 tower, 2 and 3 give 2; Program sizes the scene with
    /// MaxTower(16) = 9.
    /// </summary>
    public static int MaxTower(int level)
    {
        return 1 + level / 2;
    }

    /// <summary>
    /// Grows with the square of the next level: level 0 gives 60, level 2 gives 540.
    /// </summary>
    public static int TimeToUpgrade(int level)
    {
        return 60 * (level + 1) * (level + 1);
    }

    /// <summary>
    /// Level 0 costs 100, level 4 costs 500.
    /// </summary>
    public static int Price(int level)
    {
        return 100 * (level + 1);
    }

    /// <summary>
    /// Minutes and seconds are padded to two digits only after a larger unit: 3725 gives "1h 02m
    /// 05s", 125 gives "2m 05s", 45 gives "45s", and a negative count falls to the last branch.
    /// </summary>
    public static string FormatTime(int seconds)
    {
        string s = (seconds % 60).ToString("00") + "s";
        if (seconds >= 3600) return seconds / 3600 + "h " + (seconds / 60 % 60).ToString("00") + "m " + s;
        if (seconds >= 60) return seconds / 60 + "m " + s;
        return seconds + "s";
    }
}
