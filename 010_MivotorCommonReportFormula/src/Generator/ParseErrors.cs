/*
 * Collects error and warning records produced while parsing a formula, in the order they are
 * added. Each record holds a kind, a message and an optional row and column, with -1 meaning the
 * position is unknown. The Add helpers build records and append them to a list that is created on
 * first use. The counters, FirstError and the string renderings scan that list and treat every
 * kind except Warning as an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Common.ReportFormula.Generator
{
    //
    // A helper class to collect all
    // parse error/warning message.
    //
    // If it has at least one error element,
    // the Boolean expression needs to be modified.
    //
    internal class ParseErrors
    {
        /// <summary>
        /// Can be read freely but not changed from outside, because every setter is protected and
        /// only the constructors assign values.
        /// </summary>
        public class Error
        {
            /// <summary>
            /// Only Warning counts as non-fatal; SyntaxError and SemanticError both count toward
            /// ErrorCount and can be returned by FirstError.
            /// </summary>
            public enum ErrorType
            {
                SyntaxError = 0, 
                SemanticError = 1,
                Warning = 2,
            }

            private ErrorType m_type; /* SyntaxError, SemanticError or Warning */
            private string m_errorMessage;
            private int m_row;
            private int m_column;

            public ErrorType Type
            {
                get { return m_type; }
                protected set { m_type = value; }
            }

            public string ErrorMessage
            {
                get { return m_errorMessage; }
                protected set { m_errorMessage = value; }
            }

            public int Row
            {
                get { return m_row; }
                protected set { m_row = value; }
            }

            public int Column
            {
                get { return m_column; }
                protected set { m_column = value; }
            }

            /// <summary>
            /// Checks only Row; the position-less constructor sets both Row and Column to -1
            /// together.
            /// </summary>
            public bool HasUnknownErrorPosition
            {
                get { return (this.Row < 0); }
            }

            public bool IsError
            {
                get { return (this.Type != ErrorType.Warning); }
            }

            public bool IsWarning
            {
                get { return (this.Type == ErrorType.Warning); }
            }

            public Error(ErrorType type, int row, int column, string message)
            {
                this.Type = type;
                this.Row = row;
                this.Column = column;
                this.ErrorMessage = message;
            }

            public Error(ErrorType type, string message)
            {
                this.Type = type;
                this.Row = -1;
                this.Column = -1;
                this.ErrorMessage = message;
            }

            /// <summary>
            /// Renders the kind, the position if known, and the message, e.g. "Syntax Error (2, 5):
            /// message" or "Warning: message".
            /// </summary>
            public override string ToString()
            {
                string message;
                switch (this.Type)
                {
                    case ErrorType.SyntaxError:
                        message = "Syntax Error";
                        break;
                    case ErrorType.SemanticError:
                        message = "Semantic Error";
                        break;
                    case ErrorType.Warning:
                        message = "Warning";
                        break;
                    default:
                        message = string.Empty;
                        break;
                }

                if (!this.HasUnknownErrorPosition)
                {
                    message += " (" + this.Row.ToString() + ", " + this.Column.ToString() + "): ";
                }
                else
                {
                    message += ": ";
                }

                message += this.ErrorMessage;

                return message;
            }

        }

        /// <summary>
        /// Reading this property creates the list if needed, which is why Count and the other
        /// readers check m_errorList directly before touching it.
        /// </summary>
        public List<Error> ErrorList
        {
            get
            {
                if (m_errorList == null)
                {
                    m_errorList = new List<Error>();
                }
                return m_errorList;
            }
        }

        public void AddError(Error.ErrorType type, int row, int column, string message)
        {
            this.ErrorList.Add(new Error(type, row, column, message));
        }

        public void AddError(Error.ErrorType type, string message)
        {
            this.ErrorList.Add(new Error(type, message));
        }

        public void AddSyntaxError(int row, int column, string message)
        {
            this.AddError(Error.ErrorType.SyntaxError, row, column, message);
        }

        public void AddSyntaxError(string message)
        {
            this.AddError(Error.ErrorType.SyntaxError, message);
        }

        public void AddSemanticError(int row, int column, string message)
        {
            this.AddError(Error.ErrorType.SemanticError, row, column, message);
        }

        public void AddSemanticError(string message)
        {
            this.AddError(Error.ErrorType.SemanticError, message);
        }

        public void AddWarning(int row, int column, string message)
        {
            this.AddError(Error.ErrorType.Warning, row, column, message);
        }

        public void AddWarning(string message)
        {
            this.AddError(Error.ErrorType.Warning, message);
        }

        /// <summary>
        /// Counts errors and warnings together, and returns 0 without creating the list.
        /// </summary>
        public int Count
        {
            get { return (m_errorList == null) ? 0 : m_errorList.Count; }
        }

        /// <summary>
        /// Example: a list of SyntaxError, Warning and SemanticError gives 2 here and 1 from
        /// WarningCount.
        /// </summary>
        public int ErrorCount
        {
            get
            {
                if (this.Count < 1) 
                { 
                    return 0; 
                }
                var count = 0;
                foreach (var e in this.ErrorList)
                {
                    if (e.IsError) 
                    { 
                        count += 1; 
                    }
                }
                return count;
            }
        }

        public int WarningCount
        {
            get
            {
                if (this.Count < 1)
                {
                    return 0;
                }
                var count = 0;
                foreach (var e in this.ErrorList)
                {
                    if (e.IsWarning)
                    {
                        count += 1;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Returns the earliest added record that is not a warning; it returns null when the list
        /// is empty or holds only warnings.
        /// </summary>
        public Error FirstError
        {
            get
            {
                if (this.Count > 0)
                {
                    foreach (var e in this.ErrorList)
                    {
                        if (e.IsError)
                        {
                            return e;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Puts each record on its own line ending in "\n", then a summary; an empty collector
        /// yields just "0 Error(s), 0 Warning(s).".
        /// </summary>
        public override string ToString()
        {
            var errorCount = this.ErrorCount;
            var warningCount = this.WarningCount;
            var message = string.Empty;
            if (this.Count > 0)
            {
                foreach (var e in this.ErrorList)
                {
                    message += e.ToString() + "\n";
                }
            }
            message += string.Format("{0} Error(s), {1} Warning(s).", errorCount, warningCount);
            return message;
        }

        /// <summary>
        /// Same layout as ToString, but warnings are skipped and left out of the summary count.
        /// </summary>
        public string ToStringErrorsOnly()
        {
            var message = string.Empty;
            var errorCount = this.ErrorCount;
            if (errorCount > 0)
            {
                foreach (var e in this.ErrorList)
                {
                    if (e.IsError)
                    {
                        message += e.ToString() + "\n";
                    }
                }
            }
            message += string.Format("{0} Error(s).", errorCount);
            return message;
        }

        /* member definitions */
        public const string InvalidConstNumber = "invalid ConstNumber";

        /// <summary>
        /// Null until the first AddError call or the first read of ErrorList.
        /// </summary>
        private List<Error> m_errorList;

    }
}
