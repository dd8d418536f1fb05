/*
 * Drives a signed-in customer through the service features on the test phone, checking both the
 * pages shown and what the in-process backend stored. Most tests start from
 * TestPhone.SignedInWithAddress, and its scripted answers are read in order by the dialogs each
 * flow opens. History reads a customer's requests back from the backend after the phone is
 * disposed, so a test can confirm what was saved. FixedRequests replaces the request service in
 * one test, so the open and closed filtering is checked on known data without the backend.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Jalvalia.Helpers;
using Jalvalia.Host;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels;
using Jalvalia.Views;
using Xamarin.Forms;
using Xunit;

namespace Jalvalia.Tests
{
    /// <summary>
    /// Service and installation requests and their history, notifications, feedback, loyalty
    /// points, the store locator, FAQs and help, signed in as a customer with an address.
    /// </summary>
    public class ServiceTests
    {

        /// <summary>
        /// Opens the address selector from a request form and picks the address that
        /// SignedInWithAddress stored. Each caller then checks that its form comes back.
        /// </summary>
        static void PickAddress(TestPhone phone)
        {
            phone.Tap("Address*");
            phone.Shows<AddressSelectorView>();
            phone.Pick("SelectAddressListView", a => ((Address)a).FullAddress.StartsWith("12 Park Road"));
        }

        /// <summary>
        /// Posts the customer's id to the backend and returns its list of existing service
        /// requests.
        /// </summary>
        static Newtonsoft.Json.Linq.JToken History(Customer customer) => Customer.Post("/ConsumerAppExistingServices", new { CustomerGuId = customer.Id });

        [Fact]
        public void AnInstallationRequestIsRaisedAfterOneWithoutARequestType()
        {
            // With no registered product, the My Service Requests tile opens the installation
            // form. The test after this one shows that a registered product changes that.
            var customer = Customer.Registered();
            var file = Customer.Photo(300, 200);
            // The answers are read by the dialogs in order. The upload dialogs read the "Choose
            // from files" answer, then the file path and its confirmation.
            using (var phone = TestPhone.SignedInWithAddress(customer, "1", "ok", "Choose from files", file, "ok"))
            {
                phone.Tap("My Service Requests");
                phone.Shows<InstallationDemoRequestView>();
                // Submitting the empty form first must be refused, and the message lists every
                // required field in form order.
                phone.Tap("Make Request");
                phone.Printed("PLEASE ENTER VALID DATA INTO THE FOLLOWING FIELDS: \n\nREQUEST TYPE, PRODUCT CATEGORY, PRODUCT SUB CATEGORY, ADDRESS, DESCRIPTION.");

                // Category and sub category are picked on their own pages. After each pick the
                // form must be back before the next field is touched.
                phone.Choose("Request Type*", "Installation");
                phone.Tap("Product Category*");
                phone.Shows<ProductCategoriesView>();
                phone.Pick("SelectionProductCategorySubCategoryListView", c => ((ProductCategory)c).Name == "Refrigerators");
                phone.Shows<InstallationDemoRequestView>();
                phone.Tap("Product Sub Category*");
                phone.Shows<ProductSubCategoriesView>();
                phone.Pick("SelectionProductCategorySubCategoryListView", c => ((ProductSubCategory)c).Name == "Double Door");
                phone.Shows<InstallationDemoRequestView>();
                PickAddress(phone);
                phone.Shows<InstallationDemoRequestView>();
                phone.Type("reqDescription", "Please install in the kitchen");
                phone.Tap("ic_file_upload.png");
                // The invoice upload completes asynchronously, so the test waits for the view
                // model's success flag before submitting.
                Assert.True(Phone.WaitFor(() => phone.ViewModel<InstallationDemoRequestViewModel>().InvoiceUploadSuccess));

                phone.Tap("Make Request");
                // Only the prefix of the request id is matched, since the number itself comes from
                // the backend.
                phone.Printed("Success!: YOUR SERVICE REQUEST ID IS WO-");
                phone.Shows<WelcomeView>();
            }
            // Single also proves that the refused first submit stored nothing.
            var request = History(customer).Single();
            Assert.Equal(("Installation", "Double Door", "Open"), ((string)request["RequestType"], (string)request["ProductSubCategory"], (string)request["Status"]));
        }

        [Fact]
        public void AServiceRequestIsRaisedForARegisteredProduct()
        {
            var customer = Customer.Registered();
            // Registering a product first makes the same tile open MyProductsView instead of the
            // installation form.
            customer.RegisterProduct("JT65A00001");
            var photo = Customer.Photo(300, 200);
            using (var phone = TestPhone.SignedInWithAddress(customer, "2", "Take a Photo", photo, "ok"))
            {
                phone.Tap("My Service Requests");
                phone.Shows<MyProductsView>();
                // The product list is grouped, and a group's rows become pickable only after the
                // matching glyph in its header is tapped.
                phone.TapInGroupHeader("list", g => ((ListGroupType)g).Title == "Washing Machines", "\uF0DA");
                phone.Pick("list", p => ((ExistingProducts)p).SerialNumber == "JT65A00001");
                phone.Shows<ServiceRequestView>();
                phone.Choose("Request Type*", "Repair");
                PickAddress(phone);
                phone.Shows<ServiceRequestView>();
                phone.Type("reqDescription", "Drum does not spin");
                phone.Tap("ic_file_upload.png");
                Assert.True(Phone.WaitFor(() => phone.ViewModel<ServiceRequestViewModel>().InvoiceUploadSuccess));

                phone.Tap("Make Request");
                phone.Printed("YOUR SERVICE REQUEST ID IS WO-");
                phone.Shows<WelcomeView>();
            }
            var request = History(customer).Single();
            // The stored serial number ties the request to the product that was picked from the
            // list.
            Assert.Equal(("Repair", "Drum does not spin", "JT65A00001"), ((string)request["RequestType"], (string)request["ComplaintDescription"], (string)request["SerialNumber"]));
        }

        [Fact]
        public void TheHistoryGroupsOpenRequestsByTypeAndShowsADetailsPage()
        {
            var customer = Customer.Registered();
            // The phone is built without starting it. This lets the address, product, requests and
            // stored sign-in be written into its data folder before Start reads that folder.
            var phone = new TestPhone("3");
            using (phone)
            {
                var pinCodeId = customer.AddAddress("12 Park Road", "411001");
                customer.RegisterProduct("JF70A00001");
                // The group counts expected below show that each call raises one Installation and
                // one Repair request.
                customer.RaiseRequests("JF70A00001");
                customer.RaiseRequests("JF70A00001");
                customer.StoreSignIn(phone.DataFolder, pinCodeId);
                phone.Start().Shows<WelcomeView>();

                phone.Tap("My Service Requests");
                // With requests on record, the same tile now opens the history instead of a
                // request form.
                phone.Shows<ServiceRequestHistoryView>();
                var vm = phone.ViewModel<ServiceRequestHistoryViewModel>();
                // Groups load asynchronously. Their titles are sorted before comparing because the
                // test does not fix their order.
                Assert.True(Phone.WaitFor(() => vm.Groups?.Count == 2));
                Assert.Equal(new[] { "Installation (2)", "Repair (2)" }, vm.Groups.Select(g => g.TitleWithProductCount).OrderBy(t => t));

                phone.TapInGroupHeader("list", g => ((HistoryGroupType)g).Title == "Repair", "\uF0DA");
                phone.Pick("list", r => ((ServiceRequestHistory)r).RequestType == "Repair");
                phone.Shows<ServiceRequestHistoryDetailsView>();
                var details = phone.ViewModel<ServiceRequestHistoryDetailsViewModel>().SelectedRequest;
                // These values come from what RaiseRequests stored for the product. The address is
                // the one added above.
                Assert.Equal(("Not cooling", "JF70A00001", "Front Load 7 kg"), (details.ComplaintDescription, details.SerialNumber, details.ProductItem));
                Assert.StartsWith("12 Park Road", details.Address);

                phone.NavigateBack();
                phone.Shows<ServiceRequestHistoryView>();
                phone.Tap("CLOSED REQUESTS");
                // None of the requests is closed, so switching to the closed filter leaves the
                // list empty.
                Assert.True(Phone.WaitFor(() => vm.ApplyClosedFilter && !vm.ListIsNotEmpty));
            }
        }

        /// <summary>
        /// The history's request service, answering fixed requests for the split test.
        /// </summary>
        class FixedRequests : IServiceRequestService
        {
            /// <summary>
            /// Only the history call is used here. The create calls throw, so any use of them fails
            /// the test.
            /// </summary>
            public Task<InstallationDemoRequest> CreateInstallationDemoRequest(InstallationDemoRequest request) => throw new NotSupportedException();
            public Task<ServiceTicketResponse> CreateServiceRequest(ServiceTicketNew request) => throw new NotSupportedException();
            /// <summary>
            /// Dates are relative to now, so the 30-day cut-off holds on any run. Six records mix
            /// status spellings, ages and one with no date.
            /// </summary>
            public Task<ObservableCollection<ServiceRequestHistory>> GetServiceRequestHistories() => Task.FromResult(new ObservableCollection<ServiceRequestHistory>
            {
                new ServiceRequestHistory { RequestType = "Repair", Status = "Open", RaisedOn = DateTime.Now.AddDays(-60) },
                new ServiceRequestHistory { RequestType = "Repair", Status = "Pending Parts", RaisedOn = DateTime.Now.AddDays(-3) },
                new ServiceRequestHistory { RequestType = "Repair", Status = "CLOSED", RaisedOn = DateTime.Now.AddDays(-10) },
                new ServiceRequestHistory { RequestType = "Installation", Status = "Work Done", RaisedOn = DateTime.Now.AddDays(-29) },
                new ServiceRequestHistory { RequestType = "Installation", Status = "cancelled", RaisedOn = DateTime.Now.AddDays(-31) },
                new ServiceRequestHistory { RequestType = "Repair", Status = "Closed" },
            });
        }

        [Fact]
        public void OpenRequestsAreAllThoseNotClosedAndClosedOnesAreThoseOfTheLast30Days()
        {
            // Starting a phone gives the main thread the view model needs, even though no page of
            // the app is driven.
            using (new TestPhone().Start())
            {
                // The view model is built on the main thread with FixedRequests in place of the
                // backend service.
                var vm = Phone.MainThread.Invoke(() => new ServiceRequestHistoryViewModel(new FixedRequests()));
                Assert.True(Phone.WaitFor(() => vm.Groups != null));
                // Open shows only the two Repair records, the Open one and the Pending Parts one.
                // The 60-day-old record counts, so open requests have no age limit. Work Done and
                // cancelled are left out as not open.
                Assert.Equal(new[] { "Repair (2)" }, vm.Groups.Select(g => g.TitleWithProductCount));

                Phone.MainThread.Invoke(() => vm.SelectClosedStatusFilterCommand.Execute(null));
                // Closed keeps the CLOSED Repair at 10 days and the Work Done Installation at 29
                // days. It drops the cancelled one at 31 days and the Closed one with no date. So
                // status case does not matter, and only the last 30 days count.
                Assert.Equal(new[] { "Repair (1)", "Installation (1)" }, vm.Groups.Select(g => g.TitleWithProductCount));
            }
        }

        [Fact]
        public void NotificationsAreListedWithTheirDatesAndTheUnreadCountResets()
        {
            using (var phone = TestPhone.SignedInWithAddress(Customer.Registered()))
            {
                // The unread count is set before opening so the test can see that the
                // notifications page resets it to zero.
                Phone.MainThread.Invoke(() => Settings.NotificationUnredCount = 2);
                // Tap matches toolbar items by text before anything else on the page, so this
                // reaches the toolbar entry.
                phone.Tap("Item 1");
                phone.Shows<NotificationsView>();
                var vm = phone.ViewModel<NotificationsViewModel>();
                // The backend returns three notifications. The test waits for them and for the
                // list to report itself non-empty.
                Assert.True(Phone.WaitFor(() => vm.Notifications.Count == 3 && vm.ListIsNotEmpty));
                Assert.Equal(0, Phone.MainThread.Invoke(() => Settings.NotificationUnredCount));
                // The row shows the notification's date with its time, then its message.
                Assert.Equal(new[] { "2026-12-10 18:00:00", "Register your product to activate its warranty." },
                    phone.RowTexts("notificationsList", n => ((Notification)n).QueryDate.StartsWith("2026-12-10")));
            }
        }

        [Fact]
        public void FeedbackIsSentAfterAnEmptyOneIsRefused()
        {
            // Two answers close the refusal alert and the success alert.
            using (var phone = TestPhone.SignedInWithAddress(Customer.Registered(), "ok", "ok"))
            {
                phone.Tap("Feedback");
                phone.Shows<CustomerFeedbackView>();
                phone.Tap("Submit");
                phone.Printed("YOU HAVE TO ENTER SOME FEEDBACK.");
                phone.Type("Enter your feedback here...", "The technician was on time");
                phone.Tap("Submit");
                phone.Printed("YOUR FEEDBACK HAS BEEN SUCCESSFULLY SUBMITTED.");
                phone.Shows<WelcomeView>();
            }
        }

        [Fact]
        public void LoyaltyPointsShowTheMembershipAndOpenNotifications()
        {
            using (var phone = TestPhone.SignedInWithAddress(Customer.Registered()))
            {
                // Menu selects the side menu entry and waits until the menu clears its selection.
                phone.Menu("Loyalty Points");
                phone.Shows<LoyaltyPointsView>();
                var vm = phone.ViewModel<LoyaltyPointsViewModel>();
                // Membership id and balance come from the backend for this customer.
                Assert.Equal(("HAV00001", "5000"), (vm.LoyaltyPoints.MembershipId, vm.LoyaltyPoints.PointsBalance));
                phone.Tap("Item 1");
                phone.Shows<NotificationsView>();
            }
        }

        [Fact]
        public void StoresAreFoundByPinCodeCityOrStateAfterASearchWithNothingChosen()
        {
            // One answer closes the alert raised by the search with nothing chosen.
            using (var phone = TestPhone.SignedInWithAddress(Customer.Registered(), "ok"))
            {
                phone.Tap("Store Locator");
                phone.Shows<GeoLocatorView>();
                var vm = phone.ViewModel<GeoLocatorViewModel>();
                phone.Tap("Search");
                phone.Printed("PLEASE SELECT A STATE, CITY OR PIN CODE TO SEARCH!");

                phone.Type("PinCode", "411001");
                // Typing a pin code fills in its city and state, and the test waits for both.
                Assert.True(Phone.WaitFor(() => vm.SelectedCity.Value.Name == "Pune" && vm.SelectedState.Value.Name == "Maharashtra"));
                phone.Tap("Search");
                Assert.True(Phone.WaitFor(() => vm.ListIsNotEmpty));
                Assert.Equal(new[] { "Jalvalia Experience Store" }, vm.Accounts.Select(a => a.OwnerName));
                // Picking a store shows a toast with its contact details. The selection is then
                // cleared, so the same store can be picked again.
                phone.Pick("listGeo", a => true);
                phone.Printed("[toast] Jalvalia Experience Store: fcroad@stores.jalvalia.example 9876500011");
                Assert.Null(vm.SelectedStore);

                // The city selector opens from the label that shows the current city. The state
                // selector opens the same way from the label with the current state.
                phone.Tap("Pune");
                phone.Shows<CitySelectorView>();
                phone.Pick("SelectCityListView", c => ((City)c).Name == "Mumbai");
                phone.Shows<GeoLocatorView>();
                phone.Tap("Search");
                // A search by the newly chosen city replaces the earlier results.
                Assert.True(Phone.WaitFor(() => vm.Accounts.Select(a => a.OwnerName).SequenceEqual(new[] { "Andheri Appliance World" })));

                phone.Tap("Maharashtra");
                phone.Shows<StateSelectorView>();
                phone.Pick("SelectStateListView", st => ((State)st).Name == "Delhi");
                phone.Shows<GeoLocatorView>();
                phone.Tap("Search");
                Assert.True(Phone.WaitFor(() => vm.Accounts.Select(a => a.OwnerName).SequenceEqual(new[] { "Connaught Place Electronics" })));
            }
        }

        [Fact]
        public void FaqsLoadTheirPageAndHelpCallsAndWritesToCustomerCare()
        {
            using (var phone = TestPhone.SignedInWithAddress(Customer.Registered()))
            {
                phone.Menu("FAQs");
                var faqs = phone.Shows<FAQsView>();
                phone.Printed("[web] https://www.brand-support.example/faqs");
                // The FAQ page has finished loading once its loading label is hidden.
                Assert.True(Phone.WaitFor(() => !faqs.FindByName<Label>("LoadingLabel").IsVisible));
                phone.NavigateBack();
                phone.Shows<WelcomeView>();

                phone.Menu("Help and Support");
                phone.Shows<HelpAndSupportView>();
                // Tapping the number opens a tel: link with the spaces removed, so "1800 000 2222"
                // becomes 18000002222.
                phone.Tap("1800 000 2222");
                phone.Printed("[open] tel:18000002222");
                phone.Tap("care@jalvalia.example");
                phone.Printed("[open] mailto:care@jalvalia.example");
                phone.Tap("Item 1");
                phone.Shows<NotificationsView>();
            }
        }
    }
}
