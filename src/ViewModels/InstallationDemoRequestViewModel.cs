/*
 * Drives the screen for raising an installation or demo service request. It loads request types
 * and lets the user pick a product category, sub category and address on other pages. The user can
 * attach one invoice file or camera photo, and the form is then sent to the service request
 * service. Construction gives category, sub category and address placeholder values, attaches
 * validation rules, then checks for a saved pin code before fetching request types. The chosen
 * attachment lives in SelectedInvoiceFile and is Base64-encoded on submit, while contact details
 * are taken from Settings rather than from the form's name, mobile and email fields.
 */
using Acr.UserDialogs;
using Jalvalia.Enums;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Jalvalia.Validations.Rules;
using Jalvalia.Validations;
using Xamarin.Forms;
using Plugin.FilePicker;

namespace Jalvalia.ViewModels
{
    public class InstallationDemoRequestViewModel : ViewModelBase
    {
        #region READ/WRITE PROPERTIES

        /// <summary>
        /// Default attachment label, written back into InvoiceUploadText whenever a pick or photo
        /// is cancelled or the attachment is removed. It holds the same text as the initial
        /// _invoiceUploadText.
        /// </summary>
        private string uploadText = "Upload Attachment (jpg, png, bmp, gif, tiff, pdf, doc, docx | max: 1MB): ";
        /// <summary>
        /// ChooseUploadMode compares the chosen string against these entries by index, so index 0
        /// must stay the camera option and index 1 the file option.
        /// </summary>
        private string[] uploadOptions = { "Take a Photo", "Choose from files" };
        private IMasterService _masterService;
        private IProductService _productService;
        private IServiceRequestService _serviceRequestService;
        private bool _isMakeRequestTapped;
        private ObservableCollection<RequestType> _requestTypes;
        private string _invoiceUploadText = "Upload Attachment (jpg, png, bmp, gif, tiff, pdf, doc, docx | max: 1MB): ";
        private bool _invoiceUploadSuccess;
        /// <summary>
        /// Holds the single attachment. On cancel or removal it is replaced by a fresh empty
        /// InvoiceFileData rather than set to null.
        /// </summary>
        private InvoiceFileData _selectedInvoiceFile;
        private ValidatableObject<string> _natureOfComplaint, _firstName, _lastName, _mobileNumber, _email;
        private ValidatableObject<RequestType> _selectedRequestType;
        private ValidatableObject<Address> _selectedAddress;
        private ValidatableObject<string> _productSerialNumber;

        /// <summary>
        /// Set true at the start of OnMakeRequest and back to false at its end, so it is true while
        /// a submission is validating or waiting on the service.
        /// </summary>
        public bool IsMakeRequestTapped
        {
            get => _isMakeRequestTapped;
            set
            {
                // Equality guard: assigning the current value raises no PropertyChanged, and the
                // same pattern is used by every setter below.
                if (_isMakeRequestTapped == value)
                    return;

                _isMakeRequestTapped = value;
                RaisePropertyChanged(() => IsMakeRequestTapped);
            }
        }

        public string InvoiceUploadText
        {
            get => _invoiceUploadText;
            set
            {
                if (string.Equals(_invoiceUploadText, value, StringComparison.Ordinal))
                    return;

                _invoiceUploadText = value;
                RaisePropertyChanged(() => InvoiceUploadText);
            }
        }

        public bool InvoiceUploadSuccess
        {
            get => _invoiceUploadSuccess;
            set
            {
                if (_invoiceUploadSuccess == value)
                    return;

                _invoiceUploadSuccess = value;
                RaisePropertyChanged(() => InvoiceUploadSuccess);
            }
        }

        public InvoiceFileData SelectedInvoiceFile
        {
            get => _selectedInvoiceFile;
            set
            {
                if (Equals(_selectedInvoiceFile, value))
                    return;

                _selectedInvoiceFile = value;
                RaisePropertyChanged(() => SelectedInvoiceFile);
            }
        }

