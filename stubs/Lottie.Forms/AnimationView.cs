// Stand-in for Lottie.Forms' AnimationView: a plain view holding the properties PairingPage.xaml sets.
using Xamarin.Forms;

namespace Lottie.Forms
{
    public enum AnimationSource { AssetOrBundle, Url, Json, Stream, EmbeddedResource }

    public enum RepeatMode { Restart, Infinite, Reverse }

    /// <summary>
    /// Nothing is loaded or played here, while Lottie's view renders the animation it is given.
    /// </summary>
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(object), typeof(AnimationView));
        public static readonly BindableProperty AnimationSourceProperty = BindableProperty.Create(nameof(AnimationSource), typeof(AnimationSource), typeof(AnimationView));
        public static readonly BindableProperty RepeatModeProperty = BindableProperty.Create(nameof(RepeatMode), typeof(RepeatMode), typeof(AnimationView));

        public object Animation
        {
            get => GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public AnimationSource AnimationSource
        {
            get => (AnimationSource)GetValue(AnimationSourceProperty);
            set => SetValue(AnimationSourceProperty, value);
        }

        public RepeatMode RepeatMode
        {
            get => (RepeatMode)GetValue(RepeatModeProperty);
            set => SetValue(RepeatModeProperty, value);
        }
    }
}
