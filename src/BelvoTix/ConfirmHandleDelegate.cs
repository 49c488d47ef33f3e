namespace BelvoTix
{
    /// <summary>
    /// 确认对话框按钮的处理器
    /// </summary>
    public delegate void ConfirmHandleDelegate();
}
