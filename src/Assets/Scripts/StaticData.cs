/*
 * Static fields hold the player's saved preferences and game values used at runtime. Init loads
 * them once through LoadData, which reads PlayerPrefs and sets up a first launch, and SaveData
 * writes part of them back. The level lookups give a troop cap, tower count, upgrade delay and gem
 * price for a level. FormatTime turns a count of seconds into a short label. Because everything is
 * static, every caller reads and writes the same values. The class needs no instance to work,
 * though it derives from MonoBehaviour.
 */
using UnityEngine;
using System;

public class StaticData : MonoBehaviour
{
    // PREF
    public static int score = 0;
    public static int score7d = 0;
    /// <summary>
    /// Only a placeholder; LoadData replaces it with the device's unique identifier.
    /// </summary>
    public static string localID = "DEMO";
    public static string username = "Enter your name";
    public static string email = "email@email.com";
    public static int nbGem = 0;
    public static int nbKnight = 0;
    public static int nbArcher = 0;
    public static int nbMage = 0;
    public static int nbTank = 0;
    public static int sound = 1;
    public static int music = 1;
    public static int typeMusic = 1;

    public static int ads = 1;
    public static int bonus = 1;

    public static string top10 = string.Empty;

    // RUNTIME
    public static string version = "20181008";
    /// <summary>
    /// Guards Init so LoadData runs at most once per run. It is never reset, so later calls to Init
    /// reload nothing.
    /// </summary>
    static bool initialized = false;
    public static int nbGame = 0;
    public static int myLevel = 0;
    public static int myLevelOld = 0;
    public static int maxTroups = 0;
    public static int castleTime = 0;

    public static int redLevel = 0;
    public static int redKnight;
    public static int redArcher;
    public static int redMage;
    public static int redId;
    public static int clashId;
    public static string redName;

    public static long lastManageUser = 0;

    /// <summary>
    /// Writes only scores, sound, music, ads, game count, username, email and top10 to PlayerPrefs,
    /// then flushes them with Save. Gem and unit counts and typeMusic are not stored here. The
    /// argument does not change what is written.
    /// </summary>
    public static void SaveData(int type)
    {
        PlayerPrefs.SetInt("score", score);
        PlayerPrefs.SetInt("score7d", score7d);
        PlayerPrefs.SetInt("sound", sound);
        PlayerPrefs.SetInt("music", music);
        PlayerPrefs.SetInt("ads", ads);
        PlayerPrefs.SetInt("nbGame", nbGame);
        PlayerPrefs.SetString("username", username);
        PlayerPrefs.SetString("email", email);
        PlayerPrefs.SetString("top10", top10);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads every value that SaveData writes back into the static fields, then counts this launch.
    /// A first launch also gets default settings and a random name.
    /// </summary>
    public static void LoadData()
    {
        localID = SystemInfo.deviceUniqueIdentifier;

        // PlayerPrefs.GetInt returns 0 for a missing key. On a fresh device, score, sound, music,
        // ads and nbGame all start at 0, and the strings start empty, until the first-launch
        // branch below sets them.
        score = PlayerPrefs.GetInt("score");
        score7d = PlayerPrefs.GetInt("score7d");
        music = PlayerPrefs.GetInt("music");
        sound = PlayerPrefs.GetInt("sound");
        ads = PlayerPrefs.GetInt("ads");
        nbGame = PlayerPrefs.GetInt("nbGame");

        username = PlayerPrefs.GetString("username");
        email = PlayerPrefs.GetString("email");
        top10 = PlayerPrefs.GetString("top10");


        // A missing nbGame key reads as 0, so it becomes 1 here. That is how a first launch is
        // detected. On a device that has saved 4 games, this gives 5 and the branch is skipped.
        nbGame = nbGame + 1;
        if (nbGame == 1)
        {
            sound = 1;
            music = 1;
            ads = 1;

            // Random.Range with int bounds excludes the upper bound, so the name runs from Player0
            // to Player99999. The name and email are not written to PlayerPrefs here; they persist
            // only once SaveData is called.
            username = "Player" + UnityEngine.Random.Range(0, 100000);
            email = "myemail@email.com";

            PlayerPrefs.SetInt("nbGame", nbGame);
            PlayerPrefs.SetInt("sound", sound);
            PlayerPrefs.SetInt("music", music);
            PlayerPrefs.SetInt("ads", ads);
        }

        // Applied after the saved name is loaded, so running in the Windows editor always shows
        // Tester, whatever was saved.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            username = "Tester";
        }
    }


    /// <summary>
    /// Troop cap for levels 0 to 16, rising from 50 to 1000. Any other level, including a negative
    /// one, falls back to the level 0 value of 50.
    /// </summary>
    public static int MaxTroups(int lvl)
    {
        int maxTroups = 0;
        switch (lvl)
        {
            case 0:
                maxTroups = 50;
                break;
            case 1:
                maxTroups = 54;
                break;
            case 2:
                maxTroups = 60;
                break;
            case 3:
                maxTroups = 68;
                break;
            case 4:
                maxTroups = 80;
                break;
            case 5:
                maxTroups = 100;
                break;
            case 6:
                maxTroups = 140;
                break;
            case 7:
                maxTroups = 200;
                break;
            case 8:
                maxTroups = 280;
                break;
            case 9:
                maxTroups = 400;
                break;
            case 10:
                maxTroups = 450;
                break;
            case 11:
                maxTroups = 510;
                break;
            case 12:
                maxTroups = 600;
                break;
            case 13:
                maxTroups = 700;
                break;
            case 14:
                maxTroups = 800;
                break;
            case 15:
                maxTroups = 900;
                break;
            case 16:
                maxTroups = 1000;
                break;
            default:
                maxTroups = 50;
                break;
        }
        return maxTroups;
    }

