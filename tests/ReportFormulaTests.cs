/*
 * Tests the report formula engine through two helpers that build a ReportHostObject from
 * "name=value" strings: Evaluate parses and computes a formula, and Expand fills a brace template.
 * The tests cover parsing into a tree and an invariant text form, operator precedence, and
 * conversion between a comma-decimal localization and the invariant form. They also cover
 * call-argument containers, syntax-error columns, evaluation errors carried as values, macros,
 * finding the node at a text position, and spreadsheet-style format codes. One test swaps the
 * current culture and restores it in finally.
 */
using System;
using System.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Start;
using Xunit;

namespace Embedded.Tests
{
    public class ReportFormulaTests
    {
        /// <summary>
        /// Parsing happens in the constructor, and faults come back from ComputeResult as error
        /// values rather than exceptions, which the error tests rely on.
        /// </summary>
        private static ReportValue Evaluate(string formula, params string[] values)
        {
            return new ReportFormula(formula).ComputeResult(ReportHostObject.FromArguments(values));
        }

        private static string Expand(string template, params string[] values)
        {
            return FormatFormulaInterpreter.InterpretFormula(template, ReportHostObject.FromArguments(values));
        }

        // Jobs

        [Fact]
        public void FormulaIsParsedAndEvaluatedOrItsSyntaxErrorReportedWithTheColumn()
        {
            var formula = new ReportFormula("peak.area * 2 > 20 AND NOT peak.name CONTAINS \"x\"");
            Assert.Null(formula.ParseError);
            // The invariant form drops the spaces and writes AND as &, while NOT and CONTAINS stay
            // spelled out.
            Assert.Equal("peak.area*2>20&NOT peak.name CONTAINS \"x\"", formula.InvariantFormula);
            // Each reference is listed, so peak appears twice.
            Assert.Equal(new[] { "peak", "peak" }, formula.FindAllReportCategories());
            ReportValue value = formula.ComputeResult(ReportHostObject.FromArguments(new[] { "peak.area=12.5", "peak.name=Caffeine" }));
            // 12.5 * 2 = 25, which is greater than 20, and "Caffeine" contains no x, so the result
            // is true.
            Assert.True(value.BooleanValue);

            var broken = new ReportFormula("peak.area * (2 +");
            Assert.Null(broken.FormulaRootNode);
            // The text is 16 characters long, and the parser runs out of input at column 17, one
            // past the end.
            Assert.Equal(17, broken.ParseError.Column);
            Assert.Equal("Syntax error at column 17.", broken.ParseError.Message);
        }

        [Fact]
        public void FormatTemplateIsExpandedWithNumberFormatAndUnit()
        {
            string text;
            // In {peak.area; 2; "mAU"}, the 2 sets the decimals and "mAU" follows after a space,
            // so 3.14159 becomes "3.14 mAU"; the out text holds the expansion.
            bool ok = FormatFormulaInterpreter.IsInterpretableWithoutReportFormulaErrors(
                "Area: {peak.area; 2; \"mAU\"} of {peak.name}", ReportHostObject.FromArguments(new[] { "peak.area=3.14159", "peak.name=Caffeine" }), out text);
            Assert.True(ok);
            Assert.Equal("Area: 3.14 mAU of Caffeine", text);
        }

        [Fact]
        public void NumbersAndDatesAreFormattedWithSpreadsheetFormatCodes()
        {
            // "0%" scales by 100 and rounds, so 0.256 gives 26%; "0.00E+00" turns 1234567.891 into
            // 1.23E+06.
            Assert.Equal("3.14 | 1,234,567.9 | 1.23E+06 | 26%",
                Expand("{x; \"0.00\"} | {y; \"#,##0.0\"} | {y; \"0.00E+00\"} | {z; \"0%\"}", "x=3.14159", "y=1234567.891", "z=0.256"));
            // With no code, a time prints as 06/May/2021 07:08; the dates on either side of the
            // nonexistent 1900-02-29 must come out unchanged.
            Assert.Equal("06/May/2021 07:08 | 1900-02-28 | 1900-03-01",
                Expand("{t} | {a; \"yyyy-mm-dd\"} | {b; \"yyyy-mm-dd\"}", "t=2021-05-06T07:08", "a=1900-02-28", "b=1900-03-01"));
        }

        [Fact]
        public void ReportValuesAreAddedAndSubtractedAsNumbersStringsAndTimes()
        {
            Assert.Equal(5.0, Evaluate("2 + 3").NumericValue);
            Assert.Equal("abcdef", Evaluate("\"abc\" + \"def\"").StringValue);
            // Adding a number to a time adds days: 1.5 days is 36 hours, so 2021-05-06 07:08
            // becomes 2021-05-07 19:08.
            Assert.Equal(new DateTime(2021, 5, 7, 19, 8, 0), Evaluate("t + 1.5", "t=2021-05-06T07:08").TimeValue);
            Assert.Equal(new DateTime(2021, 5, 5, 19, 8, 0), Evaluate("t - 0.5", "t=2021-05-06T07:08").TimeValue);
            // Subtracting one time from another gives the gap in days: 36 hours is 1.5.
            Assert.Equal(1.5, Evaluate("b - a", "a=2021-05-06T07:08", "b=2021-05-07T19:08").NumericValue);
        }

