/*
 * Three console commands drive the report formula library from the command line. The first parses
 * a formula and evaluates it against a context built from name=value arguments. The second expands
 * a format template against the same kind of context. The third reads the arguments of a single
 * call into a ChannelValueParameters container and prints what it holds. Each returns 0 on
 * success, 1 when parsing or evaluation fails and 2 on a usage error.
 */
using System;
using System.Linq;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Start
{
    internal static partial class Program
    {
        [Command("formula", "\"<formula>\" [name=value ...]  parses and evaluates a report formula against the values given (part 010)")]
        internal static int Formula(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: formula \"<formula>\" [name=value ...]");
                return 2;
            }
            // A failed parse shows up in ParseError, which is checked before the formula is
            // printed or evaluated.
            var formula = new ReportFormula(args[0]);
            if (formula.ParseError != null)
            {
                Console.WriteLine("Parse error at column {0}: {1}", formula.ParseError.Column, formula.ParseError.Message);
                return 1;
            }
            Console.WriteLine("Formula:    " + formula.InvariantFormula);
            Console.WriteLine("Categories: " + string.Join(", ", formula.FindAllReportCategories()));
            // Every argument after the formula becomes part of the evaluation context, and a
            // malformed one makes FromArguments throw before evaluation starts. Evaluation errors
            // come back inside the ReportValue and are tested with IsError.
            ReportValue value = formula.ComputeResult(ReportHostObject.FromArguments(args.Skip(1)));
            if (value.IsError)
            {
                var evaluationError = value.ErrorValue as FormulaEvaluationException;
                // The failing subformula is added only when the error is a
                // FormulaEvaluationException that carries a tree node; any other error prints its
                // message alone.
                string at = evaluationError != null && evaluationError.FormulaTreeNode != null
                    ? " (at \"" + evaluationError.FormulaTreeNode.Formula + "\")" : string.Empty;
                Console.WriteLine("Error:      " + value.ErrorValue.Message + at);
                return 1;
            }
            Console.WriteLine("Value:      {0} ({1})", value.ToString(), value.TypeName);
            return 0;
        }

        [Command("format", "\"<template>\" [name=value ...]  expands a format template such as \"Area: {peak.area; 2; \\\"mAU\\\"}\" (part 010)")]
        internal static int Format(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: format \"<template>\" [name=value ...]");
                return 2;
            }
            string text;
            // The expanded text is printed even when expansion reports errors, so only the exit
            // code tells success from failure.
            bool ok = FormatFormulaInterpreter.IsInterpretableWithoutReportFormulaErrors(
                args[0], ReportHostObject.FromArguments(args.Skip(1)), out text);
            Console.WriteLine(text);
            return ok ? 0 : 1;
        }

        [Command("parameters", "\"<call>\"  reads a call's arguments into the parameter container of channel values and writes them back (part 010)")]
        internal static int Parameters(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: parameters \"<call>\"   e.g. parameters 'area(\"UV_VIS_1\", 3)'");
                return 2;
            }
            var formula = new ReportFormula(args[0]);
            if (formula.ParseError != null)
            {
                Console.WriteLine("Parse error at column {0}: {1}", formula.ParseError.Column, formula.ParseError.Message);
                return 1;
            }
            // The root node is read as the call. For example, area("UV_VIS_1", 3) has two
            // parameters, and each is turned back into formula text in invariant notation before
            // the container parses it.
            IFormulaTreeNode call = formula.FormulaRootNode;
            string[] arguments = Enumerable.Range(0, call.ParameterCount)
                .Select(i => call.GetParameter(i).ToFormulaString(ReportFormula.InvariantParserLocalization)).ToArray();
            var parameters = new ChannelValueParameters();
            ParameterParseResult result = parameters.Parse(arguments, ReportFormula.InvariantParserLocalization);
            Console.WriteLine("Parsed:    " + (result.IsSuccess ? "yes" : "no: " + result.Error));
            Console.WriteLine("Channel:   " + parameters.Channel);
            Console.WriteLine("Decimals:  " + parameters.Decimals);
            Console.WriteLine("Expected:  " + string.Join(", ", result.NextExpectedParameters));
            // The call is printed as its identifier followed by whatever GetArguments writes back
            // from the container.
            Console.WriteLine("Arguments: " + call.Identifier + parameters.GetArguments(ReportFormula.InvariantParserLocalization));
            return result.IsSuccess ? 0 : 1;
        }
    }

    /// <summary>The host's parameters of a channel value: a channel name and a number of decimals (0 when left out).</summary>
    public class ChannelValueParameters : ParameterContainer
    {
        [Parameter(0)]
        public string Channel { get; set; }

        /// <summary>
        /// This is the call's second argument, and its Default of 0.0 is the 0 used when it is left
        /// out.
        /// </summary>
        [Parameter(1, Default = 0.0, HiddenIfDefault = true)]
        public double Decimals { get; set; }
    }
}
