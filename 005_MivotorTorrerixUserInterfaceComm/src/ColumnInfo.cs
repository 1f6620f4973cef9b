using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Common.Serialization;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix;
using Mivotor.Torrerix.UserInterface.IconManagement;
using System.Resources;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
	/// <summary>
	/// Represents the ColumnInfo class.
	/// </summary>
	[CmDataContractAttribute]
	public class ColumnInfo : IColumnVisibilityManagement, ICmSerializable, ICloneable, ICmExtensibleDataObject
	{
		#region Fields
		/// <summary>
		/// Not serialized; only members marked with CmDataMemberAttribute and the values written in
		/// WriteTo are saved.
		/// </summary>
		string m_CellType;

		// Name of the field in the underlying data collection.
		string m_GridBindingName;

		// If this is defined as true the column is
		// only used internally - not shown in every control
		bool m_Ignored;

		[CmDataMemberAttribute( MemberName = "HeaderText" )]
		string m_HeaderText;

		[CmDataMemberAttribute( MemberName = "OriginalName" )]
		string m_OriginalName;

		[CmDataMemberAttribute( MemberName = "Description" )]
		string m_Description;

		[CmDataMemberAttribute( MemberName = "Visible" )]
		bool m_Visible;

		[CmDataMemberAttribute( MemberName = "IsCustom" )]
		bool m_IsCustom;

		[CmDataMemberAttribute( MemberName = "Width" )]
		int m_Width;

		/// <summary>
		/// ReadOnly, font, alignment and types are not marked as data members; font and alignment
		/// are saved through WriteTo, while ReadOnly and types are not saved at all.
		/// </summary>
		bool m_ReadOnly;
		GridFontInfo m_CellFont;
		GridHorizontalAlignment m_HorizontalAlignment;
		ICollection<TypeInformation> m_TypeList;

		// The change state of the column
		ColumnChangeState m_Change;

		// The change type of the column
		ColumnChangeType m_ColumnChangeType;
		private CmExtensionDataObject m_ExtensionData;

		private IField m_Field;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnInfo"/> class.
		/// </summary>
		/// <param name="field">The field.</param>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		/// <param name="width">The width.</param>
		/// <param name="cellType">Type of the cell.</param>
		/// <param name="cellFont">The cell font.</param>
		/// <param name="hAlignment">The h alignment.</param>
		/// <param name="bindingSuffix">The binding suffix.</param>
		public ColumnInfo( IField field, bool visible, int width,
		                   string cellType, GridFontInfo cellFont, GridHorizontalAlignment hAlignment, String bindingSuffix )
			: this( field, visible, width, cellType, cellFont, hAlignment, false, bindingSuffix )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnInfo"/> class.
		/// </summary>
		/// <param name="field">The field.</param>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		/// <param name="width">The width.</param>
		/// <param name="cellType">Type of the cell.</param>
		/// <param name="cellFont">The cell font.</param>
		/// <param name="hAlignment">The h alignment.</param>
		/// <param name="readOnly">if set to <c>true</c> [read only].</param>
		/// <param name="bindingSuffix">The binding suffix.</param>
		public ColumnInfo( IField field, bool visible, int width,
		                   string cellType, GridFontInfo cellFont, GridHorizontalAlignment hAlignment, bool readOnly,
			String bindingSuffix
		)
			: this( field
			  , field.ShortName, visible, width, cellType, cellFont, hAlignment, readOnly, bindingSuffix
			  )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnInfo"/> class.
		/// </summary>
		/// <param name="field">The field.</param>
		/// <param name="headerText">The header text.</param>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		/// <param name="width">The width.</param>
		/// <param name="cellType">Type of the cell.</param>
		/// <param name="cellFont">The cell font.</param>
		/// <param name="hAlignment">The h alignment.</param>
		/// <param name="readOnly">if set to <c>true</c> [read only].</param>
		/// <param name="bindingSuffix">The binding suffix.</param>
		public ColumnInfo( IField field, string headerText, bool visible, int width,
		                   string cellType, GridFontInfo cellFont, GridHorizontalAlignment hAlignment, bool readOnly, String bindingSuffix )
			: this( headerText, field.MappingName, field.LongName, visible, width, field is CustomField, cellType,
			        cellFont, hAlignment, readOnly )
		{
			// The chained constructor set the binding name from the field's mapping name already;
			// it is set again here so the suffix is appended to it. For example, mapping name
			// "Amount" with suffix "_2" binds to "Amount_2"; a null or empty suffix leaves
			// "Amount".
			m_GridBindingName = field.MappingName;
			if ( !string.IsNullOrEmpty( bindingSuffix ) )
			{
				m_GridBindingName += bindingSuffix;
			}


			// The field's type definitions are copied into a new collection so that later changes
			// to this column's Types list leave the field's definitions untouched.
			Collection<TypeInformation> collection = new Collection<TypeInformation>();
			foreach ( var dataTypePair in field.TypeDefinitionCollection )
			{
				collection.Add( new TypeInformation( dataTypePair.Key, dataTypePair.Value ) );
			}

			m_TypeList = collection;
			// Stored last, after the types are built; the chained constructor does not set the
			// field.
			m_Field = field;
		}

		/// <summary>
		/// Creates new instance of the ColumnInfo class
		/// </summary>
		/// <param name="field">associated Chromeleon field</param>
		/// <param name="visible">indicates if the column is shown by default</param>
		/// <param name="width">default column width</param>
		/// <param name="cellType">renderer type of this column</param>
		/// <param name="bindingSuffix">The binding suffix.</param>
		public ColumnInfo( IField field, bool visible, int width, string cellType, String bindingSuffix )
			: this( field, visible, width, cellType, null, 0, bindingSuffix )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnInfo"/> class.
		/// </summary>
		/// <param name="field">The field.</param>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		/// <param name="width">The width.</param>
		/// <param name="cellType">Type of the cell.</param>
		/// <param name="readOnly">if set to <c>true</c> [read only].</param>
		/// <param name="bindingSuffix">The binding suffix.</param>
		public ColumnInfo( IField field, bool visible, int width, string cellType, bool readOnly, String bindingSuffix )
			: this( field, visible, width, cellType, null, 0, readOnly, bindingSuffix )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnInfo"/> class.
		/// </summary>
		/// <param name="headerText">The header text.</param>
		/// <param name="name">The name.</param>
		/// <param name="description">The description.</param>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		/// <param name="width">The width.</param>
		/// <param name="isCustom">if set to <c>true</c> [is custom].</param>
		/// <param name="cellType">Type of the cell.</param>
		/// <param name="cellFont">The cell font.</param>
		/// <param name="hAlignment">The h alignment.</param>
		/// <param name="readOnly">if set to <c>true</c> [read only].</param>
		public ColumnInfo( string headerText, string name, string description, bool visible, int width, bool isCustom,
		                   string cellType, GridFontInfo cellFont, GridHorizontalAlignment hAlignment, bool readOnly )
		{
			m_ReadOnly = readOnly;
			// Binding name and original name both start as the given name; only the binding name
			// may later gain a suffix or be reassigned, while OriginalName has no setter.
			m_GridBindingName = name;
			m_HeaderText = headerText;
			m_Visible = visible;
			m_Width = width;
			m_OriginalName = name;
			m_Description = description;
			m_IsCustom = isCustom;
			m_CellType = cellType;
			m_CellFont = cellFont;
			m_HorizontalAlignment = hAlignment;
			// Types starts empty, never null, for columns built without a field.
			m_TypeList = new Collection<TypeInformation>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnInfo"/> class.
		/// </summary>
		/// <param name="field">The field.</param>
		/// <param name="headerText">The header text.</param>
		/// <param name="name">The name.</param>
		/// <param name="description">The description.</param>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		/// <param name="width">The width.</param>
		/// <param name="isCustom">if set to <c>true</c> [is custom].</param>
		/// <param name="cellType">Type of the cell.</param>
		/// <param name="cellFont">The cell font.</param>
		/// <param name="hAlignment">The h alignment.</param>
		/// <param name="readOnly">if set to <c>true</c> [read only].</param>
		public ColumnInfo( IField field,  string headerText, string name, string description, bool visible, int width,
						   bool isCustom,
						   string cellType, GridFontInfo cellFont, GridHorizontalAlignment hAlignment, bool readOnly )
			: this( headerText, name, description, visible, width, isCustom,
					cellType, cellFont, hAlignment, readOnly)
		{
			m_Field = field;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ColumnInfo"/> class.
		/// </summary>
		protected ColumnInfo()
		{
			// Used when a column is created for deserialization; only ReadOnly is set, so the
			// strings, font and Types stay null until filled in.
			m_ReadOnly = false;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="colInfo">The object to copy from.</param>
		protected ColumnInfo( ColumnInfo colInfo )
		{
			m_ReadOnly = colInfo.ReadOnly;
			m_HeaderText = colInfo.HeaderText;
			m_Visible = colInfo.Visible;
			m_Width = colInfo.Width;
			m_OriginalName = colInfo.OriginalName;
			m_Description = colInfo.Description;
			m_IsCustom = colInfo.IsCustom;
			// Ignored is copied here even though it is not part of the serialized members.
			m_Ignored = colInfo.Ignored;

			// The field reference is shared, not cloned, so both columns point to the same IField.
			m_Field = colInfo.Field;

			if ( colInfo.CellFont != null )
			{
				// A new GridFontInfo is built from the source's font so the copy and the original
				// can change their fonts independently; when the source has no font the copy keeps
				// null.
				m_CellFont = new GridFontInfo( colInfo.CellFont.GdipFont );
			}
			m_HorizontalAlignment = colInfo.HorizontalAlignment;
			m_GridBindingName = colInfo.GridBindingName;
			m_CellType = colInfo.CellType;

			// clone the existing types
			m_TypeList = new Collection<TypeInformation>();
			// A null Types collection on the source gives the copy an empty collection, never
			// null.
			if ( colInfo.Types != null )
			{
				foreach ( var type in colInfo.Types )
				{
					// Each type is copied with its IType cloned, so editing the copy's types does
					// not change the original's; the "as" cast gives null if Clone returns
					// something that is not an IType.
					m_TypeList.Add( new TypeInformation( type.DisplayName, type.Type.Clone() as IType ) );
				}
			}
			// Change type and change state are copied as well, so a clone reports the same pending
			// change as its source.
			m_ColumnChangeType = colInfo.ColumnChangeType;
			m_Change = colInfo.ColumnChangeState;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="ColumnInfo"/> is readonly.
		/// </summary>
		/// <value><c>true</c> if readonly; otherwise, <c>false</c>.</value>
		public bool ReadOnly
		{
			get { return m_ReadOnly; }
			// Only code in the same assembly may change the read-only state.
			internal set { m_ReadOnly = value; }
		}

		/// <summary>
		/// Gets or sets the type of the cell.
		/// </summary>
		/// <value>The type of the cell.</value>
		public string CellType
		{
			get { return m_CellType; }
			set { m_CellType = value; }
		}

		/// <summary>
		/// Gets or sets the name of the grid binding.
		/// </summary>
		/// <value>The name of the grid binding.</value>
		public string GridBindingName
		{
			get { return m_GridBindingName; }
			set { m_GridBindingName = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [is ignored].
		/// </summary>
		/// <value><c>true</c> if [is ignored]; otherwise, <c>false</c>.</value>
		public bool Ignored
		{
			get { return m_Ignored; }
			set { m_Ignored = value; }
		}

		/// <summary>
		/// Gets or sets the cell font.
		/// </summary>
		/// <value>The cell font.</value>
		public virtual GridFontInfo CellFont
		{
			get { return m_CellFont; }
			set { m_CellFont = value; }
		}

		/// <summary>
		/// Gets or sets the cell gdip font.
		/// </summary>
		/// <value>The cell gdip font.</value>
		public virtual Font CellGdipFont
		{
			// Returns null when no cell font was set, so callers must handle a null Font.
			get { return m_CellFont != null ? m_CellFont.GdipFont : null; }
			set
			{
				// The setter copies each property into the existing GridFontInfo instead of
				// replacing it; a column built with a null font (as the shorter constructors do)
				// first gets a new GridFontInfo, and a null value throws.
				if ( m_CellFont == null )
				{
					m_CellFont = new GridFontInfo();
				}
				m_CellFont.Facename = value.Name;
				m_CellFont.FontStyle = value.Style;
				m_CellFont.Bold = value.Bold;
				m_CellFont.Italic = value.Italic;
				m_CellFont.Underline = value.Underline;
				m_CellFont.Strikeout = value.Strikeout;
				m_CellFont.Unit = value.Unit;
				m_CellFont.Size = value.Size;
			}
		}

		/// <summary>
		/// Gets or sets the horizontal alignment.
		/// </summary>
		/// <value>The horizontal alignment.</value>
		public virtual GridHorizontalAlignment HorizontalAlignment
		{
			get { return m_HorizontalAlignment; }
			set { m_HorizontalAlignment = value; }
		}

		/// <summary>
		/// Gets or sets the state of the column change.
		/// </summary>
		/// <value>The state of the column change.</value>
		public ColumnChangeState ColumnChangeState
		{
			get { return m_Change; }
			set { m_Change = value; }
		}

		/// <summary>
		/// Gets or sets the type of the column change.
		/// </summary>
		/// <value>The type of the column change.</value>
		public ColumnChangeType ColumnChangeType
		{
			get { return m_ColumnChangeType; }
			set { m_ColumnChangeType = value; }
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get { return m_Description; }
			internal set { m_Description = value; }
		}

		/// <summary>
		/// Gets or sets the header text.
		/// </summary>
		/// <value>The header text.</value>
		public string HeaderText
		{
			get { return m_HeaderText; }
			set { m_HeaderText = value; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance is custom.
		/// </summary>
		/// <value><c>true</c> if this instance is custom; otherwise, <c>false</c>.</value>
		public bool IsCustom
		{
			get { return m_IsCustom; }
			internal set { m_IsCustom = value; }
		}

		/// <summary>
		/// Gets a value representing the original name of the column (i.e. not the customer changed name).
		/// </summary>
		/// <value>The original name of the column.</value>
		public string OriginalName
		{
			// Set once from the name in the constructor and never changed afterwards by this
			// class.
			get { return m_OriginalName; }
		}

		/// <summary>
		/// Gets the types.
		/// </summary>
		/// <value>The types.</value>
		public virtual ICollection<TypeInformation> Types
		{
			get { return m_TypeList; }
			set { m_TypeList = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="ColumnInfo"/> is visibile.
		/// </summary>
		/// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
		public virtual bool Visible
		{
			get { return m_Visible; }
			set { m_Visible = value; }
		}

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		/// <value>The width.</value>
		public virtual int Width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public IField Field
		{
			get { return m_Field; }
			set { m_Field = value; }
		}
		#endregion

		/// <summary>
		/// Returns a <see cref="String"/> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="String"/> that represents this instance.</returns>
		public override string ToString()
		{
			// Returns the header text, which may be null for a column created by the protected
			// constructor.
			return m_HeaderText;
		}

		#region ICmSerializable Member

		/// <summary>
		/// A null fontInfo skips reading completely, leaving that entry in the source unread.
		/// </summary>
		static void ReadFontInfo( ICmSerializationSource source, string name, GridFontInfo fontInfo )
		{
			if ( fontInfo != null )
			{
				var fiSource = new GridFontInfoSerializationAdapter( fontInfo );
				source.ReadObject( name, fiSource, false );
			}
		}

		/// <summary>
		/// Writes nothing when the column has no font, so ReadFrom later finds no "CellFont" entry
		/// and falls back to a default font.
		/// </summary>
		static void WriteFontInfo( ICmSerializationTarget target, string name, GridFontInfo fontInfo )
		{
			if ( fontInfo != null )
			{
				var fiTarget = new GridFontInfoSerializationAdapter( fontInfo );
				target.WriteObject( name, fiTarget );
			}
		}

		/// <summary>
		/// Reads from source.
		/// </summary>
		/// <param name="source">The source.</param>
		public virtual void ReadFrom( ICmSerializationSource source )
		{
			// Read cellfont
			m_CellFont = new GridFontInfo();
			// The font object is created before reading so ReadFontInfo always has a target to
			// fill; if the source holds no "CellFont" entry the column still ends up with a
			// default, non-null GridFontInfo rather than null.
			ReadFontInfo( source, "CellFont", m_CellFont );

			try
			{
				// Read horizontal alignment
				string horizontalAlignment;
				// A missing value, an unknown enum name or an empty string makes Enum.Parse throw;
				// the empty catch then keeps whatever alignment the field already had, so loading
				// continues with the font read above instead of failing the whole column.
				source.ReadString( "HorizontalAlignment", out horizontalAlignment );
				m_HorizontalAlignment =
					(GridHorizontalAlignment)
					Enum.Parse( typeof( GridHorizontalAlignment ), horizontalAlignment );
			}
			catch
			{
				/* Ignore all errors
				 * This can happen if the datatype of this property is changed in a new version.
				 * To prevent from loading datasources which are filled with default values,
				 * we need to omit the corresponding error messages.
				 */
			}
		}

		/// <summary>
		/// Writes to target.
		/// </summary>
		/// <param name="target">The target.</param>
		public virtual void WriteTo( ICmSerializationTarget target )
		{
			// Write cellfont
			WriteFontInfo( target, "CellFont", CellFont );

			// Write horizontal alignment
			target.WriteString( "HorizontalAlignment", HorizontalAlignment.ToString() );
		}

		#endregion

		#region ICmSerializationSource Member

		/// <summary>
		/// Gets or sets the extension data.
		/// </summary>
		/// <value>The extension data.</value>
		public CmExtensionDataObject ExtensionData
		{
			get { return m_ExtensionData; }
			set { m_ExtensionData = value; }
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this instance.
		/// </returns>
		/// <filterpriority>2</filterpriority>
		public virtual object Clone()
		{
			// Uses the copy constructor, so a subclass that does not override Clone gets back a
			// plain ColumnInfo without its own extra state.
			return new ColumnInfo( this );
		}

		#endregion
	}
}
