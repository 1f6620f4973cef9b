/*
 * Wraps a single result of formula evaluation as an object paired with a ValueType tag that is
 * fixed at construction. Constructors and TryCreate classify the input, turning infinite or NaN
 * numbers into Error values and null strings into empty ones. Report objects that implement
 * IValueTypeExtensionReportObject can also answer as numbers, strings, times or booleans, through
 * a default value that is fetched once and cached. Other report objects are blocked from that by a
 * sentinel. Compare orders values first by a fixed type rank and then by content, and ToString
 * renders each type as formula-like text.
 */
using System;
using System.Globalization;
using Mivotor.Common.ReportFormula.Properties;

namespace Mivotor.Common.ReportFormula
{
    public class ReportValue : IComparable<ReportValue>
    {
        private readonly object m_Value;
        private readonly ValueType m_Type;
        /// <summary>
        /// Placeholder text that FormatErrorOutput uses when no other text is given.
        /// </summary>
        public const string NotAvailable = "n.a.";

        /// <summary>
        /// Unknown is assigned to a null report object. GetTypeName throws for Unknown and Void,
        /// while ToString returns an error text for them.
        /// </summary>
        public enum ValueType
        {
            Numeric,
            String,
            ReportObject,
            Time,
            Boolean,
            Error,
            Unknown,
            Void
        };

        /// <summary>
        /// Shared instances created on first use; their value and type are readonly.
        /// </summary>
        private static ReportValue s_True;
        private static ReportValue s_False;
        public static ReportValue True
        {
            get
            {
                if (s_True == null)
                {
                    s_True = new ReportValue(true);
                }
                return s_True;
            }
        }
        public static ReportValue False
        {
            get
            {
                if (s_False == null)
                {
                    s_False = new ReportValue(false);
                }
                return s_False;
            }
        }

        /// <summary>
        /// Non-finite input becomes an Error value, so a Numeric value always holds a finite
        /// double. For example, 1.0 / 0.0 gives ERR_INFINITE_VALUE and 0.0 / 0.0 gives
        /// ERR_NOT_A_NUMBER.
        /// </summary>
        public ReportValue(double value)
        {
            if (double.IsInfinity(value))
            {
                m_Value = new FormulaEvaluationException(Resources.ERR_INFINITE_VALUE);
                m_Type = ValueType.Error;
            }
            else if (double.IsNaN(value))
            {
                m_Value = new FormulaEvaluationException(Resources.ERR_NOT_A_NUMBER);
                m_Type = ValueType.Error;
            }
            else
            {
                m_Value = value;
                m_Type = ValueType.Numeric;
            }
        }
        public ReportValue(string value)
        {
            // A null string is stored as empty text, so StringValue does not throw for a
            // String-typed value.
            m_Value = value ?? String.Empty;
            m_Type = ValueType.String;
        }
        /// <summary>
        /// Report objects without IValueTypeExtensionReportObject, and a null object, get the
        /// sentinel as their cached default, so no implicit conversion to a primitive is attempted
        /// for them.
        /// </summary>
        public ReportValue(IReportObject value)
        {
            m_Value = value;
            if (m_Value != null)
            {
                m_Type = ValueType.ReportObject;
                if (!(value is IValueTypeExtensionReportObject))
                {
                    m_DefaultValue = s_NoImplicitConversion;
                }
            }
            else
            {
                m_Type = ValueType.Unknown;
                m_DefaultValue = s_NoImplicitConversion;
            }
        }
        public ReportValue(Exception value)
        {
            m_Value = value;
            m_Type = ValueType.Error;
        }
        public ReportValue(DateTime value)
            : this(new ReportDateTimeOffset(value))
        { }
        public ReportValue(DateTimeOffset value, bool isUnknownTimeOffset=false)
            : this(new ReportDateTimeOffset(value,isUnknownTimeOffset))
        { }
        public ReportValue(ReportDateTimeOffset reportDateTimeOffset)
        {
            m_Value = reportDateTimeOffset;
            m_Type = ValueType.Time;
        }
        public ReportValue(bool value)
        {
            m_Value = value;
            m_Type = ValueType.Boolean;
        }
        /// <summary>
        /// Copies the cached default as well, so a copy neither re-fetches it nor loses the
        /// sentinel.
        /// </summary>
        public ReportValue(ReportValue value)
        {
            m_Value = value.m_Value;
            m_Type = value.m_Type;
            m_DefaultValue = value.m_DefaultValue;
        }

