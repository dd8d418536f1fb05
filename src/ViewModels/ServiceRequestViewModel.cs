/*
 * Runs a form that creates a service request for a registered product. The constructor sets
 * placeholder selections and validation rules, then checks for a stored pin code. Without one it
 * sends the user to the profile page; with one it loads request types. The selector commands
 * navigate to other pages and pass a constants message, plus the category Id for sub-categories.
 * Attachments come from the file picker or the camera after permission checks and are held in
 * SelectedInvoiceFile; InvoiceUploadText and InvoiceUploadSuccess mirror that state. Submitting
 * validates request type, product, address and description, then sends a ServiceTicketNew with any
 * attachment Base64-encoded.
 */
using Acr.UserDialogs;
using Jalvalia.Enums;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.Validations;
using Jalvalia.Validations.Rules;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class ServiceRequestViewModel : ViewModels.Base.ViewModelBase
    {
        #region PrivateMembers

        /// <summary>
        /// Injected by the constructor, which assigns them before executing
        /// CheckAddressEnteredCommand, because that chain can reach OnFetchRequestTypes and read
        /// _masterService.
        /// </summary>
        private IMasterService _masterService;
        private IProductService _productService;
        private IServiceRequestService _serviceRequestService;

        /// <summary>
        /// Reset text for the attachment label. It equals the initial value of _invoiceUploadText,
        /// so clearing an attachment puts the label back to its starting state.
        /// </summary>
        private string uploadText = "Upload Attachment (jpg, png, bmp, gif, tiff, pdf, doc, docx | max: 1MB): ";
        /// <summary>
        /// Order matters: ChooseUploadMode compares the chosen entry with index 0 for the camera
        /// and index 1 for the file picker, so reordering means changing those comparisons.
        /// </summary>
        private string[] uploadOptions = { "Take a Photo", "Choose from files" };

        #endregion PrivateMembers

        #region Properties

        /// <summary>
        /// Set true at the start of OnMakeRequest and back to false at its end, so bindings can
        /// reflect a submission in progress.
        /// </summary>
        private bool _isMakeRequestTapped;

        public bool IsMakeRequestTapped
        {
            get
            {
                return _isMakeRequestTapped;
            }
            set
            {
                if (_isMakeRequestTapped == value)
                    return;

                _isMakeRequestTapped = value;
                RaisePropertyChanged(() => IsMakeRequestTapped);
            }
        }

        /// <summary>
        /// Holds either the prompt or the current attachment's file name. Both upload flows write
        /// the name here, and every clear path writes uploadText back.
        /// </summary>
        private string _invoiceUploadText = "Upload Attachment (jpg, png, bmp, gif, tiff, pdf, doc, docx | max: 1MB): ";

        public string InvoiceUploadText
        {
            get
            {
                return _invoiceUploadText;
            }
            set
            {
                // Ordinal comparison means a value that differs only in letter case still counts
                // as a change and raises a notification.
                if (string.Equals(_invoiceUploadText, value, StringComparison.Ordinal)) return;

                _invoiceUploadText = value;
                RaisePropertyChanged(() => InvoiceUploadText);
            }
        }

        /// <summary>
        /// Set true on each successful pick or capture and false on each cancel or removal, so it
        /// follows whether SelectedInvoiceFile was last filled or cleared.
        /// </summary>
        private bool _invoiceUploadSuccess;

        public bool InvoiceUploadSuccess
        {
            get
            {
                return _invoiceUploadSuccess;
            }
            set
            {
                if (_invoiceUploadSuccess == value)
                    return;

                _invoiceUploadSuccess = value;
                RaisePropertyChanged(() => InvoiceUploadSuccess);
            }
        }

        /// <summary>
        /// Replaced with a new instance on each pick or clear rather than edited in place. The
        /// setter's notification therefore fires when the empty instance is assigned, before its
        /// bytes and name are filled in.
        /// </summary>
        private InvoiceFileData _selectedInvoiceFile;

        public InvoiceFileData SelectedInvoiceFile
        {
            get
            {
                return _selectedInvoiceFile;
            }
            set
            {
                if (Equals(_selectedInvoiceFile, value))
                    return;

                _selectedInvoiceFile = value;
                RaisePropertyChanged(() => SelectedInvoiceFile);
            }
        }

        /// <summary>
        /// The constructor seeds a placeholder whose ProductSubCategory reads "Product Item*".
        /// AddValidation builds its IsNotEqualToRule from an object with that same text, so the
        /// placeholder and the rule must be changed together.
        /// </summary>
        private ValidatableObject<ExistingProducts> _selectedProduct;

        /// <summary>
        /// AssetId, ProductSubcategoryId, ProductSubCategory
        /// </summary>
        public ValidatableObject<ExistingProducts> SelectedProduct
        {
            get
            {
                return _selectedProduct;
            }
            set
            {
                if (Equals(_selectedProduct, value))
                    return;

                _selectedProduct = value;
                RaisePropertyChanged(() => SelectedProduct);
            }
        }

        private ValidatableObject<string> _natureOfComplaint;

        public ValidatableObject<string> NatureOfComplaint
        {
            get
            {
                return _natureOfComplaint;
            }
            set
            {
                if (Equals(_natureOfComplaint, value))
                    return;

                _natureOfComplaint = value;
                // A notification for the matching validate command is raised before the value's
                // own. Because that command property builds a new Command on every read, a binding
                // that re-reads it gets a fresh instance. The other ValidatableObject setters that
                // raise a command notification follow the same order.
                RaisePropertyChanged(() => ValidateNatureOfComplaintCommand);
                RaisePropertyChanged(() => NatureOfComplaint);
            }
        }

        /// <summary>
        /// Has no placeholder value and only an IsNotNullOrEmptyRule, unlike product and address,
        /// which also carry an IsNotEqualToRule.
        /// </summary>
        private ValidatableObject<RequestType> _selectedRequestType;

        public ValidatableObject<RequestType> SelectedRequestType
        {
            get
            {
                return _selectedRequestType;
            }
            set
            {
                if (Equals(_selectedRequestType, value))
                    return;

                _selectedRequestType = value;
                RaisePropertyChanged(() => ValidateSelectedRequestTypeCommand);
                RaisePropertyChanged(() => SelectedRequestType);
            }
        }

        /// <summary>
        /// Not part of Validate. OnSelectingProductSubCategory reads it to decide whether a
        /// category was chosen and sends its Id as the filter criterion.
        /// </summary>
        private ValidatableObject<ProductCategory> _selectedProductCategory;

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

        /// <summary>
        /// Checked only through ValidateSelectedSubCategoryCommand. Validate() skips it, and the
        /// sub-category Id that is submitted comes from SelectedProduct instead.
        /// </summary>
        private ValidatableObject<ProductSubCategory> _selectedProductSubCategory;

        public ValidatableObject<ProductSubCategory> SelectedProductSubCategory
        {
            get
            {
                return _selectedProductSubCategory;
            }
            set
            {
                if (Equals(_selectedProductSubCategory, value))
                    return;

                _selectedProductSubCategory = value;
                RaisePropertyChanged(() => ValidateSelectedSubCategoryCommand);
                RaisePropertyChanged(() => SelectedProductSubCategory);
            }
        }

        private ValidatableObject<Address> _selectedAddress;

        public ValidatableObject<Address> SelectedAddress
        {
            get
            {
                return _selectedAddress;
            }
            set
            {
                if (Equals(_selectedAddress, value))
                    return;

                _selectedAddress = value;
                RaisePropertyChanged(() => ValidateSelectedAddressCommand);
                RaisePropertyChanged(() => SelectedAddress);
            }
        }

        private ValidatableObject<string> _productSerialNumber;

        public ValidatableObject<string> ProductSerialNumber
        {
            get
            {
                return _productSerialNumber;
            }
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
        /// Set by OnFetchRequestTypes. It is left unchanged when the service returns null or
        /// throws.
        /// </summary>
        private ObservableCollection<RequestType> _requestTypes;

        public ObservableCollection<RequestType> RequestTypes
        {
            get
            {
                return _requestTypes;
            }
            set
            {
                if (Equals(_requestTypes, value))
                    return;

                _requestTypes = value;
                RaisePropertyChanged(() => RequestTypes);
            }
        }

        private ObservableCollection<ProductCategorySubCategory> _productSubCategories;

        public ObservableCollection<ProductCategorySubCategory> ProductSubCategories
        {
            get
            {
                return _productSubCategories;
            }
            set
            {
                if (Equals(_productSubCategories, value))
                    return;

                _productSubCategories = value;
                RaisePropertyChanged(() => ProductSubCategories);
            }
        }

        private bool _isProductSelectionEnabled;

        public bool ProductSelectionEnabled
        {
            get
            {
                return _isProductSelectionEnabled;
            }
            set
            {
                if (_isProductSelectionEnabled == value)
                    return;

                _isProductSelectionEnabled = value;
                RaisePropertyChanged(() => ProductSelectionEnabled);
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Every command here is an expression-bodied property, so each read creates a new Command.
        /// Execute starts the async lambda and returns without waiting for it to finish.
        /// </summary>
        public ICommand FetchRequestTypesCommand => new Command(async () => await OnFetchRequestTypes());

        /// <summary>
        /// Command to validate selected request type
        /// </summary>
        public ICommand ValidateSelectedRequestTypeCommand => new Command(() => ValidateSelectedRequestType());

        /// <summary>
        /// Command to validate product serial number
        /// </summary>
        public ICommand ValidateProductSerialNumberCommand => new Command(() => ValidateProductSerialNumber());

        /// <summary>
        /// Command to validate product sub category when changed
        /// </summary>
        public ICommand ValidateSelectedSubCategoryCommand => new Command(() => ValidateSelectedProductSubCategory());

        /// <summary>
        /// Command to validate selected address
        /// </summary>
        public ICommand ValidateSelectedAddressCommand => new Command(() => ValidateSelectedAddress());

        /// <summary>
        /// Command to validate nature of complaint
        /// </summary>
        public ICommand ValidateNatureOfComplaintCommand => new Command(() => ValidateNatureOfComplaint());

        /// <summary>
        /// Command for making a service request
        /// </summary>
        public ICommand SubmitCommand => new Command(async () => await OnMakeRequest());

        /// <summary>
        /// Command to select a product sub category
        /// </summary>
        public ICommand SelectProductSubCategoryCommand => new Command(async () => await OnSelectingProductSubCategory());

        /// <summary>
        /// Command to select a product category
        /// </summary>
        public ICommand SelectProductCategoryCommand => new Command(async () => await OnSelectingProductCategory());

        /// <summary>
        /// Command to open notifications
        /// </summary>
        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotificationsTapped());

        /// <summary>
        /// Command to check whether  user has entered address and take him to profile page if not
        /// </summary>
        public ICommand CheckAddressEnteredCommand => new Command(async () => await OnCheckAddressEntered());

        /// <summary>
        /// Command to select an address
        /// </summary>
        public ICommand SelectAddressCommand => new Command(async () => await OnSelectAddress());

        /// <summary>
        /// Command to navigate to product selection
        /// </summary>
        public ICommand SelectProductCommand => new Command(async () => await OnSelectingProduct());

        /// <summary>
        /// Command to go back in navigation stack
        /// </summary>
        public ICommand GoBackCommand => new Command(async () => await OnGoBack());

        /// <summary>
        /// Command to start upload invoice flow
        /// </summary>
        public ICommand UploadInvoiceCommand => new Command(async () => await ChooseUploadMode());

        /// <summary>
        /// Command to upload invoice from file
        /// </summary>
        public ICommand UploadInvoiceFromFileCommand => new Command(async () => await OnInvoiceUpload());

        /// <summary>
        /// Command to upload invoice from photo
        /// </summary>
        public ICommand UploadInvoiceFromPhotoCommand => new Command(async () => await OnPhotoUpload());

        /// <summary>
        /// Command to show delete invoice alert box
        /// </summary>
        public ICommand RemoveInvoiceFileCommand => new Command(async () => await OnRemovalOfInvoice());

        #endregion Commands

        #region Constructors

        /// <summary>
        /// Creates every ValidatableObject first, because AddValidation adds rules to their
        /// Validations lists. It then stores the services and starts the address check.
        /// </summary>
        public ServiceRequestViewModel(IMasterService masterService, IProductService productService, IServiceRequestService serviceRequestService)
        {
            SelectedRequestType = new ValidatableObject<RequestType>();
            SelectedInvoiceFile = new InvoiceFileData();
            // Placeholder values start with IsValid false and carry the same text as the
            // IsNotEqualToRule objects in AddValidation. Category and sub-category also use their
            // Name as the "nothing chosen" marker.
            SelectedProduct = new ValidatableObject<ExistingProducts>() { IsValid = false, Value = new ExistingProducts() { ProductSubCategory = "Product Item*" } };
            SelectedProductSubCategory = new ValidatableObject<ProductSubCategory>() { IsValid = false, Value = new ProductSubCategory() { Name = "Product Sub Category*" } };
            SelectedProductCategory = new ValidatableObject<ProductCategory>() { IsValid = false, Value = new ProductCategory() { Name = "Product Category*" } };
            SelectedAddress = new ValidatableObject<Address>() { IsValid = false, Value = new Address() { FullAddress = "Address*" } };
            NatureOfComplaint = new ValidatableObject<string>();
            IsMakeRequestTapped = false;
            // Must come after all wrappers are assigned, or adding to Validations would hit a null
            // wrapper.
            AddValidation();
            _masterService = masterService;
            _productService = productService;
            _serviceRequestService = serviceRequestService;
            // Starts the pin-code check without awaiting it, so the constructor returns while the
            // alert or the request-type fetch is still running.
            CheckAddressEnteredCommand.Execute(null);
        }

        #endregion Constructors

        #region Methods

        private async Task OnGoBack()
        {
            // The page is popped only on Yes; No leaves the form and its entries as they are.
            var result = await DialogService.DisplayAlert("", "Do you really want to exit?".ToUpper(), "Yes", "No");

            if (result)
                await NavigationService.PopAsync();
        }

        private async Task OnSelectingProduct()
        {
            try
            {
                // The constant is the navigation parameter for the selector page. A failed
                // navigation is logged and swallowed, so the user stays on the form.
                await NavigationService.NavigateToAsync<ProductSelectorViewModel>(Constants.PRR_SELECT_PROD);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        private async Task OnSelectAddress()
        {
            try
            {
                await NavigationService.NavigateToAsync<AddressSelectorViewModel>(Constants.NSR_SELECT_ADDRESS);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        private async Task OnCheckAddressEntered()
        {
            // A null or empty Settings.PinCode counts as no address set. The user is told, sent to
            // the profile page, and the last back-stack entry is removed through the navigation
            // service.
            if (string.IsNullOrEmpty(Settings.PinCode))
            {
                await DialogService.DisplayAlert("Address not set!", "Please set your address details before making new service request for registered product.".ToUpper(), "OK");
                await NavigationService.NavigateToAsync<CustomerProfileViewModel>();
                await NavigationService.RemoveLastFromBackStackAsync();
            }
            else
            {
                // Request types are loaded only when a pin code exists; the other branch never
                // fetches them.
                FetchRequestTypesCommand.Execute(null);
            }
        }

        private async Task OnOpenNotificationsTapped()
        {
            try
            {
                // Connectivity is checked first, so an offline user sees the notice without the
                // exit prompt.
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view notifications!".ToUpper(), "Ok");
                    return;
                }

                // Navigation to notifications happens only after the user agrees to leave the
                // form.
                var confirm = await DialogService.DisplayAlert("", "Do you want to exit?".ToUpper(), "Yes", "No");

                if (confirm)
                {
                    await NavigationService.NavigateToAsync<NotificationsViewModel>();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        private async Task OnSelectingProductSubCategory()
        {
            try
            {
                // A category counts as chosen when its Name differs from the constructor's
                // placeholder. For example, "Fans" passes, while the untouched "Product Category*"
                // shows the alert instead. A null Value would throw and be logged by the catch.
                if (SelectedProductCategory.Value.Name != "Product Category*")
                {
                    // The Filter carries the broadcaster message together with the chosen
                    // category's Id as the criterion.
                    await NavigationService.NavigateToAsync<ProductSubCategoriesViewModel>(new Filter
                    {
                        BroadcasterMessage = Constants.NSR_SELECT_SUB_CAT,
                        FilterCriteria = SelectedProductCategory.Value.Id
                    });
                }
                else
                {
                    await DialogService.DisplayAlert("", "Please enter product category first", "OK");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        public async Task OnSelectingProductCategory()
        {
            try
            {
                await NavigationService.NavigateToAsync<ProductCategoriesViewModel>(Constants.NSR_SELECT_CAT);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        private async Task ChooseUploadMode()
        {
            // Returns the tapped label. Cancel or dismissal yields a value that matches neither
            // option, so neither branch runs.
            var action = await DialogService.DisplayActionSheet(null, "Cancel", null, uploadOptions);

            if (action == uploadOptions[1])
            {
                UploadInvoiceFromFileCommand.Execute(null);
            }
            else if (action == uploadOptions[0])
            {
                UploadInvoiceFromPhotoCommand.Execute(null);
                // The photo command is started without waiting, and then the mask is shown. Every
                // path through OnPhotoUpload, including its catch, calls HideLoading to lift this
                // mask.
                DialogService.ShowLoading("Uploading...", MaskType.Black);
            }
        }

        private async Task OnInvoiceUpload()
        {
            try
            {
                // Checks the status first, so the system permission dialog appears only when
                // storage access is missing.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        await DialogService.DisplayAlert("Need Access", "We need storage access to perform that operation", "Ok");
                    }

                    // The result dictionary may lack the key. In that case status keeps its value
                    // from the earlier check.
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);

                    // Best practice to always check that the key exists
                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];
                }

                if (status == PermissionStatus.Granted)
                {
                    // PickFile yields null when the user cancels. The else branch below then
                    // clears any earlier attachment as well.
                    FileData fileData = await CrossFilePicker.Current.PickFile();

                    if (fileData != null)
                    {
                        // The type comes only from the name's extension through GetFileType, not
                        // from the file contents.
                        var fileType = GetFileType(fileData.FileName);
                        // Both conditions must hold. An unsupported type shows the file-types
                        // alert even when the file is also empty; the empty-file alert appears
                        // only for supported types.
                        if (fileType != FileType.None && fileData.DataArray.Length != 0)
                        {
                            InvoiceUploadSuccess = true;
                            SelectedInvoiceFile = new InvoiceFileData();

                            // JPG, PNG and BMP bytes go through the platform IImageResizerService
                            // with 800 as its argument. GIF, TIFF, PDF and DOC bytes are stored
                            // unchanged.
                            if (fileType == FileType.BMP || fileType == FileType.JPG || fileType == FileType.PNG)
                            {
                                SelectedInvoiceFile.DataArray = DependencyService.Get<IImageResizerService>().ResizeImage(fileData.DataArray, 800);
                            }
                            else
                            {
                                SelectedInvoiceFile.DataArray = fileData.DataArray;
                            }

                            // The picked name is kept even when the image bytes were resized, so
                            // the label always shows the original file name.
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
                        SelectedInvoiceFile = new InvoiceFileData();
                        InvoiceUploadSuccess = false;
                        InvoiceUploadText = uploadText;
                    }
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await DialogService.DisplayAlert("Error", "Cannot proceed without storage access permission.", "Ok");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        /// <summary>
        /// Camera flow. It needs both camera and storage permission, captures one photo, reads it
        /// into bytes and stores them as the attachment. It also lifts the loading mask that
        /// ChooseUploadMode shows.
        /// </summary>
        private async Task OnPhotoUpload()
        {
            try
            {
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                // If either permission is missing, both are requested in one call; the rationale
                // alert appears if either permission calls for one.
                if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage)
                        || await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                    {
                        await DialogService.DisplayAlert("Need Access", "We need storage and camera access to perform that operation", "Ok");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Storage);

                    // Best practice to always check that the key exists
                    if (results.ContainsKey(Permission.Storage))
                        storageStatus = results[Permission.Storage];

                    if (results.ContainsKey(Permission.Camera))
                        cameraStatus = results[Permission.Camera];
                }

                // Unlike the file flow, any result other than both Granted, Unknown included,
                // leads to the error alert.
                if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                {
                    // Initializes the media plugin, which has to happen before TakePhotoAsync is
                    // called.
                    await CrossMedia.Current.Initialize();
                    // With PhotoSize.MaxWidthHeight, the larger side is scaled to at most 960
                    // pixels and saved as JPEG at quality 92. For example, a 3000x4000 capture
                    // comes out at about 720x960.
                    MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        Directory = "Sample",
                        Name = "INVOICE_FROM_CAMERA.jpg",
                        AllowCropping = true,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        CompressionQuality = 92,
                        MaxWidthHeight = 960
                    });

                    if (file != null)
                    {
                        // The type is read from the saved file's Path rather than the fixed name
                        // below.
                        var fileType = GetFileType(file.Path);
                        byte[] dataArray;
                        // The stream is disposed right after its bytes are copied out by
                        // ReadFully.
                        using (var stream = file.GetStream())
                            dataArray = ReadFully(stream);
                        // The mask is lifted before any alert in this branch is shown.
                        DialogService.HideLoading();

                        // This flow checks emptiness before type, the reverse of the file flow, so
                        // an empty capture always shows the empty-file alert.
                        if (fileType != FileType.None && dataArray.Length != 0)
                        {
                            InvoiceUploadSuccess = true;
                            SelectedInvoiceFile = new InvoiceFileData();
                            SelectedInvoiceFile.DataArray = dataArray;
                            // The stored name is always the fixed camera name, whatever path the
                            // plugin returned.
                            SelectedInvoiceFile.FileName = "INVOICE_FROM_CAMERA.jpg";
                            InvoiceUploadText = SelectedInvoiceFile.FileName;
                        }
                        else if (dataArray.Length == 0)
                        {
                            await DialogService.DisplayAlert("", "This file is empty. Please upload a valid image.".ToUpper(), "Ok");
                        }
                        else if (fileType == FileType.None)
                        {
                            await DialogService.DisplayAlert("", "Please upload an Attachment within the following file types: jpg, png, bmp, gif, tiff, pdf, doc, docx".ToUpper(), "Ok");
                        }
                        // Releases the MediaFile once its bytes have been copied into dataArray.
                        file.Dispose();
                    }
                    else
                    {
                        // A cancelled capture clears any earlier attachment, just as a cancelled
                        // pick does.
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
            catch (Exception ex)
            {
                DialogService.HideLoading();
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        private async Task OnRemovalOfInvoice()
        {
            try
            {
                var answer = await DialogService.DisplayAlert("", "Are you sure you want to remove this attachment?".ToUpper(), "YES", "NO");
                // The attachment is cleared only when the user confirms and the current attachment
                // holds at least one byte.
                if (answer && SelectedInvoiceFile.DataArray.Length != 0)
                {
                    SelectedInvoiceFile = new InvoiceFileData();
                    InvoiceUploadText = uploadText;
                    InvoiceUploadSuccess = false;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        private async Task OnFetchRequestTypes()
        {
            // The mask is shown before the call and hidden on both the success path and the
            // exception path.
            DialogService.ShowLoading("");

            try
            {
                var reqTypes = await _masterService.GetRequestTypesForService();
                DialogService.HideLoading();
                // A null result is treated as lost connectivity. The user is alerted and
                // InitializeAsync is called instead of leaving the form without request types.
                if (reqTypes == null)
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to fetch request types.".ToUpper(), "OK");
                    await NavigationService.InitializeAsync();
                    return;
                }
                RequestTypes = reqTypes;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
                DialogService.HideLoading();
                // An exception is logged and handled the same way as a null result, except that no
                // alert is shown.
                await NavigationService.InitializeAsync();
            }
        }

        /// <summary>
        /// Submits the form: validates, builds the ticket and sends it. On failure it shows an
        /// alert listing the invalid fields. The mask and IsMakeRequestTapped are reset at the end.
        /// </summary>
        private async Task OnMakeRequest()
        {
            DialogService.ShowLoading("", MaskType.Clear);

            IsMakeRequestTapped = true;

            if (Validate())
            {
                try
                {
                    // The sub-category Id sent comes from SelectedProduct.Value, not from
                    // SelectedProductSubCategory.
                    var request = new ServiceTicketNew
                    {
                        Method = "CreateWOService",
                        ContGuid = Settings.CustomerId,
                        Asset = SelectedProduct.Value.AssetId,
                        ProductSubCategory = SelectedProduct.Value.ProductSubcategoryId,
                        RequestType = SelectedRequestType.Value.CallSubTypeId,
                        NatureOfComplaint = NatureOfComplaint.Value,
                        AddressID = SelectedAddress.Value.Id,
                        Attachment = SelectedInvoiceFile.DataArray != null && SelectedInvoiceFile.DataArray.Length != 0 ? Convert.ToBase64String(SelectedInvoiceFile.DataArray) : ""
                    };

                    var result = await _serviceRequestService.CreateServiceRequest(request);
                    // A null result or a false Status is reported as a connectivity problem. The
                    // form keeps its entries, so the user can submit again.
                    if (result != null && result.Status)
                    {
                        string message = "Your service request ID is " + result.WorkOrderID + ". You can track the status in service request history!";
                        await DialogService.DisplayAlert("Success!", message.ToUpper(), "OK");
                        // Only a successful submission shows the WorkOrderID and then
                        // reinitializes navigation.
                        await NavigationService.InitializeAsync();
                    }
                    else
                    {
                        await DialogService.DisplayAlert("", "Need internet connectivity to submit service request!".ToUpper(), "Ok");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
                    await DialogService.DisplayAlert("", "Need internet connectivity to submit service request!".ToUpper(), "Ok");
                }
            }
            else
            {
                // Builds the list of invalid fields by running each check again. For example, with
                // request type and description invalid, message becomes "Request type,
                // Description.". With only the address invalid, it becomes "Address, ".
                var message = "";
                // Validations[0] is enough because each field's rules share one message, as set in
                // AddValidation.
                message += SelectedRequestType.Validate() ? "" : SelectedRequestType.Validations[0].ValidationMessage + ", ";
                message += SelectedProduct.Validate() ? "" : SelectedProduct.Validations[0].ValidationMessage + ", ";
                message += SelectedAddress.Validate() ? "" : SelectedAddress.Validations[0].ValidationMessage + ", ";
                message += NatureOfComplaint.Validate() ? "" : NatureOfComplaint.Validations[0].ValidationMessage + ".";
                await DialogService.DisplayAlert("Error!", ("Please enter valid data into the following fields: \n\n" + message).ToUpper(), "OK");
            }
            // Reached after both the valid and the invalid branch, so the flag and the mask are
            // reset either way.
            IsMakeRequestTapped = false;
            DialogService.HideLoading();
        }

        #endregion Methods

        #region Data Validation
        /// <summary>
        /// Each result is stored in a local before combining them, so all four checks run. Every
        /// field's validation state is refreshed even after an earlier one fails; writing them
        /// directly with &amp;&amp; would skip the later checks.
        /// </summary>
        private bool Validate()
        {
            var isRequestTypeValid = ValidateSelectedRequestType();
            var isProductItemValid = ValidateProductItem();
            var isAddressValid = ValidateSelectedAddress();
            var isNatureOfComplaintValid = ValidateNatureOfComplaint();

            return isRequestTypeValid && isProductItemValid
                && isAddressValid && isNatureOfComplaintValid;
        }

        private bool ValidateProductItem()
        {
            return SelectedProduct.Validate();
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

        private bool ValidateSelectedAddress()
        {
            return SelectedAddress.Validate();
        }

        private bool ValidateNatureOfComplaint()
        {
            return NatureOfComplaint.Validate();
        }

        /// <summary>
        /// Registers the rules per field. Where a field has two rules, both share one message,
        /// which OnMakeRequest reads through Validations[0]. Each IsNotEqualToRule is built from
        /// the same placeholder text the constructor assigns.
        /// </summary>
        private void AddValidation()
        {
            SelectedProductSubCategory.Validations.Add(new IsNotNullOrEmptyRule<ProductSubCategory> { ValidationMessage = "Product sub category" });
            SelectedProductSubCategory.Validations.Add(new IsNotEqualToRule<ProductSubCategory>(new ProductSubCategory { Name = "Product Sub Category*" }) { ValidationMessage = "Product sub category" });
            SelectedProductCategory.Validations.Add(new IsNotNullOrEmptyRule<ProductCategory> { ValidationMessage = "Product category" });
            SelectedProductCategory.Validations.Add(new IsNotEqualToRule<ProductCategory>(new ProductCategory { Name = "Product Category*" }) { ValidationMessage = "Product category" });
            SelectedRequestType.Validations.Add(new IsNotNullOrEmptyRule<RequestType> { ValidationMessage = "Request type" });
            SelectedProduct.Validations.Add(new IsNotNullOrEmptyRule<ExistingProducts> { ValidationMessage = "Product item" });
            SelectedProduct.Validations.Add(new IsNotEqualToRule<ExistingProducts>(new ExistingProducts { ProductSubCategory = "Product Item*" }) { ValidationMessage = "Product item" });
            SelectedAddress.Validations.Add(new IsNotNullOrEmptyRule<Address> { ValidationMessage = "Address" });
            SelectedAddress.Validations.Add(new IsNotEqualToRule<Address>(new Address { FullAddress = "Address*" }) { ValidationMessage = "Address" });
            // Description has a single IsNotNullOrEmptyRule, so it is the last item in the error
            // message and ends with a period rather than a comma.
            NatureOfComplaint.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Description" });
        }

        /// <summary>
        /// Gets the file type.
        /// </summary>
        /// <returns>The file type.</returns>
        /// <param name="fileName">File name.</param>
        private FileType GetFileType(string fileName)
        {
            // Takes the text after the last dot and compares it in lower case. For example,
            // "scan.PDF" gives PDF and "a.b.jpeg" gives JPG. A name without a dot, such as
            // "invoice", uses the whole name and gives None, as do "x." and "photo.tif".
            var parts = fileName.Split('.');
            string extension = parts[parts.Length - 1];

            switch (extension.ToLowerInvariant())
            {
                case @"jpg":
                case @"jpeg":
                    return FileType.JPG;
                case @"png":
                    return FileType.PNG;
                case @"pdf":
                    return FileType.PDF;
                case @"doc":
                case @"docx":
                    return FileType.DOC;
                case @"gif":
                    return FileType.GIF;
                case @"tiff":
                    return FileType.TIFF;
                case @"bmp":
                    return FileType.BMP;
                default:
                    return FileType.None;
            }
        }

        /// <summary>
        /// Copies from the stream's current position to its end into a MemoryStream and returns
        /// those bytes as an array. The caller still owns and disposes the input stream.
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
