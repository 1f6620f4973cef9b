using System.Collections.Generic;

namespace Mivotor.Common.ReportFormula
{
	/// <summary>
	/// Implementers provide report formula parsers with a list of Macros.
	/// </summary>
	public interface IMacroProvider
	{
		/// <summary>
		/// Keys are macro names without the "$"; ExpandMacros does exact lookups with them.
		/// </summary>
		IDictionary<string, string> Macros { get; }
	}
}
