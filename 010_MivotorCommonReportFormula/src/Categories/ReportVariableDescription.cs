/*
 * Holds an immutable description of one report variable: id, display name, header text, return
 * type, an optional description of the object it returns, dimension, default format, parameter
 * description and help topic. Each public constructor forwards to the private one and fills in
 * what it omits. The header text defaults to the name, and name and header default to the return
 * object's ObjectName. Dimension and default format default to null, and the parameter description
 * defaults to the shared NoParameters instance. Overloads that take an object description set the
 * type to ReportObject unless that description is a value-type extension.
 */
using System;

namespace Mivotor.Common.ReportFormula.Categories
{
    public class ReportVariableDescription : IReportVariableDescription
    {
        public string Id => m_Id;
        public string Name => m_Name;
        public ReportValue.ValueType ReturnType => m_ReturnType;
        public IReportObjectDescription ReturnObjectDescription => m_ReturnObjectDescription;
        public string DefaultFormat => m_DefaultFormat;
        public string Dimension => m_Dimension;
        public string HeaderText => m_HeaderText;
        public IReportVariableParameterDescription ParameterDescription => m_ParameterDescription;
        public int HelpTopic => m_HelpTopic;

        private readonly string m_Id;
        private readonly string m_Name;
        private readonly string m_HeaderText;
        private readonly string m_Dimension;
        private readonly string m_DefaultFormat;
        private readonly ReportValue.ValueType m_ReturnType;
        private readonly IReportObjectDescription m_ReturnObjectDescription;
        private readonly IReportVariableParameterDescription m_ParameterDescription;
        private readonly int m_HelpTopic;

        /// <summary>
        /// Stores every argument as given without null checks; this is the only place where fields
        /// are assigned, so all defaulting rules live in the public overloads.
        /// </summary>
        private ReportVariableDescription(string id, string name, string headerText, ReportValue.ValueType returnType, IReportObjectDescription returnObjectDescription, string dimension, string defaultFormat, IReportVariableParameterDescription parameterDescription, int helpTopic)
        {
            m_Id = id;
            m_Name = name;
            m_HeaderText = headerText;
            m_Dimension = dimension;
            m_DefaultFormat = defaultFormat;
            // Only the object overloads can reach this branch, since the plain-valued ones pass a
            // null description; a value-type extension description makes ReturnType its
            // ExtendedType instead of ReportObject while ReturnObjectDescription still keeps the
            // description.
            var valueTypeExtensionDescription = returnObjectDescription as IValueTypeExtensionReportObjectDescription;
            if (valueTypeExtensionDescription != null)
            {
                m_ReturnType = valueTypeExtensionDescription.ExtendedType;
            }
            else
            {
                m_ReturnType = returnType;
            }
            m_ReturnObjectDescription = returnObjectDescription;
            m_ParameterDescription = parameterDescription;
            m_HelpTopic = helpTopic;
        }

