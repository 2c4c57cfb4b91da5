namespace AutoInstallDriverWinUI.Helpers
{
	/// <summary>
	/// Driver category; VGA, the display adapter, is the only value.
	/// </summary>
	public enum DriverType
	{
		/// <summary>
		/// 显卡
		/// </summary>
		VGA
	}
}
