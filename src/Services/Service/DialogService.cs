/*
 * Passes every dialog call straight to the Acr.UserDialogs singleton, UserDialogs.Instance, for
 * alerts, confirmations, date prompts, action sheets, toasts and the loading overlay. The class
 * holds no state of its own.
 */
using System.Threading.Tasks;
using Acr.UserDialogs;
using Jalvalia.Services.IService;

namespace Jalvalia.Services.Service
{
	public class DialogService : IDialogService
	{
		public async Task DisplayAlert(string title, string message, string cancel)
		{

            await UserDialogs.Instance.AlertAsync(message, title, cancel);

        }

		public async Task<DatePromptResult> DatePrompt(DatePromptConfig config)
		{			
			return await UserDialogs.Instance.DatePromptAsync(config);
		}

		/// <summary>
		/// The overload with an accept button uses ConfirmAsync and returns true when the user
		/// picks accept.
		/// </summary>
		public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
		{
			return await UserDialogs.Instance.ConfirmAsync(message, title, accept, cancel);
		}

		public void ShowLoading(string title, MaskType maskType)
		{			
			UserDialogs.Instance.ShowLoading(title, maskType);
		}

		public void HideLoading()
		{
			UserDialogs.Instance.HideLoading();
		}

		public async Task<string> DisplayActionSheet(string title, string cancel, string destructive, params string[] buttons)
		{
			// The null fills the cancellation-token slot. The task yields the text of the button
			// the user picked.
			return await UserDialogs.Instance.ActionSheetAsync(title, cancel, destructive, null, buttons);
		}

		public System.IDisposable Toast(ToastConfig toastConfig)
		{
			return UserDialogs.Instance.Toast(toastConfig);
		}
	}
}
