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
			// A stored index that lies past the end of the list is turned into null by the bounds
			// check.
			if (index < 0 || index >= Count)
				return null;

			return this.Items[index];
		}

		/// <summary>
		/// This overload AddRange suspends the OnListChanged events and raises a single
		/// ListChangedType.Reset when complete. The result will be more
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
				// A single Reset tells bound views to reread the whole list.
				OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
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
			// Inserting before existing items shifts their indexes, so the map is rebuilt then.
			if (index < Count - 1)
				RebuildItemMap();
			else
				m_ItemMap[item.Url] = index;
		}

		protected override void RemoveItem(int index)
		{
			base.RemoveItem(index);
			RebuildItemMap();
		}

		private void RebuildItemMap()
		{
			m_ItemMap.Clear();
			for (int i = 0; i < Count; i++)
				m_ItemMap[this.Items[i].Url] = i;
		}

		protected override void SetItem(int index, InjectionQueryResultItem item)
		{
			base.SetItem(index, item);
			m_ItemMap[item.Url] = index;
		}
	}
}
