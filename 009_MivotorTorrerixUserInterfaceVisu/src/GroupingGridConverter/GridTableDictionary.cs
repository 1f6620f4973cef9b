/*
 * Maps table descriptor names to GridTables, and keeps a second table that maps each name to the
 * int level passed to Add.
 */
using System.Collections;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.Printing.GroupingGridConverter
{
	internal class GridTableDictionary : Hashtable
	{
		public GridTableDictionary()
		{
			this.levels = new Hashtable();
		}

		/// <summary>
		/// The key must be a GridTable. A name that is already present makes Hashtable.Add throw.
		/// </summary>
		public void Add( object key, object value )
		{
			GridTable table = key as GridTable;
			string tableName = table.TableDescriptor.Name;

			this.levels.Add( tableName, value );
			base.Add( tableName, table );
		}

		public int GetTableLevel( Syncfusion.Grouping.Table table )
		{
			return this.GetTableLevel( table.TableDescriptor.Name );
		}

		public int GetTableLevel( string tableName )
		{
			// The cast fails for a name that was never added.
			return (int)this.levels[tableName];
		}

		public GridTable GetGridTable( string tableName )
		{
			return (GridTable)base[tableName];
		}

		private Hashtable levels;
	}

}
