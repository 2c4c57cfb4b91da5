/*
 * Lists the actions that can be requested for a driver.
 */
namespace AutoInstallDriverWinUI.Models
{
	public enum DriverInstallAction
	{
		None,
		Install,
		CancelInstall,
		UnInstall,
		
	}
}
