/*
 * Lists the user's service requests grouped by request type, with an open/closed status filter and
 * expandable groups. The constructor fetches the requests into MyRequests, then groups the open
 * ones. CreateGroupedList builds two parallel collections: AllGroups holds each type's requests,
 * while Groups holds item-less copies with the same titles and counts, in the same order.
 * Expanding or collapsing finds a group's index in Groups, toggles that index in AllGroups and
 * rebuilds Groups from it. Switching the filter regroups from MyRequests, which collapses every
 * group again.
 */
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class ServiceRequestHistoryViewModel : Base.ViewModelBase
    {
        #region Private Properties
        private IServiceRequestService _serviceRequestService;
        private Boolean _listIsNotEmpty;
        private ServiceRequestHistory _selectedRequest;
        private ObservableCollection<ServiceRequestHistory> _myRequests;
        /// <summary>
        /// Groups is the shown list; AllGroups keeps the items of each group and its expanded
        /// state, index for index.
        /// </summary>
        private ObservableCollection<HistoryGroupType> _groups;
        private ObservableCollection<HistoryGroupType> _allGroups;
        /// <summary>
        /// The number of requests in the current filter, set by CreateGroupedList, not the size of
        /// MyRequests.
        /// </summary>
        private int _totalCount;
        /// <summary>
        /// Starts true to match the first grouping, which uses open requests.
        /// </summary>
        private Boolean _applyOpenFilter = true;
        private Boolean _applyClosedFilter;
        #endregion

        #region Page Properties
        public Boolean ListIsNotEmpty
        {
            get => _listIsNotEmpty;
            set
            {
                if (_listIsNotEmpty == value)
                {
                    return;
                }

                _listIsNotEmpty = value;
                OnPropertyChanged(nameof(ListIsNotEmpty));
            }
        }

        public ServiceRequestHistory SelectedRequest
        {
            get => _selectedRequest;
            set
            {
                if (Equals(_selectedRequest, value))
                {
                    return;
                }

                _selectedRequest = value;
                OnPropertyChanged(nameof(SelectedRequest));
            }
        }

        public ObservableCollection<ServiceRequestHistory> MyRequests
        {
            get => _myRequests;
            set
            {
                if (Equals(_myRequests, value))
                {
                    return;
                }

                _myRequests = value;
                // Each read of a command property builds a new Command, so announcing these names
                // makes bound views fetch fresh instances when the list is replaced.
                OnPropertyChanged(nameof(SelectOpenStatusFilterCommand));
                OnPropertyChanged(nameof(SelectClosedStatusFilterCommand));

                OnPropertyChanged(nameof(MyRequests));
            }
        }

        public ObservableCollection<HistoryGroupType> Groups
        {
            get => _groups;
            set
            {
                if (Equals(_groups, value))
                {
                    return;
                }

                _groups = value;
                // Re-announces the same commands as MyRequests does, plus the expand/collapse
                // command.
                OnPropertyChanged(nameof(GroupExpandCollapseCommand));
                OnPropertyChanged(nameof(SelectOpenStatusFilterCommand));
                OnPropertyChanged(nameof(SelectClosedStatusFilterCommand));
                OnPropertyChanged(nameof(Groups));
            }
        }

        public ObservableCollection<HistoryGroupType> AllGroups
        {
            get => _allGroups;
            set
            {
                if (Equals(_allGroups, value))
                {
                    return;
                }

                _allGroups = value;
                OnPropertyChanged(nameof(GroupExpandCollapseCommand));
                OnPropertyChanged(nameof(SelectOpenStatusFilterCommand));
                OnPropertyChanged(nameof(SelectClosedStatusFilterCommand));
                OnPropertyChanged(nameof(AllGroups));
            }
        }

        public int TotalCount
        {
            get => _totalCount;
            set
            {
                if (_totalCount == value)
                {
                    return;
                }

                _totalCount = value;
                OnPropertyChanged(nameof(TotalCount));
            }
        }

        public Boolean ApplyOpenFilter
        {
            get => _applyOpenFilter;
            set
            {
                if (_applyOpenFilter == value)
                {
                    return;
                }

                _applyOpenFilter = value;
                OnPropertyChanged(nameof(ApplyOpenFilter));
            }
        }

        public Boolean ApplyClosedFilter
        {
            get => _applyClosedFilter;
            set
            {
                if (_applyClosedFilter == value)
                {
                    return;
                }

                _applyClosedFilter = value;
                OnPropertyChanged(nameof(ApplyClosedFilter));
            }
        }

        #endregion

        #region Command Bindings
        public ICommand FetchExisitingServicesCommand => new Command(async () => await OnFetchExisitingServices());
        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotificationsTapped());
        /// <summary>
        /// A typed command that passes the tapped HistoryGroupType to OnExpandCollapseGroup.
        /// </summary>
        public ICommand GroupExpandCollapseCommand => new Command<HistoryGroupType>((HistoryGroupType elem) => OnExpandCollapseGroup(elem));
        public ICommand SelectOpenStatusFilterCommand => new Command(() => OnSelectOpenStatusFilter());
        public ICommand SelectClosedStatusFilterCommand => new Command(() => OnSelectClosedStatusFilter());
        /// <summary>
        /// Takes no parameter; it acts on SelectedRequest, which must be set before execution.
        /// </summary>
        public ICommand ViewServiceRequestDetailsCommand => new Command(async () => await OnViewServiceRequestDetails());

        #endregion

        #region Event Methods
        public ServiceRequestHistoryViewModel(IServiceRequestService serviceRequestService)
        {
            _serviceRequestService = serviceRequestService;
            // Starts true; CreateGroupedList later sets it from the filtered count.
            ListIsNotEmpty = true;
            // An empty collection until the fetch finishes, so the filter methods have a list to
            // query before then.
            MyRequests = new ObservableCollection<ServiceRequestHistory>();
            // Runs synchronously up to the service call's first await, so the service field must
            // already be set.
            FetchExisitingServicesCommand.Execute(null);
        }

        private async Task OnViewServiceRequestDetails()
        {
            // A null selection means nothing to open; this method itself sets it to null at the
            // end.
            if (SelectedRequest == null)
                return;

            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to view service request details!".ToUpper(), "OK");
            }
            else
            {
                await NavigationService.NavigateToAsync<ServiceRequestHistoryDetailsViewModel>(SelectedRequest);
            }
            // Cleared on both paths. The setter ignores an unchanged value, so clearing lets the
            // same request be chosen again and still raise a change.
            SelectedRequest = null;
        }

        private async Task OnOpenNotificationsTapped()
        {
            try
            {
                // Unlike the details navigation, this path makes no connectivity check.
                await NavigationService.NavigateToAsync<NotificationsViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n" +
                          "=====================================================\n\n");
            }
        }

        private async Task OnFetchExisitingServices()
        {
            // The loading indicator is hidden after the try/catch, so it clears whether the fetch
            // and grouping succeed or throw.
            DialogService.ShowLoading("");
            try
            {
                MyRequests = await _serviceRequestService.GetServiceRequestHistories();
                // A null result from the service makes Where throw, and so does a request with a
                // null Status. The catch then logs it and Groups keeps its previous content.
                // Statuses are lowercased because CheckIfStatus compares lowercase literals.
                CreateGroupedList(new ObservableCollection<ServiceRequestHistory>(MyRequests.Where(x => CheckIfStatus(x.Status.ToLower(), "open")).ToList()));
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n" +
                          "=====================================================\n\n");
            }
            DialogService.HideLoading();
        }

        /****** Methods ******/
        private void CreateGroupedList(ObservableCollection<ServiceRequestHistory> res)
        {
            // Both collections are replaced, not cleared, so earlier expanded state is lost and
            // every group starts collapsed.
            Groups = new ObservableCollection<HistoryGroupType>();
            AllGroups = new ObservableCollection<HistoryGroupType>();

            List<String> distinctTitles = new List<string>();

            // Counts the filtered input, so under the closed filter it is the number of recent
            // closed requests.
            TotalCount = res.Count;

            foreach (var request in res)
            {
                // Collects request types in first-seen order, which fixes the group order.
                // Example: types A, B, A give the titles A then B.
                if (!distinctTitles.Contains(request.RequestType))
                {
                    distinctTitles.Add(request.RequestType);
                }
            }

            foreach (var item in distinctTitles)
            {
                var fullGroup = new HistoryGroupType(item);
                // The == comparison is case-sensitive, so types that differ only in letter case
                // form separate groups.
                foreach (var req in res.Where(x => x.RequestType == item))
                {
                    fullGroup.Add(req);
                }
                fullGroup.ProductCount = fullGroup.Count;
                AllGroups.Add(fullGroup);

                // The shown copy carries the count but no items, so each group appears collapsed
                // with its full size. For A with two requests, its TitleWithProductCount is "A
                // (2)" while Groups[0] holds nothing.
                var mirror = new HistoryGroupType(item);
                mirror.ProductCount = fullGroup.Count;
                Groups.Add(mirror);
            }
            // An empty filter result sets this false even when MyRequests still holds requests of
            // the other status.
            ListIsNotEmpty = res.Count > 0;
        }

        private void OnExpandCollapseGroup(HistoryGroupType selectedGroup)
        {
            // IndexOf matches by reference, because HistoryGroupType does not override Equals.
            // Only a group object currently in Groups is found; an instance from before the last
            // rebuild gives -1 and is ignored.
            var pos = Groups.IndexOf(selectedGroup);
            if (pos < 0)
                return;

            // Relies on Groups and AllGroups sharing order and length, which both rebuilds keep.
            // The toggle is stored in AllGroups because Groups is discarded below.
            AllGroups[pos].Expanded = !AllGroups[pos].Expanded;

            // All shown groups are rebuilt from AllGroups, so any group already expanded stays
            // expanded. Tapping collapsed B at index 1 yields a new Groups where B, and any group
            // already open, holds its items.
            Groups = new ObservableCollection<HistoryGroupType>();
            foreach (var group in AllGroups)
            {
                var shownGroup = new HistoryGroupType(group.Title, group.Expanded);
                // The count comes from the full group, so a collapsed header still shows how many
                // requests it hides.
                shownGroup.ProductCount = group.Count;

                if (group.Expanded)
                {
                    foreach (ServiceRequestHistory elem in group)
                    {
                        shownGroup.Add(elem);
                    }
                }
                Groups.Add(shownGroup);
            }
        }

        private void OnSelectClosedStatusFilter()
        {
            // The two flags are always set opposite here and in OnSelectOpenStatusFilter.
            ApplyOpenFilter = false;
            ApplyClosedFilter = true;
            // Closed requests older than 30 days are left out, and so is a closed request with no
            // RaisedOn. For example, one raised 31 days ago is hidden.
            var closedGroup = MyRequests.Where(x => CheckIfStatus(x.Status.ToLower(), "closed") && ((DateTime.Now-x.RaisedOn)?.TotalDays <= 30)).ToList();

            CreateGroupedList(new ObservableCollection<ServiceRequestHistory>(closedGroup));
        }

        private void OnSelectOpenStatusFilter()
        {
            ApplyOpenFilter = true;
            ApplyClosedFilter = false;

            // Open means any status outside the four closing ones, so an unrecognised status lands
            // here. No age limit applies, unlike the closed filter.
            var openGroup = MyRequests.Where(x => CheckIfStatus(x.Status.ToLower(), "open")).ToList();

            CreateGroupedList(new ObservableCollection<ServiceRequestHistory>(openGroup));
        }


        /// <summary>
        /// Expects an already lowercased status. Example: "work done" returns false for "open" and
        /// true for "closed", while "pending" returns true for open and false for closed. Any other
        /// comparator returns false.
        /// </summary>
        private Boolean CheckIfStatus(String status, String comparator)
        {
            switch (comparator)
            {
                case "open":
                    {
                        if (status == "closed" || status == "canceled" || status == "cancelled" || status == "work done")
                            return false;

                        return true;
                    }
                case "closed":
                    {
                        if (status == "closed" || status == "canceled" || status == "cancelled" || status == "work done")
                            return true;

                        return false;
                    }
                default:
                    return false;
            }
        }
        #endregion
    }

    /// <summary>
    /// A list of requests that also carries a group title, a count shown beside the title and an
    /// expanded flag. As an ObservableCollection, it raises its own property changes through the
    /// protected OnPropertyChanged overload.
    /// </summary>
    public class HistoryGroupType : ObservableCollection<ServiceRequestHistory>
    {
        string title;
        int productCount;
        bool expanded;

        public string Title
        {
            get => this.title;
            set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;

                title = value;
                // TitleWithProductCount is derived from Title, so its change is announced too;
                // ProductCount does the same.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TitleWithProductCount)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
            }
        }

        public int ProductCount
        {
            get => this.productCount;
            set
            {
                if (productCount == value)
                    return;

                productCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TitleWithProductCount)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProductCount)));
            }
        }

        /// <summary>
        /// Example: Title "Repair" with ProductCount 3 gives "Repair (3)". ProductCount can differ
        /// from Count, since shown copies may hold no items.
        /// </summary>
        public string TitleWithProductCount => $"{Title} ({ProductCount})";

        public bool Expanded
        {
            get => this.expanded;
            set
            {
                if (expanded == value)
                    return;

                expanded = value;
                // StateIcon depends on Expanded, so its change is announced as well.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(StateIcon)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Expanded)));
            }
        }

        public string StateIcon
        {
            // Returns one of two fixed glyph strings, chosen by Expanded.
            get { return Expanded ? "\uF0D7" : "\uF0DA"; }
        }

        public HistoryGroupType(string title, bool expanded = false)
        {
            Title = title;
            // False equals the field's initial value, so constructing a collapsed group raises no
            // Expanded notification.
            Expanded = expanded;
        }
    }
}
