namespace 隧道施工人员安全管理系统_WEB_.PlatformApi;

public enum SendState
{
    /// <summary>
    /// Ready is 0, the default for an unset SendState.
    /// </summary>
    Ready, // 就绪（未使用或等待发送）
    Sending, // 正在发送
    Error, // 错误（发送失败）
}
