using Microsoft.UI.Xaml.Controls;

namespace AutoInstallDriverWinUI.ViewControls
{
    /// <summary>
    /// Flat title bar button; its look comes from the ImageButton style in Themes/Generic.xaml.
    /// </summary>
    public class ImageButton : Button
    {
        public ImageButton()
        {
            this.DefaultStyleKey = typeof(ImageButton);
        }
    }
}
