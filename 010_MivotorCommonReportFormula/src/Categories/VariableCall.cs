/*
 * Describes one use of a report variable, optionally under a category, and derives its default
 * header, unit, help topic and formula identifier from those descriptions. Create takes the last
 * element of a variable path as the variable and the element before it as the category.
 */
using System;
using System.Collections.Generic;
using Mivotor.Common.ReportFormula.Categories;
namespace Mivotor.Common.ReportFormula.Categories
{
	public class VariableCall
	{
		public IReportObject Context
		{
			get;
			private set;
		}

		public IReportVariableDescription Variable
		{
			get;
			private set;
		}

		public IReportVariableDescription Category
		{
			get;
			private set;
		}

		public string DefaultHeader
        {
            get
            {
				return this.Variable.HeaderText;
            }
        }

		public string DefaultUnit
        {
            get
            {
				return this.Variable.Dimension;
            }
        }

		public int HelpTopic
		{
			get
			{
				// A help topic of 0 counts as unset, so the category's topic is used instead:
				// variable 0 and category 42 give 42, while both 0 give 0.
				var help = this.Variable.HelpTopic;
				if (help == 0 && this.Category != null)
				{
					help = this.Category.HelpTopic;
				}
				return help;
			}
		}

		public string Formula
		{
			get
			{
				// With a category the identifier combines the category and variable ids through
				// FormulaHelper; otherwise it is the variable id alone.
				if (this.Category != null)
				{
					return FormulaHelper.GetCombinedId(new IReportVariableDescription[] { this.Category, this.Variable });
				}
				return this.Variable.Id;
			}
		}

		public VariableCall(IReportObject context, IReportVariableDescription variable)
		{
			// Only the variable is required; context may be null.
			if (variable == null)
			{
				throw new ArgumentNullException("variable");
			}

			this.Context = context;
			this.Variable = variable;
		}

		public VariableCall(IReportObject context, IReportVariableDescription variable, IReportVariableDescription category)
			: this(context, variable)
		{
			this.Category = category;
		}

		public VariableCall(IReportObject context, IReportVariableDescription variable, string prefix) :
			this(context, variable)
		{
			// A non-empty prefix builds a category: an object description keyed by the variable id
			// that holds just this variable, wrapped in a variable description named by the
			// prefix. A null or empty prefix leaves Category null.
			if (!String.IsNullOrEmpty(prefix))
			{
                var objDesc = new ReportObjectDescription(variable.Id, 0);
                objDesc.AddVariableDescription(variable);
                this.Category = new ReportVariableDescription(prefix, objDesc, 0);
			}
		}

		public static VariableCall Create(IReportObject context, 
		                                  IList<IReportVariableDescription> variables)
		{
            var count = variables.Count;
            // For [a, b, c] the variable is c and the category is b; a single item gives no
            // category, and an empty list returns null.
            if (count > 0)
            {
                var variable = variables[count - 1];
                IReportVariableDescription category = null;
                if (count > 1)
                {
                    category = variables[count - 2];
                }

                return new VariableCall(context, variable, category);
            }
            return null;
		}
	}
}
