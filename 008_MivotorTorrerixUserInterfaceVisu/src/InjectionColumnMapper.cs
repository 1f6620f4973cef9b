/*
 * Describes the columns of the injection query grid and lets the grid read and write their values
 * by column name. The constructor fills the inherited Columns collection once, and GetValue and
 * SetValue look a name up in that collection before passing the call to the base property
 * accessors. A static dictionary separately maps column names to a SortGroupFieldInfoType, and
 * TryGetSortGroupFieldInfoType answers from it without needing an instance.
 */
using System.Collections.Generic;
using Mivotor.Common.GridExtensions.Common;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Props = Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView.Properties;

namespace Mivotor.Torrerix.UserInterface.VisualComponents.InjectionQueryView
{

	internal class InjectionColumnMapper : ColumnMapperCollection
	{
		/// <summary>
		/// Static initializers run in textual order, so these name fields must stay declared above
		/// m_SortGroupMapping; moved below it, they would still be null when the dictionary is
		/// built, and a null key makes Dictionary throw while the type initializes.
		/// </summary>
		internal static readonly string ChromatogramColumnName = "Chromatogram";
		private static readonly string m_InjectionNameColumnName = "Name";
		private static readonly string m_InjectionNumberColumnName = "InjectionNumber";
		internal static readonly string InstrumentColumnName = "Instrument";
		private static readonly string m_PathColumnName = "Path";
		private static readonly string m_SequenceColumnName = "Sequence";
		/// <summary>
		/// Keys are column names and values the sort/group field kind. Name and InjectionNumber
		/// both map to Content. Chromatogram and NumberOfReinjections are in Columns but not here,
		/// so lookups for them fail. The initializer calls Add, so two equal keys, such as a
		/// SampleDefaults name matching one of the literal names, would throw during type
		/// initialization.
		/// </summary>
		private static readonly Dictionary<string, SortGroupFieldInfoType> m_SortGroupMapping =
			new Dictionary<string, SortGroupFieldInfoType>
			{
				{ m_InjectionNameColumnName, SortGroupFieldInfoType.Content },
				{ m_InjectionNumberColumnName, SortGroupFieldInfoType.Content },
				{ m_PathColumnName, SortGroupFieldInfoType.Path },
				{ m_SequenceColumnName, SortGroupFieldInfoType.Sequence },
				{ InstrumentColumnName, SortGroupFieldInfoType.Instrument },
				{ SampleDefaults.Type.Name, SortGroupFieldInfoType.Approach },
				{ SampleDefaults.Position.Name, SortGroupFieldInfoType.Postion  },
				{ SampleDefaults.InjectVolume.Name, SortGroupFieldInfoType.InjectVolume  },
				{ SampleDefaults.InstrumentMethodName.Name, SortGroupFieldInfoType.InstrumentMethodName  },
				{ SampleDefaults.ProcessingMethodName.Name, SortGroupFieldInfoType.ProcessingMethodName  },
				{ SampleDefaults.Status.Name, SortGroupFieldInfoType.Status  },
				{ SampleDefaults.InjectTime.Name, SortGroupFieldInfoType.InjectTime  },
				{ SampleDefaults.Weight.Name, SortGroupFieldInfoType.Weight  },
				{ SampleDefaults.DilutionFactor.Name, SortGroupFieldInfoType.DilutionFactor  },
				{ SampleDefaults.IstdAmount.Name, SortGroupFieldInfoType.IstdAmount  },
				{ SampleDefaults.Identification.Name, SortGroupFieldInfoType.Identification  },
				{ SampleDefaults.ReplicateId.Name, SortGroupFieldInfoType.ReplicateId  },
				{ SampleDefaults.Comment.Name, SortGroupFieldInfoType.Comment  },
				{ SampleDefaults.ConcentrationLevel.Name, SortGroupFieldInfoType.ConcentrationLevel  },
				{ SampleDefaults.SpikeGroup.Name, SortGroupFieldInfoType.SpikeGroup  },
				{ SampleDefaults.Guid.Name, SortGroupFieldInfoType.Guid  },
			};

