/*
 * Holds the CustomSettings section values that AppConfig binds from appsettings.json.
 */
namespace AutoInstallDriverWinUI.Config
{
    public class CustomSettings
    {
        public int customizeTarget { get; set; }

        public string logopath { get; set; }
    }
}
