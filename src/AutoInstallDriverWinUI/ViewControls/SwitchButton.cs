/*
 * Shows a two-sided selector whose chosen side is held in IsRightSelected. OnApplyTemplate finds
 * named parts of the control template, wires taps on the two side borders to set that property,
 * and marks the template as ready. Each change of IsRightSelected goes through
 * OnIsRightSelectedChanged, which calls UpdateVisualState to slide the selection indicator and
 * recolor both sides through UpdateTextColors, then raises RightSelected or LeftSelected. Of the
 * brush, icon and text properties, only the two foreground brushes are read by this class itself.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using System;
using Windows.UI;

namespace AutoInstallDriverWinUI.ViewControls
{
    public sealed class SwitchButton : Control
    {
        /// <summary>
        /// Template parts filled in OnApplyTemplate; each stays null if the template has no element
        /// of that name, or has one of a different type, because the lookups use "as".
        /// </summary>
        private Grid? _container;
        private Border? _leftButton;
        private Border? _rightButton;
        private Border? _selectionIndicator;
        private TextBlock? _leftText;
        private TextBlock? _rightText;
        private ContentPresenter? _leftIcon;
        private ContentPresenter? _rightIcon;
        /// <summary>
        /// Set only at the end of OnApplyTemplate; until then UpdateVisualState returns at once, so
        /// IsRightSelected can change before the template exists without touching any part.
        /// </summary>
        private bool _isTemplateApplied;
        private bool _lastRightSelectedFlag = false;

        // 左按钮附加图标
        public static readonly DependencyProperty LeftIconProperty =
            DependencyProperty.Register(nameof(LeftIcon), typeof(IconElement), typeof(SwitchButton),
                new PropertyMetadata(null));

        // 右按钮附加图标
        public static readonly DependencyProperty RightIconProperty =
            DependencyProperty.Register(nameof(RightIcon), typeof(IconElement), typeof(SwitchButton),
                new PropertyMetadata(null));

        // 左边按钮文本内容
        public static readonly DependencyProperty LeftContentProperty =
            DependencyProperty.Register(nameof(LeftContent), typeof(string), typeof(SwitchButton),
                new PropertyMetadata(null));

        // 右边按钮文本内容
        public static readonly DependencyProperty RightContentProperty =
            DependencyProperty.Register(nameof(RightContent), typeof(string), typeof(SwitchButton),
                new PropertyMetadata(null));

        // 左边按钮提示内容
        public static readonly DependencyProperty LeftTipsProperty =
            DependencyProperty.Register(nameof(LeftTips), typeof(string), typeof(SwitchButton),
                new PropertyMetadata(null));

        // 右边按钮提示内容
        public static readonly DependencyProperty RightTipsProperty =
            DependencyProperty.Register(nameof(RightTips), typeof(string), typeof(SwitchButton),
                new PropertyMetadata(null));

        // 是否选中右边，反应在 RightSelected() 事件和 LeftSelected() 事件
        public static readonly DependencyProperty IsRightSelectedProperty =
            DependencyProperty.Register(nameof(IsRightSelected), typeof(bool), typeof(SwitchButton),
                new PropertyMetadata(false, OnIsRightSelectedChanged));

        /// <summary>
        /// Neither background brush is read in this class; UnSelectedBackground has the same RGB as
        /// the selected one but alpha 0, so by default it is fully transparent.
        /// </summary>
        public static readonly DependencyProperty SelectedBackgroundProperty =
            DependencyProperty.Register(nameof(SelectedBackground), typeof(Brush), typeof(SwitchButton),
                new PropertyMetadata(new SolidColorBrush { Color = Color.FromArgb(255, 94, 90, 228) }));

        public static readonly DependencyProperty UnSelectedBackgroundProperty =
            DependencyProperty.Register(nameof(UnSelectedBackground), typeof(Brush), typeof(SwitchButton),
                new PropertyMetadata(new SolidColorBrush { Color = Color.FromArgb(0, 94, 90, 228) }));

        public static readonly DependencyProperty SelectedForegroundProperty =
            DependencyProperty.Register(nameof(SelectedForeground), typeof(Brush), typeof(SwitchButton),
                new PropertyMetadata(new SolidColorBrush { Color = Microsoft.UI.Colors.White }));

        /// <summary>
        /// Applied by UpdateTextColors to the side that is not selected; alpha 160 of 255 makes it
        /// a partly transparent white, next to the opaque white of SelectedForeground.
        /// </summary>
        public static readonly DependencyProperty UnSelectedForegroundProperty =
            DependencyProperty.Register(nameof(UnSelectedForeground), typeof(Brush), typeof(SwitchButton),
                new PropertyMetadata(new SolidColorBrush { Color = Color.FromArgb(160, 255, 255, 255) }));

        /// <summary>
        /// Raised from OnIsRightSelectedChanged by invoking the delegate directly, so they reach
        /// only subscribers of this control and do not travel through the visual tree despite the
        /// RoutedEventHandler type.
        /// </summary>
        public event RoutedEventHandler? RightSelected;
        public event RoutedEventHandler? LeftSelected;

        public SwitchButton()
        {
            this.DefaultStyleKey = typeof(SwitchButton);
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // 获取模板中的元素
            _container = GetTemplateChild("Container") as Grid;
            _leftButton = GetTemplateChild("LeftButton") as Border;
            _rightButton = GetTemplateChild("RightButton") as Border;
            _selectionIndicator = GetTemplateChild("SelectionIndicator") as Border;
            _leftText = GetTemplateChild("LeftTextBlock") as TextBlock;
            _rightText = GetTemplateChild("RightTextBlock") as TextBlock;
            _leftIcon = GetTemplateChild("LeftIconElement") as ContentPresenter;
            _rightIcon = GetTemplateChild("RightIconElement") as ContentPresenter;

            // A tap only sets IsRightSelected; the property's change callback does the animation
            // and raises the event, so tapping the side that is already selected changes nothing
            // and raises no event.
            if (_leftButton != null)
            {
                _leftButton.Tapped += (s, e) =>
                {
                    IsRightSelected = false;
                };
            }
            if (_rightButton != null)
            {
                _rightButton.Tapped += (s, e) =>
                {
                    IsRightSelected = true;

                };
            }

            // 标记模板已应用
            _isTemplateApplied = true;

            // 根据当前模式更新视觉效果
            UpdateVisualState();
        }

        /// <summary>
        /// Moves the indicator in two phases: a 200 ms eased animation of its TranslateTransform.Y
        /// toward the chosen half, then, on completion, a move to the matching grid row with the
        /// offset put back to 0, so its resting place comes from layout rather than from a lasting
        /// offset. Text colors change at once, without waiting for the animation.
        /// </summary>
        private void UpdateVisualState()
        {
            // 检查模板是否已应用
            if (!_isTemplateApplied)
            {
                return;
            }

            TranslateTransform currentTransform;
            TranslateTransform newTransform = new TranslateTransform();
            if (_selectionIndicator != null)
            {
                // Height is NaN when the container has no explicit height, so both values are
                // mapped from NaN to 0 and the larger one is used. Example: Height NaN and
                // ActualHeight 60 give 60, so the target is +30 toward the right side or -30
                // toward the left.
                double height = double.IsNaN(_container.Height) ? 0 : _container.Height;
                double actualHeight = double.IsNaN(_container.ActualHeight) ? 0 : _container.ActualHeight;
                if (IsRightSelected)
                {

                    newTransform.Y = Math.Max(height, actualHeight) / 2;
                }
                else
                {

                    newTransform.Y = -Math.Max(height, actualHeight) / 2;
                }

                // 创建平滑移动动画
                DoubleAnimation animation = new DoubleAnimation
                {
                    To = newTransform.Y,
                    Duration = TimeSpan.FromMilliseconds(200),
                    EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
                };

                // The start is normally 0, because the previous completion handler reset the
                // offset; if the render transform is not a TranslateTransform, From stays unset
                // and the animation starts from the property's current value.
                currentTransform = _selectionIndicator.RenderTransform as TranslateTransform;
                if (currentTransform != null)
                {
                    animation.From = currentTransform.Y;
                }


                // 设置动画目标和属性
                Storyboard.SetTarget(animation, _selectionIndicator);
                // The path drives the Y of the TranslateTransform set as the indicator's
                // RenderTransform, the same object read just above for the start value.
                Storyboard.SetTargetProperty(animation, "(Border.RenderTransform).(TranslateTransform.Y)");

                // 创建并启动动画
                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(animation);
                storyboard.Begin();

                // 动画完成后更新按钮位置
                storyboard.Completed += (s, e) =>
                {
                    // The storyboard holds its end value until it is stopped, and that value
                    // would hide the zero offset set below.
                    storyboard.Stop();
                    // IsRightSelected is read again when the animation ends, so the row follows
                    // the value at completion, not the value at the time the animation began.
                    if (IsRightSelected)
                    {
                        // Row 1 holds the right side and row 0 the left; with the offset back at 0
                        // the indicator now rests in that row with no translation.
                        Grid.SetRow(_selectionIndicator, 1);
                        currentTransform.Y = 0;
                    }
                    else
                    {
                        Grid.SetRow(_selectionIndicator, 0);
                        currentTransform.Y = 0;
                    }

                };
            }

            // 更新文本颜色
            UpdateTextColors();
        }

        /// <summary>
        /// Colors the icon and the text of each side together, with the selected side in
        /// SelectedForeground and the other side in UnSelectedForeground. Example: with
        /// IsRightSelected true, the right icon and text get SelectedForeground and the left ones
        /// get UnSelectedForeground.
        /// </summary>
        private void UpdateTextColors()
        {
            if (_leftText != null)
            {
                _leftIcon.Foreground = IsRightSelected ? UnSelectedForeground : SelectedForeground;
                _leftText.Foreground = IsRightSelected ? UnSelectedForeground : SelectedForeground;
            }

            if (_rightText != null)
            {
                _rightIcon.Foreground = IsRightSelected ? SelectedForeground : UnSelectedForeground;
                _rightText.Foreground = IsRightSelected ? SelectedForeground : UnSelectedForeground;
            }
        }

        /// <summary>
        /// Called only when the effective value really changes, so setting the same value twice
        /// raises no event. Visuals update before the event fires, so handlers run with the new
        /// colors already applied while the slide is still under way; before the template is
        /// applied, only the event fires.
        /// </summary>
        private static void OnIsRightSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SwitchButton;
            control?.UpdateVisualState();

            if ((bool)e.NewValue)
            {
                control?.RightSelected?.Invoke(control, new RoutedEventArgs());
            }
            else
            {
                control?.LeftSelected?.Invoke(control, new RoutedEventArgs());
            }
        }

        public IconElement LeftIcon
        {
            get => (IconElement)GetValue(LeftIconProperty);
            set => SetValue(LeftIconProperty, value);
        }
        public IconElement RightIcon
        {
            get => (IconElement)GetValue(RightIconProperty);
            set => SetValue(RightIconProperty, value);
        }

        public string LeftContent
        {
            get => (string)GetValue(LeftContentProperty);
            set => SetValue(LeftContentProperty, value);
        }
        public string RightContent
        {
            get => (string)GetValue(RightContentProperty);
            set => SetValue(RightContentProperty, value);
        }
        public string LeftTips
        {
            get => (string)GetValue(LeftTipsProperty);
            set => SetValue(LeftTipsProperty, value);
        }
        public string RightTips
        {
            get => (string)GetValue(RightTipsProperty);
            set => SetValue(RightTipsProperty, value);
        }
        /// <summary>
        /// Defaults to false, so a new switch starts with the left side selected; this is the value
        /// the tap handlers set and the change callback reacts to.
        /// </summary>
        public bool IsRightSelected
        {
            get => (bool)GetValue(IsRightSelectedProperty);
            set => SetValue(IsRightSelectedProperty, value);
        }


        public Brush SelectedBackground
        {
            get => (Brush)GetValue(SelectedBackgroundProperty);
            set => SetValue(SelectedBackgroundProperty, value);
        }
        public Brush UnSelectedBackground
        {
            get => (Brush)GetValue(UnSelectedBackgroundProperty);
            set => SetValue(UnSelectedBackgroundProperty, value);
        }
        public Brush SelectedForeground
        {
            get => (Brush)GetValue(SelectedForegroundProperty);
            set => SetValue(SelectedForegroundProperty, value);
        }
        public Brush UnSelectedForeground
        {
            get => (Brush)GetValue(UnSelectedForegroundProperty);
            set => SetValue(UnSelectedForegroundProperty, value);
        }

    }
}
