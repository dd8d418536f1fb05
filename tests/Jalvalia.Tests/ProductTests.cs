/*
 * Drives the product screens end to end on a TestPhone signed in as a freshly registered Customer,
 * and where the outcome is stored on the backend it checks that with Customer.Post after the phone
 * is disposed. Every test makes its own customer with Customer.Registered. Some tests also seed
 * products with RegisterProduct before the phone starts, so the app has to load them from the
 * backend. Steps go through the phone's Tap, Type, Pick and Shows calls. Asynchronous results are
 * awaited with Phone.WaitFor inside Assert.True, so a condition that never comes true fails the
 * test. FillInvoice holds the invoice half of the registration form that both registration tests
 * share.
 */
using System.Linq;
using Jalvalia.Host;
using Jalvalia.Models;
using Jalvalia.ViewModels;
using Jalvalia.Views;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace Jalvalia.Tests
{
    /// <summary>
    /// Product registration, the customer's products and their details, buying online, the
    /// wishlist and the product videos, signed in as a customer with an address.
    /// </summary>
    public class ProductTests
    {

        /// <summary>
        /// The part of the form after the product: location, invoice number and date, dealer pin
        /// code and shop.
        /// </summary>
        static void FillInvoice(TestPhone phone, string dealerPinCode)
        {
            // The fields are filled in screen order, with the dealer pin code second to last. Each
            // caller checks the message printed by that pin code's lookup right after this
            // returns.
            phone.Choose("Product Location", "Kitchen");
            phone.Type("Invoice No.*", "INV2026");
            phone.Tap("Invoice Date*");
            // Tapping the date field takes a date. The wait holds the later steps until
            // SelectedDate shows it in the form's abbreviated-month display format.
            Assert.True(Phone.WaitFor(() => phone.ViewModel<ProductRegistrationViewModel>().SelectedDate == "Nov 02, 2026"));
            phone.Type("DealerPinCode", dealerPinCode);
            phone.Type("Purchased From", "City Electronics");
        }

        [Fact]
        public void AProductWithAKnownSerialIsRegisteredWithAnInvoiceFile()
        {
            // A new customer per test keeps this customer's product list empty on the backend, so
            // the Single checks at the end see only this registration.
            var customer = Customer.Registered();
            // A 1600 by 1200 photo is picked as the invoice so the later check can see it scaled
            // to 800 by 600: half of each side, with the 4:3 ratio kept.
            var invoice = Customer.Photo(1600, 1200);
            using (var phone = TestPhone.SignedInWithAddress(customer, "ok", "2026-11-02", "Choose from files", invoice, "ok"))
            {
                phone.Tap("New Product Registration");
                phone.Shows<ProductRegistrationView>();
                var form = phone.ViewModel<ProductRegistrationViewModel>();
                // A cleared serial leaves the product to be picked again before a submit.
                phone.Type("serialNumber", "js15a00001");
                // Lower-case input is accepted and looked up. The wait makes sure the lookup has
                // marked the form scanned before CLEAR has something to clear.
                Assert.True(Phone.WaitFor(() => form.IsSerialNumberScanned));
                phone.Tap("CLEAR");
                phone.Type("serialNumber", "NEW5555");
                // An unknown serial opens category and sub category for manual choice instead of
                // filling them.
                Assert.True(Phone.WaitFor(() => form.IsProductCategorySubCategoryEditable));
                phone.Tap("Add Product");
                // With both product fields empty the submit is refused, and the printed text lists
                // the two missing fields, each followed by a comma and a space.
                phone.Printed("PRODUCT CATEGORY, PRODUCT SUB CATEGORY, ");

                phone.Type("serialNumber", "js15a00001");
                // Retyping the known serial fills category and sub category from the lookup and
                // locks them. The wait needs both the sub category name and the editable invoice
                // fields.
                Assert.True(Phone.WaitFor(() => form.SelectedProductSubCategory.Value.Name == "Split AC" && form.IsFormFieldEditabled));
                Assert.Equal("Air Conditioners", form.SelectedProductCategory.Value.Name);
                Assert.False(form.IsProductCategorySubCategoryEditable);

                // 411001 is a dealer pin code the backend knows, so its check prints a toast
                // rather than an error.
                FillInvoice(phone, "411001");
                phone.Printed("[toast] Dealer pin code 411001 exists.");
                phone.Tap("ic_file_upload.png");
                // InvoiceUploadSuccess turning true shows the chosen file has reached the form.
                Assert.True(Phone.WaitFor(() => form.InvoiceUploadSuccess));
                // The bytes the form holds are decoded again to prove the image was resized from
                // 1600 by 1200 to 800 by 600.
                using (var resized = SKBitmap.Decode(form.SelectedInvoiceFile.Value.DataArray))
                    Assert.Equal((800, 600), (resized.Width, resized.Height));

                // A dealer pin code cleared after its check fails the submit, which lifts the mask.
                phone.Type("DealerPinCode", "");
                // This submit has to fail on the empty dealer pin code. The value is typed back
                // before the next submit, so that submit's success shows the page still takes
                // input after a refusal.
                phone.Tap("Add Product");
                phone.Type("DealerPinCode", "411001");

                phone.Tap("Add Product");
                // The confirmation upper-cases the customer's name, the sub category and the
                // serial, even though the serial was first typed in lower case.
                phone.Printed($"DEAR {customer.FirstName.ToUpper()}, YOUR REQUEST FOR REGISTERING SPLIT AC WITH SERIAL NO. JS15A00001 THROUGH APP HAS BEEN RECEIVED.");
                phone.Shows<WelcomeView>();
            }
            // Single fails here if any of the refused submits had created a product.
            var products = Customer.Post("/ConsumerAppExisitingPurchases", new { CustomerGuId = customer.Id });
            Assert.Equal("Split AC 1.5 Ton 5 Star", (string)products.Single()["ProductItem"]);
            Assert.Equal("Kitchen", (string)products.Single()["ProductLocation"]);
        }

        [Fact]
        public void AScannedUnknownSerialIsRegisteredByHandAfterAnEmptyFieldAndAWrongDealerPinCode()
        {
            var customer = Customer.Registered();
            var photo = Customer.Photo(640, 480);
            using (var phone = TestPhone.SignedInWithAddress(customer, "https://jalvalia.example/p/NEW7788", "ok", "2026-11-02", "ok", "Take a Photo", photo, "ok"))
            {
                // A registration page left earlier no longer takes the pickers' choices.
                phone.Tap("New Product Registration");
                phone.Shows<ProductRegistrationView>();
                var left = phone.ViewModel<ProductRegistrationViewModel>();
                phone.NavigateBack();
                phone.Shows<WelcomeView>();
                phone.Tap("New Product Registration");
                phone.Shows<ProductRegistrationView>();
                var form = phone.ViewModel<ProductRegistrationViewModel>();
                phone.Tap("SCAN");
                Assert.True(Phone.WaitFor(() => form.ProductSerialNumber.Value == "NEW7788" && form.IsProductCategorySubCategoryEditable));

                phone.Tap("Add Product");
                // Category and sub category are still empty, so the submit prints the general
                // mandatory-field message.
                phone.Printed("PLEASE FILL THE MANDATORY INFORMATION!");

                phone.Tap("Product Category*");
                phone.Shows<ProductCategoriesView>();
                // A pick in a selector page returns to the form, which is why every Pick is
                // followed by Shows of the registration view.
                phone.Pick("SelectionProductCategorySubCategoryListView", c => ((ProductCategory)c).Name == "Washing Machines");
                phone.Shows<ProductRegistrationView>();
                phone.Tap("Product Sub Category*");
                phone.Shows<ProductSubCategoriesView>();
                phone.Pick("SelectionProductCategorySubCategoryListView", c => ((ProductSubCategory)c).Name == "Top Load");
                phone.Shows<ProductRegistrationView>();
                Assert.True(Phone.WaitFor(() => form.SelectedProductSubCategory.Value.Name == "Top Load"));
                // The page left at the start still holds the category placeholder, so the
                // selector's pick reached only the page on top.
                Assert.Equal("Product Category*", left.SelectedProductCategory.Value.Name);

                FillInvoice(phone, "999999");
                // An unknown dealer pin code prints an error, and the wait then checks that the
                // typed value was emptied.
                phone.Printed("THE DEALER'S PIN CODE 999999 DOES NOT EXIST. PLEASE ENTER AGAIN");
                Assert.True(Phone.WaitFor(() => string.IsNullOrEmpty(form.SelectedDealerPinCode.Value.UserEnteredPinCode)));
                phone.Type("DealerPinCode", "560034");
                // 560034 is known, so typing it again prints the toast and the form can go on.
                phone.Printed("[toast] Dealer pin code 560034 exists.");
                phone.Tap("ic_file_upload.png");
                Assert.True(Phone.WaitFor(() => form.InvoiceUploadSuccess));

                phone.Tap("Add Product");
                phone.Printed("YOUR REQUEST FOR REGISTERING TOP LOAD WITH SERIAL NO. NEW7788");
                phone.Shows<WelcomeView>();
            }
            var products = Customer.Post("/ConsumerAppExisitingPurchases", new { CustomerGuId = customer.Id });
            // The stored sub category is the manual pick, since this serial has no lookup to
            // supply one.
            Assert.Equal("Top Load", (string)products.Single()["ProductSubCategory"]);
        }

        [Fact]
        public void ASerialAlreadyRegisteredIsRefusedAndCleared()
        {
            var owner = Customer.Registered();
            // The serial is first registered for a different customer directly on the backend, so
            // the phone's customer finds it taken.
            owner.RegisterProduct("JD34A00001");
            using (var phone = TestPhone.SignedInWithAddress(Customer.Registered(), "ok"))
            {
                phone.Tap("New Product Registration");
                phone.Shows<ProductRegistrationView>();
                var form = phone.ViewModel<ProductRegistrationViewModel>();
                phone.Type("serialNumber", "JD34A00001");
                phone.Printed("SERIAL NUMBER ALREADY REGISTERED IN SYSTEM. PLEASE PROVIDE A VALID SERIAL NUMBER!");
                // The refused serial is emptied and the rest of the form stays locked.
                Assert.True(Phone.WaitFor(() => form.ProductSerialNumber.Value == ""));
                Assert.False(form.IsFormFieldEditabled);
            }
        }

        [Fact]
        public void MyProductsAreGroupedByCategoryAndOpenTheirDetailsAndServiceRequests()
        {
            var customer = Customer.Registered();
            customer.RegisterProduct("JS10A00001");
            customer.RegisterProduct("JW15A00001");
            // Three products across two categories give the two groups checked below, counted 2
            // and 1.
            customer.RegisterProduct("JL43A00001");
            using (var phone = TestPhone.SignedInWithAddress(customer))
            {
                phone.Tap("My Registered Products");
                phone.Shows<MyProductsView>();
                var vm = phone.ViewModel<MyProductsViewModel>();
                Assert.True(Phone.WaitFor(() => vm.Groups.Count == 2));
                // Titles are sorted before the comparison so the check does not depend on group
                // order.
                Assert.Equal(new[] { "Air Conditioners (2)", "LED Televisions (1)" }, vm.Groups.Select(g => g.TitleWithProductCount).OrderBy(t => t));
                // Groups start collapsed: each holds no rows, even though its title carries the
                // product count.
                Assert.All(vm.Groups, g => Assert.Empty(g));

                // Tapping the header's glyph expands the group. It then holds its two products,
                // and StateIcon switches to the other glyph.
                phone.TapInGroupHeader("list", g => ((ListGroupType)g).Title == "Air Conditioners", "\uF0DA");
                var expanded = vm.Groups.First(g => g.Title == "Air Conditioners");
                Assert.Equal(2, expanded.Count);
                Assert.Equal("\uF0D7", expanded.StateIcon);
                // Tapping the title text collapses it again, so both parts of the header toggle.
                phone.TapInGroupHeader("list", g => ((ListGroupType)g).Title == "Air Conditioners", "Air Conditioners (2)");
                Assert.Empty(vm.Groups.First(g => g.Title == "Air Conditioners"));

                phone.TapInGroupHeader("list", g => ((ListGroupType)g).Title == "LED Televisions", "\uF0DA");
                // The row's glyph opens the product details; picking the row itself, as done
                // later, opens a service request instead.
                phone.TapInRow("list", p => p is ExistingProducts e && e.SerialNumber == "JL43A00001", "\uf05a");
                phone.Shows<MyProductDetailsView>();
                var details = phone.ViewModel<MyProductDetailsViewModel>();
                Assert.Equal("Smart LED TV 43 inch", details.SelectedProduct.ProductItem);
                Assert.Equal("Kitchen", details.SelectedProduct.ProductLocation);
                phone.Tap("Create Service Request");
                phone.Shows<ServiceRequestView>();
                // The service request opened from the details page arrives with that product
                // already selected.
                Assert.Equal("JL43A00001", phone.ViewModel<ServiceRequestViewModel>().SelectedProduct.Value.SerialNumber);

                phone.NavigateBack();
                // The first back leaves the service request and the second leaves the details,
                // returning to the list.
                phone.NavigateBack();
                phone.Shows<MyProductsView>();
                phone.TapInGroupHeader("list", g => ((ListGroupType)g).Title == "Air Conditioners", "\uF0DA");
                phone.Pick("list", p => p is ExistingProducts e && e.SerialNumber == "JW15A00001");
                phone.Shows<ServiceRequestView>();
                Assert.Equal("Window AC", phone.ViewModel<ServiceRequestViewModel>().SelectedProduct.Value.ProductSubCategory);
            }
        }

        [Fact]
        public void ACustomerWithNoProductsIsToldSo()
        {
            using (var phone = TestPhone.SignedInWithAddress(Customer.Registered()))
            {
                phone.Menu("My Products");
                phone.Shows<MyProductsView>();
                var vm = phone.ViewModel<MyProductsViewModel>();
                // Groups is also empty before loading ends, so the test waits for ListIsNotEmpty
                // to turn false before checking it.
                Assert.True(Phone.WaitFor(() => !vm.ListIsNotEmpty));
                Assert.Empty(vm.Groups);
            }
        }

        [Fact]
        public void BuyingOnlineOpensTheShopSignedInWithTheCustomersToken()
        {
            using (var phone = TestPhone.SignedInWithAddress(Customer.Registered()))
            {
                // The token call follows other calls on the same client.
                phone.Tap("My Wishlist");
                // Waiting for both wishlist items makes sure the wishlist calls have finished
                // before Buy Online is opened.
                Assert.True(Phone.WaitFor(() => phone.ViewModel<WishlistViewModel>().Wishlists.Count == 2));
                phone.NavigateBack();
                phone.Shows<WelcomeView>();
                phone.Menu("Buy Online");
                phone.Shows<PurchaseProductView>();
                var vm = phone.ViewModel<PurchaseProductViewModel>();
                // BrowserSource stays null until the token arrives. After that it is the shop's
                // login address followed by the token, so only its start is compared.
                Assert.True(Phone.WaitFor(() => vm.BrowserSource != null));
                Assert.StartsWith("https://shop-test.example/store/crm/customer_login_post/", vm.BrowserSource);
            }
        }

        [Fact]
        public void TheWishlistListsTheCustomersItemsAndOpensNotifications()
        {
            using (var phone = TestPhone.SignedInWithAddress(Customer.Registered()))
            {
                phone.Tap("My Wishlist");
                phone.Shows<WishlistView>();
                var vm = phone.ViewModel<WishlistViewModel>();
                Assert.True(Phone.WaitFor(() => vm.Wishlists.Count == 2));
                Assert.Contains(vm.Wishlists, w => w.ProductItem == "Smart LED TV 43 inch");
                // Tapping a wishlist item opens notifications, not a product page.
                phone.Tap("Item 1");
                phone.Shows<NotificationsView>();
            }
        }

        [Fact]
        public void ProductVideosListAPlaylistPageByPageAndPlayTheVideoPicked()
        {
            using (var phone = TestPhone.SignedInWithAddress(Customer.Registered()))
            {
                phone.Tap("Product Videos");
                phone.Shows<YouTubePlaylistsView>();
                phone.Pick("playlistList", p => ((YouTubePlaylist)p).Title == "Air Conditioners");
                phone.Shows<YouTubeVideosListView>();
                var vm = phone.ViewModel<YouTubeVideosListViewModel>();
                // The first page holds 10 videos and reports that a next page exists.
                Assert.True(Phone.WaitFor(() => vm.YouTubeItems.Count == 10 && vm.NextPageAvailable));

                phone.ScrollTo("videoList", v => ((YouTubeItem)v).Title == "Air Conditioners: video 10");
                // Scrolling to the tenth video, the last on the page, loads the rest: 12 in all,
                // with no further page.
                Assert.True(Phone.WaitFor(() => vm.YouTubeItems.Count == 12));
                Assert.False(vm.NextPageAvailable);
                phone.PullToRefresh("videoList");
                // Pull to refresh starts over at the first page, so the count falls back to 10.
                // The wait also requires refreshing to have finished.
                Assert.True(Phone.WaitFor(() => vm.YouTubeItems.Count == 10 && !vm.IsVideoListRefreshing));

                phone.Pick("videoList", v => ((YouTubeItem)v).VideoId == "ac03vid");
                phone.Shows<YouTubeVideoPlaybackView>();
            }
        }
    }
}
