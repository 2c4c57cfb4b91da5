/*
 * Distinguishes driver entries from application entries in the view models.
 */
namespace WinUIGallery.ViewModels;

public enum SoftwareType
{
    Driver,
    Application,
}
