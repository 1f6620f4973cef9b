/*
 * Edits the limits of a column's value type with one captioned text box per limit. AddBox lays the
 * boxes out in rows and hooks each box's Validating event to the subclass's Check. Check parses
 * every box, tests the entries against each other and against Limits (the values the data holds),
 * and shows any error beside its box. It writes the values to the type and raises TypeChanged only
 * when every entry is good and something changed. Setting Type refills the boxes and clears their
 * errors; until a type is set, Check does nothing.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Torrerix.Common.DataTypes;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.TypeControls
{
    /// <summary>
    /// Edits the limits of a column's value type. An entry is checked when the box is left: a
    /// faulty one shows its error beside the box and leaves the type as it was; a good one is
    /// written to the type and TypeChanged is raised. Limits are the values the data holds, which
    /// the type's limits must still allow.
    /// </summary>
    public abstract class TypeControlBase : UserControl
    {
        private readonly Label m_Title = new Label { AutoSize = true, Location = new Point(3, 3), Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        private readonly ErrorProvider m_ErrorProvider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };

        protected TypeControlBase()
        {
            Controls.Add(m_Title);
        }

        public event EventHandler TypeChanged;

        public string Title
        {
            get { return m_Title.Text; }
            set { m_Title.Text = value; }
        }

        /// <summary>
        /// When null, only the entries' own checks apply.
        /// </summary>
        public FieldLimits Limits { get; set; }

        /// <summary>The error shown at a box; empty when its entry is good.</summary>
        public string GetError(Control box)
        {
            return m_ErrorProvider.GetError(box);
        }

        protected TextBox AddBox(string caption, string name, int row)
        {
            // Rows are 28 pixels apart: row 0 has its label at y 28 and its box at y 25, and row 1
            // has them at 56 and 53.
            var label = new Label { Text = caption, AutoSize = true, Location = new Point(3, 28 + row * 28) };
            var box = new TextBox { Name = name, Location = new Point(110, 25 + row * 28), Width = 120 };
            // Validating is never cancelled, so focus can still leave a box with a faulty entry;
            // the error icon marks it instead.
            box.Validating += (sender, e) => Check();
            Controls.Add(label);
            Controls.Add(box);
            return box;
        }

        /// <summary>Checks the entries and writes them to the type when all are good.</summary>
        protected abstract void Check();

        protected void SetError(Control box, string error)
        {
            // An empty message clears the error icon of that box.
            m_ErrorProvider.SetError(box, error ?? string.Empty);
        }

        protected void OnTypeChanged()
        {
            TypeChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>Edits the smallest and largest value of a numeric type (blank or ∞ for none).</summary>
    public class TypeNumericControl : TypeControlBase
    {
        private readonly TextBox m_Minimum;
        private readonly TextBox m_Maximum;
        private TypeNumeric m_Type;

        public TypeNumericControl()
        {
            m_Minimum = AddBox("Minimum", "m_MinimumTextBox", 0);
            m_Maximum = AddBox("Maximum", "m_MaximumTextBox", 1);
        }

        public TypeNumeric Type
        {
            get { return m_Type; }
            set
            {
                m_Type = value;
                // A missing limit, or a null type, shows the matching infinity text, which
                // TryParse reads back as no limit.
                m_Minimum.Text = value?.Minimum.HasValue == true ? value.Minimum.Value.ToString(CultureInfo.CurrentCulture) : Resources.NegativeInfinity;
                m_Maximum.Text = value?.Maximum.HasValue == true ? value.Maximum.Value.ToString(CultureInfo.CurrentCulture) : Resources.PositiveInfinity;
                // Old errors are cleared because the boxes now hold the type's own values.
                SetError(m_Minimum, null);
                SetError(m_Maximum, null);
            }
        }

        /// <summary>
        /// Blank text or the infinity text gives true with null, meaning no limit. Other text is
        /// parsed in the current culture with Float style, so "1e3" gives 1000 and "abc" gives
        /// false.
        /// </summary>
        private static bool TryParse(string text, string infinity, out double? value)
        {
            value = null;
            text = (text ?? string.Empty).Trim();
            if (text.Length == 0 || text == infinity) return true;
            double number;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number)) return false;
            value = number;
            return true;
        }

        protected override void Check()
        {
            if (m_Type == null) return;
            double? minimum, maximum;
            bool minimumOk = TryParse(m_Minimum.Text, Resources.NegativeInfinity, out minimum);
            bool maximumOk = TryParse(m_Maximum.Text, Resources.PositiveInfinity, out maximum);
            string minimumError = minimumOk ? null : Resources.EnterValidNumericValue;
            string maximumError = maximumOk ? null : Resources.EnterValidNumericValue;
            if (minimumOk && maximumOk)
            {
                // Only one range error is shown at a time, in this order. Limits.Minimum is the
                // smallest value the data holds: with data down to 2 and an entered minimum of 5,
                // 2 < 5 sets the error. When Limits or its bound is null, the comparison is false.
                if (minimum.HasValue && maximum.HasValue && minimum.Value > maximum.Value)
                    minimumError = Resources.MinValueGreaterThanMaxValue;
                else if (minimum.HasValue && Limits?.Minimum < minimum.Value)
                    minimumError = Resources.NumericFieldMinValueError;
                else if (maximum.HasValue && Limits?.Maximum > maximum.Value)
                    maximumError = Resources.NumericFieldMaxValueError;
            }
            // Both boxes are set on every check, so fixing one entry also clears the message it
            // caused earlier.
            SetError(m_Minimum, minimumError);
            SetError(m_Maximum, maximumError);
            if (minimumError != null || maximumError != null) return;
            // Nullable equality treats two nulls as equal, so an unchanged pair raises no event.
            if (m_Type.Minimum == minimum && m_Type.Maximum == maximum) return;
            m_Type.Minimum = minimum;
            m_Type.Maximum = maximum;
            // The event fires only after both values are written, so handlers see a consistent
            // pair.
            OnTypeChanged();
        }
    }

    /// <summary>Edits the longest text a text type allows.</summary>
    public class TypeStringControl : TypeControlBase
    {
        private readonly TextBox m_MaxLength;
        private TypeString m_Type;

        public TypeStringControl()
        {
            m_MaxLength = AddBox("Maximum length", "m_MaxLengthTextBox", 0);
        }

        public TypeString Type
        {
            get { return m_Type; }
            set
            {
                m_Type = value;
                // No maximum length shows as a blank box.
                m_MaxLength.Text = value?.MaxLength.HasValue == true ? value.MaxLength.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
                SetError(m_MaxLength, null);
            }
        }

        protected override void Check()
        {
            if (m_Type == null) return;
            string text = m_MaxLength.Text.Trim();
            int length;
            string error = null;
            // Unlike the numeric limits, a maximum length is required, so blank is an error.
            if (text.Length == 0)
                error = Resources.StringFieldMaxLengthError;
            else if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.CurrentCulture, out length) || length <= 0)
                error = Resources.EnterValidNumericValue;
            else if (Limits != null && length < Limits.MaxLength)
                error = Resources.NumericFieldMinValueError;
            SetError(m_MaxLength, error);
            if (error != null) return;
            // length is not definitely assigned after the checks, so the text, already known to be
            // good, is parsed again.
            length = int.Parse(text, CultureInfo.CurrentCulture);
            if (m_Type.MaxLength == length) return;
            m_Type.MaxLength = length;
            OnTypeChanged();
        }
    }
}
