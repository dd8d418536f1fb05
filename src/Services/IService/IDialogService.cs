/*
 * Declares the user dialog contract on Acr.UserDialogs types: alerts, a date prompt, an action
 * sheet, a toast and a loading overlay.
 */
using Acr.UserDialogs;
using System.Threading.Tasks;

namespace Jalvalia.Services.IService
{
    public interface IDialogService
    {
        Task DisplayAlert(string title, string message, string cancel);
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
        Task<DatePromptResult> DatePrompt(DatePromptConfig config);
        /// <summary>
        /// Synchronous and paired with HideLoading, which must be called to remove the overlay.
        /// </summary>
        void ShowLoading(string title = null, MaskType maskType = MaskType.Black);
        void HideLoading();
        Task<string> DisplayActionSheet(string title,string cancel,string destructive,params string[] buttons);
        System.IDisposable Toast(ToastConfig toastConfig);
    }
}
