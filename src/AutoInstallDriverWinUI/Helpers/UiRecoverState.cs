namespace AutoInstallDriverWinUI.Helpers
{
    /// <summary>
    /// Stages of UI recovery during a driver install, from Idle through the display reset to UI
    /// recovery.
    /// </summary>
    public enum UiRecoverState
    {
        /// <summary>
        /// 未安装任何驱动
        /// </summary>
        Idle,
        /// <summary>
        /// 安装驱动中
        /// </summary>
        DriverInstalling,
        /// <summary>
        /// 显卡恢复中
        /// </summary>
        DisplayResetting,
        /// <summary>
        /// 等待UI恢复
        /// </summary>
        WaitDisplayStable,
        /// <summary>
        /// UI恢复中
        /// </summary>
        UIRecovering
    }
}
