/*
 * Keeps player state and settings in PlayerPrefs behind one shared instance. Every property reads
 * the same way: a missing key is first written with its default and saved, then the stored value
 * is returned, so the default appears only once and a value stored later, even one equal to zero,
 * is never replaced. Every setter writes and saves at once, so changes survive the app closing
 * without a separate save step. APIRequest reads Vision as the version header when no native
 * headers are set.
 */
using UnityEngine;

public class ApplicationData : Singleton<ApplicationData>
{
    public static string packageName = "com.elledor.songforunity";

    /// <summary>
    /// Default 1. Example: after Check = 0 the key exists, so the getter returns 0 and does not
    /// restore 1.
    /// </summary>
    public int Check
    {
        get
        {
            if (!PlayerPrefs.HasKey("Check"))
            {
                PlayerPrefs.SetInt("Check", 1);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("Check");
        }
        set
        {
            PlayerPrefs.SetInt("Check", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Default 1, stored under its own key and independent of Check.
    /// </summary>
    public int Check1
    {
        get
        {
            if (!PlayerPrefs.HasKey("Check1"))
            {
                PlayerPrefs.SetInt("Check1", 1);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("Check1");
        }
        set
        {
            PlayerPrefs.SetInt("Check1", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Default 1, stored under its own key and independent of Check and Check1.
    /// </summary>
    public int Check2
    {
        get
        {
            if (!PlayerPrefs.HasKey("Check2"))
            {
                PlayerPrefs.SetInt("Check2", 1);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("Check2");
        }
        set
        {
            PlayerPrefs.SetInt("Check2", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Default "101"; sent by APIRequest as the "version" header whenever nativeHeadersDict is null
    /// or empty.
    /// </summary>
    public string Vision
    {
        get
        {
            if (!PlayerPrefs.HasKey("Vision"))
            {
                PlayerPrefs.SetString("Vision", ("101"));
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetString("Vision");
        }
        set
        {
            PlayerPrefs.SetString("Vision", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Default 0, stored as an int rather than a bool.
    /// </summary>
    public int isLogin
    {
        get
        {
            if (!PlayerPrefs.HasKey("isLogin"))
            {
                PlayerPrefs.SetInt("isLogin", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("isLogin");
        }
        set
        {
            PlayerPrefs.SetInt("isLogin", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Default 5, which the getter writes on first read.
    /// </summary>
    public int Ti
    {
        get
        {
            if (!PlayerPrefs.HasKey("Ti"))
            {
                PlayerPrefs.SetInt("Ti",5);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("Ti");
        }
        set
        {
            PlayerPrefs.SetInt("Ti", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Default 1.
    /// </summary>
    public int UserCount
    {
        get
        {
            if (!PlayerPrefs.HasKey("UserCount"))
            {
                PlayerPrefs.SetInt("UserCount", 1);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("UserCount");
        }
        set
        {
            PlayerPrefs.SetInt("UserCount", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Stored as a float with a default of 0.
    /// </summary>
    public float drawCount
    {
        get
        {
            if (!PlayerPrefs.HasKey("drawCount"))
            {
                PlayerPrefs.SetFloat("drawCount", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetFloat("drawCount");
        }
        set
        {
            PlayerPrefs.SetFloat("drawCount", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Stored as a float with a default of 0 under the key "Time".
    /// </summary>
    public float Time
    {
        get
        {
            if (!PlayerPrefs.HasKey("Time"))
            {
                PlayerPrefs.SetFloat("Time", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetFloat("Time");
        }
        set
        {
            PlayerPrefs.SetFloat("Time", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// The first read stores a null value under the key before reading it back, so the result comes
    /// from whatever PlayerPrefs keeps for that write.
    /// </summary>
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
        set
        {
            PlayerPrefs.SetString("UID", value);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Uses the same first-read step as UID, with a null value written under "NAME".
    /// </summary>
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
    /// <summary>
    /// Uses the same first-read step as UID, with a null value written under "AVATAR_URL".
    /// </summary>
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
    /// Default 0.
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

    /// <summary>
    /// Default 3000, so a player with no saved COIN starts with 3000.
    /// </summary>
    public int COIN
    {
        get
        {
            if (!PlayerPrefs.HasKey("COIN"))
            {
                PlayerPrefs.SetInt("COIN", 3000);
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
    /// Default 1, so the first read without a saved level gives level 1.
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

    /// <summary>
    /// Default 0, kept apart from isFirstLogin1 under its own key.
    /// </summary>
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

    /// <summary>
    /// Default 0.
    /// </summary>
    public int isNew
    {
        get
        {
            if (!PlayerPrefs.HasKey("isNew"))
            {
                PlayerPrefs.SetInt("isNew", 0);
                PlayerPrefs.Save();
            }

            return PlayerPrefs.GetInt("isNew");
        }
        set
        {
            PlayerPrefs.SetInt("isNew", value);
            PlayerPrefs.Save();
        }

    }
    /// <summary>
    /// Default 0, separate from isFirstLogin.
    /// </summary>
    public int isFirstLogin1
    {
        get
        {
            if (!PlayerPrefs.HasKey("isFirstLogin1"))
            {
                PlayerPrefs.SetInt("isFirstLogin1", 0);
                PlayerPrefs.Save();
            }

            return PlayerPrefs.GetInt("isFirstLogin1");
        }
        set
        {
            PlayerPrefs.SetInt("isFirstLogin1", value);
            PlayerPrefs.Save();
        }

    }
    /// <summary>
    /// Default 0.
    /// </summary>
    public int isFirstTi
    {
        get
        {
            if (!PlayerPrefs.HasKey("isFirstTi"))
            {
                PlayerPrefs.SetInt("isFirstTi", 0);
                PlayerPrefs.Save();
            }

            return PlayerPrefs.GetInt("isFirstTi");
        }
        set
        {
            PlayerPrefs.SetInt("isFirstTi", value);
            PlayerPrefs.Save();
        }
    }


    /// <summary>
    /// Default 0.
    /// </summary>
    public int isOpen
    {
        get
        {
            if (!PlayerPrefs.HasKey("isOpen"))
            {
                PlayerPrefs.SetInt("isOpen", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("isOpen");
        }
        set
        {
            PlayerPrefs.SetInt("isOpen", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Float with a default of 10.
    /// </summary>
    public float RedBagTime
    {
        get
        {
            if (!PlayerPrefs.HasKey("RedBagTime"))
            {
                PlayerPrefs.SetFloat("RedBagTime", 10);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetFloat("RedBagTime");
        }
        set
        {
            PlayerPrefs.SetFloat("RedBagTime", value);
            PlayerPrefs.Save();
        }
    }



    /// <summary>
    /// Default 0.
    /// </summary>
    public int homePanelShowTime {
        get
        {
            if (!PlayerPrefs.HasKey("homePanelShowTime"))
            {
                PlayerPrefs.SetInt("homePanelShowTime", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("homePanelShowTime");
        }
        set
        {
            PlayerPrefs.SetInt("homePanelShowTime", value);
            PlayerPrefs.Save();
        }
    }


    /// <summary>
    /// Default 1, unlike most of the int flags here, which default to 0.
    /// </summary>
    public int tenBagStates
    {
        get
        {
            if (!PlayerPrefs.HasKey("tenBagStates"))
            {
                PlayerPrefs.SetInt("tenBagStates",1);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("tenBagStates");
        }
        set
        {
            PlayerPrefs.SetInt("tenBagStates", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Float with a default of 100.
    /// </summary>
    public float tenBagTime
    {
        get
        {
            if (!PlayerPrefs.HasKey("tenBagTime"))
            {
                PlayerPrefs.SetFloat("tenBagTime", 100);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetFloat("tenBagTime");
        }
        set
        {
            PlayerPrefs.SetFloat("tenBagTime", value);
            PlayerPrefs.Save();
        }
    }


    /// <summary>
    /// Default 0.
    /// </summary>
    public int ShowManyRedBag {
        get
        {
            if (!PlayerPrefs.HasKey("ShowManyRedBag"))
            {
                PlayerPrefs.SetInt("ShowManyRedBag", 0);
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetInt("ShowManyRedBag");
        }
        set
        {
            PlayerPrefs.SetInt("ShowManyRedBag", value);
            PlayerPrefs.Save();
        }
    }


}
