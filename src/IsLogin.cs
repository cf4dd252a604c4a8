/// <summary>
/// Values of ApplicationData.isLogin: 0 until WeChat login succeeds, then 1.
/// </summary>
public enum IsLogin
{
    NOT = 0,
    YES = 1,
}
