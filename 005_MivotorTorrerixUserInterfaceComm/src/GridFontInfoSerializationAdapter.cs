/*
 * Converts a Syncfusion GridFontInfo to and from a serialization target under fixed key names,
 * through the ICmSerializable interface. WriteTo records the face name, size, style flags, unit
 * and orientation. ReadFrom fills those same fields back into a GridFontInfo that the caller must
 * already have supplied, because the adapter never creates one.
 */
using System;
using System.Drawing;

using Syncfusion.Windows.Forms.Grid;

using Mivotor.Common.Serialization;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// Serialization class for a GridFontInfo Object
    /// </summary>
    [CmDataContract( ContractName = "GridFontInfo" )]
    public class GridFontInfoSerializationAdapter : ICmSerializable
    {
        /// <summary>
        /// Key names used by both WriteTo and ReadFrom; renaming one breaks reading of data written
        /// with the old name.
        /// </summary>
        private const string Name = "Name";
        private const string Size = "Size";
        private const string Bold = "Bold";
        private const string Italic = "Italic";
        private const string Strikeout = "Strikeout";
        private const string Underline = "Underline";
        private const string Unit = "Unit";
        private const string Orientation = "Orientation";
        private const string GdiCharSet = "GdiCharSet";

        /// <summary>
        /// Stays null after the parameterless constructor until the property is set, and both
        /// serialization methods do nothing while it is null.
        /// </summary>
        private GridFontInfo m_GridFontInfo;

        /// <summary>
        /// GridFontInfo
        /// </summary>
        public GridFontInfo GridFontInfo
        {
            get { return m_GridFontInfo; }
            set { m_GridFontInfo = value; }
        }

        /// <summary>
        /// Constructor for badly typed deserialization
        /// </summary>
        public GridFontInfoSerializationAdapter()
        {
        }

        /// <summary>
        /// Initializes <see cref="GridFontInfoSerializationAdapter"/> with
        /// a <see cref="GridFontInfo" />
        /// </summary>
        /// <param name="fontInfo">The portable font info</param>
        public GridFontInfoSerializationAdapter( GridFontInfo fontInfo )
        {
            m_GridFontInfo = fontInfo;
        }

        void ICmSerializable.WriteTo( ICmSerializationTarget target )
        {
            // With no font assigned, nothing is written, so the output holds none of the keys
            // below.
            if( GridFontInfo == null )
                return;

            target.WriteString( Name, GridFontInfo.Facename );
            // Size is a float and is widened to double here; ReadFrom narrows it back.
            target.WriteDouble( Size, ( double )GridFontInfo.Size );
            target.WriteBoolean( Bold, GridFontInfo.Bold );
            target.WriteBoolean( Italic, GridFontInfo.Italic );
            target.WriteBoolean( Strikeout, GridFontInfo.Strikeout );
            target.WriteBoolean( Underline, GridFontInfo.Underline );
            // The unit is stored as its enum name, for example "Point" or "Pixel", and ReadFrom
            // parses it back.
            target.WriteString( Unit, GridFontInfo.Unit.ToString() );
            target.WriteInteger( Orientation, GridFontInfo.Orientation );
        }

        void ICmSerializable.ReadFrom( ICmSerializationSource source )
        {
            // Reading fills an existing instance, so with no font assigned the source is left
            // unread.
            if( GridFontInfo == null )
                return;

            string facename = String.Empty;
            source.ReadString( Name, out facename, false );

            double size = 0;
            source.ReadDouble( Size, out size, false );

            bool bold = false;
            source.ReadBoolean( Bold, out bold, false );

            bool italic = false;
            source.ReadBoolean( Italic, out italic, false );

            bool strikeout = false;
            source.ReadBoolean( Strikeout, out strikeout, false );

            bool underline = false;
            source.ReadBoolean( Underline, out underline, false );

            // Point is the fallback when the unit key is missing or empty, or when its text is not
            // a GraphicsUnit name. For example, "Pixel" parses to Pixel, while "Foo" makes
            // Enum.Parse throw and leaves Point.
            GraphicsUnit unit = GraphicsUnit.Point;
            string name = String.Empty;
            source.ReadString( Unit, out name, false );
            if( !String.IsNullOrEmpty( name ) )
            {
                try
                {
                    unit = ( GraphicsUnit )Enum.Parse( typeof( GraphicsUnit ), name );
                }
                catch( ArgumentException )
                {
                }
            }

            int orientation = 0;
            source.ReadInteger( Orientation, out orientation, false );

            // Every value is read before any field is assigned, so a read that throws leaves the
            // font unchanged.
            GridFontInfo.Facename = facename;
            GridFontInfo.Bold = bold;
            GridFontInfo.Size = ( float )size;
            GridFontInfo.Italic = italic;
            GridFontInfo.Strikeout = strikeout;
            GridFontInfo.Underline = underline;
            GridFontInfo.Unit = unit;
            GridFontInfo.Orientation = orientation;
        }
    }
}
