using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Torrerix.Data;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
	/// <summary>
	/// Binding list of query results that also keeps a map from injection URI to list index, so a
	/// lookup by URI avoids a scan.
	/// </summary>
	public class InjectionQueryResultCollection : BindingList<InjectionQueryResultItem>
	{
		private readonly Dictionary<System.Uri, int> m_ItemMap = new Dictionary<System.Uri, int>();

		/// <summary>
		/// Returns the index last recorded for the URI, or -1 when it was never added. Throws on a
		/// null URI.
		/// </summary>
		public int FindIndex(System.Uri injectionUri)
		{
			if (injectionUri == null)
				throw new ArgumentNullException("injectionUri");

			int index;
			if (!m_ItemMap.TryGetValue(injectionUri, out index))
				return -1;

			return index;
		}

		public InjectionQueryResultItem FindItem(System.Uri injectionUri)
		{
			int index = FindIndex(injectionUri);
			// The map is only written by insert and set, so a stored index can lie past the end of
			// the list; the bounds check turns that into null.
			if (index < 0 || index >= Count)
				return null;

			return this.Items[index];
		}

		/// <summary>
		/// This overload AddRange suspends the OnListChanged events and raises a single
		/// ListChangedType.ItemAdded for the last item when complete. The result will be more
		/// efficient than multiple Add calls.
		/// </summary>
		/// <param name="resultItems"></param>
		public void AddRange(IEnumerable<InjectionQueryResultItem> resultItems)
		{
			try
			{
				// While this is false, each Add raises no ListChanged event; the finally block
				// turns events back on even if enumeration throws.
				RaiseListChangedEvents = false;
				foreach (InjectionQueryResultItem resultItem in resultItems)
					Add(resultItem);
			}
			finally
			{
				RaiseListChangedEvents = true;
				// A single ItemAdded carries the last index; with an empty input Count - 1 is -1.
				OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, this.Count - 1));
			}
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			m_ItemMap.Clear();
		}

		protected override void InsertItem(int index, InjectionQueryResultItem item)
		{
			base.InsertItem(index, item);
			// The map keeps the index at insert time only; inserting before existing items does
			// not shift their stored indexes.
			m_ItemMap[item.Url] = index;
		}

		protected override void SetItem(int index, InjectionQueryResultItem item)
		{
			base.SetItem(index, item);
			m_ItemMap[item.Url] = index;
		}
	}
}