    /// <summary>
    /// Tower count for levels 0 to 16. Levels 4 and 5 both give 4, and levels 9 and 10 both give 8.
    /// Any level outside the table gives 9999999.
    /// </summary>
    public static int MaxTower(int lvl)
    {
        int maxTower = 0;
        switch (lvl)
        {
            case 0:
                maxTower = 0;
                break;
            case 1:
                maxTower = 1;
                break;
            case 2:
                maxTower = 2;
                break;
            case 3:
                maxTower = 3;
                break;
            case 4:
                maxTower = 4;
                break;
            case 5:
                maxTower = 4;
                break;
            case 6:
                maxTower = 5;
                break;
            case 7:
                maxTower = 6;
                break;
            case 8:
                maxTower = 7;
                break;
            case 9:
                maxTower = 8;
                break;
            case 10:
                maxTower = 8;
                break;
            case 11:
                maxTower = 9;
                break;
            case 12:
                maxTower = 10;
                break;
            case 13:
                maxTower = 11;
                break;
            case 14:
                maxTower = 12;
                break;
            case 15:
                maxTower = 13;
                break;
            case 16:
                maxTower = 14;
                break;
            default:
                maxTower = 9999999;
                break;
        }
        return maxTower;
    }

    /// <summary>
    /// Upgrade delay in seconds, a unit that FormatTime can display. For example, level 6 is 2 * 24
    /// * 3600 = 172800, shown as "2d 0h". The table stops at level 15, so level 16 already takes
    /// the default.
    /// </summary>
    public static int TimeToUpgrade(int lvl)
    {
        int delay = 0;
        switch (lvl)
        {
            case 0:
                delay = 30;
                break;
            case 1:
                delay = 120;
                break;
            case 2:
                delay = 600;
                break;
            case 3:
                delay = 30 * 60;
                break;
            case 4:
                delay = 6 * 3600;
                break;
            case 5:
                delay = 12 * 3600;
                break;
            case 6:
                delay = 2 * 24 * 3600;
                break;
            case 7:
                delay = 3 * 24 * 3600;
                break;
            case 8:
                delay = 4 * 24 * 3600;
                break;
            case 9:
                delay = 5 * 24 * 3600;
                break;
            case 10:
                delay = 6 * 24 * 3600;
                break;
            case 11:
                delay = 7 * 24 * 3600;
                break;
            case 12:
                delay = 9 * 24 * 3600;
                break;
            case 13:
                delay = 10 * 24 * 3600;
                break;
            case 14:
                delay = 12 * 24 * 3600;
                break;
            case 15:
                delay = 15 * 24 * 3600;
                break;
            // Levels above 15 and negative levels get 9999999 seconds, which FormatTime shows as
            // "115d 17h".
            default:
                delay = 9999999;
                break;
        }
        return delay;
    }


    /// <summary>
    /// Gem cost for levels 0 to 16, from 100 up to 100000. Any other level returns 999999.
    /// </summary>
    public static int Price(int lvl)
    {
        int gems = 0;

        switch (lvl)
        {
            case 0:
                gems = 100;
                break;
            case 1:
                gems = 200;
                break;
            case 2:
                gems = 300;
                break;
            case 3:
                gems = 350;
                break;
            case 4:
                gems = 500;
                break;
            case 5:
                gems = 800;
                break;
            case 6:
                gems = 1200;
                break;
            case 7:
                gems = 1800;
                break;
            case 8:
                gems = 2700;
                break;
            case 9:
                gems = 4000;
                break;
            case 10:
                gems = 6000;
                break;
            case 11:
                gems = 9000;
                break;
            case 12:
                gems = 14000;
                break;
            case 13:
                gems = 21000;
                break;
            case 14:
                gems = 32000;
                break;
            case 15:
                gems = 50000;
                break;
            case 16:
                gems = 100000;
                break;
            default:
                gems = 999999;
                break;
        }
        return gems;
    }

    // Initializes the game state from PlayerPrefs,
    // only if not already done.
    public static void Init()
    {
        if (!initialized)
        {
            // Set flag before anything else to stop infinite recursion!
            initialized = true;
            LoadData();
        }
    }

    /// <summary>
    /// Picks the largest unit the value reaches and shows it with the next smaller unit only. Lower
    /// parts are dropped, not rounded: 90061 gives "1d 1h", 3700 gives "1H 1m", 125 gives "2m 5s"
    /// and 59 gives "59s".
    /// </summary>
    public static string FormatTime(int time)
    {
        TimeSpan timeSpan = TimeSpan.FromSeconds(time);
        if (time >= TimeSpan.SecondsPerDay)
        {
            return string.Format("{0:0}d {1:0}h", timeSpan.Days, timeSpan.Hours);
        }
        else if (time >= TimeSpan.SecondsPerHour)
        {
            return string.Format("{0:0}H {1:0}m", timeSpan.Hours, timeSpan.Minutes);
        }
        else if (time >= TimeSpan.SecondsPerMinute)
        {
            return string.Format("{0:0}m {1:0}s", timeSpan.Minutes, timeSpan.Seconds);
        }
        else
        {
            return string.Format("{0:0}s", timeSpan.Seconds);
        }
    }
}
