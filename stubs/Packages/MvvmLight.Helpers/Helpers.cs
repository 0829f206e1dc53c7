// Stand-in of MvvmLight's Android helpers (GalaSoft.MvvmLight.Helpers): a recycler adapter over an
// observable list, a view holder that caches views and bindings, and one-way bindings.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using Android.Support.V7.Widget;
using Android.Views;

namespace GalaSoft.MvvmLight.Helpers
{
    public class CachingViewHolder : RecyclerView.ViewHolder
    {
        readonly Dictionary<int, View> views = new Dictionary<int, View>();
        readonly Dictionary<object, Binding> bindings = new Dictionary<object, Binding>();

        public CachingViewHolder(View itemView) : base(itemView) { }

        public T FindCachedViewById<T>(int id) where T : View =>
            (T)(views.TryGetValue(id, out var view) ? view : views[id] = ItemView.FindViewById<T>(id));

        public void SaveBinding(object key, Binding binding) => bindings[key] = binding;

        public Binding DeleteBinding(object key)
        {
            if (!bindings.Remove(key, out var binding))
                return null;
            binding.Detach();
            return binding;
        }
    }

    public class ObservableRecyclerAdapter<TItem, THolder> : RecyclerView.Adapter where THolder : RecyclerView.ViewHolder
    {
        IList<TItem> dataSource;
        int selectedPosition = -1;
        View selectedView;

        public Action<THolder, TItem, int> BindViewHolderDelegate { get; set; }
        public int CellLayoutId { get; set; }

        /// <summary>
        /// Called on a tap with the position and view tapped before, then those of this tap.
        /// </summary>
        public Action<int, View, int, View> ClickCallback { get; set; }

        public IList<TItem> DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= Changed;
                dataSource = value;
                if (dataSource is INotifyCollectionChanged observable)
                    observable.CollectionChanged += Changed;
                NotifyDataSetChanged();
            }
        }

        void Changed(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        public override int ItemCount => dataSource?.Count ?? 0;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(parent.Context).Inflate(CellLayoutId, parent, false);
            var holder = (THolder)Activator.CreateInstance(typeof(THolder), view);
            view.Click += (s, e) =>
            {
                var (oldPosition, oldView) = (selectedPosition, selectedView);
                (selectedPosition, selectedView) = (holder.AdapterPosition, view);
                ClickCallback?.Invoke(oldPosition, oldView, selectedPosition, view);
            };
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position) =>
            BindViewHolderDelegate?.Invoke((THolder)holder, dataSource[position], position);
    }

    /// <summary>
    /// A one-way binding: the target property takes the source property's value now and on each
    /// change, until detached.
    /// </summary>
    public class Binding
    {
        readonly INotifyPropertyChanged source;
        readonly PropertyChangedEventHandler handler;

        internal Binding(INotifyPropertyChanged source, string propertyName, Action update)
        {
            this.source = source;
            handler = (s, e) =>
            {
                if (e.PropertyName == propertyName)
                    update();
            };
            update();
            source.PropertyChanged += handler;
        }

        public void Detach() => source.PropertyChanged -= handler;
    }

    public static class BindingExtensions
    {
        public static Binding CreateBinding<TSource, TTarget>(this object target, object source, Expression<Func<TSource>> sourcePropertyExpression, Expression<Func<TTarget>> targetPropertyExpression)
        {
            var getter = sourcePropertyExpression.Compile();
            var targetMember = (MemberExpression)targetPropertyExpression.Body;
            var property = (PropertyInfo)targetMember.Member;
            return new Binding((INotifyPropertyChanged)source, ((MemberExpression)sourcePropertyExpression.Body).Member.Name,
                () => property.SetValue(target, getter()));
        }
    }
}
