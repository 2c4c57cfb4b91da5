namespace AutoInstallDriverWinUI.Models
{
	/// <summary>
	/// Install lifecycle of a driver; NotInstalled is the default value.
	/// </summary>
	public enum DriverInstallStatus
	{
		/// <summary>
		/// 不安装
		/// </summary>
		NotInstalled,
		/// <summary>
		/// 安装成功
		/// </summary>
		Installed,
		/// <summary>
		/// 等待安装
		/// </summary>
		InstallWaiting,
		/// <summary>
		/// 安装中
		/// </summary>
		Installing,
		/// <summary>
		/// 安装失败
		/// </summary>
		InstallFailed
	}
}
