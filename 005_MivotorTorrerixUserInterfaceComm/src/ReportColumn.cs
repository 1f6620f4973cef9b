using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Evaluation.ReportCategories.Utilities;
using Mivotor.Torrerix.Functionality.DataItemUtilities;
using Mivotor.Torrerix.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using ReportFormula = Mivotor.Common.ReportFormula.ReportFormula;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
	[CmDataContract]
	public class ReportColumn : IEquatable<ReportColumn>
	{
		#region Fields

		[CmDataMember( MemberName = "Id" )]
		string m_Id = Guid.NewGuid().ToString();

		[CmDataMember (MemberName = "Formula")]
		string m_Formula;

		[CmDataMember (MemberName = "HeaderFormula")]
		string m_HeaderFormula;

		[CmDataMember (MemberName = "UnitFormula")]
		string m_UnitFormula;

		[CmDataMember (MemberName = "FixedChannel")]
		string m_FixedChannel;

		[CmDataMember (MemberName = "Component")]
		string m_Component;

		[CmDataMember (MemberName = "Format")]
		string m_Format;

		[CmDataMember( MemberName = "Summary", IsRequired = false )]
		EnumSerializationAdapter<Summaries> m_Summary = new EnumSerializationAdapter<Summaries>( Summaries.All );

		[CmDataMember (MemberName = "Unit")]
		string m_Unit;

		/// <summary>
		/// Guards the formula, format, channel, component, unit and evaluated-header fields; the
		/// header and unit formula properties and the summary do not use it.
		/// </summary>
		private readonly object m_Lock = new object();

		static readonly int s_DefaultDecimalPlaces = 2;

		string m_EvaluatedHeaderFormula;

		EventManager m_EventManager = new EventManager();
		#endregion

		#region Events

		/// <summary>
		/// Occurs when a property of the report column has changed.
		/// </summary>
		public event EventHandler ReportColumnPropertyChanged
		{
			add {
				m_EventManager.Add( value );
			}
			remove {
				m_EventManager.Remove( value );
			}
		}

		#endregion

		#region Construction and finalization

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportColumn"/> class.
		/// </summary>
		public ReportColumn()
		{
		}

		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets which summaries are displayed
		/// </summary>
		public Summaries Summary
		{
			get { return m_Summary.Value; }
			set {
				if( m_Summary.Value != value )
				{
					m_Summary.Value = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the format.
		/// </summary>
		/// <value>
		/// The format.
		/// </value>
		public string Format
		{
			get {
				lock( m_Lock )
					return m_Format;
			}
			set {
				lock( m_Lock )
				{
					if( !string.Equals( m_Format, value, StringComparison.Ordinal ) )
						m_Format = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the header formula.
		/// </summary>
		/// <value>
		/// The header formula.
		/// </value>
		public string HeaderFormula
		{
			get {
				return m_HeaderFormula;
			}
			set {
				if( !string.Equals( m_HeaderFormula, value, StringComparison.OrdinalIgnoreCase ) )
					m_HeaderFormula = value;
			}
		}

		/// <summary>
		/// Gets or sets the formula.
		/// </summary>
		/// <value>
		/// The formula.
		/// </value>
		public string Formula
		{
			get {
				lock( m_Lock )
					return m_Formula;
			}
			set {
				lock( m_Lock )
				{
					if( !string.Equals( m_Formula, value, StringComparison.OrdinalIgnoreCase ) )
						m_Formula = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the unit formula.
		/// </summary>
		/// <value>
		/// The unit formula.
		/// </value>
		public string UnitFormula
		{
			get {
				return m_UnitFormula;
			}
			set {
				if( !string.Equals( m_UnitFormula, value, StringComparison.OrdinalIgnoreCase ) )
					m_UnitFormula = value;
			}
		}

		/// <summary>
		/// Gets or sets the fixed channel.
		/// </summary>
		/// <value>
		/// The fixed channel.
		/// </value>
		public string FixedChannel
		{
			get {
				lock( m_Lock )
					return m_FixedChannel;
			}
			set {
				lock( m_Lock )
				{
					if( !string.Equals( m_FixedChannel, value, StringComparison.OrdinalIgnoreCase ) )
						m_FixedChannel = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the component.
		/// </summary>
		/// <value>
		/// The component.
		/// </value>
		public string Component
		{
			get {
				lock( m_Lock )
					return m_Component;
			}
			set {
				lock( m_Lock )
				{
					if( !string.Equals( m_Component, value, StringComparison.OrdinalIgnoreCase ) )
					{
						m_Component = value;
						m_EventManager.RaiseEvent( this );
					}
				}
			}
		}

		/// <summary>
		/// Gets the id.
		/// </summary>
		/// <value>
		/// The id.
		/// </value>
		public string Id
		{
			get {
				return m_Id;
			}
		}

        /// <summary>
        /// Gets the default report column.
        /// </summary>
        /// <value>
        /// The default report column.
        /// </value>
        public static ReportColumn DefaultReportColumn
        {
            get
            {
                // A new instance is returned on each access, so callers may modify it freely; it
                // also has its own fresh Id.
                return new ReportColumn
                {
                    Formula = "peak.area",
                    HeaderFormula = "\"Area\"",
                    UnitFormula = "chm.signalUnit+\"*min\"",
                    Format = "0.000"
                };
            }
        }

		/// <summary>
		/// Gets the unit.
		/// </summary>
		/// <value>
		/// The unit.
		/// </value>
		internal string Unit
		{
			get {
				lock( m_Lock )
					return m_Unit;
			}
			private set {
				lock( m_Lock )
				{
					// "n.a." is the text FormatReportValue returns for null, void and unknown
					// results, so an unevaluable unit formula keeps the last good unit instead of
					// blanking it; only a real change raises ReportColumnPropertyChanged.
					if( !string.Equals( value, "n.a.", StringComparison.OrdinalIgnoreCase )
						&& !string.Equals( value, m_Unit, StringComparison.OrdinalIgnoreCase )
						)
					{
						m_Unit = value;
						m_EventManager.RaiseEvent( this );
					}
				}
			}
		}

		/// <summary>
		/// Gets the header formula with any text placeholders replaced by their text.
		/// e.g. 'PEAK.AREA'
		/// </summary>
		/// <value>
		/// The evaluated header formula.
		/// </value>
		internal string EvaluatedHeaderFormula
		{
			get {
				lock( m_Lock )
					return m_EvaluatedHeaderFormula;
			}
			private set {
				lock( m_Lock )
				{
					if( !string.Equals( m_EvaluatedHeaderFormula, value, StringComparison.OrdinalIgnoreCase ) )
					{
						m_EvaluatedHeaderFormula = value;
						m_EventManager.RaiseEvent( this );
					}
				}
			}
		}

		private bool ShowChannelHeader
		{
			get; set;
		}

		private bool ShowComponentHeader
		{
			get; set;
		}
		#endregion

		#region Interface

		/// <summary>
		/// Updates the header text.
		/// </summary>
		/// <param name="channel">The channel.</param>
		/// <param name="gridCtrl">The grid control.</param>
		/// <param name="injection">The injection.</param>
		/// <param name="query">The query.</param>
		/// <param name="reevaluate">if set to <c>true</c> [reevaluate].</param>
		/// <exception cref="System.ArgumentNullException">gridCtrl</exception>
		public void UpdateHeaderText( string channel, GridGroupingControl gridCtrl, IInjection injection = null, IInjectionQueryDataItem query = null, bool reevaluate = false )
		{
			if( gridCtrl == null )
				throw new ArgumentNullException( "gridCtrl" );
			// A column not yet added to the grid is left alone; UpdateGrid must run first for the
			// header to be set.
			if( gridCtrl.TableDescriptor.Columns.Contains( Id ) )
			{
				string evaluatedChannel = EvaluatedChannel( channel );
				ICustomFormulaSource customFormulaSource;
				ReportFormula formula;
				// Without an injection the channel and component header flags keep their last
				// values and the header is rebuilt from previously evaluated text.
				if( injection != null )
				{
					customFormulaSource = GetCustomFormulaSource( injection, query );
					formula = new ReportFormula( Formula );
					ShowChannelHeader = formula.RequiresChannel( customFormulaSource );
					ShowComponentHeader = formula.RequiresComponent( customFormulaSource );

					// Re-evaluating can change Component, Unit and EvaluatedHeaderFormula, so it
					// has to run before GetHeaderText reads them.
					if( reevaluate )
					{
						var context = CreateContext( injection, evaluatedChannel, Component, query );
						UpdateHeaderProperties( context, customFormulaSource, formula );
					}
				}

				string header = GetHeaderText( evaluatedChannel );
				GridColumnDescriptor descriptor = gridCtrl.TableDescriptor.Columns[ Id ];
				// The header text is only assigned when it differs, which avoids needless grid
				// header updates.
				if( !string.Equals( descriptor.HeaderText, header, StringComparison.CurrentCulture ) )
					descriptor.HeaderText = header;
			}
		}

        /// <summary>
        /// Updates the formula column view model from this instance.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <exception cref="System.ArgumentNullException">viewModel</exception>
        public void UpdateFormulaColumnViewModel( FormulaColumnViewModel viewModel )
		{
			if( viewModel == null )
				throw new ArgumentNullException( "viewModel" );

            viewModel.CultureInvariantFormula = Formula;
            viewModel.CultureInvariantFormat = Format;
            viewModel.CultureInvariantHeader = HeaderFormula;
            viewModel.CultureInvariantUnit = UnitFormula;
        }


        /// <summary>
        /// Updates this instance from view model (including the format string, which isn't present in the FormulaColumnViewModel class).
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        /// <param name="component">The component - isn't present in the FormulaColumnViewModel class.</param>
        /// <param name="fixedChannel">The fixed channel - isn't present in the FormulaColumnViewModel</param>
        /// <param name="summary">The summary - isn't present in the FormulaColumnViewModel</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">viewModel</exception>
		public bool UpdateFrom( FormulaColumnViewModel viewModel, string fixedChannel, string component, Summaries summary)
		{
			if( viewModel == null )
				throw new ArgumentNullException( "viewModel" );
			// The column is judged changed by comparing the concatenated ToString before and after
			// the update, so Id and evaluated values do not count.
			string s = ToString();

				
				Formula = viewModel.CultureInvariantFormula;
				HeaderFormula = viewModel.CultureInvariantHeader;
				UnitFormula = viewModel.CultureInvariantUnit;
				Format = viewModel.CultureInvariantFormat;
				FixedChannel = fixedChannel;
				Component = component;
				this.Summary = summary;

			return s != ToString();
		}

        /// <summary>
        /// Updates this instance from edited formula editor (including the format string & summary, which aren't present in the EditedFormulaEditor class).
        /// </summary>
        /// <param name="editedFormulaEditor">The edited formula editor.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">editedFormulaEditor</exception>
		public bool UpdateFrom( EditedFormulaEditor editedFormulaEditor )
		{
			if( editedFormulaEditor == null )
				throw new ArgumentNullException( "editedFormulaEditor" );
			string s = ToString();

				Formula = editedFormulaEditor.InvariantFormula;
				HeaderFormula = editedFormulaEditor.InvariantHeaderFormula;
				UnitFormula = editedFormulaEditor.InvariantUnitFormula;
				Format = editedFormulaEditor.InvariantFormat;
				FixedChannel = editedFormulaEditor.SelectedChannel;
				Component = editedFormulaEditor.SelectedComponent;
				this.Summary = editedFormulaEditor.Summary;

			return s != ToString();
		}

		/// <summary>
		/// Updates an existing grid column (based on the report column ID) or creates a new grid column for this object and sets it to visible
		/// as appropriate.
		/// </summary>
		/// <param name="index">The column position.</param>
		/// <param name="gridCtrl">The grid control.</param>
		/// <param name="visible">if set to <c>true</c> [visible].</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentNullException">gridCtrl</exception>
		public GridColumnDescriptor UpdateGrid( int index, GridGroupingControl gridCtrl, bool visible )
		{
			if( gridCtrl == null )
				throw new ArgumentNullException( "gridCtrl" );
			if( index < 0 )
				throw new ArgumentOutOfRangeException( "index" );
			GridColumnDescriptor column = null;
			// The grid column, unbound field and visible-column entry are all keyed by Id, so a
			// column that already exists is reused and the method can be called repeatedly without
			// creating duplicates.
			if( !gridCtrl.TableDescriptor.Columns.Contains( Id ) )
			{
				column = CreateGridColumn();
				gridCtrl.TableDescriptor.Columns.Add( column );
			}
			else
			{// The column / report column ID remains constant over configuration changes.
				column = gridCtrl.TableDescriptor.Columns[ Id ];
			}
			if( !gridCtrl.TableDescriptor.UnboundFields.Contains( Id ) )
			{
				gridCtrl.TableDescriptor.UnboundFields.Add( Id );
				gridCtrl.TableDescriptor.UnboundFields[ Id ].ReferencedFields = Id;
			}
			// A column already visible is not moved to the new index, and visible set to false
			// never hides one that is already shown.
			if( !gridCtrl.TableDescriptor.VisibleColumns.Contains( Id ) )
			{
				if( visible )
				{
					// The index must not exceed the number of visible columns, or the insert
					// throws.
					gridCtrl.TableDescriptor.VisibleColumns.Insert( index, Id );
				}
			}
			return column;
		}

		
		/// <summary>
		/// Removes any references to this instance from the specified grid.
		/// </summary>
		/// <param name="gridCtrl">The grid control.</param>
		/// <exception cref="System.ArgumentNullException">gridCtrl</exception>
		public void RemoveFromGrid( GridGroupingControl gridCtrl )
		{
			if( gridCtrl == null )
				throw new ArgumentNullException( "gridCtrl" );
			if( gridCtrl.TableDescriptor.Fields.Contains( Id ) )
				gridCtrl.TableDescriptor.Fields.Remove( Id );
			if( gridCtrl.TableDescriptor.Columns.Contains( Id ) )
				gridCtrl.TableDescriptor.Columns.Remove( Id );
			if( gridCtrl.TableDescriptor.UnboundFields.Contains( Id ) )
				gridCtrl.TableDescriptor.UnboundFields.Remove( Id );
			if( gridCtrl.TableDescriptor.VisibleColumns.Contains( Id ) )
				gridCtrl.TableDescriptor.VisibleColumns.Remove( Id );

			foreach( GridSummaryRowDescriptor summaryRow in gridCtrl.TableDescriptor.SummaryRows )
			{
				var items = summaryRow.SummaryColumns.OfType<GridSummaryColumnDescriptor>();
				// Summary columns are matched by a name ending in this Id; only the first match in
				// each summary row is removed.
				GridSummaryColumnDescriptor summaryColumn = items.FirstOrDefault(item => item.Name.EndsWith(Id));
				if( summaryColumn != null )
				{
					summaryRow.SummaryColumns.Remove( summaryColumn );
				}

			}
		}

		/// <summary>
		/// Gets the header text which will be displayed in the grid and report layout editor.
		/// </summary>
		/// <param name="evaluatedChannel">The evaluated channel.</param>
		/// <returns></returns>
		public string GetHeaderText( string evaluatedChannel )
		{
			string headerFormula = EvaluatedHeaderFormula;
			if( string.IsNullOrEmpty( headerFormula ) )
				headerFormula = HeaderFormula;
			if( !string.IsNullOrEmpty( headerFormula ) )
				headerFormula = headerFormula.Replace( "\"", string.Empty );

			StringBuilder builder = new StringBuilder( ColumnVisibilityManagement.ReportColumnPrefix + headerFormula );
			string unit = Unit;
			if( !string.IsNullOrEmpty( unit ) )
			{
				string formattedUnit = unit.Replace( "\"", string.Empty );
				if( !string.IsNullOrEmpty( formattedUnit ) )
				{
					// Writing the quote-free unit back means a later call finds nothing to strip,
					// and the Unit setter raises ReportColumnPropertyChanged only on the first
					// call that changes it; e.g. "\"mAU\"*min" is stored as "mAU*min".
					Unit = formattedUnit;
					builder.AppendFormat( " [{0}]", formattedUnit );
				}
			}
			bool componentAdded = false;
			if( ShowComponentHeader && !string.IsNullOrEmpty( Component ) )
			{
				string component = Component.Replace( "\"", string.Empty );
				if( !string.IsNullOrEmpty( component ) )
				{
					builder.AppendLine();
					builder.Append( component );
					componentAdded = true;
				}
			}
			if( ShowChannelHeader && !string.IsNullOrEmpty( evaluatedChannel ) )
			{
				string channel = evaluatedChannel.Replace( "\"", string.Empty );
				if( !string.IsNullOrEmpty( channel ) )
				{
					// With a component line present the channel goes on the same line in brackets,
					// e.g. "Area [mAU*min]" then "Peak1 [Ch1]"; without one it gets its own line
					// as "[Ch1]".
					if( componentAdded )
						builder.AppendFormat( " [{0}]", channel );
					else
					{
						builder.AppendLine();
						builder.AppendFormat( "[{0}]", channel );
					}
				}
			}
			// The final pass removes quotes that reached the builder through ReportColumnPrefix or
			// any appended part, so no double quote ever appears in the header text.
			return builder.Replace( "\"", string.Empty ).ToString();
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Returns <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// Fields are joined with no separator, so different splits of the same text compare
			// equal; e.g. Formula "ab" with header "c" equals Formula "a" with header "bc".
			return string.Join( string.Empty, Formula, HeaderFormula, UnitFormula, Format, FixedChannel, Component, Summary );
		}
		/// <summary>
		/// Determines whether this instance is equal to another oject on value basis.
		/// </summary>
		/// <param name="obj">The other object.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals( object obj )
		{
			ReportColumn other = obj as ReportColumn;
			return other != null && this.Equals( other );
		}
		/// <summary>
		/// Returns a hash code for this report column.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		public override int GetHashCode()
		{
			// Only Format, Formula, FixedChannel and Id feed the hash, all of which Equals also
			// compares, so equal columns hash alike. Format and Formula are compared ignoring case
			// but hashed case-sensitively, so columns differing only in case may hash differently.
			int result = 0;
			if( !string.IsNullOrEmpty( Format ) )
				result ^= Format.GetHashCode();
			if( !string.IsNullOrEmpty( Formula ) )
				result ^= Formula.GetHashCode();
			if( !string.IsNullOrEmpty( FixedChannel ) )
				result ^= FixedChannel.GetHashCode();
			if( !string.IsNullOrEmpty( Id ) )
				result ^= Id.GetHashCode();
			return result;
		}
		#endregion

		#region IEquatable<ReportColumn> Members
		/// <summary>
		/// Determines whether this instance is equal to another object on value basis.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <returns></returns>
		public bool Equals( ReportColumn other )
		{
			// Header formula, unit formula and summary are not compared, and the Id is included,
			// so two columns with identical settings but different Ids are never equal.
			return other != null &&
				string.Equals( Formula, other.Formula, StringComparison.OrdinalIgnoreCase ) &&
				string.Equals( Format, other.Format, StringComparison.OrdinalIgnoreCase ) &&
				string.Equals( FixedChannel, other.FixedChannel, StringComparison.CurrentCultureIgnoreCase ) &&
				string.Equals( Component, other.Component, StringComparison.CurrentCultureIgnoreCase ) &&
				string.Equals( Id, other.Id, StringComparison.OrdinalIgnoreCase );
		}
		#endregion

		#region Helpers
		internal string EvaluatedChannel( string channel )
		{
			if( channel == null )
				channel = string.Empty;
			// A fixed channel overrides the caller's channel unless it holds the "selected
			// channel" resource text, which means "use whatever channel is passed in". A null
			// channel is returned as an empty string.
			if( !string.IsNullOrEmpty( FixedChannel ) && FixedChannel != Properties.Resources.SELECTED_CHANNEL )
			{
				return FixedChannel;
			}
			return channel;
		}

		/// <summary>
		/// Evaluates the value.
		/// </summary>
		/// <param name="injection">The injection.</param>
		/// <param name="evaluatedChannel">The evaluated channel.</param>
		/// <param name="query">The query.</param>
		/// <returns></returns>
		internal ReportValue EvaluateValue( IInjection injection, string evaluatedChannel, IInjectionQueryDataItem query)
		{
			var customFormulaSource = GetCustomFormulaSource( injection, query );
			var context = CreateContext( injection, evaluatedChannel, Component, query );
			ReportFormula formula = new ReportFormula( Formula );
			// Every value evaluation also refreshes component, unit and evaluated header from the
			// same context, so the header follows the data of the last evaluated sample.
			UpdateHeaderProperties( context, customFormulaSource, formula );
			return formula.ComputeResult( context );
		}
		/// <summary>
		/// Creates the context.
		/// </summary>
		/// <param name="injection">The injection.</param>
		/// <param name="channel">The channel.</param>
		/// <param name="component">The component.</param>
		/// <param name="query">The query.</param>
		/// <returns></returns>
		private static ReportColumnContext CreateContext( IInjection injection, string channel, string component, IInjectionQueryDataItem query )
		{
			ReportColumnContext context = new ReportColumnContext(query);
			context.Injection = injection;
			context.ChannelName = channel;
			// Without a processing method the context keeps no component, so formulas that need
			// one are evaluated with a null component.
			IProcessingMethod processingMethod = injection.TryGetProcessingMethod();
			if( processingMethod != null )
			{
				// An empty channel name means components are looked up across the whole processing
				// method rather than for one channel.
				var components = string.IsNullOrEmpty( context.ChannelName ) ?
					processingMethod.Components :
					processingMethod.Components.GetComponentsOfChannel( context.ChannelName );
				// An empty name or the default-component resource picks the first component of the
				// channel (or of the whole method when no channel is given); otherwise an exact,
				// case-sensitive name match is used, which yields null when no component has that
				// name.
				context.Component = !string.IsNullOrEmpty( component ) && component != Properties.Resources.DefaultComponent ?
					components.FirstOrDefault( item => (string) item.Name == component ) :
					components.FirstOrDefault();
			}
			return context;
		}

		/// <summary>
		/// Formats the report value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="format">The format.</param>
		/// <returns></returns>
		internal static string FormatReportValue( ReportValue value, string format )
		{
			// Null, void and unknown value types all format as "n.a.", which the Unit setter
			// ignores.
			string s = "n.a.";
			if( value == null )
				return s;
			switch( value.Type )
			{
				case ReportValue.ValueType.Boolean:
					s = value.BooleanValue.ToString( CultureInfo.CurrentCulture );
					break;
				case ReportValue.ValueType.Void:
					s = "n.a.";
					break;
				case ReportValue.ValueType.Numeric:
					// Format strings are stored culture-invariant, so where the current culture
					// uses another decimal separator it is swapped in first; e.g. with a comma
					// separator "0.000" becomes "0,000". Only the separator is replaced, not group
					// separators.
					string currentDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
					string invariantDecimalSeparator = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;
					if (!string.IsNullOrEmpty(format) && !currentDecimalSeparator.Equals(invariantDecimalSeparator))
					{
						format = format.Replace(invariantDecimalSeparator, currentDecimalSeparator);
					}
					s = FormatNumeric( value, format );
					break;
				case ReportValue.ValueType.Time:
					s = FormatTime( value, format );
					break;
				case ReportValue.ValueType.String:
					s = value.StringValue;
					break;
				default:
					s = "n.a.";
					break;
			}
			return s;
		}

		/// <summary>
		/// Evaluates the unit.
		/// </summary>
		/// <param name="unitFormula">The unit formula.</param>
		/// <param name="format">The format.</param>
		/// <param name="context">The context.</param>
		/// <returns></returns>
		private static string EvaluateUnit( string unitFormula, string format, ReportColumnContext context )
		{
			ReportFormula formula = new ReportFormula( unitFormula );
			ReportValue result = formula.ComputeResult( context );
			return FormatReportValue( result, format );
		}

		/// <summary>
		/// Evaluates the header formula.
		/// </summary>
		/// <param name="headerFormula">The header formula.</param>
		/// <param name="format">The format.</param>
		/// <param name="context">The context.</param>
		/// <returns></returns>
		private static string EvaluateHeaderFormula( string headerFormula, string format, ReportColumnContext context )
		{
			ReportFormula formula = new ReportFormula( headerFormula );
			ReportValue result = formula.ComputeResult( context );
			return FormatReportValue( result, format );
		}

		/// <summary>
		/// Formats the time.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="format">The format.</param>
		/// <returns></returns>
		private static string FormatTime( ReportValue value, string format )
		{
			string formattingString = format;
			// An empty format falls back to the shared default date-time format.
			if( string.IsNullOrEmpty( formattingString ) )
				formattingString = FormatUtilities.DateTimeFormat;
			return FormatUtilities.Format( formattingString, value.TimeValueAdv, true );
		}

		/// <summary>
		/// Formats the numeric.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="format">The format.</param>
		/// <returns></returns>
		private static string FormatNumeric( ReportValue value, string format )
		{
			string formattingString = format;
			// An empty format falls back to a format with two decimal places.
			if( string.IsNullOrEmpty( formattingString ) )
				formattingString = FormatUtilities.GetFormat( s_DefaultDecimalPlaces );
			return FormatUtilities.Format( formattingString, value.NumericValue, true );
		}

		/// <summary>
		/// Creates the grid column.
		/// </summary>
		/// <returns></returns>
		private GridColumnDescriptor CreateGridColumn()
		{
			GridColumnDescriptor result = new GridColumnDescriptor( Id, Id );
			// The header starts empty and is filled by UpdateHeaderText.
			result.HeaderText = string.Empty;
			result.Appearance.AnyRecordFieldCell.CellType = GridCellTypeName.Static;
			result.Appearance.ColumnHeaderCell.HorizontalAlignment = GridHorizontalAlignment.Left;
			result.Appearance.AnyRecordFieldCell.VerticalAlignment = GridVerticalAlignment.Middle;
			result.AllowFilter = true;

			return result;
		}


		private static ICustomFormulaSource GetCustomFormulaSource( IInjection injection, IInjectionQueryDataItem query )
		{
			ICustomFormulaSource customFormulaSource = null;
			// A query, when given, takes precedence over the injection's sequence as the source of
			// custom formulas; when neither implements ICustomFormulaSource the result is null.
			if( query != null )
				customFormulaSource = query as ICustomFormulaSource;
			else if( injection != null )
				customFormulaSource = injection.Sequence as ICustomFormulaSource;
			return customFormulaSource;
		}

		private void UpdateHeaderProperties( ReportColumnContext context, ICustomFormulaSource customFormulaSource, ReportFormula formula )
		{
			// A component is only filled in automatically while none is chosen or the default is
			// selected, so an explicit user choice is never overwritten. Assigning Component
			// raises ReportColumnPropertyChanged.
			if( string.IsNullOrEmpty( Component ) || string.Equals( Component, Properties.Resources.DefaultComponent, StringComparison.CurrentCulture ) )
			{
				if( formula.RequiresComponent( customFormulaSource ) )
					Component = context.Component == null ? string.Empty : context.Component.Name.Value;
			}
			// Unit and evaluated header both go through property setters that raise
			// ReportColumnPropertyChanged when their text changes, so one evaluation can raise the
			// event up to three times.
			Unit = EvaluateUnit( UnitFormula, Format, context );
			EvaluatedHeaderFormula = EvaluateHeaderFormula( HeaderFormula, Format, context );

		}
		#endregion
	}
}
