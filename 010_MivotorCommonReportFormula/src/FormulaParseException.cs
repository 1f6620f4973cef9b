using System;

namespace Mivotor.Common.ReportFormula
{
    /// <summary>
    /// A formula text that can't be parsed. Column is 1-based (the first character is column 1);
    /// 0 stands for the whole formula, -1 for an unknown position.
    /// </summary>
    public class FormulaParseException : Exception
    {
        public FormulaParseException(string message)
            : this(-1, message)
        {
        }

        public FormulaParseException(int column, string message)
            : base(message)
        {
            Column = column;
        }

        public int Column { get; private set; }
    }
}
