using System.ComponentModel;
using Mivotor.Common.Serialization;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{
	/// <summary>
	/// As in serialization we cannot continue using built from Syncfusion classes 
	/// this class was created for storing sort and group columns.
	/// </summary>
	[CmDataContract]
	public class InjectionQuerySortDescriptor
	{
		/// <summary>
		/// Sort or group column stored by its grid mapping name.
		/// </summary>
		[CmDataMember(MemberName = "Name")]
		public string Name { get; set; }

		/// <summary>
		/// Only Descending maps across; any other stored value reads back as Ascending.
		/// </summary>
		public ListSortDirection Direction
		{
			get
			{
				return (m_Direction.Value == InjectionQuerySortDirection.Descending) ?
					ListSortDirection.Descending : ListSortDirection.Ascending;
			}
			set
			{
				m_Direction.Value = (value == ListSortDirection.Descending) ?
					InjectionQuerySortDirection.Descending : InjectionQuerySortDirection.Ascending;
			}
		}

		/// <summary>
		/// The direction is serialized through an enum adapter under the name "Direction", so the
		/// public property itself is not written.
		/// </summary>
		[CmDataMember(MemberName = "Direction")]
		private EnumSerializationAdapter<InjectionQuerySortDirection> m_Direction = new EnumSerializationAdapter<InjectionQuerySortDirection>();

		public InjectionQuerySortDescriptor(string name, ListSortDirection direction)
		{
			Name = name;
			Direction = direction;
		}

		// Default constructor for serialization support
		// ReSharper disable UnusedMember.Local
		public InjectionQuerySortDescriptor()
		// ReSharper restore UnusedMember.Local
		{
		}
	}
}
