using System;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Common.Serialization;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// Represents a grouped column/property
    /// </summary>
    [CmDataContract]
    public class GroupedColumnInfo : ColumnInfo, ICmSerializable
    {
        private Color m_GroupColor = Color.Empty;
        /// <summary>
        /// Member columns receive the width, visibility, font and alignment set on the group. Width
        /// and Types are computed from them.
        /// </summary>
        private Collection<IColumnVisibilityManagement> m_ColumnInfoCollection = new Collection<IColumnVisibilityManagement>(); 

        /// <summary>
        /// Initializes a new <see cref="GroupedColumnInfo" /> with the specified <paramref name="headerText" />,
        /// cell font and horizontal alignment
        /// </summary>
        /// <param name="headerText">The header text</param>
        /// <param name="name">Name of the column info in sirius context</param>
        /// <param name="description">Description for the property</param>
        /// <param name="visible">if set to <c>true</c> [visible].</param>
        /// <param name="cellFont">Font for cell</param>
        /// <param name="hAlignment">Horizontal alignment</param>
        public GroupedColumnInfo(string headerText, string name, string description, bool visible,
            GridFontInfo cellFont, GridHorizontalAlignment hAlignment)
            : base( headerText, name, description, visible, 0, false, String.Empty, cellFont, hAlignment, false )
        {
        }

        /// <summary>
        /// Initializes a new <see cref="GroupedColumnInfo" /> with the specified <paramref name="headerText" />
        /// </summary>
        /// <param name="headerText">The header text</param>
        /// <param name="name">Name of the column info in sirius context</param>
        /// <param name="description">Description for the property</param>
        /// <param name="visible">if set to <c>true</c> [visible].</param>
        public GroupedColumnInfo(string headerText, string name, string description, bool visible)
            : base(headerText, name, description, visible, 0, false, String.Empty, null, 0, false)
        {
        }

        /// <summary>
        /// This is a deep copy: each member is cloned, so the copy's members can change without
        /// affecting the original. Every member must implement ICloneable, or the cast yields null
        /// and Clone() throws.
        /// </summary>
        private GroupedColumnInfo( GroupedColumnInfo groupedColInfo )
            : base( groupedColInfo )
        {
            foreach( IColumnVisibilityManagement columnInfo in groupedColInfo.ColumnVisibilityManagement )
            {
                ColumnVisibilityManagement.Add( (columnInfo as ICloneable).Clone() as IColumnVisibilityManagement );
            }
        }

        private GroupedColumnInfo()
            : base()
        {
        }


        /// <summary>
        /// Property collection
        /// </summary>
        public Collection<IColumnVisibilityManagement> ColumnVisibilityManagement
        {
            get { return m_ColumnInfoCollection; }
        }

        /// <summary>
        /// Represents colors associated with a grouped property
        /// </summary>
        public Color GroupColor
        {
            get { return m_GroupColor; }
        }

        /// <summary>
        /// Return color and Visible Information for a particular column
        /// </summary>
        /// <param name="columnName">Column's unique name</param>
        /// <returns>Visibility management item</returns>
        public IColumnVisibilityManagement GetColumnInfo( string columnName )
        {
            // Returns the first member whose OriginalName matches exactly, or null when none does.
            return ColumnVisibilityManagement.FirstOrDefault(c => c.OriginalName == columnName );
        }

        /// <summary>
        /// Width of the grouped columns
        /// </summary>
        public override int Width
        {
            get
            {
                // The group's width is the sum of its member widths, and 0 when there are no
                // members.
                int w = 0;
                foreach (IColumnVisibilityManagement c in ColumnVisibilityManagement)
                {
                    w = w + c.Width;
                }
                return w;
            }
            set
            {
                // With no members the assigned width is dropped, and the getter keeps returning 0.
                if (ColumnVisibilityManagement.Count > 0)
                {
                    // The division is integer division, so the remainder is lost. For example,
                    // setting 10 on 3 members gives each 3, and Width then reads 9.
                    int wgroupcol = ( int )Math.Round( ( double )( value / ColumnVisibilityManagement.Count ) );
                    foreach( IColumnVisibilityManagement c in ColumnVisibilityManagement )
                    {
                        c.Width = wgroupcol;
                    }
                }
                
            }
        }

        /// <summary>
        /// Visibility of the grouped columns
        /// </summary>
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }
            set 
            { 
                // The group stores the flag itself and also pushes it to every member, so the
                // group and its members agree after a set.
                base.Visible = value;
                foreach (IColumnVisibilityManagement c in ColumnVisibilityManagement)
                {
                    c.Visible = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets apperance of the cell (not the header cell) in the result table. The format string property of the
        /// font is not serialized, so be sure to check this property if a new <see pref="ColumnInfo"/> is desired.
        /// </summary>
        /// <value></value>
        public override GridFontInfo CellFont
        {
            get
            {
                return base.CellFont;
            }
            set
            {
                // The same GridFontInfo instance is handed to the group and to every member.
                base.CellFont = value;
                foreach (IColumnVisibilityManagement c in ColumnVisibilityManagement)
                {
                    c.CellFont = value;
                }
            }
        }

        public override Font CellGdipFont
        {
            get
            {
                return base.CellGdipFont;
            }
            set
            {
                base.CellGdipFont = value;
                foreach (IColumnVisibilityManagement c in ColumnVisibilityManagement)
                {
                    c.CellGdipFont = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the alignment of the cell (not header cell) in the result table.
        /// </summary>
        /// <value></value>
        public override GridHorizontalAlignment HorizontalAlignment
        {
            get
            {
                return base.HorizontalAlignment;
            }
            set
            {
                base.HorizontalAlignment = value;
                foreach (IColumnVisibilityManagement c in ColumnVisibilityManagement)
                {
                    c.HorizontalAlignment = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the types that this column represents.
        /// </summary>
        public override ICollection<TypeInformation> Types
        {
            get
            {
                // A new collection is built on every get from the members' types, keeping
                // duplicates and skipping members whose Types is null. Adding to it changes
                // nothing.
                ICollection<TypeInformation> types = new Collection<TypeInformation>();
                foreach ( IColumnVisibilityManagement c in ColumnVisibilityManagement )
                {
                    if( null != c.Types )
                    {
                        foreach( TypeInformation ti in c.Types )
                        {
                            types.Add( ti );
                        }
                    }
                }
                return types;
            }
            set
            {
                base.Types = value;
            }
        }
        #region serialization / deserialization

        /// <summary>
        /// Sets the state of this object from a serialization source.
        /// </summary>
        /// <param name="source">the source that contains the serialized data of this object</param>
        public override void ReadFrom( ICmSerializationSource source )
        {
            base.ReadFrom( source );
            // Reading replaces any existing members rather than appending to them.
            m_ColumnInfoCollection = new Collection<IColumnVisibilityManagement>();
            IEnumerable<ICmSerializationSource> colInfoCol = source.SubSources;
            foreach( ICmSerializationSource sublist in colInfoCol )
            {
                // Only sub-sources named after ColumnInfo are taken as members, which matches the
                // sub-target names used in WriteTo. Any other sub-source is ignored.
                if( sublist.Name.Equals( typeof( ColumnInfo ).Name ) )
                {
                    ColumnInfo item = sublist.ReadKnownObject<ColumnInfo>( string.Empty, true );
                    // Members take the group's visibility, which base.ReadFrom has just restored,
                    // overriding whatever visibility was saved with each member.
                    item.Visible = Visible;
                    m_ColumnInfoCollection.Add( ( IColumnVisibilityManagement )item );
                }
            }
        }

        /// <summary>
        /// Writes this object to a serialization target
        /// </summary>
        /// <param name="target">The object is serialized to this target</param>
        public override void WriteTo( ICmSerializationTarget target )
        {
            base.WriteTo( target );
            foreach( IColumnVisibilityManagement item in ColumnVisibilityManagement )
            {
                // Each member gets its own sub-target named after ColumnInfo, and ReadFrom looks
                // for exactly this name.
                ICmSerializationTarget sublist = target.AddSubTarget(typeof(ColumnInfo).Name);
                sublist.WriteObject( string.Empty, item );
            }
        }

        #endregion serialization / deserialization

        /// <summary>
        /// Overridden method to clone this instance.
        /// </summary>
        /// <returns>new instance of this object</returns>
        public override object Clone()
        {
            return new GroupedColumnInfo( this );
        }
    }
}