        public ValidatableObject<string> NatureOfComplaint
        {
            get => _natureOfComplaint;

            set
            {
                if (Equals(_natureOfComplaint, value))
                    return;

                _natureOfComplaint = value;
                // Besides the field itself, the matching validate command is announced. That
                // property builds a new Command on every read, so a binding that rereads it gets a
                // fresh instance.
                RaisePropertyChanged(() => ValidateNatureOfComplaintCommand);
                RaisePropertyChanged(() => NatureOfComplaint);
            }
        }

        public ValidatableObject<string> FirstName
        {
            get => _firstName;

            set
            {
                if (Equals(_firstName, value))
                    return;

                _firstName = value;
                RaisePropertyChanged(() => ValidateFirstNameCommand);
                RaisePropertyChanged(() => FirstName);
            }
        }

        public ValidatableObject<string> LastName
        {
            get => _lastName;

            set
            {
                if (Equals(_lastName, value))
                    return;

                _lastName = value;
                RaisePropertyChanged(() => ValidateLastNameCommand);
                RaisePropertyChanged(() => LastName);
            }
        }

        public ValidatableObject<string> MobileNumber
        {
            get => _mobileNumber;

            set
            {
                if (Equals(_mobileNumber, value))
                    return;

                _mobileNumber = value;
                RaisePropertyChanged(() => ValidateMobileNumberCommand);
                RaisePropertyChanged(() => MobileNumber);
            }
        }

        public ValidatableObject<string> Email
        {
            get => _email;

            set
            {
                if (Equals(_email, value))
                    return;

                _email = value;

                RaisePropertyChanged(() => ValidateEmailCommand);
                RaisePropertyChanged(() => Email);
            }
        }

        public ValidatableObject<RequestType> SelectedRequestType
        {
            get => _selectedRequestType;

            set
            {
                if (Equals(_selectedRequestType, value))
                    return;

                _selectedRequestType = value;
                RaisePropertyChanged(() => ValidateSelectedRequestTypeCommand);
                RaisePropertyChanged(() => SelectedRequestType);
            }
        }

        public ValidatableObject<Address> SelectedAddress
        {
            get => _selectedAddress;

            set
            {
                if (Equals(_selectedAddress, value))
                    return;

                _selectedAddress = value;
                RaisePropertyChanged(() => ValidateSelectedAddressCommand);
                RaisePropertyChanged(() => SelectedAddress);
            }
        }

        public ValidatableObject<string> ProductSerialNumber
        {
            get => _productSerialNumber;

            set
            {
                if (Equals(_productSerialNumber, value))
                    return;

                _productSerialNumber = value;

                RaisePropertyChanged(() => ValidateProductSerialNumberCommand);
                RaisePropertyChanged(() => ProductSerialNumber);
            }
        }
        /// <summary>
        /// Replaced as a whole by OnFetchRequestTypes rather than filled item by item, so views see
        /// one PropertyChanged for the collection.
        /// </summary>
        public ObservableCollection<RequestType> RequestTypes
        {
            get => _requestTypes;

            set
            {
                if (Equals(_requestTypes, value))
                    return;

                _requestTypes = value;
                RaisePropertyChanged(() => RequestTypes);
            }
        }

        private ValidatableObject<ProductCategory> _selectedProductCategory;
        /// <summary>
        /// Starts with a ProductCategory named "Product Category*" as a placeholder.
        /// OnSelectingProductSubCategory and the IsNotEqualToRule added in AddValidation both rely
        /// on that name. Unlike the neighbouring properties, changing it announces no validate
        /// command.
        /// </summary>
        public ValidatableObject<ProductCategory> SelectedProductCategory
        {
            get
            {
                return _selectedProductCategory;
            }

            set
            {
                if (Equals(_selectedProductCategory, value))
                    return;

                _selectedProductCategory = value;

                RaisePropertyChanged(() => SelectedProductCategory);
            }
        }

