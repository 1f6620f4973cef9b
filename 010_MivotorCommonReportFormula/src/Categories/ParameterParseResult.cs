using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Mivotor.Common.ReportFormula.Categories
{
    public class ParameterParseResult
    {
        public ParameterParseResult(IParameterContainer container, string[] arguments)
        {
            if (container == null)
            {
                throw new System.ArgumentNullException(nameof(container));
            }

			if (arguments == null)
            {
                throw new System.ArgumentNullException(nameof(arguments));
            }

            this.ArgumentList = arguments;
            this.Parameters = container;
            this.NextExpectedParameters = new List<string>();
		}

        /// <summary>
        /// Returns a string[] containing all separate arguments
        /// as given in the formula.
        /// </summary>
		public string[] ArgumentList
		{
            get;
            private set;
		}

		/// <summary>
		/// Returns the interpreted parameter settings.
		/// </summary>
		public IParameterContainer Parameters
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns true if the parser ran without any error.
        /// </summary>
        public bool IsSuccess
        {
            get
            {
                // Success is defined only by Error being null or empty, so setting an empty string
                // clears a failure.
                return string.IsNullOrEmpty(this.Error);
            }
        }

        /// <summary>
        /// Returns the error message in case an error occured. Will be empty
        /// if no error occurred.
        /// </summary>
        public string Error
        {
            get;
            set;
        }

        /// <summary>
        /// Returns a list containing the property names of the parameters,
        /// that must be present at the next parse location.
        /// </summary>
        public List<string> NextExpectedParameters
        {
            get;
            private set;
        }

        internal void AddNextExpectedCandidates(
			IEnumerable<PropertyInfo> candidates)
        {
            // Null means no suggestion. This is either because parsing used no defaults, or
            // because excess arguments cleared it.
            if (candidates != null)
            {
                // Entries are appended, so calling this more than once accumulates names.
                this.NextExpectedParameters.AddRange(
                        candidates.Select(c => c.Name));
            }
        }
	}
}
