using Xamarin.Forms;

namespace Calvinix.Interface
{
    /// <summary>
    /// Entry subclass, so platform renderers can target this entry and draw its rounded border.
    /// </summary>
    public class IEntryCustom : Entry
    {
        /// <summary>
        /// Curved corners default to on, so a renderer sees false only when it is set explicitly.
        /// </summary>
        public static readonly BindableProperty IsCurvedCornersEnabledProperty =
            BindableProperty.Create(nameof(IsCurvedCornersEnabled), typeof(bool), typeof(IEntryCustom), true);

        /// <summary>
        /// BorderColor defaults to Color.Default and BorderWidth to 0, so an entry that sets
        /// neither asks for a border of zero width.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(IEntryCustom), Color.Default);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(IEntryCustom), 0);

        /// <summary>
        /// The wrappers let XAML and bindings set these values. The casts rely on the types given
        /// to BindableProperty.Create above.
        /// </summary>
        public bool IsCurvedCornersEnabled
        {
            get { return (bool)GetValue(IsCurvedCornersEnabledProperty); }
            set { SetValue(IsCurvedCornersEnabledProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }
    }
}