        private ValidatableObject<ProductSubCategory> _selectedProductSubCategory;
        public ValidatableObject<ProductSubCategory>SelectedProductSubCategory
        {
            get => _selectedProductSubCategory;

            set
            {
                if (Equals(_selectedProductSubCategory, value))
                    return;

                _selectedProductSubCategory = value;

                RaisePropertyChanged(() => ValidateSelectedSubCategoryCommand);
                RaisePropertyChanged(() => SelectedProductSubCategory);
            }
        }

        private ObservableCollection<ProductCategorySubCategory> _productSubCategories;
        public ObservableCollection<ProductCategorySubCategory> ProductSubCategories
        {
            get => _productSubCategories;

            set
            {
                if (Equals(_productSubCategories, value))
                    return;

                _productSubCategories = value;
                RaisePropertyChanged(() => ProductSubCategories);
            }
        }

        #endregion
        #region INPUT COMMANDS

        /// <summary>
        /// Every command here is an expression-bodied property, so each read creates a new Command
        /// wrapping the handler. Async handlers run fire-and-forget, because Command.Execute does
        /// not wait for the returned task.
        /// </summary>
        public ICommand FetchRequestTypesCommand => new Command(async () => await OnFetchRequestTypes());
        private ICommand ValidateFirstNameCommand => new Command(() => ValidateFirstName());
        private ICommand ValidateLastNameCommand => new Command(() => ValidateLastName());
        public ICommand ValidateMobileNumberCommand => new Command(() => ValidateMobileNumber());
        public ICommand ValidateEmailCommand => new Command(() => ValidateEmail());
        public ICommand ValidateSelectedRequestTypeCommand => new Command(() => ValidateSelectedRequestType());
        public ICommand ValidateProductSerialNumberCommand => new Command(() => ValidateProductSerialNumber());
        public ICommand ValidateSelectedSubCategoryCommand => new Command(() => ValidateSelectedProductSubCategory());
        public ICommand ValidateSelectedAddressCommand => new Command(() => ValidateSelectedAddress());
        public ICommand ValidateNatureOfComplaintCommand => new Command(() => ValidateNatureOfComplaint());

        public ICommand CheckAddressEnteredCommand => new Command(async () => await OnCheckAddressEntered());
        public ICommand SubmitCommand => new Command(async () => await OnMakeRequest());
        public ICommand SelectProductSubCategoryCommand => new Command(async () => await OnSelectingProductSubCategory());
        public ICommand SelectProductCategoryCommand => new Command(async () => await OnSelectingProductCategory());
        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotificationsTapped());

        public ICommand SelectAddressCommand => new Command(async () => await OnSelectAddress());
        public ICommand GoBackCommand => new Command(async () => await OnGoBack());
        public ICommand UploadInvoiceCommand => new Command(async () => await ChooseUploadMode());
        public ICommand UploadInvoiceFromFileCommand => new Command(async () => await OnInvoiceUpload());
        public ICommand UploadInvoiceFromPhotoCommand => new Command(async () => await OnPhotoUpload());
        public ICommand RemoveInvoiceFileCommand => new Command(async () => await OnRemovalOfInvoice());

        #endregion
       
