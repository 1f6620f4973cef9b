/*
 * Holds a fixed-size list of ReportValue arguments for a variadic call, filled either slot by slot
 * through SetItem or all at once from plain objects.
 */
using System.Linq;

namespace Mivotor.Common.ReportFormula
{
    public class ReportVariableArguments : IReportVariableArguments
    {
        private static ReportVariableArguments m_Empty;

        /// <summary>
        /// A single shared zero-length instance, handed out for every request of fewer than one
        /// argument.
        /// </summary>
        public static ReportVariableArguments Empty
        {
            get
            {
                if (m_Empty == null)
                {
                    m_Empty = new ReportVariableArguments(0);
                }
                return m_Empty;
            }
        }

        private ReportValue[] m_Arguments;

        private ReportVariableArguments(int count)
        {
            m_Arguments = new ReportValue[count];
        }

        private ReportVariableArguments(ReportValue[] arguments)
        {
            m_Arguments = arguments;
        }

        public int Count
        {
            get { return m_Arguments.Length; }
        }

        public ReportValue this[int index]
        {
            get
            {
                return m_Arguments[index];
            }
        }

        /// <summary>
        /// Slots start out null and stay null until they are set; the index must be below Count.
        /// </summary>
        internal void SetItem(int index, ResultValueArithmetic argument)
        {
            m_Arguments[index] = argument.ReportValue;
        }

        internal static ReportVariableArguments CreateWithNumberOfParameters(int count)
        {
            if (count < 1)
                return Empty;
            return new ReportVariableArguments(count);
        }
        
        /// <summary>
        /// Each object goes through ReportValue.Create, so a null or unsupported argument throws
        /// instead of producing a value.
        /// </summary>
        public static ReportVariableArguments CreateFromObjects(params object[] args)
        {
            ReportValue[] values = args.Select(arg => ReportValue.Create(arg)).ToArray();
            return new ReportVariableArguments(values);
        }
    }
}
