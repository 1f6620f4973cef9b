/*
 * Wraps one ReportValue and evaluates formula operators on it, returning results as new wrappers
 * instead of changing this one. Every binary operator first resolves report objects on both sides
 * to their default values, requires the second operand to be a ResultValueArithmetic, then picks a
 * branch by the pair of value types (numeric, string, time, boolean) and throws
 * FormulaEvaluationException when no branch fits. String comparisons ignore case, and IsBetween is
 * composed from Less, Greater, Equal, Or and And, so it inherits their type rules. ComputeVariable
 * is the one operation that needs the wrapped value to stay an object.
 */
using System;
using System.Globalization;
using Mivotor.Common.ReportFormula.Properties;

namespace Mivotor.Common.ReportFormula
{
    internal class ResultValueArithmetic : IReportValueArithmetic
    {
        /// <summary>
        /// Backing field; IsError counts a null value as an error.
        /// </summary>
        private ReportValue m_ReportValue;

        public ReportValue ReportValue
        {
            get { return m_ReportValue; }
            set { m_ReportValue = value; }
        }

        /// <summary>
        /// Resolves one level only: an object is replaced by its GetDefaultValue result, called
        /// anew on each read, and that result is returned as is even if it is an object again.
        /// </summary>
        public ReportValue ReportValueNonObject
        {
            get
            {
                //If this is an object, request default value
                if (this.ReportValue.IsReportObject)
                {
                    return this.ReportValue.ReportObjectValue.GetDefaultValue();
                }
                else
                {
                    return this.ReportValue;
                }
            }
        }


        public ResultValueArithmetic(ReportValue reportValue)
        {
            this.ReportValue = reportValue;
        }

        /// <summary>
        /// Null throws the missing-operand error and any other IReportValueArithmetic
        /// implementation throws the invalid-operand error, so operators only combine instances of
        /// this class.
        /// </summary>
        private static ResultValueArithmetic CastSecondOperand(IReportValueArithmetic value)
        {
            if (value == null)
                throw new FormulaEvaluationException(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_MISSING_SECOND_OPERAND);
            var result = value as ResultValueArithmetic;
            if (result == null)
                throw new FormulaEvaluationException(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_INVALID_SECOND_OPERAND);
            return result;
        }

