using System;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// Option parameters for formatted report formula.
    /// </summary>
    [Flags]
    public enum FormatFormulaOptions
    {
        None = 0,

        /// <summary>
        /// Interpret format strings in Report Formulas as localized (the language as set on the computer).
        /// Native .NET format strings are not localized and need to use Invariant language culture.
        /// </summary>
        ReportFormulaFormatsAreLocalized = 1,

        /// <summary>
        /// Replaces invalid characters when calling ToFileName().
        /// </summary>
        ReplaceInvalidFileNameCharacters = 2,

        /// <summary>
        /// Enclosed string results with double quotes, and escapes any double quote character contained in the result.
        /// </summary>
        QuoteStringResults = 4,
    }

    /// <summary>
    /// Code may rely on the order of these values, so add new values at the end.
    /// </summary>
    public enum FormulaNodeType
    {
        OperatorAdd,            // +
        OperatorSub,            // -
        OperatorMul,            // *
        OperatorDiv,            // /
        OperatorPow,
        OperatorAnd,            // and
        OperatorOr,             // or
        OperatorEqual,          // equal
        OperatorNotEqual,       // NotEqual
        OperatorGreater,        // Greater
        OperatorGreaterEqual,   // >=
        OperatorLess,           // Less
        OperatorLessEqual,      // <=
        OperatorDot,            // object.property
        Parenthesis,            // ( and )
        Identifier,             // variable name or part of object identifier (left/rightNode contains the name of the variable)
        ConstString,            // string
        ConstNumber,            // double
        OperatorContains,       // Contains
        OperatorDoesNotContain, // Does not contain
        OperatorIsBetween,      // Is between
        OperatorIsNotBetween,   // Is not between
        OperatorStartsWith,     // Starts with
        OperatorDoesNotStartWith, // Does not start with
        OperatorEndsWith,       // Ends with
        OperatorDoesNotEndWith, // Does not end with
        OperatorNeg,            // -()
        OperatorNot,            // not
        Trigger,
    }
}
