// Stand-in of OpenExtensions.Core's OCollection: an ObservableCollection whose range changes raise
// one notification.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace OpenExtensions.Core.Collections
{
    public class OCollection<T> : ObservableCollection<T>
    {
        public void ReplaceRange(IEnumerable<T> items)
        {
            var list = items.ToList();
            Items.Clear();
            list.ForEach(Items.Add);
            RaiseReset();
        }

        public void Sort<TKey>(Func<T, TKey> key) => ReplaceRange(Items.OrderBy(key));

        void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