		public InjectionColumnMapper()
		{
			// Columns are added in this order. Chromatogram is the only schema whose fourth
			// argument is true. The sample columns take their header from the ShortName of the
			// matching SampleDefaults.PropertyFields entry, so every name used here must exist in
			// that table or the indexer lookup fails. "F1" and "F4" are .NET fixed-point format
			// strings, for example 2.5 becomes "2.5" and "2.5000".
			Columns.AddRange( new[]
			{
				new ColumnSchema( ChromatogramColumnName,
					Props.Resources.SequenceDefaultChannelName, true, true ),

				new ColumnSchema( m_InjectionNameColumnName,
					Props.InjectionColumnHeaderText.Name, true, false, string.Empty, true, 80 ),
				new ColumnSchema( m_InjectionNumberColumnName,
					Props.InjectionColumnHeaderText.InjectionNo, true, false ),
				new ColumnSchema( m_PathColumnName,
					Props.InjectionColumnHeaderText.Path, true, false, string.Empty, true, 80 ),
				new ColumnSchema( m_SequenceColumnName,
					Props.InjectionColumnHeaderText.Sequence, true, false ),
				new ColumnSchema( InstrumentColumnName,
					Props.InjectionColumnHeaderText.Instrument, true, false ),
				new ColumnSchema( SampleDefaults.Type.Name,
					SampleDefaults.PropertyFields[SampleDefaults.Type.Name].ShortName, true,
					false, string.Empty, true, 80 ),
				new ColumnSchema( SampleDefaults.Position.Name,
					SampleDefaults.PropertyFields[SampleDefaults.Position.Name].ShortName, true,
					false ),
				new ColumnSchema(
					SampleDefaults.InjectVolume.Name,
					SampleDefaults.PropertyFields[SampleDefaults.InjectVolume.Name].ShortName, true,
					false, "F1" ),
				new ColumnSchema(
					SampleDefaults.InstrumentMethodName.Name,
					SampleDefaults.PropertyFields[SampleDefaults.InstrumentMethodName.Name].ShortName,
					true, false ),
				new ColumnSchema(
					SampleDefaults.ProcessingMethodName.Name,
					SampleDefaults.PropertyFields[SampleDefaults.ProcessingMethodName.Name].ShortName,
					true, false ),
				new ColumnSchema( SampleDefaults.Status.Name,
					SampleDefaults.PropertyFields[SampleDefaults.Status.Name].ShortName, true,
					false ),
				new ColumnSchema(
					SampleDefaults.InjectTime.Name,
					SampleDefaults.PropertyFields[SampleDefaults.InjectTime.Name].ShortName, true,
					false ),
				new ColumnSchema( SampleDefaults.Weight.Name,
					SampleDefaults.PropertyFields[SampleDefaults.Weight.Name].ShortName, true,
					false, "F4" ),
				new ColumnSchema(
					SampleDefaults.DilutionFactor.Name,
					SampleDefaults.PropertyFields[SampleDefaults.DilutionFactor.Name].ShortName,
					true, false, "F4" ),
				new ColumnSchema(
					SampleDefaults.IstdAmount.Name,
					SampleDefaults.PropertyFields[SampleDefaults.IstdAmount.Name].ShortName, true,
					false, "F4" ),
				new ColumnSchema(
					SampleDefaults.Identification.Name,
					SampleDefaults.PropertyFields[SampleDefaults.Identification.Name].ShortName,
					true, false ),
				new ColumnSchema(
					SampleDefaults.ReplicateId.Name,
					SampleDefaults.PropertyFields[SampleDefaults.ReplicateId.Name].ShortName, true,
					false ),
				new ColumnSchema(
					SampleDefaults.Comment.Name,
					SampleDefaults.PropertyFields[SampleDefaults.Comment.Name].ShortName, true,
					false ),
				new ColumnSchema(
					SampleDefaults.ConcentrationLevel.Name,
					SampleDefaults.PropertyFields[SampleDefaults.ConcentrationLevel.Name].ShortName,
					true, false ),
				new ColumnSchema(
					SampleDefaults.SpikeGroup.Name,
					SampleDefaults.PropertyFields[SampleDefaults.SpikeGroup.Name].ShortName, true,
					false ),
				new ColumnSchema( SampleDefaults.Guid.Name,
					SampleDefaults.PropertyFields[SampleDefaults.Guid.Name].ShortName, true,
					false ),
				new ColumnSchema(
					SampleDefaults.NumberOfReinjections.Name,
					SampleDefaults.PropertyFields[SampleDefaults.NumberOfReinjections.Name].ShortName
					, true, false )
			} );
		}

		/// <summary>
		/// An unknown name returns null without touching data. A known name returns whatever the
		/// base GetPropertyValue gives for it.
		/// </summary>
		public override object GetValue( string columnName, object data )
		{
			ColumnSchema col = this[columnName];
			if ( col == null )
			{
				return null;
			}

			return GetPropertyValue( columnName, data );
		}

		public override bool SetValue( string columnName, object data, object newValue )
		{
			// Writes are refused for unknown names and for schemas flagged Unbound, and false
			// tells the caller nothing changed.
			ColumnSchema col = this[columnName];
			if ( col == null || col.Unbound )
			{
				return false;
			}

			// The returned flag comes straight from the base SetPropertyValue.
			return SetPropertyValue( columnName, data, newValue );
		}

		/// <summary>
		/// Static, so callers can classify a column before any mapper exists. It returns false and
		/// leaves fieldInfoType at its default when the name is not a key, as for "Chromatogram".
		/// The lookup uses the dictionary's default comparer, so names are case-sensitive.
		/// </summary>
		public static bool TryGetSortGroupFieldInfoType( string columnName, out SortGroupFieldInfoType fieldInfoType )
		{
			return m_SortGroupMapping.TryGetValue( columnName, out fieldInfoType );
		}
	}
}
