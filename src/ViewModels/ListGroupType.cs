using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Jalvalia.Models;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// A category of registered products that is itself the collection of its items, with the
    /// header data the grouped list binds to, as HistoryGroupType is for service requests.
    /// </summary>
    public class ListGroupType : ObservableCollection<ExistingProducts>
    {
        int productCount;
        bool expanded;

        public string Title { get; }

        /// <summary>
        /// Kept apart from Count because a collapsed group holds no items but still shows its full
        /// count.
        /// </summary>
        public int ProductCount
        {
            get => productCount;
            set
            {
                productCount = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TitleWithProductCount)));
            }
        }

        public string TitleWithProductCount => $"{Title} ({ProductCount})";

        public bool Expanded
        {
            get => expanded;
            set
            {
                expanded = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(StateIcon)));
            }
        }

        public string StateIcon => Expanded ? "\uF0D7" : "\uF0DA";

        public ListGroupType(string title, IEnumerable<ExistingProducts> products, bool expanded = false) : base(products)
        {
            Title = title;
            Expanded = expanded;
            ProductCount = Count;
        }
    }
}
