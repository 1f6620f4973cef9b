/*
 * Read-only node of a parsed formula tree: its kind, its identifier or constant payload, left,
 * right and parent links, indexed parameters, and its position and length in the formula text,
 * which it can render back with a localization.
 */
namespace Mivotor.Common.ReportFormula
{
	public interface IFormulaTreeNode
	{
		FormulaNodeType Type { get; }

		string Identifier { get; }

		string ConstString { get; }

		double ConstNumber { get; }

		IFormulaTreeNode LeftNode { get; }

		IFormulaTreeNode RightNode { get; }

		IFormulaTreeNode ParentNode { get; }

		string Formula { get; }

		int ParameterCount { get; }

		IFormulaTreeNode GetParameter(int index);

		int PositionInFormula { get; }

		int LengthInFormula { get; }

		string ToFormulaString(IParserLocalization localization);
	} //IFormulaTreeNode
}