        #region PURE COMMAND FUNCTIONS
        /// <summary>
        /// The page is popped only after the user confirms; answering No leaves the form untouched.
        /// </summary>
        private async Task OnGoBack()
        {
            var shouldContinue = await DialogService.DisplayAlert("", "Do you really want to exit?".ToUpper(), "Yes", "No");

            if (shouldContinue)
                await NavigationService.PopAsync();
        }
        /// <summary>
        /// Without connectivity it stops after the alert. Otherwise it asks whether to leave this
        /// form before opening notifications, and declining keeps the user here. Exceptions are
        /// only logged.
        /// </summary>
        private async Task OnOpenNotificationsTapped()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view notifications!".ToUpper(), "Ok");
                    return;
                }

                var shouldContinue = await DialogService.DisplayAlert("", "Do you want to exit?".ToUpper(), "Yes", "No");
                if (shouldContinue)
                    await NavigationService.NavigateToAsync<NotificationsViewModel>();
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }
        /// <summary>
        /// Opens the address selector with IDR_SELECT_ADDRESS as its parameter; this method itself
        /// never changes SelectedAddress.
        /// </summary>
        private async Task OnSelectAddress()
        {
            try
            {
                await NavigationService.NavigateToAsync<AddressSelectorViewModel>(Constants.IDR_SELECT_ADDRESS);
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }
        private async Task OnSelectingProductSubCategory()
        {
            try
            {
                // The category keeps its constructor placeholder name until a real one is chosen,
                // so this name check is what blocks the sub category page. On a fresh form Name is
                // "Product Category*", so the alert is shown instead. Once a category is set, its
                // Id goes to the sub category page as the filter criterion.
                if (SelectedProductCategory.Value.Name != "Product Category*")
                {
                    await NavigationService.NavigateToAsync<ProductSubCategoriesViewModel>
                        (new Filter { FilterCriteria = SelectedProductCategory.Value.Id, BroadcasterMessage = Constants.IDR_SELECT_SUB_CAT });
                }
                else
                    await DialogService.DisplayAlert("", "Please enter product category first", "OK");
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }
        public async Task OnSelectingProductCategory()
        {
            try
            {
                // Opens the category list with IDR_SELECT_CAT as its parameter; nothing is read
                // back in this method.
                await NavigationService.NavigateToAsync<ProductCategoriesViewModel>(Constants.IDR_SELECT_CAT);
             
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }
        /// <summary>
        /// Runs from the constructor. A null or empty saved pin code is taken to mean no address:
        /// the user is sent to the profile page, and RemoveLastFromBackStackAsync runs after that
        /// navigation. With a pin code, request types are fetched; that command is not awaited, so
        /// this method can finish before the list arrives.
        /// </summary>
        private async Task OnCheckAddressEntered()
        {
            if (string.IsNullOrEmpty(Settings.PinCode))
            {
                await DialogService.DisplayAlert("Address not set!", "Please set your address details before making new service request.".ToUpper(), "OK");
                await NavigationService.NavigateToAsync<CustomerProfileViewModel>();
                await NavigationService.RemoveLastFromBackStackAsync();
            }
            else
                FetchRequestTypesCommand.Execute(null);
        }
        /// <summary>
        /// A null result from the master service is treated as lost connectivity. Both that case
        /// and any exception send navigation back to its starting state through InitializeAsync. On
        /// success RequestTypes is replaced with the returned collection.
        /// </summary>
        private async Task OnFetchRequestTypes()
        {
            DialogService.ShowLoading("", MaskType.None);

            try
            {
                var parsedResult = await _masterService.GetRequestTypesForInstallation();

                if (parsedResult == null)
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to fetch request types!".ToUpper(), "OK");
                    await NavigationService.InitializeAsync();
                }
                else
                    RequestTypes = parsedResult;
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
                DialogService.HideLoading();
                await NavigationService.InitializeAsync();
            }

            // Reached on every path, including after the catch block has run.
            DialogService.HideLoading();
        }
        private async Task ChooseUploadMode()
        {
            // Cancel or dismissing the sheet yields a result matching neither option, so neither
            // branch runs and nothing happens.
            var result = await DialogService.DisplayActionSheet(null, "Cancel", null, uploadOptions);

            if (result == uploadOptions[1])
                UploadInvoiceFromFileCommand.Execute(null);
            else if (result == uploadOptions[0])
            {
                UploadInvoiceFromPhotoCommand.Execute(null);
                // The loading overlay is shown after the photo command starts, not awaited.
                // OnPhotoUpload hides it on every path: success, cancel, denied permission and
                // exceptions.
                DialogService.ShowLoading("Uploading...", MaskType.Black);
            }

        }
        /// <summary>
        /// Storage permission is checked first. If the platform asks for a rationale, it is
        /// explained before the permission is requested, and the returned status is used when
        /// present. A status of Unknown after that ends silently; any other denial shows an error.
        /// </summary>
        private async Task OnInvoiceUpload()
        {
            try
            {
                var filePermissionStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);

                if (filePermissionStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    if (await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Storage))
                    {
                        await DialogService.DisplayAlert("Need Access", "We need storage access to perform that operation", "Ok");
                    }
                    // RequestPermissionsAsync returns a dictionary keyed by permission. If Storage
                    // is absent from it, the previously checked status is kept.
                    var statusResults = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Storage);

                    if (statusResults.ContainsKey(Plugin.Permissions.Abstractions.Permission.Storage))
                        filePermissionStatus = statusResults[Plugin.Permissions.Abstractions.Permission.Storage];
                }

                if (filePermissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    var fileData = await CrossFilePicker.Current.PickFile();

                    if (fileData != null)
                    {
                        // The type comes from the picked file name alone. Checks run in order: a
                        // known type with content is accepted, then an unknown type is reported
                        // before an empty file, so an empty .txt gets the file-type message.
                        var fileType = GetFileType(fileData.FileName);

                        if (fileType != FileType.None && fileData.DataArray.Length > 0)
                        {
                            InvoiceUploadSuccess = true;
                            // A new InvoiceFileData is assigned before its bytes and name are set,
                            // so this setter notifies once, while the object is still empty.
                            SelectedInvoiceFile = new InvoiceFileData();

                            // Only BMP, JPG and PNG go through the platform image resizer with 800
                            // as its argument. GIF, TIFF, PDF and DOC bytes are stored exactly as
                            // picked.
                            if (fileType == FileType.BMP || fileType == FileType.JPG || fileType == FileType.PNG)
                            {
                                SelectedInvoiceFile.DataArray =
                                    DependencyService.Get<IImageResizerService>().ResizeImage(fileData.DataArray, 800);
                            }
                            else
                            {
                                SelectedInvoiceFile.DataArray = fileData.DataArray;
                            }

                            SelectedInvoiceFile.FileName = fileData.FileName;
                            InvoiceUploadText = SelectedInvoiceFile.FileName;
                        }
                        else if (fileType == FileType.None)
                        {
                            await DialogService.DisplayAlert("", "Please upload an invoice within the following file types: jpg, png, bmp, gif, tiff, pdf, doc, docx".ToUpper(), "Ok");
                        }
                        else if (fileData.DataArray.Length == 0)
                        {
                            await DialogService.DisplayAlert("", "This file is empty. Please upload a valid invoice.".ToUpper(), "Ok");
                        }
                    }
                    else
                    {
                        // A backed-out picker returns null. The attachment is cleared and the
                        // label reset, so any earlier attachment is dropped.
                        SelectedInvoiceFile = new InvoiceFileData();
                        InvoiceUploadSuccess = false;
                        InvoiceUploadText = uploadText;
                    }
                }
                else if (filePermissionStatus != Plugin.Permissions.Abstractions.PermissionStatus.Unknown)
                {
                    await DialogService.DisplayAlert("Error", "Cannot proceed without storage access permission.", "Ok");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }

        }
        /// <summary>
        /// Both camera and storage must be granted. If either is missing, a rationale is shown when
        /// the platform asks for one on storage or, failing that, on camera. Both permissions are
        /// then requested in one call, and the returned statuses overwrite the checked ones.
        /// </summary>
        private async Task OnPhotoUpload()
        {
            try
            {
                var cameraPermissionStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Camera);
                var storagePermissionStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Storage);

                if (cameraPermissionStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted || storagePermissionStatus != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    bool showRationale = await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Storage);

                    if (!showRationale)
                        showRationale = await Plugin.Permissions.CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Camera);

                    if (showRationale)
                    {
                        await DialogService.DisplayAlert("Need Access", "We need storage and camera access to perform that operation", "Ok");
                    }

                    var statusResults = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Camera, Plugin.Permissions.Abstractions.Permission.Storage);

                    if (statusResults.ContainsKey(Plugin.Permissions.Abstractions.Permission.Storage))
                        storagePermissionStatus = statusResults[Plugin.Permissions.Abstractions.Permission.Storage];

                    if (statusResults.ContainsKey(Plugin.Permissions.Abstractions.Permission.Camera))
                        cameraPermissionStatus = statusResults[Plugin.Permissions.Abstractions.Permission.Camera];
                }

                if (cameraPermissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted && storagePermissionStatus == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await Plugin.Media.CrossMedia.Current.Initialize();

                    // The user may crop the photo. It is scaled so its larger side is at most 960
                    // pixels and saved as JPEG at quality 92 under the Sample directory with a
                    // fixed name.
                    var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        Directory = "Sample",
                        Name = "INVOICE_FROM_CAMERA.jpg",
                        AllowCropping = true,
                        PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
                        CompressionQuality = 92,
                        MaxWidthHeight = 960
                    });

                    if (file != null)
                    {
                        // The type is read from the saved path, and the stream is read to its end
                        // before the overlay is hidden. Here the empty check comes before the type
                        // check, the reverse of the file picker path.
                        var fileType = GetFileType(file.Path);

                        byte[] bytes;
                        using (var stream = file.GetStream())
                            bytes = ReadFully(stream);
                        DialogService.HideLoading();

                        if (fileType != FileType.None && bytes.Length > 0)
                        {
                            InvoiceUploadSuccess = true;
                            SelectedInvoiceFile = new InvoiceFileData();
                            // Unlike picked images, camera bytes are not passed to the resizer,
                            // and the stored name is fixed whatever the saved path is.
                            SelectedInvoiceFile.DataArray = bytes;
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

                        // The MediaFile is disposed only after its bytes have been copied out
                        // through the using block above.
                        file.Dispose();
                    }
                    else
                    {
                        DialogService.HideLoading();
                        SelectedInvoiceFile = new InvoiceFileData();
                        InvoiceUploadSuccess = false;
                        InvoiceUploadText = uploadText;
                    }
                }
                else
                {
                    DialogService.HideLoading();
                    await DialogService.DisplayAlert("Error", "Cannot proceed without storage and camera access permissions.", "Ok");
                }
            }
            catch (Exception e)
            {
                DialogService.HideLoading();
                Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }
        /// <summary>
        /// After confirmation, the attachment is cleared only when it has bytes; with nothing
        /// attached, confirming changes nothing.
        /// </summary>
        private async Task OnRemovalOfInvoice()
        {
            try
            {
                var shouldRemove = await DialogService.DisplayAlert("", "Are you sure you want to remove this attachment?".ToUpper(), "YES", "NO");
                if (shouldRemove)
                {
                    if (SelectedInvoiceFile.DataArray.Length != 0)
                    {
                        SelectedInvoiceFile = new InvoiceFileData();
                        InvoiceUploadText = uploadText;
                        InvoiceUploadSuccess = false;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }
        #region COMMON
        /// <summary>
        /// The loading overlay and IsMakeRequestTapped wrap the whole call and are reset at the end
        /// on both the valid and invalid paths. Exceptions thrown while building or sending the
        /// request are caught inside, so the reset lines are still reached.
        /// </summary>
        private async Task OnMakeRequest()
        {
            DialogService.ShowLoading("", MaskType.Clear);

            IsMakeRequestTapped = true;

            if (Validate())
            {
                try
                {
                    // Contact details come from Settings, not from this form's FirstName,
                    // LastName, MobileNumber and Email fields. The sub category is sent by MapId
                    // while the category is sent by Id. Null or empty attachment bytes are sent as
                    // an empty string; otherwise they go as Base64, so bytes 1, 2, 3 become
                    // "AQID".
                    var request = new InstallationDemoRequest
                    {
                        Method = "CreateWODemo",
                        IncidentType = SelectedRequestType.Value.CallSubTypeId,
                        ProductCategory = SelectedProductCategory.Value.Id,
                        ProductSubCategory = SelectedProductSubCategory.Value.MapId,
                        CustomerId = Settings.CustomerId,
                        EmailID = Settings.UserName,
                        Mob = Settings.MobileNumber,
                        FName = Settings.FirstName,
                        LName = Settings.LastName,
                        AddressId =   SelectedAddress.Value.Id,
                        Attachment = SelectedInvoiceFile.DataArray == null || SelectedInvoiceFile.DataArray.Length == 0 ? "" : Convert.ToBase64String(SelectedInvoiceFile.DataArray)
            };

                    var response = await _serviceRequestService.CreateInstallationDemoRequest(request);

                    // A true status shows the returned WorkOrderID and resets navigation via
                    // InitializeAsync. A false status shows ErrDesc. A null response shows no
                    // dialog at all.
                    if (response != null && response.status)
                    {
                        var msg = "Your service request ID is " + response.WorkOrderID + ". You can track the status in service request history!";

                        await DialogService.DisplayAlert("Success!", msg.ToUpper(), "OK");
                        await NavigationService.InitializeAsync();
                    }

                    if (response != null && !response.status)
                    {
                        await DialogService.DisplayAlert("Invalid Request!", response.ErrDesc.ToUpper(), "Ok");
                    }
                }

                catch (Exception e)
                {
                    Logger.Error(e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
                }
            }
            else
            {
                // Each field is validated again, and only the first rule's message of a failing
                // field is added. For example, with category and address invalid, errMsg becomes
                // "Product category, Address, ". The whole alert text is then upper-cased.
                string errMsg = "";
                errMsg += SelectedRequestType.Validate() ? "" : SelectedRequestType.Validations[0].ValidationMessage + ", ";
                errMsg += SelectedProductCategory.Validate() ? "" : SelectedProductCategory.Validations[0].ValidationMessage + ", ";
                errMsg += SelectedProductSubCategory.Validate() ? "" : SelectedProductSubCategory.Validations[0].ValidationMessage + ", ";
                errMsg += SelectedAddress.Validate() ? "" : SelectedAddress.Validations[0].ValidationMessage + ", ";
                errMsg += NatureOfComplaint.Validate() ? "" : NatureOfComplaint.Validations[0].ValidationMessage+ ".";

                await DialogService.DisplayAlert("Error!", ("Please enter valid data into the following fields: \n\n" + errMsg).ToUpper(), "OK");
            }

            IsMakeRequestTapped = false;

            DialogService.HideLoading();
        }
        #endregion
        
        #endregion
        #region CONSTRUCTOR

        /// <summary>
        /// Order matters here. The validatable fields must exist before AddValidation attaches
        /// rules to them. The services must be assigned before CheckAddressEnteredCommand runs,
        /// since that path calls _masterService. The placeholder names set here are the same ones
        /// the IsNotEqualToRule instances carry.
        /// </summary>
        public InstallationDemoRequestViewModel(IMasterService masterService, IProductService productService, IServiceRequestService serviceRequestService)
        {
            RequestTypes = new ObservableCollection<RequestType>();
            SelectedRequestType = new ValidatableObject<RequestType>();
            SelectedInvoiceFile = new InvoiceFileData();

            SelectedProductSubCategory = new ValidatableObject<ProductSubCategory>() { IsValid = false, Value = new ProductSubCategory() { Name = "Product Sub Category*" } };
            SelectedProductCategory = new ValidatableObject<ProductCategory>() { IsValid = false, Value = new ProductCategory() { Name = "Product Category*" } };
            SelectedAddress = new ValidatableObject<Address>() { IsValid = false, Value = new Address() { FullAddress = "Address*" } };
            ProductSerialNumber = new ValidatableObject<string>();
            FirstName = new ValidatableObject<string>();
            LastName = new ValidatableObject<string>();
            MobileNumber = new ValidatableObject<string>();
            Email = new ValidatableObject<string>();
            NatureOfComplaint = new ValidatableObject<string>();

            IsMakeRequestTapped = false;

            AddValidation();

            _masterService = masterService;
            _productService = productService;
            _serviceRequestService = serviceRequestService;

            CheckAddressEnteredCommand.Execute(null);
        }
        #endregion
        #region VALIDATE
        /// <summary>
        /// Each field is validated into its own variable before combining, so every field's
        /// validation runs even when an earlier one fails. Joining the calls directly with
        /// &amp;&amp; would stop at the first failure. Name, mobile, email and serial number are
        /// not part of this check.
        /// </summary>
        private bool Validate()
        {
            var validRequestType = ValidateSelectedRequestType();
            var validProductCategory = ValidateSelectedProductCategory();
            var validProductSubCategory = ValidateSelectedProductSubCategory();
            var validAddress = ValidateSelectedAddress();
            var validReason = ValidateNatureOfComplaint();

            return validRequestType && validProductCategory && validProductSubCategory && validAddress && validReason;
        }
        private bool ValidateFirstName()
        {
            return FirstName.Validate();
        }
        private bool ValidateLastName()
        {
            return LastName.Validate();
        }
        private bool ValidateMobileNumber()
        {
            return MobileNumber.Validate();
        }
        private bool ValidateSelectedRequestType()
        {
            return SelectedRequestType.Validate();
        }
        private bool ValidateProductSerialNumber()
        {
            return ProductSerialNumber.Validate();
        }
        private bool ValidateSelectedProductSubCategory()
        {
            return SelectedProductSubCategory.Validate();
        }
        private bool ValidateSelectedProductCategory()
        {
            return SelectedProductCategory.Validate();
        }
        private bool ValidateSelectedAddress()
        {
            return SelectedAddress.Validate();
        }
        private bool ValidateNatureOfComplaint()
        {
            return NatureOfComplaint.Validate();
        }
        private bool ValidateEmail()
        {
            return Email.Validate();
        }
        /// <summary>
        /// Category, sub category and address each get two rules: a non-empty rule, then a rule
        /// against a new object carrying the constructor's placeholder name. Validations[0] is the
        /// non-empty rule whose message OnMakeRequest reads, and both rules for each of these
        /// fields share that message.
        /// </summary>
        private void AddValidation()
        {
            SelectedProductSubCategory.Validations.Add(new IsNotNullOrEmptyRule<ProductSubCategory> { ValidationMessage = "Product sub category" });
            SelectedProductSubCategory.Validations.Add(
                new IsNotEqualToRule<ProductSubCategory>(new ProductSubCategory { Name = "Product Sub Category*" }) { ValidationMessage = "Product sub category" });

            SelectedProductCategory.Validations.Add(new IsNotNullOrEmptyRule<ProductCategory> { ValidationMessage = "Product category" });
            SelectedProductCategory.Validations.Add(
                new IsNotEqualToRule<ProductCategory>(new ProductCategory { Name = "Product Category*" }) { ValidationMessage = "Product category" });

            SelectedRequestType.Validations.Add(new IsNotNullOrEmptyRule<RequestType> { ValidationMessage = "Request type" });

            FirstName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter your first name" });

            LastName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Please enter your last name" });

            MobileNumber.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Mobile number should not start from 0 and should contain 10 characters." });

            Email.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Email cannot be empty." });
            Email.Validations.Add(new IsEmailAddressRule<string> { ValidationMessage = "Please enter a valid email address." });

            SelectedAddress.Validations.Add(new IsNotNullOrEmptyRule<Address> { ValidationMessage = "Address" });
            SelectedAddress.Validations.Add(
                new IsNotEqualToRule<Address>(new Address { FullAddress = "Address*" }) { ValidationMessage = "Address" });

            NatureOfComplaint.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Description" });
        }
        #endregion
        #region COMMON METHODS
        private FileType GetFileType(string fileName)
        {
            // The last segment after a '.' is taken as the extension, so a name with no dot yields
            // the whole name and maps to None. For example, "bill.final.PDF" gives "pdf".
            var parts = fileName.Split('.');
            var format = parts[parts.Length - 1];

            // Matching is case-insensitive. Both jpeg and jpg map to JPG, and both doc and docx
            // map to DOC, so FileType does not tell those pairs apart.
            switch (format.ToLowerInvariant())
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
                default:
                    return FileType.None;
            }
        }

        /// <summary>
        /// Copies from the stream's current position to its end and returns the bytes. The input
        /// stream is left open for the caller to dispose, as OnPhotoUpload does with its using
        /// block.
        /// </summary>
        public byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
        #endregion
    }
}