        /// <summary>
        /// Accepts only non-empty strings that match the invariant bool texts "True" or "False"
        /// ignoring case; "TRUE" gives true, while "yes" or "1" give null, which makes Equal fall
        /// through to its error.
        /// </summary>
        private static bool? ParseBooleanValue(ReportValue reportValue)
        {
            if (reportValue.IsString && !string.IsNullOrEmpty(reportValue.StringValue))
            {
                if (string.Equals(reportValue.StringValue, true.ToString(CultureInfo.InvariantCulture),
                    StringComparison.OrdinalIgnoreCase))
                    return true;
                if (string.Equals(reportValue.StringValue, false.ToString(CultureInfo.InvariantCulture),
                    StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return null;
        }

        #region IReportValueArithmetic Members

        /// <summary>
        /// Branch order matters: number plus number sums, number plus time adds days, string plus
        /// string concatenates, and time on the left adds the right operand's NumericValue as days;
        /// any other pair throws with the '+' sign and both type names.
        /// </summary>
        public IReportValueArithmetic Add(IReportValueArithmetic value)
        {
            var left = ReportValueNonObject;
            var right = CastSecondOperand(value).ReportValueNonObject;
            if (left.IsNumeric)
            {
                if (right.IsNumeric)
                {
                    return new ResultValueArithmetic(new ReportValue(
                        left.NumericValue + right.NumericValue));
                }
                // The number counts as days, so 1.5 plus a time gives that time moved 36 hours
                // later.
                if (right.IsTime)
                {
                    var r = right.TimeValueAdv;
                    return new ResultValueArithmetic(new ReportValue(
                        r.Add(TimeSpan.FromDays(left.NumericValue))));
                }
            }
            if (left.IsString && right.IsString)
            {
                return new ResultValueArithmetic(new ReportValue(
                    left.StringValue + right.StringValue));
            }
            // Only the left side is tested here, so time plus number gives the same result as
            // number plus time.
            if (left.IsTime)
            {
                return new ResultValueArithmetic(new ReportValue(
                    left.TimeValueAdv.Add(TimeSpan.FromDays(right.NumericValue))));
            }
            throw new FormulaEvaluationException(string.Format(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_INVALID_TYPES,
                '+', left.TypeName, right.TypeName));
        } //Add

        /// <summary>
        /// Time minus time yields a plain number of days, for example two times 36 hours apart give
        /// 1.5; time minus number moves the time back, and number minus time throws.
        /// </summary>
        public IReportValueArithmetic Sub(IReportValueArithmetic value)
        {
            var left = ReportValueNonObject;
            var right = CastSecondOperand(value).ReportValueNonObject;
            if (left.IsNumeric && right.IsNumeric)
            {
                return new ResultValueArithmetic(new ReportValue(
                    left.NumericValue - right.NumericValue));
            }
            if (left.IsTime)
            {
                if (right.IsTime)
                {
                    var l = left.TimeValueAdv;
                    return new ResultValueArithmetic(new ReportValue(
                        l.Subtract(right.TimeValueAdv).TotalDays));
                }
                if (right.IsNumeric)
                {
                    // Adding the negated day count is the inverse of Add, so (t + 2) - 2 gives t
                    // again.
                    return new ResultValueArithmetic(new ReportValue(
                        left.TimeValueAdv.Add(TimeSpan.FromDays(-right.NumericValue))));
                }
            }
            throw new FormulaEvaluationException(string.Format(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_INVALID_TYPES,
                '-', left.TypeName, right.TypeName));
        } //Sub

        /// <summary>
        /// Numbers only; a time or string operand throws the numeric-values error rather than the
        /// type-pair message used by Add and Sub.
        /// </summary>
        public IReportValueArithmetic Mul(IReportValueArithmetic value)
        {
            var left = ReportValueNonObject;
            var right = CastSecondOperand(value).ReportValueNonObject;
            if (left.IsNumeric && right.IsNumeric)
            {
                return new ResultValueArithmetic(new ReportValue(
                    left.NumericValue * right.NumericValue));
            }
            else
            {
                throw new FormulaEvaluationException(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_NUMERIC_VALUES_EXPECTED);
            }
        } //Mul

        /// <summary>
        /// Numbers only, like Mul.
        /// </summary>
        public IReportValueArithmetic Div(IReportValueArithmetic value)
        {
            var left = ReportValueNonObject;
            var right = CastSecondOperand(value).ReportValueNonObject;
            if (left.IsNumeric && right.IsNumeric)
            {
                return new ResultValueArithmetic(new ReportValue(
                    left.NumericValue / right.NumericValue));
            }
            else
            {
                throw new FormulaEvaluationException(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_NUMERIC_VALUES_EXPECTED);
            }
        } //Div

        /// <summary>
        /// Raises the left number to the right one through Math.Pow, so 2 ^ 3 gives 8; other types
        /// throw.
        /// </summary>
        public IReportValueArithmetic Power(IReportValueArithmetic value)
        {
            var left = ReportValueNonObject;
            var right = CastSecondOperand(value).ReportValueNonObject;
            if (left.IsNumeric && right.IsNumeric)
            {
                return new ResultValueArithmetic(new ReportValue(
                    Math.Pow(left.NumericValue, right.NumericValue)));
            }
            else
            {
                throw new FormulaEvaluationException(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_NUMERIC_VALUES_EXPECTED);
            }
        } //Power

        /// <summary>
        /// Both operands arrive already evaluated, so there is no short-circuiting; unlike Equal,
        /// strings such as "true" are not accepted here.
        /// </summary>
        public IReportValueArithmetic And(IReportValueArithmetic value)
        {
            var left = ReportValueNonObject;
            var right = CastSecondOperand(value).ReportValueNonObject;
            if (left.IsBoolean && right.IsBoolean)
            {
                return new ResultValueArithmetic(new ReportValue(left.BooleanValue && right.BooleanValue));
            }
            else
            {
                throw new FormulaEvaluationException(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_BOOLEAN_VALUES_EXPECTED);
            }
        } //And

        /// <summary>
        /// Same rules as And: both sides must be booleans after unwrapping.
        /// </summary>
        public IReportValueArithmetic Or(IReportValueArithmetic value)
        {
            var left = ReportValueNonObject;
            var right = CastSecondOperand(value).ReportValueNonObject;
            if (left.IsBoolean && right.IsBoolean)
            {
                return new ResultValueArithmetic(new ReportValue(left.BooleanValue || right.BooleanValue));
            }
            else
            {
                throw new FormulaEvaluationException(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_BOOLEAN_VALUES_EXPECTED);
            }
        } //Or

        /// <summary>
        /// Branches are tried in order and the first matching type pair wins; numeric against
        /// string, for example, reaches none and throws the cannot-compare error.
        /// </summary>
        public IReportValueArithmetic Equal(IReportValueArithmetic value)
        {
            var left = ReportValueNonObject;
            var right = CastSecondOperand(value).ReportValueNonObject;
            if (left.IsNumeric && right.IsNumeric)
            {
                return new ResultValueArithmetic(new ReportValue(
                    left.NumericValue == right.NumericValue));
            }
            else if (left.IsString && right.IsString)
            {
                // string.Compare with ignoreCase true makes "Abc" equal "aBC".
                return new ResultValueArithmetic(new ReportValue(
                    string.Compare(left.StringValue, right.StringValue, true) == 0));
            }
            else if (left.IsTime && right.IsTime)
            {
                return new ResultValueArithmetic(new ReportValue(
                    left.TimeValueAdv == right.TimeValueAdv));
            }
            else if (left.IsBoolean || right.IsBoolean)
            {
                // Only one side needs to be boolean; the other may be a "True"/"False" string, so
                // true equal "TRUE" gives true, while true equal 1 yields null here and throws
                // below.
                var leftBoolean = left.IsBoolean ? left.BooleanValue : ParseBooleanValue(left);
                var rightBoolean = right.IsBoolean ? right.BooleanValue : ParseBooleanValue(right);
                if (leftBoolean.HasValue && rightBoolean.HasValue)
                {
                    return new ResultValueArithmetic(new ReportValue(leftBoolean.Value == rightBoolean.Value));
                }
            }
            throw new FormulaEvaluationException(string.Format(
                Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_CANNOT_COMPARE, left.TypeName, right.TypeName));
        } //Equal

        /// <summary>
        /// Same type pairs as Equal except that a boolean against a string is not accepted;
        /// booleans order false before true.
        /// </summary>
        public IReportValueArithmetic Less(IReportValueArithmetic value)
        {
            var left = ReportValueNonObject;
            var right = CastSecondOperand(value).ReportValueNonObject;
            if (left.IsNumeric && right.IsNumeric)
            {
                return new ResultValueArithmetic(new ReportValue(
                    left.NumericValue < right.NumericValue));
            }
            else if (left.IsString && right.IsString)
            {
                return new ResultValueArithmetic(new ReportValue(
                    string.Compare(left.StringValue, right.StringValue, true) < 0));
            }
            else if (left.IsTime && right.IsTime)
            {
                return new ResultValueArithmetic(new ReportValue(
                    left.TimeValueAdv.CompareTo(right.TimeValueAdv) < 0));
            }
            else if (left.IsBoolean && right.IsBoolean)
            {
                //false < true
                return new ResultValueArithmetic(new ReportValue(
                    !left.BooleanValue && right.BooleanValue));
            }
            throw new FormulaEvaluationException(string.Format(
                Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_CANNOT_COMPARE, left.TypeName, right.TypeName));
        } //Less

        /// <summary>
        /// Mirror of Less with the same accepted pairs, ordering true after false.
        /// </summary>
        public IReportValueArithmetic Greater(IReportValueArithmetic value)
        {
            var left = ReportValueNonObject;
            var right = CastSecondOperand(value).ReportValueNonObject;
            if (left.IsNumeric && right.IsNumeric)
            {
                return new ResultValueArithmetic(new ReportValue(
                    left.NumericValue > right.NumericValue));
            }
            else if (left.IsString && right.IsString)
            {
                return new ResultValueArithmetic(new ReportValue(
                    string.Compare(left.StringValue, right.StringValue, true) > 0));
            }
            else if (left.IsTime && right.IsTime)
            {
                return new ResultValueArithmetic(new ReportValue(
                    left.TimeValueAdv.CompareTo(right.TimeValueAdv) > 0));
            }
            else if (left.IsBoolean && right.IsBoolean)
            {
                //true > false
                return new ResultValueArithmetic(new ReportValue(
                    left.BooleanValue && !right.BooleanValue));
            }
            throw new FormulaEvaluationException(string.Format(
                   Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_CANNOT_COMPARE, left.TypeName, right.TypeName));
        } //Greater

        /// <summary>
        /// Bounds may come in either order and both ends are inclusive; for 7 between 10 and 5, 10
        /// &lt; 5 is false, so the range is taken as 5 to 10 and the result is true.
        /// </summary>
        public IReportValueArithmetic IsBetween(IReportValueArithmetic firstBound,
            IReportValueArithmetic secondBound)
        {
            // Find out the direction of the range, because firstBound and secondBound can be in any order.
            var comparison = firstBound.Less(secondBound) as ResultValueArithmetic;
            // A comparison result that is not a ResultValueArithmetic is treated like true and
            // keeps the given order; equal bounds swap, which gives the same range.
            if (comparison == null || comparison.ReportValue.IsTrue)
                return IsBetweenOrderedRange(firstBound, secondBound);
            else
                return IsBetweenOrderedRange(secondBound, firstBound);
        }

        /// <summary>
        /// Evaluates (this &gt; lower or this = lower) and (this &lt; upper or this = upper) with
        /// all four comparisons computed; 5 between 5 and 10 passes because Equal(5) is true and
        /// Less(10) is true.
        /// </summary>
        private IReportValueArithmetic IsBetweenOrderedRange(IReportValueArithmetic lowerBound,
            IReportValueArithmetic upperBound)
        {
            return Greater(lowerBound).Or(Equal(lowerBound)).And(Less(upperBound).Or(Equal(upperBound)));
        }

        public IReportValueArithmetic Contains(IReportValueArithmetic value)
        {
            // IndexOf returns -1 only when there is no match, and an empty search string is found
            // at 0, so Contains with "" gives true; matching uses the current culture ignoring
            // case.
            return EvaluateStringFunction(value, (a, b) => a.IndexOf(b, StringComparison.CurrentCultureIgnoreCase) != -1);
        } //Contains

        public IReportValueArithmetic StartsWith(IReportValueArithmetic value)
        {
            return EvaluateStringFunction(value, (a, b) => a.StartsWith(b, StringComparison.CurrentCultureIgnoreCase));
        } //StartsWith

        public IReportValueArithmetic EndsWith(IReportValueArithmetic value)
        {
            return EvaluateStringFunction(value, (a, b) => a.EndsWith(b, StringComparison.CurrentCultureIgnoreCase));
        } //EndsWith

        /// <summary>
        /// Shared by Contains, StartsWith and EndsWith: both sides must be strings after
        /// unwrapping, and numbers or times are not converted, so "Report A" contains "report" is
        /// true but "Report 1" contains 1 throws.
        /// </summary>
        private IReportValueArithmetic EvaluateStringFunction(IReportValueArithmetic value, Func<string, string, bool> function)
        {
            var left = ReportValueNonObject;
            var right = CastSecondOperand(value).ReportValueNonObject;
            if (left.IsString && right.IsString)
            {
                var result = function(left.StringValue, right.StringValue);
                {
                    return new ResultValueArithmetic(new ReportValue(result));
                }
            }
            throw new FormulaEvaluationException(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_STRING_EXPECTED);
        }

        /// <summary>
        /// Uses the raw wrapped value rather than its default value, so this must hold a report
        /// object; anything else throws the object-expected error.
        /// </summary>
        public IReportValueArithmetic ComputeVariable(string variable, IReportVariableArguments arguments)
        {
            if (!this.ReportValue.IsReportObject)
                throw new FormulaEvaluationException(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_OBJECT_EXPECTED);

            IReportObject obj = this.ReportValue.ReportObjectValue;
            // The variable's value is wrapped as returned, so it may itself be an object for a
            // further ComputeVariable call.
            return new ResultValueArithmetic(obj.GetValue(variable, arguments));
        } //ComputeVariable

        /// <summary>
        /// Builds from node.ConstNumber without looking at the node type.
        /// </summary>
        public IReportValueArithmetic ConstNumber(IFormulaTreeNode node)
        {
            return new ResultValueArithmetic(new ReportValue(node.ConstNumber));
        }

        public IReportValueArithmetic ConstString(IFormulaTreeNode node)
        {
            return new ResultValueArithmetic(new ReportValue(node.ConstString));
        }

        /// <summary>
        /// Logical not for booleans only; a "True" string is not accepted here.
        /// </summary>
        public IReportValueArithmetic Inverse
        {
            get
            {
                var left = ReportValueNonObject;
                if (left.IsBoolean)
                {
                    return new ResultValueArithmetic(new ReportValue(!left.BooleanValue));
                }
                else
                {
                    throw new FormulaEvaluationException(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_BOOLEAN_EXPECTED);
                }
            }
        }

        /// <summary>
        /// Arithmetic negation for numbers only; a time value throws.
        /// </summary>
        public IReportValueArithmetic Negated
        {
            get
            {
                var left = ReportValueNonObject;
                if (left.IsNumeric)
                {
                    return new ResultValueArithmetic(new ReportValue(-left.NumericValue));
                }
                else
                {
                    throw new FormulaEvaluationException(Mivotor.Common.ReportFormula.Properties.Resources.ERR_EVAL_NUMERIC_EXPECTED);
                }
            }
        }

        /// <summary>
        /// Returns this same instance for non-objects, and a new wrapper of the default value for
        /// objects.
        /// </summary>
        public IReportValueArithmetic Unwrapped
        {
            get
            {
                if (this.ReportValue.IsReportObject)
                    return new ResultValueArithmetic(this.ReportValueNonObject);
                else
                    return this;
            }
        }

        /// <summary>
        /// Like Unwrapped, but only objects implementing IAutoDefaultValue are replaced by their
        /// default value; other objects keep their object form so ComputeVariable still works on
        /// them.
        /// </summary>
        public ResultValueArithmetic UnwrappedIfAutoDefaultValue
        {
            get
            {
                if (this.ReportValue.IsReportObject && this.ReportValue.ReportObjectValue is IAutoDefaultValue)
                    return new ResultValueArithmetic(this.ReportValueNonObject);
                else
                    return this;
            }
        }

        #endregion

        #region Implementation of IReportValueArithmetic

        /// <summary>
        /// The null check comes first so ReportValue.IsError is never read on a null value.
        /// </summary>
        public bool IsError
        {
            get
            {
                return ReportValue == null || ReportValue.IsError;
            }
        }

        #endregion
    }
}
