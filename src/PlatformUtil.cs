using UnityEngine;

/// <summary>
/// Static checks on Application.platform that choose platform-specific code paths; some checks also
/// accept the matching editor.
/// </summary>
public class PlatformUtil
{
    public static bool isAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static bool isAndroidOrEditorSimulate()
    {
        // Returns true on every platform, so callers of this check always take the Android branch.
        return true;
    }

    public static bool isWin()
    {
        return Application.platform == RuntimePlatform.WindowsEditor ||
               Application.platform == RuntimePlatform.WindowsPlayer;
    }

    public static bool isWinEditor()
    {
        return Application.platform == RuntimePlatform.WindowsEditor;
    }

    public static bool isIOS()
    {
        // The macOS editor counts as iOS here, so iOS paths run when playing in that editor.
        return Application.platform == RuntimePlatform.IPhonePlayer ||
               Application.platform == RuntimePlatform.OSXEditor;
    }

    public static bool isEditor()
    {
        return Application.platform == RuntimePlatform.WindowsEditor ||
               Application.platform == RuntimePlatform.OSXEditor;
    }

    public static bool isIpad()
    {
        return false;
    }
}
