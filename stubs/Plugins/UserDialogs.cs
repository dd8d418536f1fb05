// Stand-in for Acr.UserDialogs: the members the app calls. Each dialog prints and reads its answer
// through Prompt once the caller has moved on, as a dialog on a phone answers later; the loading
// mask and toasts only print.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Jalvalia.Stubs;

namespace Acr.UserDialogs
{
    public enum MaskType { Black, Clear, Gradient, None }

    public enum ToastPosition { Top, Bottom }

    public class ToastConfig
    {
        public ToastConfig(string message) { Message = message; }
        public string Message { get; }
        public TimeSpan Duration { get; set; }
        public ToastPosition Position { get; set; }
    }

    public class DatePromptConfig
    {
        public DateTime? MaximumDate { get; set; }
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }
        public bool Ok { get; }
        public DateTime SelectedDate { get; }
    }

    public interface IUserDialogs
    {
        /// <summary>
        /// Every cancelToken is ignored here, where in the library a cancelled token dismisses the
        /// dialog.
        /// </summary>
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IDisposable Toast(ToastConfig config);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new ConsoleUserDialogs();
    }

    class ConsoleUserDialogs : IUserDialogs
    {
        public async Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            await Task.Yield();
            Prompt.Ask($"[alert] {title}: {message} [{okText ?? "OK"}]");
        }

        public async Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            await Task.Yield();
            okText = okText ?? "OK";
            return Prompt.Choose($"{title}: {message}", cancelText ?? "Cancel", okText) == okText;
        }

        public async Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null)
        {
            await Task.Yield();
            var answer = Prompt.Ask($"[date] yyyy-MM-dd{(config.MaximumDate.HasValue ? ", at most " + config.MaximumDate.Value.ToString("yyyy-MM-dd") : "")} (empty to cancel)");
            var ok = DateTime.TryParseExact(answer?.Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date)
                && (!config.MaximumDate.HasValue || date <= config.MaximumDate.Value);
            return new DatePromptResult(ok, ok ? date : DateTime.MinValue);
        }

        public async Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            await Task.Yield();
            return Prompt.Choose(title, cancel, destructive == null ? buttons : Append(buttons, destructive));
        }

        static string[] Append(string[] buttons, string last)
        {
            var all = new string[buttons.Length + 1];
            buttons.CopyTo(all, 0);
            all[buttons.Length] = last;
            return all;
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            Prompt.Masked = true;
            Prompt.Show($"[loading] {title}");
        }

        public void HideLoading()
        {
            Prompt.Masked = false;
            Prompt.Show("[loading done]");
        }

        /// <summary>
        /// Duration and Position go unused, and the handle returned dismisses nothing, where the
        /// library's handle closes the toast early.
        /// </summary>
        public IDisposable Toast(ToastConfig config)
        {
            Prompt.Show($"[toast] {config.Message}");
            return new Dismissed();
        }

        class Dismissed : IDisposable
        {
            public void Dispose() { }
        }
    }
}
