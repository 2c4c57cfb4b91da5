/*
 * Extends the toggle button with bindable settings for its look: an image for each of the normal,
 * hover, checked and indeterminate cases, the image width and height, a title string and a glow
 * brush. The class only registers and stores these values and nothing in it reads them, so they
 * take effect only through the default style that the constructor selects.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;

namespace AutoInstallDriverWinUI.ViewControls
{
    public class ImageToggleButton: ToggleButton
    {
        public static readonly DependencyProperty NormalImageProperty =
        DependencyProperty.Register(nameof(NormalImage), typeof(ImageSource), typeof(ImageToggleButton), new PropertyMetadata(null));
        public ImageSource NormalImage
        {
            get { return (ImageSource)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public static readonly DependencyProperty HoverImageProperty =
            DependencyProperty.Register(nameof(HoverImage), typeof(ImageSource), typeof(ImageToggleButton), new PropertyMetadata(null));
        public ImageSource HoverImage
        {
            get { return (ImageSource)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }

        public static readonly DependencyProperty IndeterminateImageProperty =
            DependencyProperty.Register(nameof(IndeterminateImage), typeof(ImageSource), typeof(ImageToggleButton), new PropertyMetadata(null));
        public ImageSource IndeterminateImage
        {
            get { return (ImageSource)GetValue(IndeterminateImageProperty); }
            set { SetValue(IndeterminateImageProperty, value); }
        }

        public static readonly DependencyProperty CheckedImageProperty =
            DependencyProperty.Register(nameof(CheckedImage), typeof(ImageSource), typeof(ImageToggleButton), new PropertyMetadata(null));
        public ImageSource CheckedImage
        {
            get { return (ImageSource)GetValue(CheckedImageProperty); }
            set { SetValue(CheckedImageProperty, value); }
        }

        /// <summary>
        /// The default is written as 20.0 and not 20 because the getter casts the stored object
        /// straight to double, and a boxed int would not unbox as double.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty =
            DependencyProperty.Register(nameof(ImageWidth), typeof(double), typeof(ImageToggleButton), new PropertyMetadata(20.0));
        public double ImageWidth
        {
            get { return (double)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }

        public static readonly DependencyProperty ImageHeightProperty =
            DependencyProperty.Register(nameof(ImageHeight), typeof(double), typeof(ImageToggleButton), new PropertyMetadata(20.0));
        public double ImageHeight
        {
            get { return (double)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }

        /// <summary>
        /// The default is an empty string rather than null, so the getter returns a non-null string
        /// when no title has been set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(ImageToggleButton), new PropertyMetadata(""));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// The default white brush is created once, when the property is registered, so every
        /// button that does not set its own brush shares that same object; changing its Color
        /// through one button would show on all of them.
        /// </summary>
        public static readonly DependencyProperty GlowingBrushProperty =
            DependencyProperty.Register(nameof(GlowingBrush), typeof(SolidColorBrush), typeof(ImageToggleButton), new PropertyMetadata(new SolidColorBrush() { Color = Colors.White }));
        public SolidColorBrush GlowingBrush
        {
            get { return (SolidColorBrush)GetValue(GlowingBrushProperty); }
            set { SetValue(GlowingBrushProperty, value); }
        }

        public ImageToggleButton()
        {
            // Makes the framework look up the default style keyed by this type instead of the one
            // for ToggleButton, which is the only route by which the image, size, title and brush
            // properties can reach the template.
            this.DefaultStyleKey = typeof(ImageToggleButton);
        }

    }
}
