using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Jalvalia.Behaviors
{
    /// <summary>
    /// Keeps the text of an input view matching a pattern: a change that breaks it is undone.
    /// </summary>
    public abstract class TextRuleBehavior<T> : Behavior<T> where T : InputView
    {
        protected abstract string Pattern { get; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewTextValue) && !Regex.IsMatch(e.NewTextValue, Pattern))
                ((T)sender).Text = e.OldTextValue;
        }
    }
}
