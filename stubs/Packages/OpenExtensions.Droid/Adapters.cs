// Stand-in of OpenExtensions.Droid's adapters and extensions: pager pages from a page source,
// array and cursor adapters, and recycler adapters over a list.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;

namespace OpenExtensions.Droid.Adapters
{
    public interface IFragmentPagerAdapterEx
    {
        Fragment GetPage(int index);
        string GetPageTitle(int index);
    }

    public class FragmentPagerAdapterEx : FragmentPagerAdapter
    {
        readonly int count;
        readonly IFragmentPagerAdapterEx source;

        public FragmentPagerAdapterEx(FragmentManager fm, int count, IFragmentPagerAdapterEx source) : base(fm)
        {
            this.count = count;
            this.source = source;
        }

        public override int Count => count;
        public override Fragment GetItem(int position) => source.GetPage(position);
        public override string GetPageTitle(int position) => source.GetPageTitle(position);
    }
}

namespace OpenExtensions.Droid
{
    public static class Extensions
    {
        public static ArrayAdapter<string> ToArrayAdapter(this IEnumerable<string> items, Context context) =>
            new ArrayAdapter<string>(context, 0, items.ToList());

        /// <summary>
        /// An adapter that shows the cursor's column 1 in the text view of the layout.
        /// </summary>
        public static SimpleCursorAdapter CreateSimpleCursorAdapter(this Context context, int layout, int textViewId) =>
            new SimpleCursorAdapter(context, layout, null, new[] { "text" }, new[] { textViewId });

        /// <summary>
        /// Columns: 0 the row number, 1 the text, 2 the value.
        /// </summary>
        public static MatrixCursor ToMatrixCursor<T>(this IEnumerable<T> items, Func<T, string> text, Func<T, string> value)
        {
            var cursor = new MatrixCursor(new[] { "_id", "text", "value" });
            int id = 0;
            foreach (var item in items)
                cursor.AddRow(new object[] { id++, text(item), value(item) });
            return cursor;
        }

        public static ObservableRecyclerAdapter<T, CachingViewHolder> GetRecyclerAdapter<T>(this IList<T> items, Action<CachingViewHolder, T, int> bind, int cellLayoutId, Action<int, View, int, View> clickCallback = null) =>
            new ObservableRecyclerAdapter<T, CachingViewHolder>
            {
                DataSource = items,
                BindViewHolderDelegate = bind,
                CellLayoutId = cellLayoutId,
                ClickCallback = clickCallback
            };
    }
}