        /// <summary>
        /// Only exact boxed types are recognized. An int is widened to double, so 3 becomes Numeric
        /// 3.0, while long, float, decimal or an IReportObject return null, just as a null argument
        /// does.
        /// </summary>
        public static ReportValue TryCreate(object argument)
        {
            ReportValue value = null;
            if (argument != null)
            {
                if (argument is double)
                {
                    value = new ReportValue((double)argument);
                }
                else if (argument is string)
                {
                    value = new ReportValue((string)argument);
                }
                else if (argument is bool)
                {
                    value = new ReportValue((bool)argument);
                }
                else if (argument is int)
                {
                    value = new ReportValue((double)(int)argument);
                }
                else if (argument is Exception)
                {
                    value = new ReportValue((Exception)argument);
                }
                else if (argument is DateTime)
                {
                    value = new ReportValue((DateTime)argument);
                }
                else if (argument is DateTimeOffset)
                {
                    value = new ReportValue((DateTimeOffset)argument);
                }
            }
            return value;
        }

        /// <summary>
        /// Strict variant of TryCreate: null throws ArgumentNullException, and an unrecognized type
        /// throws NotSupportedException naming the type.
        /// </summary>
        public static ReportValue Create(object argument)
        {
            if (argument == null)
            {
                throw new ArgumentNullException("argument");
            }
            ReportValue value = TryCreate(argument);
            if (value == null)
            {
                string message = string.Format("Not supported type {0}", argument.GetType());
                throw new NotSupportedException(message);
            }
            return value;
        }

        /// <summary>
        /// Looks at the wrapped object only, not at the cached default.
        /// </summary>
        public bool IsImplicitConversionAllowed
        {
            get
            {
                return m_Value is IValueTypeExtensionReportObject;
            }
        }

        /// <summary>
        /// Non-null marker: a non-null m_DefaultValue stops DefaultValue from asking the object,
        /// and as a plain Exception it matches none of the double, string, bool or time checks.
        /// </summary>
        private static readonly Exception s_NoImplicitConversion = new Exception();
        private object m_DefaultValue;
        /// <summary>
        /// Asks the report object for its default once and caches the result. A default that is
        /// itself a report object, or an exception while fetching it, is cached as a
        /// FormulaEvaluationException, so every typed accessor then falls through to its own error.
        /// A default whose Value is null is not cached and is fetched again on the next access.
        /// Values that are not report objects return m_DefaultValue as it is.
        /// </summary>
        private object DefaultValue
        {
            get
            {
                IReportObject reportObject = m_Value as IReportObject;
                if (reportObject != null && m_DefaultValue == null)
                {
                    try
                    {
                        ReportValue value = reportObject.GetDefaultValue();
                        if (value.Type == ValueType.ReportObject)
                        {
                            // DefaultValue should not return a ReportObject
                            m_DefaultValue = new FormulaEvaluationException("default value of a report object can't be another report object");
                        }
                        else
                        {
                            m_DefaultValue = value.Value;
                        }
                    }
                    catch (Exception exception)
                    {
                        m_DefaultValue = new FormulaEvaluationException(exception);
                    }
                }
                return m_DefaultValue;
            }
        }

