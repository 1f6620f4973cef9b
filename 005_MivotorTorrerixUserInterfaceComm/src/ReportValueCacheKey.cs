/*
 * Identifies one cached report value by injection, evaluated channel, component, formula, header
 * formula, unit formula and id. The constructor reduces the injection to a string through
 * ToInjectionId. Equals compares all seven strings with current-culture case-insensitive matching.
 * GetHashCode mixes these fields into one hash, so the type can serve as a hash key.
 */
using System;
using Mivotor.Torrerix.Data;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
	class ReportValueCacheKey
	{
		public string InjectionId { get; set; }
		public string EvaluatedChannel { get; set; }
		public string Component { get; set; }
		public string Formula { get; set; }
		public string HeaderFormula { get; set; }
		public string UnitFormula { get; set; }
		public string Id { get; set; }
		/// <summary>
		/// Formula, header formula and unit formula must be non-null. The injection is dereferenced
		/// by ToInjectionId, while channel, component and id may be null.
		/// </summary>
		public ReportValueCacheKey(IInjection injection, string evaluatedChannel, string component, string formula, string headerFormula, string unitFormula, string id)
		{
			if (formula == null)
			{
				throw new ArgumentNullException("formula");
			}
			if (headerFormula == null)
			{
				throw new ArgumentNullException("headerFormula");
			}
			if (unitFormula == null)
			{
				throw new ArgumentNullException("unitFormula");
			}
			this.InjectionId = ReportValueCacheKey.ToInjectionId(injection);
			this.EvaluatedChannel = evaluatedChannel;
			this.Component = component;
			this.Formula = formula;
			this.HeaderFormula = headerFormula;
			this.UnitFormula = unitFormula;
			this.Id = id;
		}
		public override bool Equals(object obj)
		{
			ReportValueCacheKey reportValueCacheKey = obj as ReportValueCacheKey;
			return reportValueCacheKey != null && string.Equals(this.InjectionId, reportValueCacheKey.InjectionId, StringComparison.CurrentCultureIgnoreCase) && string.Equals(this.EvaluatedChannel, reportValueCacheKey.EvaluatedChannel, StringComparison.CurrentCultureIgnoreCase) && string.Equals(this.Component, reportValueCacheKey.Component, StringComparison.CurrentCultureIgnoreCase) && string.Equals(this.Formula, reportValueCacheKey.Formula, StringComparison.CurrentCultureIgnoreCase) && string.Equals(this.HeaderFormula, reportValueCacheKey.HeaderFormula, StringComparison.CurrentCultureIgnoreCase) && string.Equals(this.UnitFormula, reportValueCacheKey.UnitFormula, StringComparison.CurrentCultureIgnoreCase) && string.Equals(this.Id, reportValueCacheKey.Id, StringComparison.CurrentCultureIgnoreCase);
		}
		public override int GetHashCode()
		{
			// Formula and header formula are always hashed, since the constructor forbids null.
			// The optional fields are mixed in only when non-empty, so null and empty give the
			// same hash.
			int num = this.InjectionId.GetHashCode() ^ this.Formula.GetHashCode() ^ this.HeaderFormula.GetHashCode();
			if (!string.IsNullOrEmpty(this.EvaluatedChannel))
			{
				num ^= this.EvaluatedChannel.GetHashCode();
			}
			if (!string.IsNullOrEmpty(this.Component))
			{
				num ^= this.Component.GetHashCode();
			}
			if (!string.IsNullOrEmpty(this.UnitFormula))
			{
				num ^= this.UnitFormula.GetHashCode();
			}
			if (!string.IsNullOrEmpty(this.Id))
			{
				num ^= this.Id.GetHashCode();
			}
			return num;
		}
		public override string ToString()
		{
			return this.InjectionId + "/" + this.EvaluatedChannel;
		}
		public static string ToInjectionId(IInjection injection)
		{
			// File-system sources are keyed by the upper-cased URL, so two paths differing only in
			// case map to one id. Other sources use the Id formatted with "N".
			if (injection.DataSource != null && injection.DataSource.Type == Mivotor.Torrerix.Data.Configuration.DataSourceType.FileSystem)
			{
				return injection.Url.ToString().ToUpper();
			}
			return injection.Id.ToString("N");
		}
	}
}
