/// <summary>
/// String constants naming the canvas, a screen fader, and the main, over and login panels with
/// their texts and button; as const values they are copied into each caller at compile time.
/// </summary>
public class NameManager
{
    public const string CANVAS = "Canvas";
    public const string SCREEN_FADER = "PanelScreenFaderImage";

    //答题界面
    public const string PANEL_MAIN = "PanelMain";//状态栏
    public const string BACKGROUND = "Background";//背景
    public const string TXT_SCORE = "TextScore";//分数
    public const string TXT_RECORD = "TextRecord";//最高记录
    public const string PANEL_OVER = "PanelOver";
    public const string PANEL_LOGIN = "PanelLogin";
    public const string BTN_SAVESCORE = "ButtonSave";
    public const string PANEL_LOGIN_DIALOG = "PanelDialog";
}
