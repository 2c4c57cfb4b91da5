/*
 * Fills a grid with small coloured circles that drift and fade forever. Each change of the count,
 * the colour or the control's size stops and throws away every circle and builds a new random set,
 * but nothing is built until the control has loaded. Each circle gets its own storyboard that moves
 * its TranslateTransform and fades its opacity.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Shapes;
using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI;

namespace AutoInstallDriverWinUI.FrameControls
{
    public sealed partial class AnimationParticles : UserControl
    {
        /// <summary>
        /// Default 30; any change rebuilds the whole set through UpdateParticles.
        /// </summary>
        public static readonly DependencyProperty ParticlesCountProperty =
            DependencyProperty.Register(
                nameof(ParticlesCount),
                typeof(int),
                typeof(AnimationParticles),
                new PropertyMetadata(30, (d, e) => ((AnimationParticles)d).UpdateParticles()));

        public static readonly DependencyProperty ParticleColorProperty =
            DependencyProperty.Register(
                nameof(ParticleColor),
                typeof(Color),
                typeof(AnimationParticles),
                new PropertyMetadata(Color.FromArgb(255, 94, 90, 228), // 对应 "#FF5E5AE4"
                    (d, e) => ((AnimationParticles)d).UpdateParticles()));

        private readonly Random _random = new Random();
        /// <summary>
        /// Stays false until Loaded, so property changes made earlier, such as values set from
        /// markup, build nothing.
        /// </summary>
        private bool _isLoaded = false;
        private readonly List<Storyboard> _storyboards = new List<Storyboard>();

        public AnimationParticles()
        {

            this.InitializeComponent();
        }

        public int ParticlesCount
        {
            get => (int)GetValue(ParticlesCountProperty);
            set => SetValue(ParticlesCountProperty, value);
        }

        public Color ParticleColor
        {
            get => (Color)GetValue(ParticleColorProperty);
            set => SetValue(ParticleColorProperty, value);
        }

        private void UserControl_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            _isLoaded = true;
            UpdateParticles();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateParticles();
        }

        private void UpdateParticles()
        {
            if (!_isLoaded)
                return;

            // Clearing first means a rebuild replaces the old circles instead of adding to them;
            // their storyboards repeat forever, so they are stopped first.
            foreach (var oldStoryboard in _storyboards)
            {
                oldStoryboard.Stop();
            }
            _storyboards.Clear();
            RootGrid.Children.Clear();

            // An explicit Width or Height wins over the actual size; if neither gives a usable
            // number, 500 is used, so a control that is still unmeasured gets a 500 by 500 field.
            double width = double.IsNaN(this.Width) ? this.ActualWidth : this.Width;
            double height = double.IsNaN(this.Height) ? this.ActualHeight : this.Height;
            if (double.IsNaN(width) || width == 0) width = 500;
            if (double.IsNaN(height) || height == 0) height = 500;

            // Each circle is centred in the grid, so positions become offsets from the centre:
            // with width 400 and startX 100, X is -100, a hundred pixels left of the middle.
            double halfWidth = width / 2;
            double halfHeight = height / 2;

            for (int i = 0; i < ParticlesCount; i++)
            {
                // Next has an exclusive upper bound, so diameters run from 5 to 9 px and start
                // points from 5 to one less than the width or height, or 5 when that is smaller.
                double size = _random.Next(5, 10);
                var particle = new Ellipse
                {
                    Width = size,
                    Height = size,
                    Fill = new SolidColorBrush(ParticleColor),
                    Opacity = 0.8,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    RenderTransformOrigin = new Point(0f, 0f)
                };

                var startX = _random.Next(5, Math.Max(5, (int)width));
                var startY = _random.Next(5, Math.Max(5, (int)height));

                var transform = new TranslateTransform
                {
                    X = startX - halfWidth,
                    Y = startY - halfHeight
                };

                particle.RenderTransform = transform;
                RootGrid.Children.Add(particle);

                var storyboard = new Storyboard();

                var animX = new DoubleAnimation
                {
                    EnableDependentAnimation = true,
                    From = startX - halfWidth,
                    To = (startX - halfWidth) + _random.Next(-50, 50),
                    Duration = TimeSpan.FromSeconds(3 + _random.NextDouble() * 5),
                    AutoReverse = true,
                    RepeatBehavior = RepeatBehavior.Forever
                };

                var animY = new DoubleAnimation
                {
                    EnableDependentAnimation = true,
                    From = startY - halfHeight,
                    To = (startY - halfHeight) + _random.Next(-50, 50),
                    Duration = TimeSpan.FromSeconds(3 + _random.NextDouble() * 5),
                    AutoReverse = true,
                    RepeatBehavior = RepeatBehavior.Forever
                };

                // BeginTime staggers the fades by 0 to 4 whole seconds; until a circle's fade
                // begins, it keeps the 0.8 opacity set above.
                var animOpacity = new DoubleAnimation
                {
                    EnableDependentAnimation = true,
                    From = 0.3,
                    To = 0.8,
                    Duration = TimeSpan.FromSeconds(3),
                    AutoReverse = true,
                    RepeatBehavior = RepeatBehavior.Forever,
                    BeginTime = TimeSpan.FromSeconds(_random.Next(0, 5))
                };

                // The X and Y targets are the transform object itself, named by property, so they
                // move the offset, while Opacity acts on the ellipse.
                Storyboard.SetTarget(animX, transform);
                Storyboard.SetTargetProperty(animX, "X");

                Storyboard.SetTarget(animY, transform);
                Storyboard.SetTargetProperty(animY, "Y");

                Storyboard.SetTarget(animOpacity, particle);
                Storyboard.SetTargetProperty(animOpacity, "Opacity");

                storyboard.Children.Add(animX);
                storyboard.Children.Add(animY);
                storyboard.Children.Add(animOpacity);

                _storyboards.Add(storyboard);
                storyboard.Begin();
            }
        }
    
    }
}
