/*
 * Describes how many parameters a report variable accepts, as an inclusive minimum and maximum
 * fixed at construction, along with settable editor-control and container types. The parameterless
 * and single-count constructors make both bounds equal (0, or the given count), and the
 * two-argument form stores the bounds as given.
 */
using System;

namespace Mivotor.Common.ReportFormula.Categories
{
    public class ReportVariableParameterDescription : IReportVariableParameterDescription
    {
        private int m_MinParameterCount;
        private int m_MaxParameterCount;
        private static ReportVariableParameterDescription m_NoParameters;

        public ReportVariableParameterDescription()
        {
            m_MinParameterCount = 0;
            m_MaxParameterCount = 0;
        }

        public ReportVariableParameterDescription(int parameterCount)
        {
            m_MinParameterCount = parameterCount;
            m_MaxParameterCount = parameterCount;
        }

        public ReportVariableParameterDescription(int minParameterCount, int maxParameterCount)
        {
            m_MinParameterCount = minParameterCount;
            m_MaxParameterCount = maxParameterCount;
        }


        public int MinParameterCount => m_MinParameterCount;

        public int MaxParameterCount => m_MaxParameterCount;

        public Type EditorControlType { get; set; }

        public Type ParameterContainerType { get; set; }

        /// <summary>
        /// Lazily creates one 0-to-0 instance that ReportVariableDescription hands to every
        /// variable built without parameters, so setting its type properties changes them for all
        /// of those variables.
        /// </summary>
        public static ReportVariableParameterDescription NoParameters
        {
            get
            {
                if (m_NoParameters == null)
                {
                    m_NoParameters = new ReportVariableParameterDescription();
                }

                return m_NoParameters;
            }
        }
    }
}
