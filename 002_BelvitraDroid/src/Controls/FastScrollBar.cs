/*
 * A LinearLayout that stores a RecyclerView adapter and a map from string to int for later use; it
 * draws nothing and adds no child views. Every constructor, including the one that takes a JNI
 * handle, ends by calling Init, which is empty.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Support.V7.Widget;

namespace Belvitra.Droid.Controls
{
	public class FastScrollBar : LinearLayout
	{
		RecyclerView.Adapter Adapter;
		Dictionary<string, int> SectionPairs;

		public FastScrollBar(Context context) : base(context)
		{
			Init();
		}

		public FastScrollBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		public FastScrollBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Init();
		}

		public FastScrollBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			Init();
		}

		public FastScrollBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			Init();
		}

		void Init()
		{
		}

		/// <summary>
		/// Setup and the Update overloads only store the references they are given. Each
		/// single-argument Update replaces just its own value, so Update(adapter) keeps the current
		/// section map.
		/// </summary>
		public void Setup(RecyclerView.Adapter adapter, Dictionary<string, int> sectionPairs)
		{
			Adapter = adapter;
			SectionPairs = sectionPairs;
		}
		public void Update(RecyclerView.Adapter adapter, Dictionary<string, int> sectionPairs)
		{
			Update(adapter);
			Update(sectionPairs);
		}
		public void Update(RecyclerView.Adapter adapter)
		{
			Adapter = adapter;
		}

		public void Update(Dictionary<string, int> sectionPairs)
		{
			SectionPairs = sectionPairs;
		}
	}
}
