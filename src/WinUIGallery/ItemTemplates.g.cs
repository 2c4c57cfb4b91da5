namespace WinUIGallery
{
    public sealed partial class ItemTemplates : global::Microsoft.UI.Xaml.ResourceDictionary
    {
        public ItemTemplates()
        {
            InitializeComponent();
        }
    }
}
