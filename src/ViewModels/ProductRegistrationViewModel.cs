/*
 * Drives a product registration form. The user supplies a serial number, typed or scanned from a
 * barcode; a product category, sub category and code; a location; an invoice number, date and
 * attachment; and a dealer pin code. The whole form is then sent to the product service as one
 * Product record. A serial lookup decides which fields open up: a known serial fills in the
 * product selections, while an unknown one lets the user pick them on separate selection pages.
 * Each field sits in a ValidatableObject that gets its rules once in the constructor, and
 * placeholder names mark "nothing chosen yet". Commands wrap async methods that check
 * connectivity, ask for permissions, show dialogs through DialogService and log exceptions instead
 * of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Jalvalia.Enums;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using Acr.UserDialogs;
using Jalvalia.Validations;
using Jalvalia.Validations.Rules;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using ZXing.Mobile;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// Every command property is expression-bodied, so each read of it builds a new Command.
    /// Calling Execute on one starts its async method without waiting for it, and the caller
    /// carries on at once. Exceptions are handled inside each method, mostly by logging them.
    /// </summary>
    public class ProductRegistrationViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplies the serial number lookup and the final registration call.
        /// </summary>
        readonly IProductService _productService;
        /// <summary>
        /// Used only to resolve the dealer pin code the user entered.
        /// </summary>
        readonly IMasterService _masterService;

        bool _isAddProductTapped;
        /// <summary>
        /// The ValidatableObject wrappers below are created once in the constructor and kept for
        /// the life of the view model. Other code changes only their Value, so the rules added by
        /// AddValidations stay attached to them.
        /// </summary>
        ValidatableObject<ProductCategory> _selectedProductCategory;
        ValidatableObject<ProductSubCategory> _selectedProductSubCategory;
        ValidatableObject<ProductMaster> _selectedProductMaster;
        /// <summary>
        /// Holds the text shown for the invoice date. "Invoice Date*" means no date has been picked
        /// yet, and ValidateInvoiceDate rejects it.
        /// </summary>
        string _selectedDate;
        bool _invoiceUploadSuccess;
        /// <summary>
        /// The serial check sets these three flags together. An offline, failed or throwing lookup
        /// clears all three. An unknown serial opens the category selection and the rest of the
        /// form. A known serial opens the rest of the form but keeps category selection closed, and
        /// it marks the serial as scanned only when both category names came back.
        /// </summary>
        bool _isSerialNumberScanned;
        bool _isProductCategorySubCategoryEditable;
        bool _isFormFieldEditabled;
        string _invoiceUploadText;
        ValidatableObject<DateTime> _invoiceDate;
        ValidatableObject<string> _invoiceNumber;
        ValidatableObject<InvoiceFileData> _selectedInvoiceFile;
        ValidatableObject<string> _productSerialNumber;
        ValidatableObject<PinCode> _selectedDealerPinCode;
        ValidatableObject<ProductLocation> _selectedProductLocation;
        /// <summary>
        /// Fixed in the constructor. The numeric Value of the chosen entry is what OnAddProduct
        /// sends.
        /// </summary>
        List<ProductLocation> _productLocations;
        string _purchasedFrom;
        ObservableCollection<ProductCategorySubCategory> _productSubCategories;

        public bool IsAddProductTapped
        {
            get { return _isAddProductTapped; }
            set
            {
                // Like every property here, the setter raises a change only when the value
                // differs, so assigning the same value again notifies no binding.
                if (_isAddProductTapped != value)
                {
                    _isAddProductTapped = value;
                    OnPropertyChanged(nameof(IsAddProductTapped));
                }
            }
        }

        public ValidatableObject<ProductCategory> SelectedProductCategory
        {
            get { return _selectedProductCategory; }
            set
            {
                // Assigning SelectedProductCategory.Value elsewhere changes the wrapped item
                // without passing through this setter, so no SelectedProductCategory change is
                // raised for that. The same holds for the other wrapper properties.
                if (!Equals(_selectedProductCategory, value))
                {
                    _selectedProductCategory = value;
                    OnPropertyChanged(nameof(SelectedProductCategory));
                }
            }
        }

        public ValidatableObject<ProductSubCategory> SelectedProductSubCategory
        {
            get { return _selectedProductSubCategory; }
            set
            {
                if (!Equals(_selectedProductSubCategory, value))
                {
                    _selectedProductSubCategory = value;
                    OnPropertyChanged(nameof(SelectedProductSubCategory));
                }
            }
        }

        public ValidatableObject<ProductMaster> SelectedProductMaster
        {
            get { return _selectedProductMaster; }
            set
            {
                if (!Equals(_selectedProductMaster, value))
                {
                    _selectedProductMaster = value;
                    OnPropertyChanged(nameof(SelectedProductMaster));
                }
            }
        }

        public string SelectedDate
        {
            get { return _selectedDate; }
            set
            {
                if (!string.Equals(_selectedDate, value, StringComparison.Ordinal))
                {
                    _selectedDate = value;
                    // Besides its own change, the setter raises one for
                    // ValidateInvoiceDateCommand. Because that property builds a fresh Command on
                    // every read, a binding that re-reads it receives a new instance.
                    OnPropertyChanged(nameof(ValidateInvoiceDateCommand));
                    OnPropertyChanged(nameof(SelectedDate));
                }
            }
        }

        public bool InvoiceUploadSuccess
        {
            get { return _invoiceUploadSuccess; }
            set
            {
                if (_invoiceUploadSuccess != value)
                {
                    _invoiceUploadSuccess = value;
                    OnPropertyChanged(nameof(InvoiceUploadSuccess));
                }
            }
        }

        public bool IsSerialNumberScanned
        {
            get { return _isSerialNumberScanned; }
            set
            {
                if (_isSerialNumberScanned != value)
                {
                    _isSerialNumberScanned = value;
                    OnPropertyChanged(nameof(IsSerialNumberScanned));
                }
            }
        }

        public bool IsProductCategorySubCategoryEditable
        {
            get { return _isProductCategorySubCategoryEditable; }
            set
            {
                if (_isProductCategorySubCategoryEditable != value)
                {
                    _isProductCategorySubCategoryEditable = value;
                    OnPropertyChanged(nameof(IsProductCategorySubCategoryEditable));
                }
            }
        }

        public bool IsFormFieldEditabled
        {
            get { return _isFormFieldEditabled; }
            set
            {
                if (_isFormFieldEditabled != value)
                {
                    _isFormFieldEditabled = value;
                    OnPropertyChanged(nameof(IsFormFieldEditabled));
                }
            }
        }

        public string InvoiceUploadText
        {
            get { return _invoiceUploadText; }
            set
            {
                if (!string.Equals(_invoiceUploadText, value, StringComparison.Ordinal))
                {
                    _invoiceUploadText = value;
                    OnPropertyChanged(nameof(InvoiceUploadText));
                }
            }
        }

        public ValidatableObject<DateTime> InvoiceDate
        {
            get { return _invoiceDate; }
            set
            {
                if (!Equals(_invoiceDate, value))
                {
                    _invoiceDate = value;
                    // Replacing the date wrapper announces its validation command again, in the
                    // same way SelectedDate does.
                    OnPropertyChanged(nameof(ValidateInvoiceDateCommand));
                    OnPropertyChanged(nameof(InvoiceDate));
                }
            }
        }

        public ValidatableObject<string> InvoiceNumber
        {
            get { return _invoiceNumber; }
            set
            {
                if (!Equals(_invoiceNumber, value))
                {
                    _invoiceNumber = value;
                    // Replacing the invoice number wrapper also announces
                    // ValidateInvoiceNumberCommand again.
                    OnPropertyChanged(nameof(ValidateInvoiceNumberCommand));
                    OnPropertyChanged(nameof(InvoiceNumber));
                }
            }
        }

        public ValidatableObject<InvoiceFileData> SelectedInvoiceFile
        {
            get { return _selectedInvoiceFile; }
            set
            {
                if (!Equals(_selectedInvoiceFile, value))
                {
                    _selectedInvoiceFile = value;
                    OnPropertyChanged(nameof(SelectedInvoiceFile));
                }
            }
        }

        public ValidatableObject<string> ProductSerialNumber
        {
            get { return _productSerialNumber; }
            set
            {
                if (!Equals(_productSerialNumber, value))
                {
                    _productSerialNumber = value;
                    OnPropertyChanged(nameof(ProductSerialNumber));
                }
            }
        }

        public ValidatableObject<PinCode> SelectedDealerPinCode
        {
            get { return _selectedDealerPinCode; }
            set
            {
                if (!Equals(_selectedDealerPinCode, value))
                {
                    _selectedDealerPinCode = value;
                    OnPropertyChanged(nameof(SelectedDealerPinCode));
                }
            }
        }

        public ValidatableObject<ProductLocation> SelectedProductLocation
        {
            get { return _selectedProductLocation; }
            set
            {
                if (!Equals(_selectedProductLocation, value))
                {
                    _selectedProductLocation = value;
                    OnPropertyChanged(nameof(SelectedProductLocation));
                }
            }
        }

        public List<ProductLocation> ProductLocations
        {
            get { return _productLocations; }
            set
            {
                if (!Equals(_productLocations, value))
                {
                    _productLocations = value;
                    OnPropertyChanged(nameof(ProductLocations));
                }
            }
        }

        public string PurchasedFrom
        {
            get { return _purchasedFrom; }
            set
            {
                if (!string.Equals(_purchasedFrom, value, StringComparison.Ordinal))
                {
                    _purchasedFrom = value;
                    OnPropertyChanged(nameof(PurchasedFrom));
                }
            }
        }

        public ObservableCollection<ProductCategorySubCategory> ProductSubCategories
        {
            get { return _productSubCategories; }
            set
            {
                if (!Equals(_productSubCategories, value))
                {
                    _productSubCategories = value;
                    OnPropertyChanged(nameof(ProductSubCategories));
                }
            }
        }

        /// <summary>
        /// OnDatePrompt opens the date dialog, and RegisterProductCommand submits the form through
        /// OnAddProduct.
        /// </summary>
        public ICommand OnDatePrompt => new Command(async () => await OnDatePromptTapped());
        public ICommand RegisterProductCommand => new Command(async () => await OnAddProduct());

        /// <summary>
        /// These two commands discard the bool their method returns. Running them only re-runs the
        /// field's rules and, for the date, checks that the placeholder text is gone.
        /// </summary>
        public ICommand ValidateInvoiceNumberCommand => new Command(() => ValidateInvoiceNumber());

        public ICommand ValidateInvoiceDateCommand => new Command(() => ValidateInvoiceDate());

        /// <summary>
        /// The Task&lt;bool&gt; from the pin check is dropped. What counts is its side effects,
        /// such as clearing an unknown pin or showing the confirmation toast.
        /// </summary>
        public ICommand ValidateDealerPinCodeCommand => new Command(async () => await ValidateDealerPinCode());

        /// <summary>
        /// UploadInvoiceCommand asks how to attach the invoice. The file and photo commands below
        /// are the two routes it can start.
        /// </summary>
        public ICommand UploadInvoiceCommand => new Command(async () => await ChooseUploadMode());

        public ICommand UploadInvoiceFromFileCommand => new Command(async () => await OnInvoiceUpload());

        public ICommand UploadInvoiceFromPhotoCommand => new Command(async () => await OnPhotoUpload());

        /// <summary>
        /// Also acts as a reset: once a serial has been marked as scanned, running this command
        /// clears the serial and the product selections instead of scanning.
        /// </summary>
        public ICommand ScanSerialNumberCommand => new Command(async () => await OnScanSerialNumber());

        public ICommand RemoveInvoiceFileCommand => new Command(async () => await OnRemovalOfInvoice());

        public ICommand SelectProductSubCategoryCommand => new Command(async () => await OnSelectingProductSubCategory());
        public ICommand SelectProductCategoryCommand => new Command(async () => await OnSelectingProductCategory());
        public ICommand SelectProductMasterCommand => new Command(async () => await OnSelectingProductMaster());

        public ICommand CheckAddressEnteredCommand => new Command(async () => await OnCheckAddressEntered());

        /// <summary>
        /// Runs the server lookup on whatever ProductSerialNumber holds, whether typed or filled in
        /// by a scan.
        /// </summary>
        public ICommand CheckSerialNumberValidity => new Command(async () => await OnCheckSerialNumberValid());
        public ICommand SelectAddressCommand => new Command(async () => await OnSelectAddress());
        public ICommand GoBackCommand => new Command(async () => await OnGoBack());

        async Task OnGoBack()
        {
            // The page is popped only when the user answers Yes. No leaves the form as it is.
            var result = await DialogService.DisplayAlert("", "Do you really want to exit?".ToUpper() , "Yes", "No");
            if (result)
            {
                await NavigationService.PopAsync();
            }
        }

        async Task OnCheckSerialNumberValid()
        {
            // The three flags are cleared before the lookup, so the category picker and form
            // fields stay closed while the call runs and after any failure.
            IsBusy = true;
            IsSerialNumberScanned = false;
            IsProductCategorySubCategoryEditable = false;
            IsFormFieldEditabled = false;
            try
            {
                // When offline, the flags are cleared again and FOCUS_SERIAL_NUMBER is sent
                // through MessagingCenter with this view model as sender, for any subscriber that
                // returns focus to the serial entry.
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("",
                        "Need internet connectivity to fetch the serial number record!".ToUpper(), "Ok");
                    IsBusy = false;
                    IsSerialNumberScanned = false;
                    IsProductCategorySubCategoryEditable = false;
                    IsFormFieldEditabled = false;
                    MessagingCenter.Send<object>(this, "FOCUS_SERIAL_NUMBER");
                    return;
                }

                // The serial is upper-cased only for the lookup; the stored value keeps the case
                // it was entered with. A null serial makes ToUpper throw, and the catch below
                // handles it.
                var response = await _productService.GetProductSerialNumberValidity(ProductSerialNumber.Value.ToUpper());

                // IsBusy is cleared before any dialog, so the busy indicator is gone while the
                // user reads the result.
                IsBusy = false;

                // The duplicate test is an exact match on the server's message text. Any other
                // non-null response is treated as a record for this serial.
                if (response != null &&
                    response.Message == "SERIAL NUMBER ALREADY EXISTS")
                {
                    await DialogService.DisplayAlert("",
                        "Serial Number already registered in system. Please provide a valid serial number!".ToUpper(), "Ok");
                    // Emptying the value makes the user supply another serial. The flags stay
                    // cleared from the start of the method.
                    ProductSerialNumber.Value = "";
                }
                else if (response != null && response.Message != "SERIAL NUMBER ALREADY EXISTS")
                {
                    // True when the server returned no category, sub category or product ids,
                    // that is, when it has no record for the serial; the user then picks them by
                    // hand.
                    var isSerialUnknown = string.IsNullOrEmpty(response.ProductCategoryId)
                                        && string.IsNullOrEmpty(response.ProductSubCategoryId)
                                        && string.IsNullOrEmpty(response.ProductId);
                    // Known and unknown serials both open the rest of the form; they differ only
                    // in how the product selections get filled.
                    IsFormFieldEditabled = true;
                    if (isSerialUnknown)
                    {
                        IsSerialNumberScanned = false;
                        IsProductCategorySubCategoryEditable = true;
                    }
                    else
                    {
                        // With ids present but a category or sub category name empty, the
                        // selections below are still filled in, but the scanned flag stays false.
                        IsSerialNumberScanned = !string.IsNullOrEmpty(response.ProductCategory)
                                                && !string.IsNullOrEmpty(response.ProductSubCategory);
                        IsProductCategorySubCategoryEditable = false;
                        // Values from the response go into the existing wrappers. The sub category
                        // id is stored as MapId, which OnAddProduct sends, and the product id and
                        // name fill the product code selection.
                        SelectedProductCategory.Value = new ProductCategory
                        {
                            Id = response.ProductCategoryId,
                            Name = response.ProductCategory
                        };
                        SelectedProductSubCategory.Value = new ProductSubCategory
                        {
                            MapId = response.ProductSubCategoryId,
                            Name = response.ProductSubCategory
                        };
                        SelectedProductMaster.Value = new ProductMaster
                        {
                            Id = response.ProductId,
                            Name = response.ProductName
                        };
                        
                    }
                }
                else
                {
                    // A null response counts as a failed lookup. The form stays closed and focus
                    // is sent back to the serial entry.
                    await DialogService.DisplayAlert("",
                        "There was an error while fetching the serial number record. Please try again!".ToUpper(), "Ok");
                    IsSerialNumberScanned = false;
                    IsProductCategorySubCategoryEditable = false;
                    IsFormFieldEditabled = false;
                    MessagingCenter.Send<object>(this, "FOCUS_SERIAL_NUMBER");
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged, with source, message and stack trace, and the user
                // sees no dialog. Clearing the flags keeps the form closed after the failure.
                IsBusy = false;
                IsSerialNumberScanned = false;
                IsProductCategorySubCategoryEditable = false;
                IsFormFieldEditabled = false;
                Logger.Error( e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }

        async Task OnCheckAddressEntered()
        {
            // Runs from the constructor. With no pin code saved in Settings, the user is told to
            // set an address, the customer profile page is opened, and then the last back-stack
            // entry is removed. With a saved pin code nothing happens.
            if (string.IsNullOrEmpty(Settings.PinCode))
            {
                await DialogService.DisplayAlert("Address not set!", 
                    "Please set your address details before new product registration.".ToUpper(),
                    "OK");
                await NavigationService.NavigateToAsync<CustomerProfileViewModel>();
                await NavigationService.RemoveLastFromBackStackAsync();
            }
        }

        async Task OnSelectingProductMaster()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("",
                        "Need internet connectivity to fetch product code and description!".ToUpper(), "OK");
                    return;
                }

                // The product code list opens only after a sub category has been picked, meaning
                // its name is no longer the placeholder. The list receives the PRR_SELECT_MAST
                // message key and the sub category's SubId as its filter.
                if (SelectedProductSubCategory.Value.Name != "Product Sub Category*")
                {
                    await NavigationService.NavigateToAsync<ProductMastersViewModel>(new Filter
                    {
                        BroadcasterMessage = Constants.PRR_SELECT_MAST,
                        FilterCriteria = SelectedProductSubCategory.Value.SubId
                    });
                }
                else
                {
                    await DialogService.DisplayAlert("", "Please enter product sub category first", "OK");
                }
            }
            catch (Exception e)
            {
                Logger.Error( e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }

        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotificationsTapped());

        async Task OnOpenNotificationsTapped()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view notifications!".ToUpper(), "Ok");
                    return;
                }

                // Asks whether to leave this form before opening notifications. Declining keeps
                // the user here, and when offline the question is never asked.
                var res = await DialogService.DisplayAlert("", "Do you want to exit?".ToUpper(), "Yes", "No");
                if (res)
                {
                    await NavigationService.NavigateToAsync<NotificationsViewModel>();
                }
            }
            catch (Exception e)
            {
                Logger.Error( e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }

        async Task<bool> OnValidateDealerPinCode()
        {
            // Runs behind ValidateDealerPinCode, and only for a six-character entry. It returns
            // true only when the service marks the entered pin valid. Offline, unknown and failed
            // lookups return false, and the offline and unknown cases also replace the value with
            // an empty PinCode, so the user must enter it again.
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("",
                    "Need internet connectivity to validate pin code!".ToUpper(), "OK");
                SelectedDealerPinCode.Value = new PinCode();
                return false;
            }

            // The loading dialog opens only after the offline check. It is hidden after the
            // try/catch, so an exception during the lookup still closes it.
            DialogService.ShowLoading("Validating...");
            bool result = false;
            try
            {
                // The entered text is copied into a fresh PinCode as both Name and
                // UserEnteredPinCode, which drops fields left from any earlier lookup. This new
                // object is what the service receives.
                var tempPinCode = SelectedDealerPinCode.Value.UserEnteredPinCode;
                SelectedDealerPinCode.Value = new PinCode
                {
                    Name = tempPinCode,
                    UserEnteredPinCode = tempPinCode
                };
                var pinCode = await _masterService.GetCityAndStateByPinCode(SelectedDealerPinCode.Value);
                if (pinCode != null && pinCode.UserEnteredPinCodeIsValid)
                {
                    // A valid pin gets a three-second toast at the bottom rather than a blocking
                    // alert.
                    ToastConfig toastConfig = new ToastConfig($"Dealer pin code {tempPinCode} exists.")
                    {
                        Duration = new TimeSpan(0,0,3),
                        Position = ToastPosition.Bottom
                        
                    };
                    DialogService.Toast(toastConfig);
                    result = pinCode.UserEnteredPinCodeIsValid;
                }
                else if (pinCode != null && !pinCode.UserEnteredPinCodeIsValid)
                {
                    await DialogService.DisplayAlert("",
                        ("The dealer's pin code " + tempPinCode + " does not exist. Please enter again").ToUpper(), "OK");
                    // An unknown pin is cleared so the user has to retype it.
                    SelectedDealerPinCode.Value = new PinCode();
                }
                else
                {
                    // A null result is reported as a connectivity problem, through both a toast
                    // and an alert. The pin stays as entered, and the method returns false.
                    ToastConfig toastConfig = new ToastConfig("Need internet connectivity to validate Dealer Pin code.")
                    {
                        Duration = new TimeSpan(0, 0, 3),
                        Position = ToastPosition.Bottom,
                        
                    };
                    DialogService.Toast(toastConfig);
                    await DialogService.DisplayAlert("", "Need internet connectivity to validate Dealer Pin code.".ToUpper(), "OK");
                }
            }
            catch (Exception e)
            {
                Logger.Error( e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
            DialogService.HideLoading();
            return result;
        }

        async Task OnSelectingProductSubCategory()
        {
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("",
                    "Need internet connectivity to fetch product sub category!".ToUpper(), "OK");
                return;
            }
            try
            {
                // A sub category can be chosen only after a category. The list receives the
                // PRR_SELECT_SUB_CAT key and the category's Id as its filter. A null category
                // value throws inside the try and is only logged.
                if (SelectedProductCategory.Value.Name != "Product Category*")
                {
                    await NavigationService.NavigateToAsync<ProductSubCategoriesViewModel>(new Filter
                    {
                        BroadcasterMessage = Constants.PRR_SELECT_SUB_CAT,
                        FilterCriteria = SelectedProductCategory.Value.Id
                    });
                }
                else
                {
                    await DialogService.DisplayAlert("", "Please enter product category first", "OK");
                }
            }
            catch (Exception e)
            {
                Logger.Error( e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }

        public async Task OnSelectingProductCategory()
        {
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("",
                    "Need internet connectivity to fetch product category!".ToUpper(), "OK");
                return;
            }
            try
            {
                // Unlike the sub category and code pickers, the category list needs no earlier
                // choice. It receives the PRR_SELECT_CAT key as its navigation parameter.
                await NavigationService.NavigateToAsync<ProductCategoriesViewModel>(Constants.PRR_SELECT_CAT);
            }
            catch (Exception e)
            {
                Logger.Error( e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }
       
        async Task OnDatePromptTapped()
        {
            try
            {
                // MaximumDate is today's date, so the dialog offers no future invoice date.
                var dateConfig = new DatePromptConfig
                {
                    MaximumDate = DateTime.Now.Date,
                };
            
                var result = await DialogService.DatePrompt(dateConfig);
                if (result.Ok)
                {
                    InvoiceDate.Value = result.SelectedDate;
                    // Formats as a three-letter month, two-digit day and four-digit year in the
                    // current culture. Replacing the placeholder text is part of what
                    // ValidateInvoiceDate requires.
                    SelectedDate = InvoiceDate.Value.ToString("MMM dd, yyyy");
                }
                // Runs on cancel too, so dismissing the dialog still re-runs the date check
                // against the current value.
                ValidateInvoiceDateCommand.Execute(null);
            }
            catch (Exception e)
            {
                Logger.Error( e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }

        async Task OnSelectAddress()
        {
            IsAddProductTapped = true;
            // This is the gate to the address step. When Validate passes, the address selector
            // opens with the PRR_SELECT_ADDRESS key; otherwise the failing fields are listed.
            if (Validate())
            {
                await NavigationService.NavigateToAsync<AddressSelectorViewModel>(Constants.PRR_SELECT_ADDRESS);
            }
            else
            {
                // Reads IsValid rather than running the rules again, except for category and sub
                // category, whose helpers also reject the placeholder name. Each failing field
                // adds its first rule's message and a comma, and the attachment, listed last, ends
                // with a full stop. If only the serial and attachment fail, the list reads
                // "Product serial number, Invoice attachment." before the whole message is
                // upper-cased.
                string errorMessage = "";
                errorMessage += ProductSerialNumber.IsValid ? "" : ProductSerialNumber.Validations[0].ValidationMessage + ", ";
                errorMessage += ValidateProductCategory() ? "" : SelectedProductCategory.Validations[0].ValidationMessage + ", ";
                errorMessage += ValidateProductSubCategory() ? "" : SelectedProductSubCategory.Validations[0].ValidationMessage + ", ";
                errorMessage += SelectedProductLocation.IsValid ? "" : SelectedProductLocation.Validations[0].ValidationMessage + ", ";
                errorMessage += InvoiceNumber.IsValid ? "" : InvoiceNumber.Validations[0].ValidationMessage + ", ";
                errorMessage += InvoiceDate.IsValid ? "" : InvoiceDate.Validations[0].ValidationMessage + ", ";
                errorMessage += SelectedDealerPinCode.IsValid ? "" : SelectedDealerPinCode.Validations[0].ValidationMessage + ", ";
                errorMessage += SelectedInvoiceFile.IsValid ? "" : SelectedInvoiceFile.Validations[0].ValidationMessage + ".";
                await DialogService.DisplayAlert("", ("Please enter valid data into the following fields: \n\n" + errorMessage).ToUpper(), "OK");
            }
        }
        
        async Task OnAddProduct()
        {
            // Submitting needs a connection and a passing Validate. The whole form then becomes
            // one Product sent through RegisterProduct, and after a confirmation
            // NavigationService.InitializeAsync is awaited.
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("",
                    "Need internet connectivity to submit the record!".ToUpper(), "OK");
                return;
            }

            // Set before validation, and it stays true when validation fails. Only a server answer
            // resets it.
            IsAddProductTapped = true;
            if (Validate())
            {
                // MaskType.Black darkens the screen behind the loading dialog while the request
                // runs.
                DialogService.ShowLoading("Adding Product", MaskType.Black);
                try
                {
                    // Category and sub category go as their Id and MapId, the product code as the
                    // master's SubId, and the location as its numeric Value. The invoice date
                    // keeps only its day, so it is sent as that day followed by T00:00:00 in
                    // invariant form, or null for DateTime.MinValue. The attachment is sent as
                    // Base64 with a type taken from its file name. The dealer pin goes twice, as
                    // an int from Convert.ToInt32 and as the entered string. A non-numeric pin
                    // throws FormatException, which the catch only logs.
                    Product product = new Product
                    {
                        Method = "ProductRegistration",
                        CustomerGUID = Settings.CustomerId,
                        ProductSerialNumber = ProductSerialNumber.Value,
                        ProductCategory = SelectedProductCategory.Value.Id,
                        ProductSubCategory = SelectedProductSubCategory.Value.MapId,
                        ProductCode = SelectedProductMaster.Value.SubId,
                        ProductLocation = SelectedProductLocation.Value.Value,
                        InvoiceNumber = InvoiceNumber.Value,
                        InvoiceDate = InvoiceDate.Value != DateTime.MinValue ? InvoiceDate.Value.Date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) : null,
                        FileType = GetFileType(SelectedInvoiceFile.Value.FileName),
                        InvoiceAttachment = Convert.ToBase64String(SelectedInvoiceFile.Value.DataArray),
                        DealerPinCode = Convert.ToInt32(SelectedDealerPinCode.Value.UserEnteredPinCode),
                        PurchasedFrom = PurchasedFrom,
                        PinCode = SelectedDealerPinCode.Value.UserEnteredPinCode
                    };

                    var response = await _productService.RegisterProduct(product);
                    // Loading is hidden before any alert. The catch hides it as well, because an
                    // exception skips this line and also leaves IsAddProductTapped set.
                    DialogService.HideLoading();
                    IsAddProductTapped = false;
                    if (response != null && response.status)
                    {
                        
                        // The confirmation names the user by the first name saved in Settings, and
                        // the product by its sub category name and serial.
                        var message = "Dear " + Settings.FirstName + ", your request for registering " + SelectedProductSubCategory.Value.Name
                                  + " with serial no. " + ProductSerialNumber.Value
                                  + " through " + "app has been received. You can check the status under My registered products section.";
                        await DialogService.DisplayAlert("", message.ToUpper()
                            , "OK");
                        await NavigationService.InitializeAsync();
                    }
                    else if (response != null && !response.status)
                    {
                        // A false status shows the server's ErrDesc upper-cased. The form keeps
                        // its data, so the user can correct it and submit again.
                        await DialogService.DisplayAlert("", response.ErrDesc.ToUpper(), "OK");
                    }
                    else
                    {
                        // A null response is reported as a connectivity problem.
                        await DialogService.DisplayAlert("",
                            "Need internet connectivity to submit the record!".ToUpper(), "OK");
                    }
                }
                catch (Exception e)
                {
                    DialogService.HideLoading();
                    Logger.Error( e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
                }
            }
            else
            {
                // Unlike OnSelectAddress, this list runs each field's rules again rather than
                // reading IsValid, and it puts location after the invoice date. It joins messages
                // the same way: a comma after each, and a full stop after the attachment.
                string errorMessage = "";
                errorMessage += ProductSerialNumber.Validate() ? "" : ProductSerialNumber.Validations[0].ValidationMessage + ", ";
                errorMessage += ValidateProductCategory() ? "" : SelectedProductCategory.Validations[0].ValidationMessage + ", ";
                errorMessage += ValidateProductSubCategory() ? "" : SelectedProductSubCategory.Validations[0].ValidationMessage + ", ";
                errorMessage += InvoiceNumber.Validate() ? "" : InvoiceNumber.Validations[0].ValidationMessage + ", ";
                errorMessage += ValidateInvoiceDate() ? "" : InvoiceDate.Validations[0].ValidationMessage + ", ";
                errorMessage += SelectedProductLocation.Validate() ? "" : SelectedProductLocation.Validations[0].ValidationMessage + ", ";
                errorMessage += SelectedDealerPinCode.Validate() ? "" : SelectedDealerPinCode.Validations[0].ValidationMessage + ", ";
                errorMessage += SelectedInvoiceFile.Validate() ? "" : SelectedInvoiceFile.Validations[0].ValidationMessage + ".";

                await DialogService.DisplayAlert("Error!", ("Please fill the mandatory information! \n\n" + errorMessage).ToUpper(), "OK");
            }
        }

        async Task OnScanSerialNumber()
        {
            if (IsSerialNumberScanned)
            {
                // Reset branch: empties the serial, puts the placeholder selections back and
                // closes the category picker and form fields, so the next run scans again.
                ProductSerialNumber.Value = "";
                // The placeholders go into the same ValidatableObject instances, so the rules
                // added in AddValidations still apply to these three fields after a reset.
                SelectedProductSubCategory.Value = new ProductSubCategory {Name = "Product Sub Category*"};
                SelectedProductCategory.Value = new ProductCategory
                {
                    Name = "Product Category*"
                };

                SelectedProductMaster.Value = new ProductMaster
                {
                    Name = "Product Code*"
                };

                IsSerialNumberScanned = false;
                IsProductCategorySubCategoryEditable = false;
                IsFormFieldEditabled = false;
            }
            else if (CheckConnection.DoINotHaveInternet())
            {
                // A scan is refused when offline, because the lookup that follows it needs the
                // server.
                await DialogService.DisplayAlert("",
                    "Need internet connectivity to fetch the serial number record!".ToUpper(), "Ok");
            }
            else
            {
                try
                {
                    // The camera permission is requested only when it is not already granted. The
                    // reply replaces the status only when it contains an entry for the camera.
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    if (status != PermissionStatus.Granted)
                    {
                        if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                            await DialogService.DisplayAlert("Need Access", "We need storage access to perform that operation", "Ok");

                        var results =
                            await CrossPermissions.Current.RequestPermissionsAsync(
                                new[] {Permission.Camera});
                        if (results.ContainsKey(Permission.Camera))
                            status = results[Permission.Camera];
                    }

                    if (status == PermissionStatus.Granted)
                    {
                        var scanner = new MobileBarcodeScanner
                        {
                            TopText = "Hold the camera up to the barcode\n About 6 inches away...",
                            BottomText = "Wait for the barcode to automatically scan!",
                        };

                        // A null result leaves the serial untouched and starts no lookup.
                        var result = await scanner.Scan();
                        if (result != null)
                        {
                            // Only the text after the last slash is kept, via FormatSerialNumber.
                            // The lookup starts only when the raw scanned text is not empty.
                            ProductSerialNumber.Value = FormatSerialNumber(result.Text);
                            if (!string.IsNullOrEmpty(result.Text))
                            {
                                CheckSerialNumberValidity.Execute(null);
                            }
                        }
                    }
                    else if(status != PermissionStatus.Unknown)
                    {
                        await DialogService.DisplayAlert("Error", "Cannot proceed without storage access permission.", "Ok");
                    }
                }
                catch (Exception e)
                {
                    Logger.Error( e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
                }
            }
        }

        async Task ChooseUploadMode()
        {
            // The answer is compared with uploadOptions by index, so the array's order decides
            // which route each label starts. Cancel or a dismissed sheet matches neither entry and
            // does nothing.
            var action =  await DialogService.DisplayActionSheet(null,"Cancel",null, uploadOptions);
            if (action == uploadOptions[1])
            {
                UploadInvoiceFromFileCommand.Execute(null);
            }
            else if (action == uploadOptions[0])
            {
                UploadInvoiceFromPhotoCommand.Execute(null);
                // The loading dialog is shown after starting the photo command, which is not
                // awaited; OnPhotoUpload hides it on each of its own exit paths, a throw included.
                DialogService.ShowLoading("Uploading...");
            }
        }

        async Task OnInvoiceUpload()
        {
            try
            {
                // Picks a file once storage access is granted, and stores it as the invoice
                // attachment when its extension is known and it has content.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                        await DialogService.DisplayAlert("Need Access", "We need storage access to perform that operation", "Ok");

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Storage });
                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];
                }
                if (status == PermissionStatus.Granted)
                {
                    FileData fileData = await CrossFilePicker.Current.PickFile().ConfigureAwait(true);

                    if (fileData != null)
                    {
                        FileType fileType = GetFileType(fileData.FileName);
                        // A rejected file keeps whatever attachment was stored before. Only a null
                        // FileData clears it.
                        if (fileType is FileType.None || fileData.DataArray.Length == 0)
                        {
                            if (fileType == FileType.None)
                            {
                                await DialogService.DisplayAlert("",
                                    "Please upload an invoice within the following file types: jpg, png, bmp, gif, tiff, pdf, doc, docx".ToUpper(),
                                    "Ok");
                            }
                            else if (fileData.DataArray.Length == 0)
                            {
                                await DialogService.DisplayAlert("",
                                    "This file is empty. Please upload a valid invoice.".ToUpper(), "Ok");
                            }
                        }
                        else
                        {
                            InvoiceUploadSuccess = true;
                            SelectedInvoiceFile.Value = new InvoiceFileData();
                            // BMP, JPG and PNG files go through the platform's
                            // IImageResizerService with 800 as its size argument. GIF, TIFF, PDF
                            // and DOC files are stored byte for byte.
                            if (fileType == FileType.BMP || fileType == FileType.JPG
                                                         || fileType == FileType.PNG)
                            {
                                SelectedInvoiceFile.Value.DataArray =
                                    DependencyService.Get<IImageResizerService>().ResizeImage(fileData.DataArray, 800);
                            }
                            else
                            {
                                SelectedInvoiceFile.Value.DataArray = fileData.DataArray;
                            }

                            SelectedInvoiceFile.Value.FileName = fileData.FileName;
                            InvoiceUploadText = SelectedInvoiceFile.Value.FileName;
                        }
                        // The attachment rule is re-run after both acceptance and rejection, so
                        // its state matches the value now stored.
                        ValidateInvoiceFile();
                    }
                    else
                    {
                        // A null FileData empties the attachment, marks the upload as not done and
                        // restores the prompt text.
                        SelectedInvoiceFile.Value = new InvoiceFileData();
                        InvoiceUploadSuccess = false;
                        InvoiceUploadText = uploadText;
                    }

                    
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await DialogService.DisplayAlert("Error", "Cannot proceed without storage access permission.", "Ok");
                }
            }
            catch (Exception e)
            {
                Logger.Error( e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }

        async Task OnPhotoUpload()
        {
            try
            {
                // Takes an invoice photo once both camera and storage access are granted, and
                // stores its bytes under a fixed file name. Either permission can trigger the
                // explanation dialog, and both are requested together.
                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage)
                        || await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                        await DialogService.DisplayAlert("Need Access", "We need storage and camera access to perform that operation", "Ok");

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                    if (results.ContainsKey(Permission.Storage))
                        storageStatus = results[Permission.Storage];
                    if (results.ContainsKey(Permission.Camera))
                        cameraStatus = results[Permission.Camera];
                }

                if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                {
                    // The media plugin is initialized before each photo. It is asked for cropping,
                    // quality 92 and a 960 limit on width and height, and the photo is saved in
                    // the Sample directory as INVOICE_FROM_CAMERA.jpg.
                    await CrossMedia.Current.Initialize().ConfigureAwait(true);
                    MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        Directory = "Sample",
                        Name = "INVOICE_FROM_CAMERA.jpg",
                        AllowCropping = true,
                        PhotoSize = PhotoSize.MaxWidthHeight,
                        CompressionQuality = 92,
                        MaxWidthHeight = 960
                    }).ConfigureAwait(true);
                    
                    if (file != null)
                    {
                        // The type comes from the saved path. The bytes are read in full before
                        // the media file is disposed further down.
                        FileType fileType = GetFileType(file.Path);
                        byte[] imageBytes;
                        using (var stream = file.GetStream())
                            imageBytes = ReadFully(stream);
                        DialogService.HideLoading();
                        // An empty image is reported before an unknown type here, the reverse of
                        // OnInvoiceUpload's order, so the file type message appears only for a
                        // non-empty photo.
                        if (fileType is FileType.None || imageBytes.Length == 0)
                        {
                            if (imageBytes.Length == 0)
                            {
                                await DialogService.DisplayAlert("",
                                    "This file is empty. Please upload a valid image.".ToUpper(), "Ok");
                            }
                            else if (fileType == FileType.None)
                            {
                                await DialogService.DisplayAlert("",
                                    "Please upload an invoice within the following file types: jpg, png, bmp, gif, tiff, pdf, doc, docx".ToUpper(),
                                    "Ok");

                            }
                        }
                        else
                        {
                            InvoiceUploadSuccess = true;
                            SelectedInvoiceFile.Value = new InvoiceFileData();
                            SelectedInvoiceFile.Value.DataArray = imageBytes;
                            // The stored name is fixed, so OnAddProduct's GetFileType sends JPG
                            // for every camera photo, whatever extension the saved path has.
                            SelectedInvoiceFile.Value.FileName = "INVOICE_FROM_CAMERA.jpg";
                            InvoiceUploadText = SelectedInvoiceFile.Value.FileName;
                        }
                        file.Dispose();
                        // As with a picked file, the attachment rule is re-run after both
                        // outcomes.
                        ValidateInvoiceFile();
                    }
                    else
                    {
                        DialogService.HideLoading();
                        SelectedInvoiceFile.Value = new InvoiceFileData();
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
                Logger.Error( e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }
        
        async Task OnRemovalOfInvoice()
        {
            try
            {
                // The attachment is cleared only when the user answers YES and bytes are present.
                // NO keeps it.
                var res = await DialogService.DisplayAlert("", "Are you sure you want to remove this attachment?".ToUpper(), "YES", "NO");
                if (res && SelectedInvoiceFile.Value.DataArray.Length != 0)
                {
                    SelectedInvoiceFile.Value = new InvoiceFileData();
                    InvoiceUploadText = uploadText;
                    InvoiceUploadSuccess = false;
                }
            }
            catch (Exception e)
            {
                Logger.Error( e.Source + "\n\n" + e.Message + "\n" + e.StackTrace + "\n=====================================================\n\n");
            }
        }

        /// <summary>
        /// uploadText is the prompt shown whenever no attachment is held.
        /// </summary>
        string uploadText = "Upload Invoice (jpg, png, bmp, gif, tiff, pdf, doc, docx | max: 1MB)*: ";
        /// <summary>
        /// ChooseUploadMode relies on this order: index 0 starts the camera and index 1 the file
        /// picker.
        /// </summary>
        readonly string[] uploadOptions = {"Take a Photo", "Choose from files"};

        public ProductRegistrationViewModel(IProductService productService, IMasterService masterService)
        {
            // Builds each field wrapper with its placeholder or empty value and IsValid false
            // where set, then adds the rules, and finally starts the address check. AddValidations
            // must come after the wrappers exist, since it adds to their Validations lists.
            _productService = productService;
            _masterService = masterService;
            ProductSerialNumber = new ValidatableObject<string>();
            SelectedDealerPinCode = new ValidatableObject<PinCode>
            {
                IsValid = false,
                Value = new PinCode { }
            };
            SelectedProductSubCategory = new ValidatableObject<ProductSubCategory>
            {
                IsValid = false,
                Value = new ProductSubCategory {Name = "Product Sub Category*"}
            };
            SelectedProductCategory = new ValidatableObject<ProductCategory>
            {
                IsValid = false,
                Value = new ProductCategory {Name = "Product Category*"}
            };

            SelectedProductMaster = new ValidatableObject<ProductMaster>
            {
                IsValid = false,
                Value = new ProductMaster { Name = "Product Code*" }
            };

            // A fixed list: the user sees the names, and OnAddProduct sends the chosen entry's
            // Value.
            ProductLocations = new List<ProductLocation>
            {
                new ProductLocation { Name = "Living Room", Value = 910590009 },
                new ProductLocation { Name = "Balcony", Value = 910590000 },
                new ProductLocation { Name = "Kitchen", Value = 910590008 },
                new ProductLocation { Name = "Bed Room 1", Value = 910590004 },
                new ProductLocation { Name = "Bed Room 2", Value = 910590005 },
                new ProductLocation { Name = "Bed Room 3", Value = 910590006 },
                new ProductLocation { Name = "Bed Room 4", Value = 910590007 },
                new ProductLocation { Name = "Bath Room 1", Value = 910590001 },
                new ProductLocation { Name = "Bath Room 2", Value = 910590002 },
                new ProductLocation { Name = "Bath Room 3", Value = 910590003 },
                new ProductLocation { Name = "Lobby", Value = 910590010 },
                new ProductLocation { Name = "Office", Value = 910590011 },
                new ProductLocation { Name = "Parking", Value = 910590012 },
                new ProductLocation { Name = "Terrace", Value = 910590013 },
                new ProductLocation { Name = "Others", Value = 910590014 },
            };
            SelectedProductLocation = new ValidatableObject<ProductLocation>
            {
                IsValid = false
            };
            
            // Starts with the placeholder text, which ValidateInvoiceDate treats as no date
            // picked.
            SelectedDate = "Invoice Date*";
            InvoiceDate = new ValidatableObject<DateTime>
            {
                IsValid = false
            };
            InvoiceNumber = new ValidatableObject<string>
            {
                IsValid = false
            };
            SelectedInvoiceFile = new ValidatableObject<InvoiceFileData>();
            InvoiceUploadSuccess = false;
            InvoiceUploadText = uploadText;
            
            AddValidations();
            // Execute starts the address check without waiting, so the constructor returns before
            // any dialog or navigation it brings.
            CheckAddressEnteredCommand.Execute(null);
        }

        FileType GetFileType(string fileName)
        {
            // Classifies a file by the text after its last dot, ignoring case: Scan.Copy.PDF gives
            // PDF and photo.jpeg gives JPG. A name with no dot is compared whole and gives None,
            // as does any unlisted extension such as txt.
            string[] fileParts = fileName.Split('.');

            switch (fileParts[fileParts.Length - 1].ToLowerInvariant())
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
        
        public byte[] ReadFully(Stream input)
        {
            // Copies from the stream's current position to its end into a new array. The caller
            // still owns the input stream and disposes it.
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        string FormatSerialNumber(string text)
        {
            // Keeps the text after the last slash: A/B/SN42 gives SN42, and text with no slash is
            // kept whole.
            var parts = text.Split('/');
            return parts[parts.Length - 1];
        }

        
        bool Validate()
        {
            // Each check is run first into a local, so every field is checked even when an earlier
            // one fails. The dealer pin rule is the exception: it sits inside the && chain, so it
            // runs only when the serial, invoice number, date and attachment all pass.
            bool isProductSerialNumberValid = ValidateProductSerialNumber();
            bool isInvoiceNumberValid = InvoiceNumber.Validate();
            bool isInvoiceDateValid = ValidateInvoiceDate();
            bool isInvoiceUploadValid = ValidateInvoiceFile();
            bool isProductCategoryValid = ValidateProductCategory();
            bool isProductSubCategoryValid = ValidateProductSubCategory();
            bool isProductLocationValid = SelectedProductLocation.Validate();
            return (isProductSerialNumberValid
                    && isInvoiceNumberValid
                    && isInvoiceDateValid
                    && isInvoiceUploadValid
                    && SelectedDealerPinCode.Validate()
                    && isProductCategoryValid
                    && isProductSubCategoryValid
                    && isProductLocationValid);
        }

        bool ValidateProductCategory()
        {
            // A category passes only when its rules hold and the name is not the placeholder. The
            // sub category and product code helpers below follow the same pattern.
            return SelectedProductCategory.Validate() && SelectedProductCategory.Value.Name != "Product Category*";
        }

        bool ValidateProductSubCategory()
        {
            return SelectedProductSubCategory.Validate() && SelectedProductSubCategory.Value.Name != "Product Sub Category*";
        }

        bool ValidateProductMaster()
        {
            return SelectedProductMaster.Validate() && SelectedProductMaster.Value.Name != "Product Code*";
        }

        bool ValidateInvoiceNumber()
        {
            return InvoiceNumber.Validate();
        }

        bool ValidateProductSerialNumber()
        {
            return ProductSerialNumber.Validate();
        }

        bool ValidateInvoiceDate()
        {
            // The date passes only when its rules hold and SelectedDate no longer shows the
            // placeholder, which happens only once a date is confirmed in the prompt.
            return InvoiceDate.Validate() && SelectedDate != "Invoice Date*";
        }

        bool ValidateInvoiceFile()
        {
            return SelectedInvoiceFile.Validate();
        }

        async Task<bool> ValidateDealerPinCode()
        {
            // Because && short-circuits, the server lookup runs only for a non-empty six-character
            // entry: 12345 never reaches the server, but 123456 does.
            return !string.IsNullOrEmpty(SelectedDealerPinCode.Value.UserEnteredPinCode)//If pincode is empty
                   && SelectedDealerPinCode.Value.UserEnteredPinCode.Length == 6 // or pincode is not equal to 6 characters
                   && (await OnValidateDealerPinCode() // If pincode is not valid, from service call
                       && SelectedDealerPinCode.Validate()); // or if not validated by front end side
        }

        void AddValidations()
        {
            // Rules are added once per field, and the first rule's message is what the error lists
            // in OnSelectAddress and OnAddProduct show. Category, sub category and product code
            // get a second rule comparing with a placeholder object, and the invoice date gets one
            // comparing with DateTime.MinValue.
            ProductSerialNumber.Validations.Add(
                new IsNotNullOrEmptyRule<string>
                {
                    ValidationMessage = "Product serial number"
                }
            );

            InvoiceNumber.Validations.Add(
                new IsNotNullOrEmptyRule<string>
                {
                    ValidationMessage = "Invoice number"
                }
            );

            InvoiceDate.Validations.Add(new IsNotNullOrEmptyRule<DateTime>
            {
                ValidationMessage = "Invoice date"
            });

            InvoiceDate.Validations.Add(new IsNotEqualToRule<DateTime>(DateTime.MinValue)
            {
                ValidationMessage = "Invoice date"
            });

            SelectedProductSubCategory.Validations.Add(new IsNotNullOrEmptyRule<ProductSubCategory>
            {
                ValidationMessage = "Product sub category"
            });

            SelectedProductSubCategory.Validations.Add(new IsNotEqualToRule<ProductSubCategory>(new ProductSubCategory
            {
                Name = "Product Sub Category*"
            })
            {
                ValidationMessage = "Product sub category"
            });

            SelectedProductCategory.Validations.Add(new IsNotNullOrEmptyRule<ProductCategory>
            {
                ValidationMessage = "Product category"
            });

            SelectedProductCategory.Validations.Add(new IsNotEqualToRule<ProductCategory>(new ProductCategory
            {
                Name = "Product Category*"
            })
            {
                ValidationMessage = "Product category"
            });

            SelectedProductMaster.Validations.Add(new IsNotNullOrEmptyRule<ProductMaster>
            {
                ValidationMessage = "Product code"
            });

            SelectedProductMaster.Validations.Add(new IsNotEqualToRule<ProductMaster>(new ProductMaster
            {
                Name = "Product Code*"
            })
            {
                ValidationMessage = "Product code"
            });

            // The dealer pin, attachment and location only need a value. Whether the pin exists is
            // checked by ValidateDealerPinCode, not by these rules.
            SelectedDealerPinCode.Validations.Add(
                new IsNotNullOrEmptyRule<PinCode>
                {
                    ValidationMessage = "Dealer Pin code"
                }
            );
            SelectedInvoiceFile.Validations.Add(
                new IsNotNullOrEmptyRule<InvoiceFileData>()
                {
                    ValidationMessage = "Invoice attachment"
                }
            );
            SelectedProductLocation.Validations.Add(
                new IsNotNullOrEmptyRule<ProductLocation>()
                {
                    ValidationMessage = "Product location"
                }
            );
        }
    }
}
