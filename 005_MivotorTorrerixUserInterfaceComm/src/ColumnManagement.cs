/*
 * Holds a grid's column layout (frozen columns, row heights, the statistics flag, the grouped
 * column names and an ordered list of column or column-group entries) and keeps it in step with a
 * Syncfusion GridGroupingControl in both directions. AddColumnInfo and UpdateGrid push the stored
 * layout into the grid. MoveColumn, MoveColumnOfGroup and UpdateFromGrid pull user changes back
 * into the model, and each notifies through OnColumnManagementChanged except MoveColumnOfGroup.
 * ReadFrom and WriteTo persist the layout, and ReadFrom merges saved settings into entries the
 * subclass has already added. UpdateGrid sets a flag while it rewrites the grid's grouping, and
 * UpdateFromGrid returns early while that flag is set.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Data;
using Mivotor.Common.Serialization;
using System.Collections.ObjectModel;
using Mivotor.Torrerix.Common.DataTypes;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using System.Reflection.Emit;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using Syncfusion.Grouping;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// The serializer attribute names the private static GetKnownTypes method, which supplies
    /// ColumnInfo and GroupedColumnInfo as the concrete entry types.
    /// </summary>
    [CmDataContract(KnownTypes="GetKnownTypes")]
    public abstract class ColumnManagement<T>: IColumnsManagementInfo, ICloneable, ICmSerializable, ICmExtensibleDataObject, ICmFormattedSerializable
    {
        protected ColumnManagement()
        {
            // The three integer settings keep their field default of zero, so only the statistics
            // flag needs an explicit start value.
            GlobalStatistics = true;
        }

        /// <summary>
        /// Grouped column names and extension data are not carried over, so the copy starts with an
        /// empty grouping list.
        /// </summary>
        protected ColumnManagement(ColumnManagement<T> colManagement)
        {
            FrozenColumns = colManagement.FrozenColumns;
            HeaderRowHeight = colManagement.HeaderRowHeight;
            TableRowHeight = colManagement.TableRowHeight;
            GlobalStatistics = colManagement.GlobalStatistics;

            foreach (IColumnVisibilityManagement col in colManagement.ColumnVisibilityManagement)
            {
                // Each entry is cloned through ICloneable, so the copy and the source do not share
                // entry objects.
                ColumnVisibilityManagement.Add(((ICloneable) col).Clone() as IColumnVisibilityManagement);
            }
        }

        /// <summary>
        /// Only the scalar settings and the entry list are taken from tableInfo, and grouped column
        /// names are left as they are.
        /// </summary>
        public void Update(ColumnManagement<T> tableInfo)
        {
            FrozenColumns       = tableInfo.FrozenColumns;
            TableRowHeight      = tableInfo.TableRowHeight;
            HeaderRowHeight     = tableInfo.HeaderRowHeight;
            GlobalStatistics    = tableInfo.GlobalStatistics;

            ColumnInfo colInfo, otherColInfo;
            // Before the list is replaced, type information is pushed from the incoming entries
            // into the current ones by name. A non-ColumnInfo entry, or a name that resolves to a
            // group on the other side, gives a null cast, and UpdateColumnInfo then does nothing.
            foreach (IColumnVisibilityManagement col in ColumnVisibilityManagement)
            {
                colInfo = col as ColumnInfo;
                otherColInfo = tableInfo.GetColumnInfo(col.OriginalName) as ColumnInfo;
                UpdateColumnInfo(colInfo, otherColInfo);
            }

            // The same entry instances as tableInfo's are added here without cloning, so both
            // objects share them afterwards.
            ColumnVisibilityManagement.Clear();
            foreach (IColumnVisibilityManagement col in tableInfo.ColumnVisibilityManagement)
            {
                ColumnVisibilityManagement.Add(col);
            }

            OnColumnManagementChanged();
        }

        /// <summary>
        /// Only runs when the other column carries the TypeChanged flag and both columns have type
        /// lists.
        /// </summary>
        protected virtual void UpdateColumnInfo(ColumnInfo columnInfo, ColumnInfo columnInfoOther)
        {
            if ((columnInfo != null) && (columnInfoOther != null) && ((columnInfoOther.ColumnChangeType & ColumnChangeType.TypeChanged) == ColumnChangeType.TypeChanged) && (columnInfo.Types != null) && (columnInfoOther.Types != null))
            {
                IEnumerator<TypeInformation> leftTypeEnumerator = columnInfo.Types.GetEnumerator();
                IEnumerator<TypeInformation> rightTypeEnumerator = columnInfoOther.Types.GetEnumerator();
                // The two type lists are paired by position and the walk stops at the end of the
                // shorter one. Only types implementing IUpdatableType take the other side's value,
                // and the rest are left unchanged.
                while(leftTypeEnumerator.MoveNext() && rightTypeEnumerator.MoveNext())
                {
                    IUpdatableType leftType = leftTypeEnumerator.Current.Type as IUpdatableType;
                    if (leftType != null)
                    {
                        leftType.Update(rightTypeEnumerator.Current.Type);
                    }
                }
            }
        }

        /// <summary>
        /// Subclasses implement this, and no method of this class calls it.
        /// </summary>
        protected abstract void UpdateColumnInfoType(GridGroupingControl gridCtrl, T procMethod, ColumnInfo colInfo);

        /// <summary>
        /// The descriptor is keyed by OriginalName but binds to data through GridBindingName, so a
        /// column can be renamed in its binding without losing its stored identity. An existing
        /// descriptor with that name is reused and overwritten, so calling this again refreshes a
        /// column rather than duplicating it.
        /// </summary>
        protected void AddColumnInfo(GridGroupingControl gridCtrl, ColumnInfo colInfo, bool show)
        {
            GridColumnDescriptor gridColDescriptor;
            if (gridCtrl.TableDescriptor.Columns.Contains(colInfo.OriginalName))
            {
                gridColDescriptor = gridCtrl.TableDescriptor.Columns[colInfo.OriginalName];
            }
            else
            {
                gridColDescriptor = new GridColumnDescriptor(colInfo.OriginalName);
            }

            gridColDescriptor.MappingName   = colInfo.GridBindingName;
            gridColDescriptor.HeaderText    = colInfo.HeaderText;
            gridColDescriptor.ReadOnly      = colInfo.ReadOnly;
            gridColDescriptor.Width         = colInfo.Width;
            try
            {
                gridColDescriptor.Appearance.AnyRecordFieldCell.CellType    = colInfo.CellType;
                gridColDescriptor.Appearance.AnyRecordFieldCell.ReadOnly    = colInfo.ReadOnly;
            }
            catch (NullReferenceException) //cell type is already defined as grid style when colInfo.cellType is null
            {
            }

            gridColDescriptor.AllowFilter   = true;

            // The font is synchronised both ways: a stored font is applied to the grid, otherwise
            // the grid's current font is copied back into the entry, so the entry always ends up
            // holding a font.
            if (colInfo.CellFont != null)
            {
                gridColDescriptor.Appearance.AnyRecordFieldCell.Font = colInfo.CellFont;
            }
            else
            {
                colInfo.CellFont = gridColDescriptor.Appearance.AnyRecordFieldCell.Font;
            }

            // General leaves the grid's own alignment in place, and any other value overrides it.
            if (colInfo.HorizontalAlignment != GridHorizontalAlignment.General)
            {
                gridColDescriptor.Appearance.AnyRecordFieldCell.HorizontalAlignment = colInfo.HorizontalAlignment;
            }

            // New descriptors are added only after all properties are set, and showing a column
            // also requires adding its name to VisibleColumns.
            if (!gridCtrl.TableDescriptor.Columns.Contains(colInfo.OriginalName))
            {
                gridCtrl.TableDescriptor.Columns.Add(gridColDescriptor);
            }
            if (show && gridCtrl.TableDescriptor.Columns.Contains(colInfo.OriginalName))
            {
                gridCtrl.TableDescriptor.VisibleColumns.Add(colInfo.OriginalName); 
            }
        }

        /// <summary>
        /// New entries are appended at the end of the top-level list, after any groups and columns
        /// already present.
        /// </summary>
        protected virtual void AddField(IField field, string cellType, string bindingSuffix)
        {
            ColumnVisibilityManagement.Add(new ColumnInfo(field, true, 100, cellType, bindingSuffix));
        }

        /// <summary>
        /// Matches the entry's OriginalName against the field's MappingName, with case-sensitive
        /// string equality. It checks top-level ColumnInfo entries and the direct children of
        /// groups, one level deep only.
        /// </summary>
        protected bool ContainsField(IField field)
        {
            foreach (IColumnVisibilityManagement colInfo in ColumnVisibilityManagement)
            {
                if ((colInfo as ColumnInfo) != null)
                {
                    if ((colInfo as ColumnInfo).OriginalName == field.MappingName)
                    {
                        return true;
                    }
                }
                if ((colInfo as GroupedColumnInfo) != null)
                {
                    foreach (ColumnInfo childColumn in (colInfo as GroupedColumnInfo).ColumnVisibilityManagement)
                    {
                        if (childColumn.OriginalName == field.MappingName)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the grid's grouping from m_GroupedColumnCollection, keeping the stored order. A
        /// stored name with no grid column whose MappingName equals it is skipped, and when none
        /// match, the grid's current grouping is left untouched.
        /// </summary>
        public virtual void UpdateGrid(GridGroupingControl gridCtrl, T data)
        {
            IList<SortColumnDescriptor> descriptors = new List<SortColumnDescriptor>();
            foreach (string columnName in m_GroupedColumnCollection)
            {
                foreach(GridColumnDescriptor colDescriptor in gridCtrl.TableDescriptor.Columns)
                {
                    if (colDescriptor.MappingName == columnName)
                    {
                        SortColumnDescriptor sortDescriptor = new SortColumnDescriptor(colDescriptor.MappingName);
                        descriptors.Add(sortDescriptor);
                        break;
                    }
                }
            }
            if (descriptors.Count > 0)
            {
                try
                {
                    // While this flag is true, UpdateFromGrid returns at once, so the grid's
                    // grouping changes made here are not read back into m_GroupedColumnCollection
                    // in the middle of the rebuild. The finally block clears the flag even if the
                    // grid throws.
                    m_InitializingGroupes = true;
                    gridCtrl.SuspendLayout();
                    gridCtrl.TableDescriptor.GroupedColumns.Clear();
                    gridCtrl.TableDescriptor.GroupedColumns.AddRange(descriptors.ToArray());
                    gridCtrl.ResumeLayout();
                }
                finally
                {
                    m_InitializingGroupes = false;
                }
            }

            // Correctly set the frozen column if the FrozenColumn is the Last column
            if (!string.IsNullOrEmpty(gridCtrl.TableDescriptor.FrozenColumn))
            {
                // A frozen column that is the last visible one is moved one column left. Example:
                // visible [A, B, C] with C frozen gives index 2 = Count - 1, so B becomes frozen.
                // If it is the only visible column, freezing is cleared. A frozen name not found
                // among visible columns gives -1, which only equals Count - 1 when no columns are
                // visible, and that also clears it.
                int index = gridCtrl.TableDescriptor.VisibleColumns.IndexOf(gridCtrl.TableDescriptor.FrozenColumn);
                if (index == gridCtrl.TableDescriptor.VisibleColumns.Count - 1)
                {
                    if (index > 0)
                    {
                        int newIndex = index - 1;
                        if (newIndex >= 0 && newIndex < gridCtrl.TableDescriptor.VisibleColumns.Count)
                        {
                            string newColName = gridCtrl.TableDescriptor.VisibleColumns[newIndex].Name;
                            gridCtrl.TableDescriptor.FrozenColumn = newColName;
                        }
                    }
                    else
                    {
                        gridCtrl.TableDescriptor.FrozenColumn = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// The base implementation does nothing. Update, MoveColumn and UpdateFromGrid call it
        /// after changing the model, so subclasses can react there.
        /// </summary>
        protected virtual void OnColumnManagementChanged()
        {
        }

        /// <summary>
        /// Only group entries are checked, so a top-level column name always returns false, and
        /// empty groups are skipped.
        /// </summary>
        public bool IsFirstColumnOfAGroup(string columnName)
        {
            foreach (IColumnVisibilityManagement colInfo in ColumnVisibilityManagement)
            {
                if ((colInfo is GroupedColumnInfo) &&
                    (colInfo as GroupedColumnInfo).ColumnVisibilityManagement.Count > 0 &&
                    (colInfo as GroupedColumnInfo).ColumnVisibilityManagement.First().OriginalName == columnName)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsLastColumnOfAGroup(string columnName)
        {
            foreach (IColumnVisibilityManagement colInfo in ColumnVisibilityManagement)
            {
                if ((colInfo is GroupedColumnInfo) &&
                    (colInfo as GroupedColumnInfo).ColumnVisibilityManagement.Count > 0 &&
                    (colInfo as GroupedColumnInfo).ColumnVisibilityManagement.Last().OriginalName == columnName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the top-level entry for a name, and for a column inside a group it returns the
        /// enclosing group, not the child. Names are compared case-sensitively, and no match gives
        /// null.
        /// </summary>
        public IColumnVisibilityManagement GetColumnInfo(string columnName)
        {
            foreach (IColumnVisibilityManagement colInfo in ColumnVisibilityManagement)
            {
                if (colInfo.OriginalName == columnName)
                {
                    return colInfo;
                }

                GroupedColumnInfo gColInfo = colInfo as GroupedColumnInfo;
                if (gColInfo != null)
                {
                    foreach (IColumnVisibilityManagement childColInfo in gColInfo.ColumnVisibilityManagement)
                    {
                        if (childColInfo.OriginalName == columnName)
                        {
                            return colInfo;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves a name the same way as GetColumnInfo: a child's name yields its group, so
        /// MoveColumn can move the whole group when one of its columns is dragged.
        /// </summary>
        private IColumnVisibilityManagement GetColumnOrGroup(string columnName)
        {
            foreach (IColumnVisibilityManagement colInfo in ColumnVisibilityManagement)
            {
                if (colInfo.OriginalName == columnName)
                {
                    return colInfo;
                }

                GroupedColumnInfo gColInfo = colInfo as GroupedColumnInfo;
                if (gColInfo != null)
                {
                    foreach (IColumnVisibilityManagement childColInfo in gColInfo.ColumnVisibilityManagement)
                    {
                        if (childColInfo.OriginalName == columnName)
                        {
                            return gColInfo;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// oldIndex and newIndex are positions among the grid's visible columns, while the model
        /// stores groups as single entries. Positions are therefore counted with
        /// GetNumberOfVisibleColumns: each non-group entry counts 1 and each group counts its
        /// visible children.
        /// </summary>
        public void MoveColumn(string columnName, int oldIndex, int newIndex, GridGroupingControl gridControl)
        {
            IColumnVisibilityManagement columnInfo = GetColumnOrGroup(columnName);

            GroupedColumnInfo columnGroup = columnInfo as GroupedColumnInfo;
            bool moveElement = true;
            // A target that lands inside the dragged group's own span is treated as a move within
            // the group. Example: a group starting at 1 with 2 visible children and newIndex 2
            // gives deltaPos 1, so the child moves to position 1 inside the group and the
            // top-level order is kept.
            if (columnGroup != null && columnGroup.ColumnVisibilityManagement.Count > 0)
            {
                int  startIndex = gridControl.TableDescriptor.VisibleColumns.IndexOf(columnGroup.ColumnVisibilityManagement[0].OriginalName);
                int deltaPos = newIndex - startIndex;
                if (deltaPos > 0 && deltaPos < GetNumberOfVisibleColumns(columnGroup))
                {
                    MoveColumnOfGroup(columnGroup, columnName, deltaPos, gridControl);
                    moveElement = false;
                }
                else if (oldIndex < newIndex)
                {
                    newIndex = newIndex - GetNumberOfVisibleColumns(columnGroup) + 1;
                }
            }
            if (moveElement && columnInfo != null)
            {
                Collection<IColumnVisibilityManagement> newOrder = new Collection<IColumnVisibilityManagement>();
                int pos = 0;
                bool added = true;
                // Example: [A, G(2 visible), B] with B moved to 1. A is at pos 0 and is kept, so
                // pos becomes 1. At G, pos 1 reaches 1, so B goes in first, then G, giving [A, B,
                // G].
                foreach (IColumnVisibilityManagement currentColumnInfo in ColumnVisibilityManagement)
                {
                    // The moved entry goes in before the first entry whose start position reaches
                    // newIndex; if no position reaches it, it is appended after the loop.
                    if (pos >= newIndex && added)
                    {
                        newOrder.Add(columnInfo);
                        pos += GetNumberOfVisibleColumns(columnInfo);
                        added = false;
                    }
                    if (currentColumnInfo != columnInfo)
                    {
                        newOrder.Add(currentColumnInfo);
                        int ncol = GetNumberOfVisibleColumns(currentColumnInfo);                        
                        pos += ncol;
                    }
                }
                if (added)
                {
                    newOrder.Add(columnInfo);
                }
                // The list object is replaced rather than edited, so a collection obtained earlier
                // from ColumnVisibilityManagement no longer reflects the model.
                m_ColumnVisibilityManagementCollection = newOrder;
            }
            // Runs even when nothing moved, including when the name was not found.
            OnColumnManagementChanged();
        }

        /// <summary>
        /// newIndex is a position within the group's children. Each child counts 1 here because
        /// GetNumberOfVisibleColumns returns 1 for anything that is not a group. Unlike MoveColumn,
        /// this method does not call OnColumnManagementChanged itself.
        /// </summary>
        public void MoveColumnOfGroup(GroupedColumnInfo columnGroup, string columnName, int newIndex, GridGroupingControl gridCtrl)
        {
            IColumnVisibilityManagement columnInfo = columnGroup.GetColumnInfo(columnName);
            if (columnInfo != null)
            {
                Collection<IColumnVisibilityManagement> newOrder = new Collection<IColumnVisibilityManagement>();
                int pos = 0;
                bool added = true;
                // Example: children [C1, C2], with C1 moved to 1. C1 is skipped at first and pos
                // stays 0. C2 is added, making pos 1, which reaches newIndex, so C1 follows,
                // giving [C2, C1].
                foreach (IColumnVisibilityManagement currentColumnInfo in columnGroup.ColumnVisibilityManagement)
                {
                    if (currentColumnInfo != columnInfo)
                    {
                        newOrder.Add(currentColumnInfo);                        
                        int ncol= GetNumberOfVisibleColumns(currentColumnInfo);
                        pos += ncol;
                    }
                    // No append follows this loop, so the moved column must be inserted inside it.
                    // The second condition inserts it on the first pass when it is the group's
                    // last child.
                    if (pos >= newIndex || columnGroup.ColumnVisibilityManagement.LastOrDefault() == columnInfo)
                    {
                        if (added)
                        {
                            newOrder.Add(columnInfo);
                            pos += GetNumberOfVisibleColumns(columnInfo);
                            added = false;
                        }
                    }
                }
                // The group's own collection is cleared and refilled in place, so the group object
                // and its collection reference stay the same.
                columnGroup.ColumnVisibilityManagement.Clear();
                foreach(IColumnVisibilityManagement columnVisibilityMngt in newOrder)
                {
                    columnGroup.ColumnVisibilityManagement.Add(columnVisibilityMngt);
                }
            }
        }
        
        /// <summary>
        /// Replaces the stored grouped column names with the grid's current GroupedColumns names,
        /// in the grid's order. It does nothing while UpdateGrid is rebuilding the grouping.
        /// </summary>
        public void UpdateFromGrid(GridGroupingControl gridCtrl)
        {
            if (m_InitializingGroupes)
            {
                return;
            }

            IEnumerable<string> colNameFromGridColNames = from colDesc in gridCtrl.TableDescriptor.GroupedColumns.Cast<SortColumnDescriptor>()
                                                          select colDesc.Name;
            m_GroupedColumnCollection = colNameFromGridColNames.ToList();
            OnColumnManagementChanged();
        }

        /// <summary>
        /// Gets the number of Columns of of a GroupedColumnInfo or 1 in the other cases
        /// Necessary to know the correct number of position in the grid
        /// </summary>
        /// <param name="colInfo"></param>
        /// <returns></returns>
        private int GetNumberOfVisibleColumns(IColumnVisibilityManagement colInfo)
        {
            // Example: a group with three children, one of them hidden, counts 2, and an empty
            // group counts 0. Visibility of a non-group entry is not checked, so a hidden single
            // column still counts 1.
            GroupedColumnInfo groupColInfo = colInfo as GroupedColumnInfo;
            if (groupColInfo != null)
            {
                int ncol = 0;
                foreach (IColumnVisibilityManagement col in groupColInfo.ColumnVisibilityManagement)
                {
                    if (col.Visible)
                    {
                        ncol++;
                    }
                }
                return ncol;
            }
            return 1;
        }

        /// <summary>
        /// Built once on first call and then reused. Being a static field of a generic class, it is
        /// held separately for each T.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(ColumnInfo));
                m_KnownTypeList.Add(typeof(GroupedColumnInfo));
            }
            return m_KnownTypeList;
        }

        /// <summary>
        /// Left to subclasses, which can build the copy through the protected copy constructor.
        /// </summary>
        public abstract object Clone();

        #region Serialization

        /// <summary>
        /// Merges saved data into entries the subclass has already added rather than replacing them
        /// outright, so the scalar settings are read first and the entries afterwards. A missing
        /// GroupedColumns value falls back to an empty list.
        /// </summary>
        public virtual void ReadFrom(ICmSerializationSource source)
        {
            FrozenColumns = source.ReadKnownObject<int>("FrozenColumns", false);
            HeaderRowHeight = source.ReadKnownObject<int>("HeaderRowHeight", false);
            TableRowHeight = source.ReadKnownObject<int>("TableRowHeight", false);
            GlobalStatistics = source.ReadKnownObject<bool>("GlobalStatistics", false);
            m_GroupedColumnCollection = source.TryReadKnownObject<List<string>>("GroupedColumns",new List<string>());

            Collection<IColumnVisibilityManagement> readColumnInfo = new Collection<IColumnVisibilityManagement>();
            IEnumerable<ICmSerializationSource> subSources = source.SubSources;
            // Only sub-sources named after the entry interface are read as entries, which matches
            // the names WriteTo gives them.
            foreach (ICmSerializationSource subSource in subSources)
            {
                if (subSource.Name.Equals(typeof(IColumnVisibilityManagement).Name))
                {
                    readColumnInfo.Add(subSource.ReadKnownObject<IColumnVisibilityManagement>(string.Empty, true));
                }
            }

            // Saved order wins. Example: current [A, B, C] and saved [C, X, A] give [C, X, A, B].
            // C and A are the current objects with the saved settings copied in, X is the object
            // read from storage, and B is appended because it was not saved. Names are matched
            // ignoring case.
            List<IColumnVisibilityManagement> newColInfoOrder = new List<IColumnVisibilityManagement>();
            foreach (IColumnVisibilityManagement colInfo in readColumnInfo)
            {
                IColumnVisibilityManagement matchingColInfo = ColumnVisibilityManagement.FirstOrDefault(info => string.Equals(info.OriginalName, colInfo.OriginalName, StringComparison.OrdinalIgnoreCase));
                if (matchingColInfo != null)
                {
                    // For an existing single column, only visibility, width, font and alignment
                    // are taken from storage. The font is rebuilt as a new GridFontInfo from the
                    // saved GDI+ font.
                    ColumnInfo readColInfo = matchingColInfo as ColumnInfo;
                    if (readColInfo != null)
                    {
                        readColInfo.Visible = colInfo.Visible;
                        readColInfo.Width = colInfo.Width;
                        if (colInfo.CellFont != null)
                        {
                            readColInfo.CellFont = new GridFontInfo(colInfo.CellFont.GdipFont);
                        }
                        readColInfo.HorizontalAlignment = colInfo.HorizontalAlignment;
                        newColInfoOrder.Add(readColInfo);
                    }
                    GroupedColumnInfo readGroupColInfo = matchingColInfo as GroupedColumnInfo;
                    GroupedColumnInfo rci = colInfo as GroupedColumnInfo;
                    // For a group, saved child widths are applied to children matched by name, and
                    // saved children the group lacks are appended to it. The existing group is not
                    // placed into the new order here, so the pass below adds it after the saved
                    // entries.
                    if ((readGroupColInfo != null) && (rci != null))
                    {
                        foreach (ColumnInfo readGroupChild in rci.ColumnVisibilityManagement.OfType<ColumnInfo>())
                        {
                            IColumnVisibilityManagement currGroupChild = readGroupColInfo.ColumnVisibilityManagement.FirstOrDefault(rciChild => string.Equals(rciChild.OriginalName, readGroupChild.OriginalName, StringComparison.OrdinalIgnoreCase));
                            if (currGroupChild != null)
                            {
                                currGroupChild.Width = readGroupChild.Width;
                            }
                            else
                            {
                                readGroupColInfo.ColumnVisibilityManagement.Add(readGroupChild);
                            }
                        }
                    }
                }
                else
                {
                    newColInfoOrder.Add(colInfo);
                }
            }

            // Current entries with no saved counterpart are kept, in their current order, after
            // everything taken from storage.
            foreach (IColumnVisibilityManagement colInfo in ColumnVisibilityManagement)
            {
                IColumnVisibilityManagement matchingColInfo = newColInfoOrder.FirstOrDefault(info => string.Equals(info.OriginalName, colInfo.OriginalName, StringComparison.OrdinalIgnoreCase));
                if (matchingColInfo == null)
                {
                    newColInfoOrder.Add(colInfo);
                }
            }
            // The existing collection is cleared and refilled in place rather than replaced.
            ColumnVisibilityManagement.Clear();
            foreach (IColumnVisibilityManagement colInfo in newColInfoOrder)
            {
                ColumnVisibilityManagement.Add(colInfo);
            }
        }

        /// <summary>
        /// Each entry gets its own sub-target named after the entry interface, which is the name
        /// ReadFrom filters on when reading entries back.
        /// </summary>
        public virtual void WriteTo(ICmSerializationTarget target)
        {
            target.WriteInteger("FrozenColumns", FrozenColumns);
            target.WriteInteger("HeaderRowHeight", HeaderRowHeight);
            target.WriteInteger("TableRowHeight", TableRowHeight);
            target.WriteObject("GroupedColumns", m_GroupedColumnCollection); 
            target.WriteBoolean("GlobalStatistics", GlobalStatistics);
            foreach (IColumnVisibilityManagement colInfo in ColumnVisibilityManagement)
            {
                ICmSerializationTarget childTarget = target.AddSubTarget(typeof (IColumnVisibilityManagement).Name);
                childTarget.WriteObject(string.Empty, colInfo);
            }
        }
        #endregion Serialization

        #region ICmExtensibleDataObject Members
        /// <summary>
        /// Stored and returned as given, and no other method of this class reads or changes it.
        /// </summary>
        public CmExtensionDataObject ExtensionData
        {
            get
            {
                return m_ExtensionData;
            }

            set
            {
                m_ExtensionData = value;
            }

        }
        #endregion

        #region Data Members

        /// <summary>
        /// All three settings start at zero, and neither the setters nor ReadFrom check their
        /// range.
        /// </summary>
        private int m_FrozenColumns = 0;
        private int m_HeaderRowHeight = 0;
        private int m_TableRowHeight = 0;

        /// <summary>
        /// Read-only property, but MoveColumn swaps the underlying collection object, so callers
        /// should re-read it rather than keep a reference.
        /// </summary>
        public Collection<IColumnVisibilityManagement> ColumnVisibilityManagement
        {
            get { return m_ColumnVisibilityManagementCollection; }
        }
        
        private Collection<IColumnVisibilityManagement> m_ColumnVisibilityManagementCollection = new Collection<IColumnVisibilityManagement>();

        /// <summary>
        /// The custom fields that are available outside the current custom fields collection. They need to be here for the release routine to work.
        /// </summary>
        protected ICustomFieldCollection m_GlobalCustomFieldCollection;
       
        /// <summary>
        /// Names of the grid's grouped columns, in grouping order. UpdateFromGrid fills it,
        /// UpdateGrid applies it to the grid, and WriteTo and ReadFrom persist it.
        /// </summary>
        List<string> m_GroupedColumnCollection = new List<string>();
        /// <summary>
        /// The number of frozen columns.
        /// </summary>
        public int FrozenColumns 
        {
            get { return m_FrozenColumns;     }
            set { m_FrozenColumns = value; }
        }
        /// <summary>
        /// The height of the table header.
        /// </summary>
        public int HeaderRowHeight 
        {
            get { return m_HeaderRowHeight; }
            set { m_HeaderRowHeight = value; }
        }
        /// <summary>
        /// The height of the table rows.
        /// </summary>
        public int TableRowHeight 
        {
            get { return m_TableRowHeight; }
            set { m_TableRowHeight = value; }
        }

        /// <summary>
        /// Indicate if Summary are displayed outside grouped (Always visible) or inside each group (only visible when a group is expanded).
        /// </summary>
        public bool GlobalStatistics { get; set; }
        #endregion

        /// <summary>
        /// Set only while UpdateGrid is rewriting the grid's grouped columns, so UpdateFromGrid can
        /// ignore that window.
        /// </summary>
        private bool m_InitializingGroupes = false;

        private CmExtensionDataObject m_ExtensionData;

        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// Writes one readable line per entry, using its header text as the property name and a
        /// visible or hidden resource string as the value. Entries with null or empty header text
        /// are left out.
        /// </summary>
        protected virtual void WriteTo(ICmFormattedSerializationTarget target)
        {
            foreach (IColumnVisibilityManagement col in ColumnVisibilityManagement)
            {
                if (!String.IsNullOrEmpty(col.HeaderText))
                {
                    target.WriteProperty(col.HeaderText, col.Visible ? Resources.ColumnVisible : Resources.ColumnHidden);
                }
            }
        }

        /// <summary>
        /// The explicit interface member forwards to the protected virtual method, so subclasses
        /// can override the formatted output.
        /// </summary>
        void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
        {
            WriteTo(target);
        }
    }
}
