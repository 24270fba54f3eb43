/*
 * Keeps the player's values in PlayerPrefs, one key per property under the property's own name,
 * and shares them through Singleton<ApplicationData>.Instance. Each getter first writes a default
 * and saves when its key is missing, so the first read creates the key. The defaults are null for
 * the three strings, 0 for SCORE, COIN and isFirstLogin, and 1 for CURRENT_LEVEL and
 * SELECT_REWARDINT. Every setter saves at once, so a compound update such as SCORE += n reads,
 * writes and saves in one step.
 */
using UnityEngine;

public class ApplicationData : Singleton<ApplicationData> {
    // 当前用户ID
    public string UID
    {
        get
        {
            if (!PlayerPrefs.HasKey("UID"))
            {
                PlayerPrefs.SetString("UID", null);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetString("UID");
        }
        set {
            PlayerPrefs.SetString("UID", value);
            // Save runs on every set, so a value survives a quit without any other save call.
            PlayerPrefs.Save();
        }
    }

    public string NAME
    {
        get
        {
            if (!PlayerPrefs.HasKey("NAME"))
            {
                PlayerPrefs.SetString("NAME", null);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetString("NAME");
        }
        set
        {
            PlayerPrefs.SetString("NAME", value);
            PlayerPrefs.Save();
        }
    }

    public string AVATAR_URL
    {
        get
        {
            if (!PlayerPrefs.HasKey("AVATAR_URL"))
            {
                PlayerPrefs.SetString("AVATAR_URL", null);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetString("AVATAR_URL");
        }
        set
        {
            PlayerPrefs.SetString("AVATAR_URL", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The total score across all levels; GameManager resets it only on restart and compares it
    /// against each level's target.
    /// </summary>
    public int SCORE
    {
        get
        {
            if (!PlayerPrefs.HasKey("SCORE"))
            {
                PlayerPrefs.SetInt("SCORE", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("SCORE");
        }
        set
        {
            PlayerPrefs.SetInt("SCORE", value);
            PlayerPrefs.Save();
        }
    }

    public int COIN
    {
        get
        {
            if (!PlayerPrefs.HasKey("COIN"))
            {
                PlayerPrefs.SetInt("COIN", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("COIN");
        }
        set
        {
            PlayerPrefs.SetInt("COIN", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Starts at 1; NextLevel raises it by one and a restart sets it back to 1.
    /// </summary>
    public int CURRENT_LEVEL
    {
        get
        {
            if (!PlayerPrefs.HasKey("CURRENT_LEVEL"))
            {
                PlayerPrefs.SetInt("CURRENT_LEVEL", 1);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("CURRENT_LEVEL");
        }
        set
        {
            PlayerPrefs.SetInt("CURRENT_LEVEL", value);
            PlayerPrefs.Save();
        }
    }

    public int SELECT_REWARDINT
    {
        get
        {
            if (!PlayerPrefs.HasKey("SELECT_REWARDINT"))
            {
                PlayerPrefs.SetInt("SELECT_REWARDINT", 1);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("SELECT_REWARDINT");
        }
        set
        {
            PlayerPrefs.SetInt("SELECT_REWARDINT", value);
            PlayerPrefs.Save();
        }
    }

    //登录之后是否是第一次登录
    public int isFirstLogin
    {
        get
        {
            if (!PlayerPrefs.HasKey("isFirstLogin"))
            {
                PlayerPrefs.SetInt("isFirstLogin", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("isFirstLogin");
        }
        set
        {
            PlayerPrefs.SetInt("isFirstLogin", value);
            PlayerPrefs.Save();
        }
    }
}
