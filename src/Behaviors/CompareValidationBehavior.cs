/*
 * Colours an entry's text by whether it equals the current text of another entry, and rechecks
 * only when the attached entry's own text changes.
 */
using Xamarin.Forms;

namespace Jalvalia.Behaviors
{
    /// <summary>
    /// Shows the text of an entry in red while it differs from CompareToEntry's, as a password
    /// confirmation does.
    /// </summary>
    public class CompareValidationBehavior : Behavior<Entry>
    {
        /// <summary>
        /// As a bindable property, CompareToEntry can be filled by a binding, for example a
        /// reference to the first password entry.
        /// </summary>
        public static readonly BindableProperty CompareToEntryProperty =
            BindableProperty.Create(nameof(CompareToEntry), typeof(Entry), typeof(CompareValidationBehavior));

        public Entry CompareToEntry
        {
            get => (Entry)GetValue(CompareToEntryProperty);
            set => SetValue(CompareToEntryProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text counts as matching, so a cleared field is not red; with CompareToEntry
            // null, any non-empty text turns red because it never equals null.
            var same = string.IsNullOrEmpty(e.NewTextValue) || e.NewTextValue == CompareToEntry?.Text;
            ((Entry)sender).TextColor = same ? Color.Default : Color.Red;
        }
    }
}