        /// <summary>
        /// Each IsX and XValue pair looks at the wrapped value first and then at the report
        /// object's default. Type still says ReportObject when a default supplies the answer, so a
        /// value can be IsReportObject and IsNumeric at once.
        /// </summary>
        public bool IsNumeric
        {
            get
            {
                return m_Value is double || DefaultValue is double;
            }
        }
        public double NumericValue
        {
            get
            {
                if (m_Value is double)
                {
                    return (double)m_Value;
                }
                if (DefaultValue is double)
                {
                    return (double)DefaultValue;
                }
                throw new FormulaEvaluationException(Resources.ERR_EVAL_NUMERIC_EXPECTED);
            }
        }
        public bool IsString
        {
            get
            {
                return m_Value is string || DefaultValue is string;
            }
        }
        public string StringValue
        {
            get
            {
                string value = m_Value as string ?? DefaultValue as string;
                if (value != null)
                {
                    return value;
                }
                throw new FormulaEvaluationException(Resources.ERR_EVAL_STRING_EXPECTED);
            }
        }
        /// <summary>
        /// Unlike the pairs above, this check and IsError never consult the default value.
        /// </summary>
        public bool IsReportObject
        {
            get
            {
                return m_Value is IReportObject;
            }
        }
        public IReportObject ReportObjectValue
        {
            get
            {
                if (!IsReportObject)
                {
                    throw new FormulaEvaluationException(Resources.ERR_EVAL_OBJECT_EXPECTED);
                }
                return (IReportObject)m_Value;
            }
        }
        public bool IsTime
        {
            get
            {
                return m_Value is ReportDateTimeOffset || DefaultValue is ReportDateTimeOffset;
            }
        }
        /// <summary>
        /// Goes through TimeValueAdv, so it has the same fallback and the same exception.
        /// </summary>
        public DateTime TimeValue
        {
            get
            {
                return TimeValueAdv.DateTime;
            }
        }
        public ReportDateTimeOffset TimeValueAdv
        {
            get
            {
                if (m_Value is ReportDateTimeOffset)
                {
                    return (ReportDateTimeOffset)m_Value;
                }
                if (DefaultValue is ReportDateTimeOffset)
                {
                    return (ReportDateTimeOffset)DefaultValue;
                }
                throw new FormulaEvaluationException(Resources.ERR_EVAL_TIME_EXPECTED);
            }
        }
        /// <summary>
        /// Throws instead of returning false when the value is not boolean.
        /// </summary>
        public bool IsTrue
        {
            get
            {
                return BooleanValue;
            }
        }
        public bool IsBoolean
        {
            get
            {
                return m_Value is bool || DefaultValue is bool;
            }
        }
        public bool BooleanValue
        {
            get
            {
                if (m_Value is bool)
                {
                    return (bool)m_Value;
                }
                if (DefaultValue is bool)
                {
                    return (bool)DefaultValue;
                }
                throw new FormulaEvaluationException(Resources.ERR_EVAL_BOOLEAN_EXPECTED);
            }
        }
        public bool IsError
        {
            get
            {
                return m_Value is Exception;
            }
        }
        public Exception ErrorValue
        {
            get
            {
                if (!IsError)
                {
                    throw new FormulaEvaluationException(Resources.ERR_EVAL_ERROR_EXPECTED);
                }
                return (Exception)m_Value;
            }
        }

        public object Value
        {
            get
            {
                return m_Value;
            }
        }

        public ValueType Type
        {
            get
            {
                return m_Type;
            }
        }

        public string TypeName
        {
            get
            {
                return GetTypeName(Type);
            }
        }

        /// <summary>
        /// Unknown and Void fall to the default branch and throw.
        /// </summary>
        public static string GetTypeName(ValueType type)
        {
            switch (type)
            {
                case ValueType.Numeric:
                    return Resources.NAME_TYPE_NUMERIC;
                case ValueType.String:
                    return Resources.NAME_TYPE_STRING;
                case ValueType.Time:
                    return Resources.NAME_TYPE_TIME;
                case ValueType.Boolean:
                    return Resources.NAME_TYPE_BOOLEAN;
                case ValueType.ReportObject:
                    return Resources.NAME_TYPE_OBJECT;
                case ValueType.Error:
                    return Resources.NAME_TYPE_ERROR;
                default:
                    throw new FormulaEvaluationException(Resources.ERR_EVAL_UNKNOWN_VALUE_TYPE);
            }
        }

        /// <summary>
        /// Uses the invariant culture, so the output does not depend on the thread culture; for
        /// example, 1.5 prints as 1.5, never as 1,5.
        /// </summary>
        public override string ToString()
        {
            return ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Dispatches on Type, not on the IsX checks, so a report object with a numeric default
        /// still prints through its own ToString. Strings are quoted, so abc becomes "abc", and
        /// errors print as ###message###. The provider is passed only to numbers, times and
        /// booleans.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            switch (Type)
            {
                case ValueType.Numeric:
                    return NumericValue.ToString(provider);
                case ValueType.String:
                    return '\"' + StringValue.ToString(provider) + '\"';
                case ValueType.ReportObject:
                    return ReportObjectValue.ToString();
                case ValueType.Time:
                    return TimeValue.ToString(provider);
                case ValueType.Boolean:
                    return BooleanValue.ToString(provider);
                case ValueType.Error:
                    return "###" + ErrorValue.Message + "###";
                default:
                    return Resources.ERR_EVAL_UNKNOWN_VALUE_TYPE;
            }
        }

        /// <summary>
        /// Return values of Compare, following the usual sign convention.
        /// </summary>
        const int XLessY = -1;
        const int XEqualsY = 0;
        const int XGreaterY = 1;

