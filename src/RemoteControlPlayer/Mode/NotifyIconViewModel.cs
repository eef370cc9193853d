namespace RemoteControlPlayer.Mode
{
    /// <summary>
    /// 托盘图标的数据上下文：菜单的 设置 / 退出 由 App 的 Click 处理，这里没有要绑定的内容
    /// </summary>
    public class NotifyIconViewModel
    {
    }
}
