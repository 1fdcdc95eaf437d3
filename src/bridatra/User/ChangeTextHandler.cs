namespace bridatra.User
{
    /// <summary>
    /// 登录成功后通知主窗口更新界面
    /// </summary>
    public delegate void ChangeTextHandler();
}