        [Fact]
        public void CallArgumentsAreReadIntoParameterContainerAndWrittenBack()
        {
            var parameters = new ChannelValueParameters();
            // The quoted argument is read as a string without its quotes.
            ParameterParseResult result = parameters.Parse(new[] { "\"UV_VIS_1\"", "3" }, ReportFormula.InvariantParserLocalization);
            Assert.True(result.IsSuccess);
            Assert.Equal("UV_VIS_1", parameters.Channel);
            // GetArguments writes the values back in parentheses, separated by commas under the
            // invariant localization.
            Assert.Equal("(\"UV_VIS_1\",3)", parameters.GetArguments(ReportFormula.InvariantParserLocalization));
        }

        // Rules the jobs rest on

        [Theory]
        [InlineData("2 + 3 * 4 ^ 2", "50")]
        [InlineData("(2 + 3) * 4", "20")]
        [InlineData("10 - 4 - 3", "3")]
        [InlineData("2 ^ 3 ^ 2", "64")]
        [InlineData("-2 ^ 2", "4")]
        [InlineData("1 = 1 OR 1 = 2 AND 1 = 2", "True")]
        [InlineData("NOT 1 = 2 & 2 > 1", "True")]
        [InlineData("3 IS NOT BETWEEN 5 AND 1", "False")]
        [InlineData("\"Caffeine\" DOESN'T START WITH \"caf\"", "False")]
        [InlineData("2 >= 2 AND 2 <= 1", "False")]
        [InlineData("2 <> 2 | \"true\" = (1 = 1)", "True")]
        public void OperatorsBindByPrecedence(string formula, string expected)
        {
            // From the cases: ^ binds tighter than *, groups left and applies after unary minus,
            // so 2 ^ 3 ^ 2 is 8 ^ 2 = 64 and -2 ^ 2 is 4. AND binds tighter than OR, and
            // subtraction groups left, so 10 - 4 - 3 = 3. BETWEEN accepts its bounds in either
            // order, START WITH ignores case, and the string "true" equals the boolean true.
            ReportValue value = Evaluate(formula);
            Assert.False(value.IsError, value.ToString());
            // The invariant culture gives True/False and dot decimals, so the expected strings
            // don't depend on the machine.
            Assert.Equal(expected, Convert.ToString(value.Value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Models a locale that writes decimals with a comma and so separates list items with ;,
        /// using de-DE number formatting.
        /// </summary>
        private class CommaDecimalLocalization : IParserLocalization
        {
            public char DecimalSeparator => ',';
            public char ListSeparator => ';';
            public NumberFormatInfo NumberFormat => CultureInfo.GetCultureInfo("de-DE").NumberFormat;
        }

        [Fact]
        public void LocalizedAndInvariantFormsReadEachOther()
        {
            var formula = new ReportFormula(new CommaDecimalLocalization(), "a.b(1,5; 2) > 1,5 AND NOT (c OR d)");
            Assert.Null(formula.ParseError);
            // The localized text keeps AND, NOT and OR as words and 1,5 with a comma, and the
            // invariant form turns them into &, NOT, | and 1.5, with , between arguments.
            Assert.Equal("a.b(1,5;2)>1,5 AND NOT (c OR d)", formula.FormulaRootNode.Formula);
            Assert.Equal("a.b(1.5,2)>1.5&NOT (c|d)", formula.InvariantFormula);

            // Setting InvariantFormula reparses the text, and Formula renders it back in the
            // localization: 0.5 becomes 0,5 and | becomes OR.
            formula.InvariantFormula = "x IS BETWEEN 0.5 AND 2 | y";
            Assert.Null(formula.ParseError);
            Assert.Equal("x IS BETWEEN 0,5 AND 2 OR y", formula.Formula);
        }

        [Fact]
        public void CallArgumentsAreReadAndWrittenInTheNumberFormatOfTheLocalizationGiven()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // The thread culture is de-DE, yet the invariant localization still reads and
                // writes 2.5 unchanged, so number parsing follows the localization passed in.
                CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("de-DE");
                var parameters = new ChannelValueParameters();
                parameters.Parse(new[] { "\"UV_VIS_1\"", "2.5" }, ReportFormula.InvariantParserLocalization);
                Assert.Equal("(\"UV_VIS_1\",2.5)", parameters.GetArguments(ReportFormula.InvariantParserLocalization));
                parameters.Parse(new[] { "\"UV_VIS_1\"", "1,5" }, new CommaDecimalLocalization());
                Assert.Equal("(\"UV_VIS_1\";1,5)", parameters.GetArguments(new CommaDecimalLocalization()));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("", 0, "The formula is empty.")]
        [InlineData("1 +", 4, "Syntax error at column 4.")]
        [InlineData("(1 + 2", 7, "\")\" expected.")]
        [InlineData("peak.", 6, "Identifier expected.")]
        [InlineData("1 2", 3, "End of formula expected.")]
        [InlineData("2 * 1e999", 5, "Invalid number.")]
        [InlineData("x IS BETWEEN 1 OR 2", 16, "\"AND\" expected.")]
        [InlineData("a DOESN'T MATCH b", 11, "\"CONTAIN\", \"START\" or \"END\" expected.")]
        [InlineData("a = \"open", 5, "Syntax error at column 5.")]
        [InlineData("a # b", 3, "End of formula expected.")]
        public void SyntaxErrorsGiveTheirColumn(string text, int column, string message)
        {
            // Columns are 1-based, and the empty formula reports 0. An unclosed string reports the
            // column of its opening quote, and an unknown character such as # stops the parse as
            // trailing text.
            var formula = new ReportFormula(text);
            Assert.Equal(column, formula.ParseError.Column);
            Assert.Equal(message, formula.ParseError.Message);
            // The same text through Evaluate yields an error value rather than a throw.
            Assert.True(Evaluate(text).IsError);
        }

        [Theory]
        [InlineData("\"abc\" * 2", "Numeric values are expected.", "\"abc\"*2")]
        [InlineData("1 AND 2 > 1", "Boolean values are expected.", "1&2>1")]
        [InlineData("\"a\" < 1", "A value of type String can't be compared with a value of type Numeric.", "\"a\"<1")]
        [InlineData("-\"a\"", "A numeric value is expected.", "-\"a\"")]
        [InlineData("(1 / 0 + 1) * 2", "The value is infinite.", null)]
        [InlineData("peak.width", "Unknown variable: width", "peak.width")]
        [InlineData("peak.area(2)", "0 parameter(s) expected for area.", "peak.area(2)")]
        [InlineData("peak + 1", "The object peak has no default value.", "peak+1")]
        public void EvaluationFaultsBecomeErrorValuesNamingTheNode(string text, string message, string node)
        {
            // Only peak.area is defined, so peak.width is unknown and peak alone has no default.
            // The test expects the node that raised the error, and none for the division case.
            ReportValue value = Evaluate(text, "peak.area=1");
            Assert.True(value.IsError);
            Assert.Equal(message, value.ErrorValue.Message);
            var fault = value.ErrorValue as FormulaEvaluationException;
            Assert.Equal(node, fault?.FormulaTreeNode?.Formula);
        }

        [Fact]
        public void MacrosAreExpandedBeforeParsing()
        {
            // $factor is replaced by 3 before parsing, giving 3 * 2 = 6; the $(...) form allows a
            // macro name with a space in it.
            Assert.Equal(6.0, Evaluate("$factor * peak.area", "$factor=3", "peak.area=2").NumericValue);
            Assert.Equal(6.0, Evaluate("$(the factor) * 2", "$the factor=3").NumericValue);
        }

        [Fact]
        public void NodeAtPositionIsTheInnermostCoveringIt()
        {
            // Positions are 0-based offsets: 6 falls inside "area", 4 on the dot, 10 on +, and 18
            // on the x inside the quotes. Position 11 is the space after + and belongs to no node.
            var formula = new ReportFormula("peak.area + f(1, \"x\")");
            Assert.Equal("area", formula.FindNodeAtFormulaPosition(6).Identifier);
            Assert.Equal(FormulaNodeType.OperatorDot, formula.FindNodeAtFormulaPosition(4).Type);
            Assert.Equal(FormulaNodeType.OperatorAdd, formula.FindNodeAtFormulaPosition(10).Type);
            Assert.Equal("x", formula.FindNodeAtFormulaPosition(18).ConstString);
            Assert.Null(formula.FindNodeAtFormulaPosition(11));
        }

        [Fact]
        public void InvalidFormatCodeGivesErrorTextAndIsKeptUnchangedOnTranslation()
        {
            // An unclosed bracket makes Format return "Invalid format", and ToLocalizedFormat
            // returns such a code as it is.
            Assert.Equal("Invalid format", FormatUtilities.Format("[Red", 1.0, false));
            Assert.Equal("[Red", FormatUtilities.ToLocalizedFormat("[Red"));
            // tzo prints the offset as +02:00, and mm after hh means minutes, while mm between dd
            // and yyyy means the month.
            Assert.Equal("06/05/2021 07:08 +02:00", FormatUtilities.FormatWithTimeOffset("dd/mm/yyyy hh:mm tzo",
                new ReportDateTimeOffset(new DateTimeOffset(2021, 5, 6, 7, 8, 0, TimeSpan.FromHours(2)), false), false));
        }
    }
}
