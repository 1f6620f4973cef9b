/*
 * Operator set for formula values: arithmetic, logical, comparison and string operators and a
 * range test each take other operands and return the result as another IReportValueArithmetic,
 * ComputeVariable reads a variable with arguments, and ConstNumber and ConstString build values
 * from tree nodes. Inverse, Negated and Unwrapped give unary results, and IsError flags a failed
 * value; ResultValueArithmetic is the implementation shown here.
 */
namespace Mivotor.Common.ReportFormula
{
	public interface IReportValueArithmetic
	{
		IReportValueArithmetic Add(IReportValueArithmetic value);

		IReportValueArithmetic Sub(IReportValueArithmetic value);

		IReportValueArithmetic Mul(IReportValueArithmetic value);

		IReportValueArithmetic Div(IReportValueArithmetic value);

		IReportValueArithmetic Power(IReportValueArithmetic value);

		IReportValueArithmetic And(IReportValueArithmetic value);

		IReportValueArithmetic Or(IReportValueArithmetic value);

		IReportValueArithmetic Equal(IReportValueArithmetic value);

		IReportValueArithmetic Less(IReportValueArithmetic value);

		IReportValueArithmetic Greater(IReportValueArithmetic value);

		IReportValueArithmetic ComputeVariable(string variable, IReportVariableArguments arguments);

		IReportValueArithmetic ConstNumber(IFormulaTreeNode node);

		IReportValueArithmetic ConstString(IFormulaTreeNode node);

		IReportValueArithmetic Inverse { get; }

		IReportValueArithmetic Negated { get; }

		IReportValueArithmetic Unwrapped { get; }

		IReportValueArithmetic Contains(IReportValueArithmetic value);

		IReportValueArithmetic StartsWith(IReportValueArithmetic value);

		IReportValueArithmetic EndsWith(IReportValueArithmetic value);

		IReportValueArithmetic IsBetween(IReportValueArithmetic firstBound, IReportValueArithmetic secondBound);

		bool IsError { get; }
	}
}
