/*
 * Drives a customer feedback form: the user types a message, picks a category and can attach one
 * file, either picked from storage or taken with the camera, and then sends it through the
 * customer service. The bindable properties hold the form state, and the commands run the async
 * handlers that ask for permissions, read and check the attachment, and reset or replace
 * SelectedInvoiceFile. The upload handlers keep InvoiceUploadSuccess, SelectedInvoiceFile and
 * InvoiceUploadText in step. OnFeedbackPost reads that shared state, Base64-encodes any attachment
 * bytes, validates the message and reports the outcome through dialogs.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Jalvalia.Enums;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.Validations;
using Jalvalia.Validations.Rules;
using Jalvalia.ViewModels.Base;
using Plugin.FilePicker;
using Plugin.Media;
using Plugin.Permissions;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class CustomerFeedbackViewModel : ViewModelBase
    {
        #region declarations

        /// <summary>
        /// Set once in the constructor from the injected service; OnFeedbackPost uses it to send
        /// the form.
        /// </summary>
        ICustomerService _customerService;
        bool invoiceUploadSuccess;
        InvoiceFileData selectedInvoiceFile;
        ValidatableObject<string> feedbackMessageInput;
        ValidatableObject<CustomerFeedbackType> selectedCategory;
        /// <summary>
        /// Default label; the upload and removal handlers copy it back into InvoiceUploadText
        /// whenever the attachment is cleared.
        /// </summary>
        string uploadText = "Upload Attachment (jpg, png, bmp, gif, tiff, pdf, doc, docx | max: 1MB): ";
        /// <summary>
        /// Starts equal to uploadText but is replaced with the chosen file name after a good
        /// upload, so it holds the label the view shows.
        /// </summary>
        string invoiceUploadText = "Upload Attachment (jpg, png, bmp, gif, tiff, pdf, doc, docx | max: 1MB): ";
        /// <summary>
        /// ChooseUploadMode compares the action sheet's returned text against these entries by
        /// index: [0] starts the camera flow, [1] starts the file picker.
        /// </summary>
        string[] uploadOptions =
{
            "Take a Photo",
            "Choose from files",
        };
        ObservableCollection<CustomerFeedbackType> feedbackTypes = new ObservableCollection<CustomerFeedbackType>();
        #endregion

        public string InvoiceUploadText
        {
            get
            {
                return invoiceUploadText;
            }
            set
            {
                // Skips the change notification when the text is unchanged, so bindings only
                // refresh on a real change.
                if (invoiceUploadText == value) return;
                invoiceUploadText = value;
                RaisePropertyChanged(() => InvoiceUploadText);
            }
        }

        public bool InvoiceUploadSuccess
        {
            get { return invoiceUploadSuccess; }
            set
            {
                if (invoiceUploadSuccess == value)
                    return;

                invoiceUploadSuccess = value;
                RaisePropertyChanged(() => InvoiceUploadSuccess);
            }
        }

        public InvoiceFileData SelectedInvoiceFile
        {
            get
            {
                return selectedInvoiceFile;
            }
            set
            {
                // Equals here compares with the object's own equality, so assigning a new
                // InvoiceFileData instance normally raises the notification even if its contents
                // match.
                if (Equals(selectedInvoiceFile, value))
                    return;

                selectedInvoiceFile = value;
                RaisePropertyChanged(() => SelectedInvoiceFile);
            }
        }

        public ValidatableObject<string> FeedbackMessageInput
        {
            get
            {
                return feedbackMessageInput;
            }
            set
            {
                if (Equals(feedbackMessageInput, value))
                    return;

                feedbackMessageInput = value;
                RaisePropertyChanged(() => FeedbackMessageInput);
            }
        }

        public ValidatableObject<CustomerFeedbackType> SelectedCategory
        {
            get
            {
                return selectedCategory;
            }
            set
            {
                if (Equals(selectedCategory, value))
                    return;

                selectedCategory = value;
                RaisePropertyChanged(() => SelectedCategory);
            }
        }

        public ObservableCollection<CustomerFeedbackType> FeedbackTypes
        {
            get
            {
                return feedbackTypes;
            }
            set
            {
                if (Equals(feedbackTypes, value))
                    return;

                feedbackTypes = value;
                RaisePropertyChanged(() => FeedbackTypes);
            }
        }
        public CustomerFeedbackViewModel(ICustomerService customerService)
        {
            // Starts with an empty file record so later reads of SelectedInvoiceFile.DataArray
            // find an object rather than null.
            SelectedInvoiceFile = new InvoiceFileData();

            // Fills the picker with every CustomerFeedbackType value, in the order Enum.GetValues
            // returns them.
            FeedbackTypes = new ObservableCollection<CustomerFeedbackType>(System.Enum.GetValues(typeof(CustomerFeedbackType)).OfType<CustomerFeedbackType>().ToList());

            _customerService = customerService;

            FeedbackMessageInput = new ValidatableObject<string>();
            // The category starts at General, so a form sent without touching the picker still
            // carries a type.
            SelectedCategory = new ValidatableObject<CustomerFeedbackType> { Value = CustomerFeedbackType.General};

            // Must run after FeedbackMessageInput is created, because AddValidations adds a rule
            // to that object.
            AddValidations();
        }

        void AddValidations()
        {
            // The only rule on the form: Validate in OnFeedbackPost fails for a null or empty
            // message, while the category has no rule.
            FeedbackMessageInput.Validations.Add(new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "You have to enter some feedback.",
            });
        }

        /// <summary>
        /// These are expression-bodied, so each read builds a new Command; ChooseUploadMode runs
        /// the upload handlers through such fresh instances.
        /// </summary>
        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotificationsTapped());
        public ICommand OnFeedbackSend => new Command(async () => await OnFeedbackPost());
        public ICommand UploadInvoiceCommand => new Command(async () => await ChooseUploadMode());
        public ICommand UploadInvoiceFromFileCommand => new Command(async () => await OnInvoiceUpload());
        public ICommand UploadInvoiceFromPhotoCommand => new Command(async () => await OnPhotoUpload());
        public ICommand RemoveInvoiceFileCommand => new Command(async () => await OnRemovalOfInvoice());

        async Task OnOpenNotificationsTapped()
        {
            try
            {
                await NavigationService.NavigateToAsync<NotificationsViewModel>();
            }
            catch (System.Exception ex)
            {
                Logger.Error($"{ex.Source}\n\n{ex.Message}\n{ex.StackTrace}\n=====================================================\n\n");
            }
        }

        async Task ChooseUploadMode()
        {
            // A cancel or any text that matches neither option falls through both checks and
            // nothing happens.
            var action = await DialogService.DisplayActionSheet(null, "Cancel", null, uploadOptions);

            if (action == uploadOptions[1])
                UploadInvoiceFromFileCommand.Execute(null);
            else if (action == uploadOptions[0])
            {
                // Execute on an async command returns at the handler's first await, so the loading
                // mask below is shown while the photo flow waits on permissions and the camera;
                // OnPhotoUpload hides it on each of its exits.
                UploadInvoiceFromPhotoCommand.Execute(null);
                DialogService.ShowLoading("Uploading...", MaskType.Black);
            }
        }

        async Task OnInvoiceUpload()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                // Only asks when storage is not yet granted; a rationale alert comes first if the
                // platform says one should be shown.
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Storage))
                    {
                        await DialogService.DisplayAlert("Need Access", "We need storage access to perform that operation", "Ok");
                    }
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                    // If the request result lacks a storage entry, status keeps the value read
                    // before the request.
                    if (results.ContainsKey(Plugin.Permissions.Abstractions.Permission.Storage))
                        status = results[Plugin.Permissions.Abstractions.Permission.Storage];
                }

                if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var filePickerResult = await CrossFilePicker.Current.PickFile();
                    if (filePickerResult != null)
                    {
                        // The type comes only from the file name's extension, not from the bytes.
                        FileType fileType = GetFileType(filePickerResult.FileName);
                        // Both checks must pass to replace the attachment; on either failure the
                        // previous selection and label stay as they were.
                        if (fileType != FileType.None && filePickerResult.DataArray.Length != 0)
                        {
                            InvoiceUploadSuccess = true;
                            // A new record is built before filling it, so the setter raises a
                            // change for the whole object.
                            SelectedInvoiceFile = new InvoiceFileData();

                            // BMP, JPG and PNG bytes go through the platform image resizer with
                            // 800 as its size argument; GIF, TIFF, PDF and DOC bytes are stored as
                            // picked.
                            if (fileType == FileType.BMP || fileType == FileType.JPG || fileType == FileType.PNG)
                                SelectedInvoiceFile.DataArray = DependencyService.Get<IImageResizerService>().ResizeImage(filePickerResult.DataArray, 800f);
                            else
                                SelectedInvoiceFile.DataArray = filePickerResult.DataArray;

                            SelectedInvoiceFile.FileName = filePickerResult.FileName;
                            InvoiceUploadText = SelectedInvoiceFile.FileName;
                        }
                        else if (fileType == FileType.None)
                        {
                            await DialogService.DisplayAlert("", "Please upload an invoice within the following file types: jpg, png, bmp, gif, tiff, pdf, doc, docx".ToUpper(), "Ok");
                        }
                        else if (filePickerResult.DataArray.Length == 0)
                        {
                            await DialogService.DisplayAlert("", "This file is empty. Please upload a valid invoice.".ToUpper(), "Ok");
                        }
                    }
                    else
                    {
                        // A null picker result, such as the user backing out, clears any previous
                        // attachment and restores the default label.
                        SelectedInvoiceFile = new InvoiceFileData();
                        InvoiceUploadSuccess = false;
                        InvoiceUploadText = uploadText;
                    }
                }
                else if (status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                {
                    await DialogService.DisplayAlert("Error", "Cannot proceed without storage access permission.", "Ok");
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including from the picker or resizer, is only logged with source,
                // message and stack trace, and the form state keeps whatever had been set before
                // the throw.
                Logger.Error($"{ex.Source}\n\n{ex.Message}\n{ex.StackTrace}\n=====================================================\n\n");
            }
        }

        async Task OnPhotoUpload()
        {
            try
            {
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);
                // Camera and storage are both required; if either is missing, both are requested
                // together in one call.
                if (cameraStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted || storageStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    // The rationale alert shows if the platform asks for one on storage, or
                    // failing that, on camera.
                    var permissionRationale = await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Storage);

                    if (!permissionRationale)
                    {
                        permissionRationale = await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                    }

                    if (permissionRationale)
                    {
                        await DialogService.DisplayAlert("Need Access", "We need storage and camera access to perform that operation", "Ok");
                    }
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[]
                    {
                        Plugin.Permissions.Abstractions.Permission.Camera,
                        Plugin.Permissions.Abstractions.Permission.Storage
                    });

                    // Each status is updated only when its key is in the results, otherwise the
                    // earlier check stands.
                    if (results.ContainsKey(Plugin.Permissions.Abstractions.Permission.Storage))
                        storageStatus = results[Plugin.Permissions.Abstractions.Permission.Storage];
                    if (results.ContainsKey(Plugin.Permissions.Abstractions.Permission.Camera))
                        cameraStatus = results[Plugin.Permissions.Abstractions.Permission.Camera];
                }

                if (cameraStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted && storageStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await CrossMedia.Current.Initialize();
                    // The photo is taken with cropping allowed and limited by MaxWidthHeight 960
                    // at quality 92, so no resizer pass follows as in the file flow.
                    var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        Directory = "Sample",
                        Name = "INVOICE_FROM_CAMERA.jpg",
                        AllowCropping = true,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                        CompressionQuality = 92,
                        MaxWidthHeight = 960,
                    });

                    if (file != null)
                    {
                        // The path comes from the camera file, so with the jpg name given above it
                        // normally maps to JPG.
                        FileType fileType = GetFileType(file.Path);

                        byte[] bytes;
                        // The whole stream is copied into memory and closed before the loading
                        // mask is hidden and any alert shows.
                        using (var stream = file.GetStream())
                            bytes = ReadFully(stream);
                        DialogService.HideLoading();

                        if (fileType != FileType.None && bytes.Length != 0)
                        {
                            InvoiceUploadSuccess = true;
                            SelectedInvoiceFile = new InvoiceFileData();
                            SelectedInvoiceFile.DataArray = bytes;
                            // The stored name is fixed rather than taken from the path, so every
                            // camera attachment carries the same file name.
                            SelectedInvoiceFile.FileName = "INVOICE_FROM_CAMERA.jpg";
                            InvoiceUploadText = SelectedInvoiceFile.FileName;
                        }
                        else if (bytes.Length == 0)
                        {
                            await DialogService.DisplayAlert("", "This file is empty. Please upload a valid image.".ToUpper(), "Ok");
                        }
                        else if (fileType == FileType.None)
                        {
                            await DialogService.DisplayAlert("", "Please upload an Attachment within the following file types: jpg, png, bmp, gif, tiff, pdf, doc, docx".ToUpper(), "Ok");
                        }

                        // Disposing the media file releases it; HideLoading came before any alert,
                        // on both the success and the rejection paths.
                        file.Dispose();
                    }
                    else
                    {
                        // No photo, as when the camera is cancelled, hides the mask and clears any
                        // earlier attachment back to the default label.
                        DialogService.HideLoading();
                        SelectedInvoiceFile = new InvoiceFileData();
                        InvoiceUploadSuccess = false;
                        InvoiceUploadText = uploadText;
                    }
                }
                else
                {
                    // Reached when either permission is still not granted after the request; the
                    // mask from ChooseUploadMode is hidden before the alert.
                    DialogService.HideLoading();
                    await DialogService.DisplayAlert("Error", "Cannot proceed without storage and camera access permissions.", "Ok");
                }
            }
            catch (System.Exception ex)
            {
                // Hides the mask first so an exception during the photo flow does not leave the
                // screen blocked.
                DialogService.HideLoading();
                Logger.Error($"{ex.Source}\n\n{ex.Message}\n{ex.StackTrace}\n=====================================================\n\n");
            }
        }

        async Task OnRemovalOfInvoice()
        {
            try
            {
                // The confirmation dialog returns true for YES and false for NO.
                var input = await DialogService.DisplayAlert("", "Are you sure you want to remove this attachment?".ToUpper(), "YES", "NO");

                // Clearing needs both a YES and stored bytes; with an empty array the dialog
                // answer has no effect.
                if (input && SelectedInvoiceFile.DataArray.Length != 0)
                {
                    SelectedInvoiceFile = new InvoiceFileData();
                    InvoiceUploadText = uploadText;
                    InvoiceUploadSuccess = false;
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error($"{ex.Source}\n\n{ex.Message}\n{ex.StackTrace}\n=====================================================\n\n");
            }
        }

        async Task OnFeedbackPost()
        {
            // The request is built before validation, so it holds the message and category as they
            // were when the command ran.
            CustomerFeedback customerFeedback = new CustomerFeedback
            {
                ContGuid = Settings.CustomerId,
                FeedbackMessage = FeedbackMessageInput.Value,
                FeedbackType = SelectedCategory.Value,
                Attachment = SelectedInvoiceFile.DataArray != null && SelectedInvoiceFile.DataArray.Length != 0 ? Convert.ToBase64String(SelectedInvoiceFile.DataArray) : "",
            };
            try
            {
                if (FeedbackMessageInput.Validate())
                {
                    // The mask stays up only during the service call and is hidden before any
                    // result dialog.
                    DialogService.ShowLoading("", MaskType.None);
                    CustomerFeedback feedbackStatus = await _customerService.SendCustomerFeedback(customerFeedback);
                    DialogService.HideLoading();
                    // Success needs a non-null reply whose status reads "success" in any letter
                    // case and a non-empty ContGuid; a reply that says success but has no ContGuid
                    // falls to the last branch.
                    if (feedbackStatus != null && feedbackStatus.status.ToLower().Equals("success") && !string.IsNullOrEmpty(feedbackStatus.ContGuid))
                    {
                        await DialogService.DisplayAlert("Success!", "Your feedback has been successfully submitted.".ToUpper(), "OK");
                        // After a confirmed send, navigation is initialized again, which leaves
                        // the form.
                        await NavigationService.InitializeAsync();

                    }
                    else if(feedbackStatus != null && !feedbackStatus.status.ToLower().Equals("success"))
                    {
                        await DialogService.DisplayAlert("", "Your feedback was not submitted. Please try again.".ToUpper(), "OK");
                    }
                    else
                    {
                        await DialogService.DisplayAlert("", "Your feedback was not submitted. Please try again.".ToUpper(), "OK");
                    }
                }
                else
                {
                    // Repeats the rule's message as an alert rather than relying on the bound
                    // validation text alone.
                    await DialogService.DisplayAlert("", "You have to enter some feedback.".ToUpper(), "OK");
                }
            }
            catch (Exception)
            {
                DialogService.HideLoading();
                await DialogService.DisplayAlert("", "Your feedback was not submitted. Please try again.".ToUpper(), "OK");
            }
        }

        FileType GetFileType(string fileName)
        {
            // Only the text after the last dot counts: "scan.final.PDF" gives "pdf" and maps to
            // PDF, while a name with no dot such as "invoice" is checked whole and maps to None.
            var splitArray = fileName.Split('.');
            switch (splitArray[splitArray.Length - 1].ToLowerInvariant())
            {
                case "jpg":
                case "jpeg":
                    return FileType.JPG;
                case "png":
                    return FileType.PNG;
                case "pdf":
                    return FileType.PDF;
                case "doc":
                case "docx":
                    return FileType.DOC;
                case "gif":
                    return FileType.GIF;
                case "tiff":
                    return FileType.TIFF;
                case "bmp":
                    return FileType.BMP;
                // Any other extension, such as "tif" or "heic", maps to None, which the upload
                // handlers reject.
                default:
                    return FileType.None;
            }
        }

        /// <summary>
        /// Copies from the stream's current position to its end into a new array; the caller still
        /// owns and closes the input stream.
        /// </summary>
        public byte[] ReadFully(Stream input)
        {
            using (var ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
