/*
 * Gives any FrameworkElement a glow through attached properties, drawn as a composition DropShadow
 * carried by a SpriteVisual placed in the element's child-visual slot. Turning IsGlowEnabled on
 * subscribes Loaded and Unloaded: Loaded builds the glow and starts following SizeChanged, and
 * Unloaded clears the slot. The colour, blur, offset, mask and opacity properties rebuild or
 * update the glow through CreateOrUpdateGlowEffect, but only while the glow is enabled. Each pass
 * reads every attached value fresh, reuses the sprite already in the slot when there is one, and
 * ends by sizing the sprite to the element's actual size. The class stores no state of its own:
 * everything lives in the element's attached values and its child visual.
 */
using Microsoft.UI.Composition;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using System.Numerics;
using Windows.UI;

namespace AutoInstallDriverWinUI.PropertyAttachs
{
    /// <summary>
    /// Static holder only: per-element state is the attached property values plus whatever visual
    /// sits in the element's composition child slot.
    /// </summary>
    public static class GlowEffect
    {
        // 是否启用发光效果的属性
        public static readonly DependencyProperty IsGlowEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsGlowEnabled",
                typeof(bool),
                typeof(GlowEffect),
                new PropertyMetadata(false, OnIsGlowEnabledChanged));

        public static bool GetIsGlowEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsGlowEnabledProperty);
        }

        public static void SetIsGlowEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsGlowEnabledProperty, value);
        }

        // 当启用状态变化时的回调
        private static void OnIsGlowEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Targets that are not FrameworkElements keep the value but get no glow and no event
            // wiring.
            if (d is FrameworkElement element)
            {
                if ((bool)e.NewValue)
                {
                    // 绑定加载事件和卸载事件
                    element.Loaded += Element_Loaded;
                    // The callback only fires when the value actually changes, so setting true
                    // twice in a row does not stack these handlers.
                    element.Unloaded += Element_Unloaded;

                    // Loaded has already fired for an element that is in the tree when the glow is
                    // enabled, so the effect is built and SizeChanged subscribed now, once.
                    if (element.IsLoaded)
                    {
                        CreateOrUpdateGlowEffect(element);
                        // Removing before adding keeps a single SizeChanged handler even if one is
                        // already attached; removing an absent handler does nothing.
                        element.SizeChanged -= Element_SizeChanged;
                        element.SizeChanged += Element_SizeChanged;
                    }
                }
                else
                {
                    // 解绑事件
                    element.Loaded -= Element_Loaded;
                    element.Unloaded -= Element_Unloaded;
                    // SizeChanged stays subscribed here, but Element_SizeChanged checks
                    // IsGlowEnabled first, so it does nothing once the glow is off.
                    RemoveGlowEffect(element);
                }
            }
        }

        // 添加发光颜色属性
        public static readonly DependencyProperty GlowColorProperty =
            DependencyProperty.RegisterAttached(
                "GlowColor",
                typeof(Windows.UI.Color),
                typeof(GlowEffect),
                new PropertyMetadata(Microsoft.UI.Colors.Cyan, OnGlowPropertyChanged));

        /// <summary>
        /// Defaults to Cyan through the registered metadata when no value is set.
        /// </summary>
        public static Color GetGlowColor(DependencyObject obj)
        {
            return (Color)obj.GetValue(GlowColorProperty);
        }

        public static void SetGlowColor(DependencyObject obj, Color value)
        {
            obj.SetValue(GlowColorProperty, value);
        }

        // 添加模糊半径属性
        public static readonly DependencyProperty BlurRadiusProperty =
            DependencyProperty.RegisterAttached(
                "BlurRadius",
                typeof(float),
                typeof(GlowEffect),
                new PropertyMetadata(15.0f, OnGlowPropertyChanged));

        /// <summary>
        /// Stored as float to match DropShadow.BlurRadius; the default of 15 is passed straight
        /// through.
        /// </summary>
        public static float GetBlurRadius(DependencyObject obj)
        {
            return (float)obj.GetValue(BlurRadiusProperty);
        }

        public static void SetBlurRadius(DependencyObject obj, float value)
        {
            obj.SetValue(BlurRadiusProperty, value);
        }

        // 添加偏移量属性
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.RegisterAttached(
                "Offset",
                typeof(Vector3),
                typeof(GlowEffect),
                new PropertyMetadata(new Vector3(0, 0, 0), OnGlowPropertyChanged));

        /// <summary>
        /// The default zero offset centres the glow under the element rather than shifting it like
        /// a shadow.
        /// </summary>
        public static Vector3 GetOffset(DependencyObject obj)
        {
            return (Vector3)obj.GetValue(OffsetProperty);
        }

        public static void SetOffset(DependencyObject obj, Vector3 value)
        {
            obj.SetValue(OffsetProperty, value);
        }

        // 添加遮罩模式属性
        public static readonly DependencyProperty MaskModeProperty =
            DependencyProperty.RegisterAttached(
                "MaskMode",
                typeof(MaskMode),
                typeof(GlowEffect),
                new PropertyMetadata(MaskMode.Bounds, OnGlowPropertyChanged));

        /// <summary>
        /// Although the metadata default is Bounds, SetDropShadowMask honours only a locally set
        /// value and otherwise picks the mode from the element's type.
        /// </summary>
        public static MaskMode GetMaskMode(DependencyObject obj)
        {
            return (MaskMode)obj.GetValue(MaskModeProperty);
        }

        public static void SetMaskMode(DependencyObject obj, MaskMode value)
        {
            obj.SetValue(MaskModeProperty, value);
        }

        // 添加发光不透明度属性
        public static readonly DependencyProperty GlowOpacityProperty =
            DependencyProperty.RegisterAttached(
                "GlowOpacity",
                typeof(double),
                typeof(GlowEffect),
                new PropertyMetadata(1.0, OnGlowPropertyChanged));

        /// <summary>
        /// Kept as double here and narrowed to float when applied to the shadow.
        /// </summary>
        public static double GetGlowOpacity(DependencyObject obj)
        {
            return (double)obj.GetValue(GlowOpacityProperty);
        }

        public static void SetGlowOpacity(DependencyObject obj, double value)
        {
            obj.SetValue(GlowOpacityProperty, value);
        }

        // 遮罩模式枚举
        public enum MaskMode
        {
            /// <summary>
            /// In SetDropShadowMask, None and Bounds both end with no mask; only Alpha produces a
            /// different result.
            /// </summary>
            None,
            Alpha,
            Bounds
        }

        // 属性变化的回调
        private static void OnGlowPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // While the glow is disabled, a change is only stored; it takes effect when the glow
            // is next built, because every build rereads all values.
            if (d is FrameworkElement element && GetIsGlowEnabled(element))
            {
                CreateOrUpdateGlowEffect(element);
            }
        }

        // 元素加载时的事件处理
        private static void Element_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                // Loaded also fires again after re-entering the tree, which rebuilds the glow that
                // Unloaded removed.
                CreateOrUpdateGlowEffect(element);

                // 绑定尺寸变化事件，以便在元素大小改变时更新光晕效果
                element.SizeChanged += Element_SizeChanged;
            }
        }

        // 元素卸载时的事件处理
        private static void Element_Unloaded(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                // The attached values remain on the element, so the next Loaded recreates the same
                // glow.
                RemoveGlowEffect(element);

                // 解绑尺寸变化事件
                element.SizeChanged -= Element_SizeChanged;
            }
        }

        // 元素尺寸变化时的事件处理
        private static void Element_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the size is synced here; colour and other settings change through
            // OnGlowPropertyChanged.
            if (sender is FrameworkElement element && GetIsGlowEnabled(element))
            {
                UpdateGlowEffectSize(element);
            }
        }

        // 创建或更新发光效果
        private static void CreateOrUpdateGlowEffect(FrameworkElement element)
        {
            if (element == null) return;

            // 获取属性值
            Color glowColor = GetGlowColor(element);
            float blurRadius = GetBlurRadius(element);
            Vector3 offset = GetOffset(element);
            MaskMode maskMode = GetMaskMode(element);
            // Composition opacity is a float, so 0.75 becomes 0.75f.
            float glowOpacity = (float)GetGlowOpacity(element);

            // 获取元素的Visual
            Compositor compositor = ElementCompositionPreview.GetElementVisual(element).Compositor;
            // An empty slot, or a visual that is not a SpriteVisual, gives null; in both cases a
            // new sprite is built and replaces whatever was there.
            SpriteVisual glowVisual = ElementCompositionPreview.GetElementChildVisual(element) as SpriteVisual;
            if (glowVisual == null)
            {
                // Shadow settings are applied before the sprite is attached, so the glow appears
                // fully configured.
                DropShadow dropShadow = compositor.CreateDropShadow();
                dropShadow.Color = glowColor;
                dropShadow.BlurRadius = blurRadius;
                dropShadow.Offset = offset;
                dropShadow.Opacity = glowOpacity;

                // 设置遮罩
                SetDropShadowMask(dropShadow, element, maskMode);


                // The new sprite has size zero until UpdateGlowEffectSize runs at the end of this
                // method.
                glowVisual = compositor.CreateSpriteVisual();
                glowVisual.Shadow = dropShadow;

                // 将光晕视觉元素添加为子元素
                ElementCompositionPreview.SetElementChildVisual(element, glowVisual);
            }
            else
            {
                // 如果已经存在光晕效果，更新属性
                DropShadow dropShadow = glowVisual.Shadow as DropShadow;
                // A child visual without a DropShadow is left as it is, though its size is still
                // updated below.
                if (dropShadow != null)
                {
                    dropShadow.Color = glowColor;
                    dropShadow.BlurRadius = blurRadius;
                    dropShadow.Offset = offset;
                    dropShadow.Opacity = glowOpacity;

                    // 更新遮罩
                    SetDropShadowMask(dropShadow, element, maskMode);
                }
            }

            // This runs on both paths, so any property change also resyncs the sprite to the
            // element's current size.
            UpdateGlowEffectSize(element);
        }


        /// <summary>
        /// Chooses the shadow mask for an existing DropShadow. A MaskMode set on the element is
        /// kept; unset, it comes from the element's type: TextBlock, Shape and Image get an alpha
        /// mask that follows their outline, and every other element gets no mask, so its glow
        /// follows its rectangular bounds.
        /// </summary>
        private static void SetDropShadowMask(DropShadow shadow, FrameworkElement element, MaskMode maskMode)
        {
            // ReadLocalValue ignores style setters and defaults, so a MaskMode that comes only
            // from a Style counts as unset and is replaced here.
            if (element.ReadLocalValue(MaskModeProperty) == DependencyProperty.UnsetValue)
            {
                // 如果是文字和图标，使用Alpha遮罩
                if (element is TextBlock || element is Shape || element is Image)
                {
                    // For example, a TextBlock with no local MaskMode gets Alpha, while a Border
                    // or Button gets Bounds.
                    maskMode = MaskMode.Alpha;
                }
                else
                {
                    maskMode = MaskMode.Bounds;
                }
            }

            switch (maskMode)
            {
                case MaskMode.Alpha:
                    // If GetAlphaMask throws, the catch clears the mask, so the glow falls back to
                    // the rectangular bounds instead of failing the build.
                    try
                    {
                        // 对于文本，应用基于文本的Alpha遮罩
                        if (element is TextBlock textBlock)
                        {
                            shadow.Mask = textBlock.GetAlphaMask();
                        }
                        // 对于形状，应用基于形状的Alpha遮罩
                        else if (element is Shape shape)
                        {
                            shadow.Mask = shape.GetAlphaMask();
                        }
                        // 对于图像，应用基于图像的Alpha遮罩
                        else if (element is Image image)
                        {
                            // An element set to Alpha that is none of these three types, such as a
                            // Button, reaches the else branch and gets no mask.
                            shadow.Mask = image.GetAlphaMask();
                        }
                        else
                        {
                            // 默认不应用遮罩
                            shadow.Mask = null;
                        }
                    }
                    catch
                    {
                        // 如果无法创建Alpha遮罩，回退到不使用遮罩
                        shadow.Mask = null;
                    }
                    break;

                // Bounds and None both leave the shadow unmasked, so the glow follows the sprite's
                // rectangle.
                case MaskMode.Bounds:
                    // 使用元素边界作为遮罩
                    // 在WinUI 3中，这是默认的行为，所以只需要确保Mask为null
                    shadow.Mask = null;
                    break;

                case MaskMode.None:
                default:
                    shadow.Mask = null;
                    break;
            };
        }


        // 更新发光效果的尺寸
        private static void UpdateGlowEffectSize(FrameworkElement element)
        {
            if (element == null) return;

            // Only a SpriteVisual in the slot is resized; if the slot is empty or holds another
            // visual type, nothing changes.
            SpriteVisual glowVisual = ElementCompositionPreview.GetElementChildVisual(element) as SpriteVisual;
            if (glowVisual != null && element != null)
            {
                // 适应元素大小
                // ActualWidth and ActualHeight are doubles and the sprite takes floats, so a 120.5
                // x 40 element gives a sprite of 120.5f x 40f. Before layout both are 0, which
                // gives an empty glow until SizeChanged fires.
                glowVisual.Size = new Vector2((float)element.ActualWidth, (float)element.ActualHeight);
            }
        }

        // 移除发光效果
        private static void RemoveGlowEffect(FrameworkElement element)
        {
            if (element == null) return;

            // Clearing the slot drops the sprite together with its shadow; a later build creates
            // fresh ones from the current values.
            ElementCompositionPreview.SetElementChildVisual(element, null);
        }
    }
}