        /// <summary>
        /// Object-valued variable with every optional field supplied; ReportObject is passed as the
        /// type and may be replaced as described in the private constructor.
        /// </summary>
        public ReportVariableDescription(string id, string name, string headerText, IReportObjectDescription returnObjectDescription, string dimension, string defaultFormat, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, name, headerText, ReportValue.ValueType.ReportObject, returnObjectDescription, dimension, defaultFormat, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Plain-valued variable with every field supplied; the null object description makes
        /// ReturnType exactly returnType.
        /// </summary>
        public ReportVariableDescription(string id, string name, string headerText, ReportValue.ValueType returnType, string dimension, string defaultFormat, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, name, headerText, returnType, (IReportObjectDescription)null, dimension, defaultFormat, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Same as the full object overload, but the header text repeats name.
        /// </summary>
        public ReportVariableDescription(string id, string name, IReportObjectDescription returnObjectDescription, string dimension, string defaultFormat, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, name, name, ReportValue.ValueType.ReportObject, returnObjectDescription, dimension, defaultFormat, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Name and header both come from returnObjectDescription.ObjectName, so a null description
        /// throws NullReferenceException before the private constructor runs.
        /// </summary>
        public ReportVariableDescription(string id, IReportObjectDescription returnObjectDescription, string dimension, string defaultFormat, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, returnObjectDescription.ObjectName, returnObjectDescription.ObjectName, ReportValue.ValueType.ReportObject, returnObjectDescription, dimension, defaultFormat, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Plain-valued with the header text repeating name.
        /// </summary>
        public ReportVariableDescription(string id, string name, ReportValue.ValueType returnType, string dimension, string defaultFormat, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, name, name, returnType, (IReportObjectDescription)null, dimension, defaultFormat, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Has no dimension: the single string after the object description is the default format,
        /// and Dimension stays null.
        /// </summary>
        public ReportVariableDescription(string id, string name, string headerText, IReportObjectDescription returnObjectDescription, string defaultFormat, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, name, headerText, ReportValue.ValueType.ReportObject, returnObjectDescription, (string)null, defaultFormat, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Plain-valued without dimension; the string just before parameterDescription is the
        /// default format.
        /// </summary>
        public ReportVariableDescription(string id, string name, string headerText, ReportValue.ValueType returnType, string defaultFormat, IReportVariableParameterDescription parameterDescription, int helpTopic)
          : this(id, name, headerText, returnType, (IReportObjectDescription)null, (string)null, defaultFormat, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Object-valued with name as header, no dimension, and a default format.
        /// </summary>
        public ReportVariableDescription(string id, string name, IReportObjectDescription returnObjectDescription, string defaultFormat, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, name, name, ReportValue.ValueType.ReportObject, returnObjectDescription, (string)null, defaultFormat, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Name and header come from ObjectName, and Dimension is null; a null description throws
        /// while the arguments are evaluated.
        /// </summary>
        public ReportVariableDescription(string id, IReportObjectDescription returnObjectDescription, string defaultFormat, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, returnObjectDescription.ObjectName, returnObjectDescription.ObjectName, ReportValue.ValueType.ReportObject, returnObjectDescription, (string)null, defaultFormat, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Plain-valued with name as header, no dimension, and a default format.
        /// </summary>
        public ReportVariableDescription(string id, string name, ReportValue.ValueType returnType, string defaultFormat, IReportVariableParameterDescription parameterDescription, int helpTopic)
          : this(id, name, name, returnType, (IReportObjectDescription)null, (string)null, defaultFormat, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Object-valued without dimension or default format, both of which stay null.
        /// </summary>
        public ReportVariableDescription(string id, string name, string headerText, IReportObjectDescription returnObjectDescription, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, name, headerText, ReportValue.ValueType.ReportObject, returnObjectDescription, (string)null, (string)null, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Plain-valued with both dimension and default format left null.
        /// </summary>
        public ReportVariableDescription(string id, string name, string headerText, ReportValue.ValueType returnType, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, name, headerText, returnType, (IReportObjectDescription)null, (string)null, (string)null, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Object-valued with name as header and neither dimension nor default format.
        /// </summary>
        public ReportVariableDescription(string id, string name, IReportObjectDescription returnObjectDescription, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, name, name, ReportValue.ValueType.ReportObject, returnObjectDescription, (string)null, (string)null, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Takes only id, object description, parameters and help topic; all text comes from
        /// ObjectName.
        /// </summary>
        public ReportVariableDescription(string id, IReportObjectDescription returnObjectDescription, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, returnObjectDescription.ObjectName, returnObjectDescription.ObjectName, ReportValue.ValueType.ReportObject, returnObjectDescription, (string)null, (string)null, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// Plain-valued with name as header and neither dimension nor default format.
        /// </summary>
        public ReportVariableDescription(string id, string name, ReportValue.ValueType returnType, IReportVariableParameterDescription parameterDescription, int helpTopic)
            : this(id, name, name, returnType, (IReportObjectDescription)null, (string)null, (string)null, parameterDescription, helpTopic)
        {
        }

        /// <summary>
        /// This overload and all later ones take no parameter description and receive the shared
        /// NoParameters instance, which has minimum and maximum counts of 0; otherwise it matches
        /// the full object overload.
        /// </summary>
        public ReportVariableDescription(string id, string name, string headerText, IReportObjectDescription returnObjectDescription, string dimension, string defaultFormat, int helpTopic)
            : this(id, name, headerText, ReportValue.ValueType.ReportObject, returnObjectDescription, dimension, defaultFormat, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// Plain-valued with all text fields supplied and no parameters.
        /// </summary>
        public ReportVariableDescription(string id, string name, string headerText, ReportValue.ValueType returnType, string dimension, string defaultFormat, int helpTopic)
            : this(id, name, headerText, returnType, (IReportObjectDescription)null, dimension, defaultFormat, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// Object-valued with name as header, dimension and format, and no parameters.
        /// </summary>
        public ReportVariableDescription(string id, string name, IReportObjectDescription returnObjectDescription, string dimension, string defaultFormat, int helpTopic)
            : this(id, name, name, ReportValue.ValueType.ReportObject, returnObjectDescription, dimension, defaultFormat, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// Object-valued with name and header from ObjectName and no parameters; a null description
        /// throws.
        /// </summary>
        public ReportVariableDescription(string id, IReportObjectDescription returnObjectDescription, string dimension, string defaultFormat, int helpTopic)
            : this(id, returnObjectDescription.ObjectName, returnObjectDescription.ObjectName, ReportValue.ValueType.ReportObject, returnObjectDescription, dimension, defaultFormat, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// Plain-valued with name as header, dimension and format, and no parameters.
        /// </summary>
        public ReportVariableDescription(string id, string name, ReportValue.ValueType returnType, string dimension, string defaultFormat, int helpTopic)
            : this(id, name, name, returnType, (IReportObjectDescription)null, dimension, defaultFormat, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// Object-valued with a header and a default format but no dimension or parameters.
        /// </summary>
        public ReportVariableDescription(string id, string name, string headerText, IReportObjectDescription returnObjectDescription, string defaultFormat, int helpTopic)
            : this(id, name, headerText, ReportValue.ValueType.ReportObject, returnObjectDescription, (string)null, defaultFormat, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// Plain-valued with a header and a default format but no dimension or parameters.
        /// </summary>
        public ReportVariableDescription(string id, string name, string headerText, ReportValue.ValueType returnType, string defaultFormat, int helpTopic)
          : this(id, name, headerText, returnType, (IReportObjectDescription)null, (string)null, defaultFormat, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// Object-valued with name as header, only a default format, and no parameters.
        /// </summary>
        public ReportVariableDescription(string id, string name, IReportObjectDescription returnObjectDescription, string defaultFormat, int helpTopic)
            : this(id, name, name, ReportValue.ValueType.ReportObject, returnObjectDescription, (string)null, defaultFormat, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// Object-valued with text from ObjectName, only a default format, and no parameters.
        /// </summary>
        public ReportVariableDescription(string id, IReportObjectDescription returnObjectDescription, string defaultFormat, int helpTopic)
            : this(id, returnObjectDescription.ObjectName, returnObjectDescription.ObjectName, ReportValue.ValueType.ReportObject, returnObjectDescription, (string)null, defaultFormat, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// Plain-valued with name as header, only a default format, and no parameters.
        /// </summary>
        public ReportVariableDescription(string id, string name, ReportValue.ValueType returnType, string defaultFormat, int helpTopic)
          : this(id, name, name, returnType, (IReportObjectDescription)null, (string)null, defaultFormat, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// Object-valued with name and header only; dimension and format are null and the
        /// parameters are NoParameters.
        /// </summary>
        public ReportVariableDescription(string id, string name, string headerText, IReportObjectDescription returnObjectDescription, int helpTopic)
            : this(id, name, headerText, ReportValue.ValueType.ReportObject, returnObjectDescription, (string)null, (string)null, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// Plain-valued with name and header only; every other field gets its default.
        /// </summary>
        public ReportVariableDescription(string id, string name, string headerText, ReportValue.ValueType returnType, int helpTopic)
            : this(id, name, headerText, returnType, (IReportObjectDescription)null, (string)null, (string)null, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// Object-valued with name used as header and every other field defaulted.
        /// </summary>
        public ReportVariableDescription(string id, string name, IReportObjectDescription returnObjectDescription, int helpTopic)
            : this(id, name, name, ReportValue.ValueType.ReportObject, returnObjectDescription, (string)null, (string)null, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// The smallest object overload: id, object description and help topic, with the text taken
        /// from ObjectName, so a null description throws.
        /// </summary>
        public ReportVariableDescription(string id, IReportObjectDescription returnObjectDescription, int helpTopic)
            : this(id, returnObjectDescription.ObjectName, returnObjectDescription.ObjectName, ReportValue.ValueType.ReportObject, returnObjectDescription, (string)null, (string)null, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }

        /// <summary>
        /// The smallest plain-valued overload: id, name as both name and header, type and help
        /// topic.
        /// </summary>
        public ReportVariableDescription(string id, string name, ReportValue.ValueType returnType, int helpTopic)
            : this(id, name, name, returnType, (IReportObjectDescription)null, (string)null, (string)null, (IReportVariableParameterDescription)ReportVariableParameterDescription.NoParameters, helpTopic)
        {
        }
    }
}
