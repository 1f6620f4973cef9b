using System;
namespace Mivotor.Common.ReportFormula.Categories
{
	public static class ParameterContainerExtensions
	{
		public static string GetArgumentsWithoutParenthesis(this IParameterContainer values, IParserLocalization parserLocalization)
        {
            if (values != null)
            {
                var arguments = values.ToArgumentStrings(parserLocalization);
				// The separator comes from the localization, for example ";" in cultures that use
				// a decimal comma.
				var seperator = parserLocalization.ListSeparator.ToString();
                return string.Join(seperator, arguments);
            }
            return String.Empty;
        }

        public static string GetArguments(this IParameterContainer values, IParserLocalization parserLocalization)
        {
            var args = values.GetArgumentsWithoutParenthesis(parserLocalization);
            // Empty arguments produce no parentheses, so a call with no visible arguments is
            // emitted as the bare name.
            if (args.Length != 0)
            {
                args = "(" + args + ")";
            }
            return args;
        }

		public static IParameterContainer GetDefaults(
			this IReportVariableParameterDescription description,
			VariableCall call)
		{
			if (description == null)
			{
                throw new ArgumentNullException("description");
			}

			return CreateDefaultParameters(description.ParameterContainerType, call);
		}

		/// <summary>
		/// Creates a default instance for type <paramref name="type"/> by
		/// using the asssembly the type is defined in and (if present)
		/// calling <see cref="IInitializableForVariableCall.Initialize"/>.
		/// </summary>
		/// <param name="type">[Required] The type to create.</param>
		/// <param name="call">[Required] The variable call to create defaults for.</param>
        public static IParameterContainer CreateDefaultParameters(Type type, VariableCall call)
        {
            if (call == null)
            {
                throw new ArgumentNullException("call");
            }

			if (type != null)
			{
				var asm = type.Assembly;
				// Needs a public parameterless constructor. The instance is created by full name
				// from the type's own assembly.
				var ret = (IParameterContainer)asm.CreateInstance(type.FullName);

				var initializable = ret as IInitializableForVariableCall;

				if (initializable != null)
				{
					initializable.Initialize(call);
				}

				return ret;
			}

			// A null type yields null, while a null call throws even in that case.
			return null;
        }
	}
}
