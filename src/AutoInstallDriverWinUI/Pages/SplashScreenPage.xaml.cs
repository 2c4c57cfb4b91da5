using Microsoft.UI.Xaml.Controls;

namespace AutoInstallDriverWinUI.Pages
{
    /// <summary>
    /// Shown by MainWindow until the view model has loaded the lists.
    /// </summary>
    public sealed partial class SplashScreenPage : Page
    {
        public SplashScreenPage()
        {
            this.InitializeComponent();
        }
    }
}
