/*
 * Marks an entry's text red while it is neither empty nor shaped like an e-mail address, checking
 * again on every text change.
 */
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Jalvalia.Behaviors
{
    /// <summary>
    /// Shows an e-mail address in red until it is well formed.
    /// </summary>
    public class EmailValidationBehavior : Behavior<Entry>
    {
        const string EmailPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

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
            // Empty text keeps the default colour, so an untouched field shows no error.
            var valid = string.IsNullOrEmpty(e.NewTextValue) || Regex.IsMatch(e.NewTextValue, EmailPattern);
            ((Entry)sender).TextColor = valid ? Color.Default : Color.Red;
        }
    }
}
