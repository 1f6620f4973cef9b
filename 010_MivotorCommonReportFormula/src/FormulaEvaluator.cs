/*
 * Evaluates a parsed formula tree recursively and returns one ReportValue. The public Evaluate
 * stops at a parse error, then hands the root to the private Evaluate. That method calls
 * EvaluateNode and tags any FormulaEvaluationException with the node that raised it. EvaluateNode
 * recurses back through Evaluate for each child. Two kinds of failure travel differently: Error
 * values are returned upward as ordinary results, while an exception aborts the whole walk and
 * becomes the result in the public Evaluate.
 */
using Mivotor.Common.ReportFormula.Properties;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// Walks the tree of a parsed formula against a report object: identifiers are asked of the
    /// context, "a.b" asks the object that a returned for b, and the operators are those of
    /// ResultValueArithmetic. An operand that is an Error value is handed on as the result.
    /// </summary>
    internal class FormulaEvaluator
    {
        /// <summary>
        /// The report object wrapped as an arithmetic value; constants are created through it, and
        /// top-level identifiers and all call arguments are resolved against it.
        /// </summary>
        private readonly ResultValueArithmetic m_Context;

        public FormulaEvaluator(IReportObject context)
        {
            m_Context = new ResultValueArithmetic(new ReportValue(context));
        }

        /// <summary>
        /// A formula with a parse error gives that error as value. With unwrapResult, a report
        /// object result is replaced by its default value; without it, only objects that are
        /// IAutoDefaultValue are.
        /// </summary>
        public ReportValue Evaluate(ReportFormula formula, bool unwrapResult)
        {
            // A formula that failed to parse has no usable tree, so it is never walked.
            if (formula.ParseError != null)
                return new ReportValue(formula.ParseError);
            try
            {
                // The root is cast to FormulaTreeNode, so a root of any other type throws
                // InvalidCastException here, which the catch below does not handle.
                ResultValueArithmetic result = Evaluate((FormulaTreeNode)formula.FormulaRootNode);
                if (unwrapResult)
                    return ((ResultValueArithmetic)result.Unwrapped).ReportValue;
                return result.UnwrappedIfAutoDefaultValue.ReportValue;
            }
            catch (FormulaEvaluationException exception)
            {
                // Evaluation failures reach callers as an error value, never as an exception.
                return new ReportValue(exception);
            }
        }

        private ResultValueArithmetic Evaluate(FormulaTreeNode node)
        {
            try
            {
                // Every operation must return a ResultValueArithmetic, or this cast throws.
                return (ResultValueArithmetic)EvaluateNode(node);
            }
            catch (FormulaEvaluationException exception)
            {
                // Each recursive level catches and rethrows, so only the deepest frame finds the
                // node unset; the error therefore points at the innermost failing node, and the
                // bare throw keeps the original stack trace.
                if (exception.FormulaTreeNode == null)
                    exception.FormulaTreeNode = node;
                throw;
            }
        }

        private IReportValueArithmetic EvaluateNode(FormulaTreeNode node)
        {
            switch (node.Type)
            {
                case FormulaNodeType.ConstNumber:
                    return m_Context.ConstNumber(node);
                case FormulaNodeType.ConstString:
                    return m_Context.ConstString(node);
                case FormulaNodeType.Parenthesis:
                    // A parenthesis adds no value of its own; the result is its inner node's.
                    return Evaluate(node.LeftNode);
                case FormulaNodeType.Identifier:
                    return m_Context.ComputeVariable(node.Identifier, Arguments(node));
                case FormulaNodeType.OperatorDot:
                    {
                        ResultValueArithmetic owner = Evaluate(node.LeftNode);
                        if (owner.IsError)
                            return owner;
                        FormulaTreeNode member = node.RightNode;
                        // The member's arguments are evaluated by Arguments against the report
                        // context, not against owner, so in a.b(x) the x is looked up on the
                        // report object.
                        return owner.ComputeVariable(member.Identifier, Arguments(member));
                    }
                case FormulaNodeType.OperatorNeg:
                    return Unary(node, value => value.Negated);
                case FormulaNodeType.OperatorNot:
                    return Unary(node, value => value.Inverse);
                case FormulaNodeType.OperatorIsBetween:
                case FormulaNodeType.OperatorIsNotBetween:
                    {
                        // All three operands are evaluated before any check; the error reported is
                        // the first one in the order value, lower, upper.
                        ResultValueArithmetic value = Evaluate(Parameter(node, 0));
                        ResultValueArithmetic lower = Evaluate(Parameter(node, 1));
                        ResultValueArithmetic upper = Evaluate(Parameter(node, 2));
                        ResultValueArithmetic error = FirstError(value, lower, upper);
                        if (error != null)
                            return error;
                        IReportValueArithmetic between = value.IsBetween(lower, upper);
                        return node.Type == FormulaNodeType.OperatorIsBetween ? between : between.Inverse;
                    }
            }

            // Every remaining type is binary. Both sides are always evaluated, so AND and OR do
            // not short-circuit; a left error is preferred over a right one.
            ResultValueArithmetic left = Evaluate(node.LeftNode);
            ResultValueArithmetic right = Evaluate(node.RightNode);
            ResultValueArithmetic firstError = FirstError(left, right);
            if (firstError != null)
                return firstError;
            switch (node.Type)
            {
                case FormulaNodeType.OperatorAdd: return left.Add(right);
                case FormulaNodeType.OperatorSub: return left.Sub(right);
                case FormulaNodeType.OperatorMul: return left.Mul(right);
                case FormulaNodeType.OperatorDiv: return left.Div(right);
                case FormulaNodeType.OperatorPow: return left.Power(right);
                case FormulaNodeType.OperatorAnd: return left.And(right);
                case FormulaNodeType.OperatorOr: return left.Or(right);
                case FormulaNodeType.OperatorEqual: return left.Equal(right);
                // Negated forms are built from the positive ones: <= is "not greater" and >= is
                // "not less", so 3 <= 3 gives Greater false, inverted to true.
                case FormulaNodeType.OperatorNotEqual: return left.Equal(right).Inverse;
                case FormulaNodeType.OperatorLess: return left.Less(right);
                case FormulaNodeType.OperatorLessEqual: return left.Greater(right).Inverse;
                case FormulaNodeType.OperatorGreater: return left.Greater(right);
                case FormulaNodeType.OperatorGreaterEqual: return left.Less(right).Inverse;
                case FormulaNodeType.OperatorContains: return left.Contains(right);
                case FormulaNodeType.OperatorDoesNotContain: return left.Contains(right).Inverse;
                case FormulaNodeType.OperatorStartsWith: return left.StartsWith(right);
                case FormulaNodeType.OperatorDoesNotStartWith: return left.StartsWith(right).Inverse;
                case FormulaNodeType.OperatorEndsWith: return left.EndsWith(right);
                case FormulaNodeType.OperatorDoesNotEndWith: return left.EndsWith(right).Inverse;
                // A node type with no case here is reported as a general evaluation error on this
                // node.
                default: throw new FormulaEvaluationException(Resources.ERR_EVAL_GENERAL, node);
            }
        }

        private IReportValueArithmetic Unary(FormulaTreeNode node, System.Func<IReportValueArithmetic, IReportValueArithmetic> operation)
        {
            ResultValueArithmetic operand = Evaluate(node.LeftNode);
            // An Error operand is returned as it is, without applying the operation.
            return operand.IsError ? operand : operation(operand);
        }

        /// <summary>
        /// Returns the first Error operand in argument order, or null when none is an error.
        /// </summary>
        private static ResultValueArithmetic FirstError(params ResultValueArithmetic[] operands)
        {
            foreach (ResultValueArithmetic operand in operands)
            {
                if (operand.IsError)
                    return operand;
            }
            return null;
        }

        private static FormulaTreeNode Parameter(FormulaTreeNode node, int index)
        {
            // Parameters are stored behind the interface, so each one is cast back to the concrete
            // node type.
            return (FormulaTreeNode)((IFormulaTreeNode)node).GetParameter(index);
        }

        /// <summary>The call's arguments, each evaluated against the context.</summary>
        private ReportVariableArguments Arguments(FormulaTreeNode node)
        {
            // A call without parentheses or with "()" has ParameterCount 0 and gets an empty
            // argument list. Error values are not filtered out here; they are passed to the
            // variable like any other argument.
            var arguments = ReportVariableArguments.CreateWithNumberOfParameters(node.ParameterCount);
            for (int i = 0; i < node.ParameterCount; i++)
                arguments.SetItem(i, Evaluate(Parameter(node, i)).UnwrappedIfAutoDefaultValue);
            return arguments;
        }
    }
}