        /// <summary>
        /// Unlike the cached DefaultValue, this calls the report object every time and does not
        /// check IValueTypeExtensionReportObject. Failures come back as an Error value, and values
        /// that are not report objects return themselves.
        /// </summary>
        public ReportValue GetDefaultValue()
        {
            try
            {
                if (IsReportObject)
                {
                    return ReportObjectValue.GetDefaultValue();
                }
                return this;
            }
            catch (Exception exception)
            {
                return new ReportValue(exception);
            }
        }

        public static string FormatErrorOutput(Exception exception)
        {
            return FormatErrorOutput(exception, NotAvailable);
        }

        /// <summary>
        /// Only FormulaEvaluationException messages are shown: such an exception with message x
        /// gives "n.a. (x)", while any other exception, or null, gives just the placeholder text.
        /// </summary>
        public static string FormatErrorOutput(Exception exception, string naText)
        {
            string formattedString = naText;
            string message = exception != null ? exception.Message : null;
            if (message != null && !(exception is FormulaEvaluationException))
            {
                message = null;
            }
            if (message != null)
            {
                formattedString = string.Format("{0} ({1})", naText, message);
            }
            return formattedString;
        }

        /// <summary>
        /// Cross-type sort rank: time, number, string, boolean, error, then report objects at 100
        /// and Unknown or Void at 101. Values ranked 100 or above are compared by their text.
        /// </summary>
        static int TypeOrderCode(ReportValue value)
        {
            switch (value.Type)
            {
                case ValueType.Time:
                    return 0;
                case ValueType.Numeric:
                    return 1;
                case ValueType.String:
                    return 2;
                case ValueType.Boolean:
                    return 3;
                case ValueType.Error:
                    return 4;

                // to be treated the same
                case ValueType.ReportObject:
                    return 100;
                default:
                    return 101;
            }
        }

        /// <summary>
        /// Defaults to a case-insensitive comparison in the current culture, while ToString itself
        /// uses the invariant culture; CompareTo uses the same settings.
        /// </summary>
        public static int Compare(ReportValue x, ReportValue y)
        {
            return Compare(x, y, /*ignoreCase*/true, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Values of different rank sort by rank alone, so a time is less than any number. Equal
        /// ranks of 100 or more compare their ToString output, so two Unknown values compare equal.
        /// The rank uses Type only, so a report object's default value does not change its
        /// position.
        /// </summary>
        public static int Compare(
            ReportValue x, ReportValue y, bool ignoreCase, CultureInfo culture)
        {
            int xCode = TypeOrderCode(x);
            int yCode = TypeOrderCode(y);
            if (xCode != yCode || xCode >= 100)
            {
                // compare type names
                if (xCode < yCode)
                    return XLessY;
                if (xCode > yCode)
                    return XGreaterY;
                // note: this path treats all kinds of different reportobjects that have all the same 
                // type (100), all the same way, by just comparing their string representations, so
                // that is the best we can do with the current implementation of the IReportObject.
                return String.Compare(x.ToString(), y.ToString(), ignoreCase, culture);
            }
            // same type
            switch (x.Type)
            {
                case ValueType.String:
                    string xString = x.StringValue ?? String.Empty;
                    string yString = y.StringValue ?? String.Empty;
                    return String.Compare(xString, yString, ignoreCase, culture);
                // NaN cannot reach this branch because the constructor turns it into an Error, so
                // the three-way comparison always decides.
                case ValueType.Numeric:
                    double xNum = x.NumericValue;
                    double yNum = y.NumericValue;
                    if (xNum < yNum)
                        return XLessY;
                    if (xNum > yNum)
                        return XGreaterY;
                    return XEqualsY;
                case ValueType.Time:
                    return x.TimeValueAdv.CompareTo(y.TimeValueAdv);
                case ValueType.Error:
                    string xMessage = x.ErrorValue.Message;
                    string yMessage = y.ErrorValue.Message;
                    return String.Compare(xMessage, yMessage, ignoreCase, culture);
                // can only be boolean, and we just want to call ToString() and compare those
                default:
                    // Booleans compare as their text, so False sorts before True.
                    return String.Compare(x.ToString(), y.ToString(), ignoreCase, culture);
            }
        }

        public int CompareTo(ReportValue other)
        {
            return ReportValue.Compare(this, other,
                /*ignoreCase*/true, CultureInfo.CurrentCulture);
        }
    }
}
