/*
 * A WinForms user control that edits one formula column of a report: its formula, header and unit
 * text, its number format, and an optional fixed channel and component. ColumnViewModel is built
 * on first access and links the three formula text boxes and the format list to it. Setting
 * Sequence gives those text boxes a shared custom formula source manager. Setting
 * ResultColumnModel, or any PropertyChanged from the column view model, runs UpdateControls. That
 * call enables the channel and component panels only when the parsed formula needs them, and
 * copies channel, component and format into the controls. m_HandleControlEvents is cleared while
 * code writes into controls, so the commit handlers do not echo those writes back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;

using Mivotor.Torrerix.Data;
using Mivotor.Torrerix.Data.Utilities;
using Mivotor.Torrerix.Evaluation.ReportCategories.Utilities;
using Mivotor.Torrerix.UserInterface.CommonControls.ReportFormulaEditor;
using Mivotor.Torrerix.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager
{
    public class ResultFormulaControl : UserControl
    {
        /// <summary>
        /// Built lazily by the ColumnViewModel getter, which also hooks its PropertyChanged and
        /// sets m_FormulaLineViewModel.
        /// </summary>
        private FormulaColumnViewModel m_FormulaColumnViewModel;
        /// <summary>
        /// The formula line of the column view model; it drives the parameter and help buttons.
        /// </summary>
        private FormulaLineViewModel m_FormulaLineViewModel;

        private ReportColumn m_ResultColumnModel;

        /// <summary>
        /// While false, the channel, component and format handlers ignore control events raised by
        /// code that is filling the controls.
        /// </summary>
        private bool m_HandleControlEvents = true;

        private string m_FixedChannel;
        private string m_Component;

        private ISequence m_Sequence;

        /// <summary>
        /// InitializeComponent must run before Sequence is set, because the setter writes to the
        /// text boxes. With the default null argument the setter does nothing, since m_Sequence is
        /// already null.
        /// </summary>
        public ResultFormulaControl(ISequence sequence = null)
        {
            InitializeComponent();

            Sequence = sequence;
        }

        /// <summary>
        /// Reads the channel combo text. The placeholder entry lists all components, and any other
        /// entry lists that channel's components. The earlier selection is kept if it is still
        /// listed, otherwise the first item is selected. When the lookup returns null, the list is
        /// left as it was.
        /// </summary>
        private void PopulateComponentComboBox()
        {
            IEnumerable<Mivotor.Torrerix.Data.IComponent> components;

            if (string.Equals(m_ChannelComboBox.Text, Resources.SELECTED_CHANNEL, StringComparison.CurrentCultureIgnoreCase))
            {
                components = ParameterEditorControlUtilities.GetAllComponents(Context);
            }
            else
            {
                string channelName = m_ChannelComboBox.Text;

                // if the user wants to use the quantitation channel we pass the aggregated channel internally
                if (string.Equals(channelName, ProcessingMethod.MsQuanChannelDisplayName, StringComparison.CurrentCultureIgnoreCase))
                {
                    channelName = "MS_Quantitation";
                }
                else if (string.Equals(channelName, ProcessingMethod.TicChannelDisplayName, StringComparison.CurrentCultureIgnoreCase))
                {
                    channelName = "TIC";
                }

                components = ParameterEditorControlUtilities.GetComponents(Context, channelName);
            }

            if (components != null)
            {
                string selectedComponentName = m_ComponentComboBox.SelectedItem as string;    // save selected item

                m_ComponentComboBox.Items.Clear();

                foreach (var c in components)
                {
                    m_ComponentComboBox.Items.Add(c.Name.ToString());
                }

                // Example: "A" was selected and the new list still contains "A", so "A" is
                // selected again; if "A" is gone, index 0 is selected instead.
                if (!string.IsNullOrEmpty(selectedComponentName) && m_ComponentComboBox.Items.Contains(selectedComponentName))
                {
                    m_ComponentComboBox.SelectedItem = selectedComponentName;  // set back selected item after filter
                    return;
                }

                if (m_ComponentComboBox.Items.Count > 0
                )
                {
                    m_ComponentComboBox.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// The placeholder is always added first, so SelectedIndex 0 is valid even when no channel
        /// names are returned.
        /// </summary>
        private void PopulateChannelComboBox()
        {
            IEnumerable<string> channelNames = ParameterEditorControlUtilities.GetChannelNames(Context);

            m_ChannelComboBox.Items.Clear();
            m_ChannelComboBox.Items.Add(Resources.SELECTED_CHANNEL);

            if (channelNames != null)
            {                
                foreach (var channelName in channelNames)
                {
                    string displayName = channelName;

                    // if the user wants to use the quantitation channel we pass the aggregated channel internally
                    if (channelName == "MS_Quantitation")
                    {
                        displayName = ProcessingMethod.MsQuanChannelDisplayName;
                    }
                    else if (channelName == "TIC")
                    {
                        displayName = ProcessingMethod.TicChannelDisplayName;
                    }

                    m_ChannelComboBox.Items.Add(displayName);
                }
            }
            
            m_ChannelComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Null means the current variable has no parameter editor; callers use this to enable the
        /// parameter button.
        /// </summary>
        private Type GetParameterEditorType()
        {
            return ParameterEditorWrapperDialog.GetEditorControlType(m_FormulaLineViewModel.CurrentVariableDescription);
        }

        /// <summary>
        /// Parses the text that comes before the trigger and returns the right-hand node of its
        /// Trigger root, or null when the root is missing or is not a Trigger.
        /// </summary>
        private IFormulaTreeNode GetTriggerFormulaNode(DotSeparatedIdentifierList identifiers)
        {
            string formulaText = identifiers.GetMatchedString(identifiers.Count - 1);    // last item of identifiers contains the formula text before the triger node

            var preTriggerFormula = new Mivotor.Common.ReportFormula.ReportFormula(m_FormulaLineViewModel.ParserLocalization, formulaText);

            var root = preTriggerFormula.FormulaRootNode;

            if (root != null && root.Type == FormulaNodeType.Trigger)
            {
                return root.RightNode;
            }

            return null;
        }

        /// <summary>
        /// Skipped while m_HandleControlEvents is false, for example when UpdateControls sets the
        /// combo text itself. The handler is detached so that writing Format does not run
        /// UpdateControls and overwrite the combo mid-edit, and finally reattaches it even if the
        /// setter throws.
        /// </summary>
        private void CopyFormatToModel()
        {
            if (m_HandleControlEvents)
            {
                try
                {
                    ColumnViewModel.PropertyChanged -= OnFormulaLineMediator_PropertyChanged;

                    ColumnViewModel.Format = m_FormatComboBox.Text;
                }
                finally
                {
                    ColumnViewModel.PropertyChanged += OnFormulaLineMediator_PropertyChanged;
                }
            }
        }

        private void UpdateControls(string formula)
        {
            m_HandleControlEvents = false;

            // Both panels start disabled, so a null or empty formula leaves channel and component
            // unavailable.
            m_ChannelPanel.Enabled = false;
            m_ComponentPanel.Enabled = false;
            
            if (!string.IsNullOrEmpty(formula))
            {
                var rf = new Mivotor.Common.ReportFormula.ReportFormula(formula);

                if (rf != null)
                {
                    m_ChannelPanel.Enabled = rf.RequiresChannel(CustomFormulaSource);
                    m_ComponentPanel.Enabled = rf.RequiresComponent(CustomFormulaSource);
                }
            }

            // When there is no column model, FixedChannel and Component keep their previous
            // values.
            if (ResultColumnModel != null)
            {
                FixedChannel = ResultColumnModel.FixedChannel;
                Component = ResultColumnModel.Component;
            }
            
            m_FormatComboBox.Text = ColumnViewModel.Format;

            m_ParameterButton.Enabled = GetParameterEditorType() != null;
            m_HelpButton.Enabled = m_FormulaLineViewModel.CanRequestHelp;

            m_HandleControlEvents = true;
        }

        /// <summary>
        /// Acts only on a real change. A new manager is made for the new sequence, and the same
        /// instance is shared by the formula, header and unit boxes.
        /// </summary>
        public ISequence Sequence
        {
            get
            {
                return m_Sequence;
            }
            set
            {
                if (m_Sequence != value)
                {
                    m_Sequence = value;

                    // The Sequence setter updates only the text boxes; the column view model keeps
                    // whatever source it was built with.
                    CustomFormulaSourceManager manager = new CustomFormulaSourceManager(m_Sequence);

                    m_FormulaTextBox.CustomFormulaSource = CustomFormulaSource;
                    m_FormulaTextBox.CustomFormulaSourceManager = manager;

                    m_HeaderTextBox.CustomFormulaSource = CustomFormulaSource;
                    m_HeaderTextBox.CustomFormulaSourceManager = manager;

                    m_UnitTextBox.CustomFormulaSource = CustomFormulaSource;
                    m_UnitTextBox.CustomFormulaSourceManager = manager;
                }
            }
        }

        /// <summary>
        /// Forwards to ColumnViewModel, which creates the view model on first use.
        /// </summary>
        public IReportObject Context
        {
            get
            {
                return ColumnViewModel.Context;
            }
            set
            {
                if (ColumnViewModel.Context != value)
                {
                    ColumnViewModel.Context = value;
                }
            }
        }

        /// <summary>
        /// The view model is built on first access with the CustomFormulaSource current at that
        /// time. Any getter that touches it, including Context and UpdateControls, can trigger this
        /// setup.
        /// </summary>
        public FormulaColumnViewModel ColumnViewModel
        {
            get
            {
                if (m_FormulaColumnViewModel == null)
                {
                    m_FormulaColumnViewModel = new FormulaColumnViewModel(CustomFormulaSource);
                    m_FormulaColumnViewModel.ParserLocalization = Mivotor.Common.ReportFormula.ReportFormula.CreateCurrentThreadParserLocalization();

                    m_FormulaColumnViewModel.PropertyChanged += OnFormulaLineMediator_PropertyChanged;

                    m_FormulaTextBox.Model = m_FormulaColumnViewModel.FormulaViewModel;
                    m_HeaderTextBox.Model = m_FormulaColumnViewModel.HeaderViewModel;
                    m_UnitTextBox.Model = m_FormulaColumnViewModel.UnitViewModel;
                 
                    m_FormulaLineViewModel = m_FormulaColumnViewModel.FormulaViewModel;
                    m_FormulaLineViewModel.PropertyChanged += OnFormulaLineViewModel_PropertyChanged;

                    // This runs only when the view model is first created, so the standard formats
                    // are added to the combo once.
                    m_FormatComboBox.Items.AddRange(FormulaColumnViewModel.GetStandardFormats(true).ToArray());
                    m_FormatComboBox.Text = m_FormulaColumnViewModel.Format;
                }

                return m_FormulaColumnViewModel;
            }
        }

        public ReportColumn ResultColumnModel
        {
            get
            {
                return m_ResultColumnModel;
            }
            // A null column passes a null formula to UpdateControls, which disables both panels.
            set
            {
                if (m_ResultColumnModel != value)
                {
                    m_ResultColumnModel = value;          

                    UpdateControls(m_ResultColumnModel != null ? m_ResultColumnModel.Formula : null);
                }
            }
        }

        public string FixedChannel
        { 
            get
            {
                return m_FixedChannel;
            }
            // A null or empty channel shows the placeholder entry. The component list is then
            // rebuilt for the new channel. Example: setting "" shows the placeholder, and all
            // components are listed.
            set
            {
                if (value != m_FixedChannel)
                {
                    m_HandleControlEvents = false;

                    m_FixedChannel = value;
                    m_ChannelComboBox.TextValue = m_FixedChannel;

                    if (string.IsNullOrEmpty(m_ChannelComboBox.TextValue))
                    {
                        m_ChannelComboBox.TextValue = Resources.SELECTED_CHANNEL;
                    }

                    PopulateComponentComboBox();

                    m_HandleControlEvents = true;
                }
            }
        }

        public string Component
        {
            get
            {
                return m_Component;
            }
            // Writes only the combo text; it does not check that the name is in the component
            // list.
            set
            {
                if (value != m_Component)
                {
                    m_HandleControlEvents = false;

                    m_Component = value;
                    m_ComponentComboBox.TextValue = m_Component;

                    m_HandleControlEvents = true;
                }
            }
        }

        /// <summary>
        /// Null when there is no sequence or when it does not implement ICustomFormulaSource.
        /// </summary>
        private ICustomFormulaSource CustomFormulaSource
        {
            get
            {
                return Sequence as ICustomFormulaSource;
            }
        }

        /// <summary>
        /// Takes the default parameters for the current variable call and parses into them the
        /// argument texts of the identifier at the current text position. It gives the dialog the
        /// formula before the trigger as context. On OK, the edited arguments are written back in
        /// the parser localization.
        /// </summary>
        private void OnFormulaParameter(object sender, EventArgs e)
        {
            Type type = GetParameterEditorType();

            if (type != null)
            {
                VariableCall variableCall = m_FormulaLineViewModel.GetVariableCall();

                IParameterContainer parameters = m_FormulaLineViewModel.CurrentVariableDescription.ParameterDescription.GetDefaults(variableCall);

                using (ParameterEditorWrapperDialog dlg = ParameterEditorWrapperDialog.Create(variableCall, parameters))
                {
                    var currentId = m_FormulaLineViewModel.GetIdentifierAtTextPosition();
                    
                    parameters.Parse(currentId.Arguments.Select(a => a.Text).ToArray(), m_FormulaLineViewModel.ParserLocalization);

                    IFormulaTreeNode contextFormula = GetTriggerFormulaNode(currentId);

                    dlg.SetContext(variableCall, contextFormula);

                    dlg.EditedParameters = parameters;

                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        string args = dlg.EditedParameters.GetArguments(m_FormulaLineViewModel.ParserLocalization);
                        m_FormulaLineViewModel.ReplaceArgumentsOfCurrentVariable(args);
                    }
                }
            }
        }

        private void OnHelp(object sender, EventArgs e)
        {
            m_FormulaLineViewModel.RequestHelpForCurrentVariable();
        }

        /// <summary>
        /// Both a list selection and validation copy the format, so text typed into the combo is
        /// also stored once it is validated.
        /// </summary>
        private void OnFormatSelectedValueChanged(object sender, EventArgs e)
        {
            CopyFormatToModel();
        }

        private void OnFormatValidated(object sender, EventArgs e)
        {
            CopyFormatToModel();
        }

        /// <summary>
        /// Commits are written back through FixedChannel, which also rebuilds the component list.
        /// </summary>
        private void OnChannelValueChangeCommitted(object sender, EventArgs e)
        {
            if (m_HandleControlEvents)
            {
                FixedChannel = m_ChannelComboBox.TextValue;
            }
        }

        private void OnComponentValueChangeCommitted(object sender, EventArgs e)
        {
            if (m_HandleControlEvents)
            {
                Component = m_ComponentComboBox.TextValue;
            }
        }

        /// <summary>
        /// Channels are filled before components, because PopulateComponentComboBox reads the
        /// selected channel text. Every other property change only refreshes the controls from the
        /// culture-invariant formula.
        /// </summary>
        private void OnFormulaLineMediator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Context")
            {
                PopulateChannelComboBox();
                PopulateComponentComboBox();
            }
                
            UpdateControls(ColumnViewModel.CultureInvariantFormula);
        }

        /// <summary>
        /// Only these two property names update the buttons; all others are ignored.
        /// </summary>
        private void OnFormulaLineViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentVariableDescription":
                    m_ParameterButton.Enabled = GetParameterEditorType() != null;
                    break;
                case "CurrentHelpTopic":
                    m_HelpButton.Enabled = m_FormulaLineViewModel.CanRequestHelp;
                    break;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the tooltip is added to components; child controls are disposed by the base
            // Control.Dispose through the Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResultFormulaControl));
            this.m_FormatSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_FlowLayoutPanel = new FlowLayoutPanel();
            this.m_ExpressionPanel = new System.Windows.Forms.Panel();
            this.m_FormulaSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_FormulaTextBox = new Mivotor.Torrerix.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.m_ParameterButton = new System.Windows.Forms.Button();
            this.m_HelpButton = new System.Windows.Forms.Button();
            this.m_HeaderPanel = new System.Windows.Forms.Panel();
            this.m_HeaderSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_HeaderTextBox = new Mivotor.Torrerix.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.m_UnitPanel = new System.Windows.Forms.Panel();
            this.m_UnitSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_UnitTextBox = new Mivotor.Torrerix.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.m_FormatPanel = new System.Windows.Forms.Panel();
            this.m_FormatComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_ChannelPanel = new System.Windows.Forms.Panel();
            this.m_ChannelSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ChannelComboBox = new Mivotor.Common.Controls.SpecialCaseComboBox();
            this.m_ComponentPanel = new System.Windows.Forms.Panel();
            this.m_ComponentSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ComponentComboBox = new Mivotor.Common.Controls.SpecialCaseComboBox();
            this.resultFormulaToolTip = new ToolTip(this.components);
            this.m_FlowLayoutPanel.SuspendLayout();
            this.m_ExpressionPanel.SuspendLayout();
            this.m_HeaderPanel.SuspendLayout();
            this.m_UnitPanel.SuspendLayout();
            this.m_FormatPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_FormatComboBox)).BeginInit();
            this.m_ChannelPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ChannelComboBox)).BeginInit();
            this.m_ComponentPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComponentComboBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_FormatSeparatorLine
            // 
            resources.ApplyResources(this.m_FormatSeparatorLine, "m_FormatSeparatorLine");
            this.m_FormatSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_FormatSeparatorLine.Image = null;
            this.m_FormatSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_FormatSeparatorLine.Name = "m_FormatSeparatorLine";
            this.m_FormatSeparatorLine.TabStop = false;
            // 
            // m_FlowLayoutPanel
            // 
            this.m_FlowLayoutPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_FlowLayoutPanel.Controls.Add(this.m_ExpressionPanel);
            this.m_FlowLayoutPanel.Controls.Add(this.m_HeaderPanel);
            this.m_FlowLayoutPanel.Controls.Add(this.m_UnitPanel);
            this.m_FlowLayoutPanel.Controls.Add(this.m_FormatPanel);
            this.m_FlowLayoutPanel.Controls.Add(this.m_ChannelPanel);
            this.m_FlowLayoutPanel.Controls.Add(this.m_ComponentPanel);
            resources.ApplyResources(this.m_FlowLayoutPanel, "m_FlowLayoutPanel");
            this.m_FlowLayoutPanel.Name = "m_FlowLayoutPanel";
            // 
            // m_ExpressionPanel
            // 
            this.m_ExpressionPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_ExpressionPanel.Controls.Add(this.m_FormulaSeparatorLine);
            this.m_ExpressionPanel.Controls.Add(this.m_FormulaTextBox);
            this.m_ExpressionPanel.Controls.Add(this.m_ParameterButton);
            this.m_ExpressionPanel.Controls.Add(this.m_HelpButton);
            resources.ApplyResources(this.m_ExpressionPanel, "m_ExpressionPanel");
            this.m_ExpressionPanel.Name = "m_ExpressionPanel";
            // 
            // m_FormulaSeparatorLine
            // 
            resources.ApplyResources(this.m_FormulaSeparatorLine, "m_FormulaSeparatorLine");
            this.m_FormulaSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_FormulaSeparatorLine.Image = null;
            this.m_FormulaSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_FormulaSeparatorLine.Name = "m_FormulaSeparatorLine";
            this.m_FormulaSeparatorLine.TabStop = false;
            // 
            // m_FormulaTextBox
            // 
            resources.ApplyResources(this.m_FormulaTextBox, "m_FormulaTextBox");
            this.m_FormulaTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.m_FormulaTextBox.MaximumSize = new System.Drawing.Size(1024, 23);
            this.m_FormulaTextBox.MinimumSize = new System.Drawing.Size(30, 23);
            this.m_FormulaTextBox.Name = "m_FormulaTextBox";
            this.m_FormulaTextBox.OpenDialogButtonVisible = true;
            // 
            // m_ParameterButton
            // 
            resources.ApplyResources(this.m_ParameterButton, "m_ParameterButton");
            this.m_ParameterButton.Name = "m_ParameterButton";
            this.resultFormulaToolTip.SetToolTip(this.m_ParameterButton, resources.GetString("m_ParameterButton.ToolTip"));
            this.m_ParameterButton.UseVisualStyleBackColor = true;
            this.m_ParameterButton.Click += OnFormulaParameter;
            // 
            // m_HelpButton
            // 
            resources.ApplyResources(this.m_HelpButton, "m_HelpButton");
            this.m_HelpButton.Image = global::Mivotor.Torrerix.UserInterface.CommonControls.ColumnManager.Properties.Resources.Help_16x16;
            this.m_HelpButton.Name = "m_HelpButton";
            this.resultFormulaToolTip.SetToolTip(this.m_HelpButton, resources.GetString("m_HelpButton.ToolTip"));
            this.m_HelpButton.UseVisualStyleBackColor = true;
            this.m_HelpButton.Click += OnHelp;
            // 
            // m_HeaderPanel
            // 
            this.m_HeaderPanel.Controls.Add(this.m_HeaderSeparatorLine);
            this.m_HeaderPanel.Controls.Add(this.m_HeaderTextBox);
            resources.ApplyResources(this.m_HeaderPanel, "m_HeaderPanel");
            this.m_HeaderPanel.Name = "m_HeaderPanel";
            // 
            // m_HeaderSeparatorLine
            // 
            resources.ApplyResources(this.m_HeaderSeparatorLine, "m_HeaderSeparatorLine");
            this.m_HeaderSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_HeaderSeparatorLine.Image = null;
            this.m_HeaderSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_HeaderSeparatorLine.Name = "m_HeaderSeparatorLine";
            this.m_HeaderSeparatorLine.TabStop = false;
            // 
            // m_HeaderTextBox
            // 
            resources.ApplyResources(this.m_HeaderTextBox, "m_HeaderTextBox");
            this.m_HeaderTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.m_HeaderTextBox.MaximumSize = new System.Drawing.Size(1024, 23);
            this.m_HeaderTextBox.MinimumSize = new System.Drawing.Size(30, 23);
            this.m_HeaderTextBox.Name = "m_HeaderTextBox";
            this.m_HeaderTextBox.OpenDialogButtonVisible = true;
            // 
            // m_UnitPanel
            // 
            this.m_UnitPanel.Controls.Add(this.m_UnitSeparatorLine);
            this.m_UnitPanel.Controls.Add(this.m_UnitTextBox);
            resources.ApplyResources(this.m_UnitPanel, "m_UnitPanel");
            this.m_UnitPanel.Name = "m_UnitPanel";
            // 
            // m_UnitSeparatorLine
            // 
            resources.ApplyResources(this.m_UnitSeparatorLine, "m_UnitSeparatorLine");
            this.m_UnitSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_UnitSeparatorLine.Image = null;
            this.m_UnitSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_UnitSeparatorLine.Name = "m_UnitSeparatorLine";
            this.m_UnitSeparatorLine.TabStop = false;
            // 
            // m_UnitTextBox
            // 
            resources.ApplyResources(this.m_UnitTextBox, "m_UnitTextBox");
            this.m_UnitTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.m_UnitTextBox.MaximumSize = new System.Drawing.Size(1024, 23);
            this.m_UnitTextBox.MinimumSize = new System.Drawing.Size(30, 23);
            this.m_UnitTextBox.Name = "m_UnitTextBox";
            this.m_UnitTextBox.OpenDialogButtonVisible = true;
            // 
            // m_FormatPanel
            // 
            this.m_FormatPanel.Controls.Add(this.m_FormatSeparatorLine);
            this.m_FormatPanel.Controls.Add(this.m_FormatComboBox);
            resources.ApplyResources(this.m_FormatPanel, "m_FormatPanel");
            this.m_FormatPanel.Name = "m_FormatPanel";
            // 
            // m_FormatComboBox
            // 
            resources.ApplyResources(this.m_FormatComboBox, "m_FormatComboBox");
            this.m_FormatComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_FormatComboBox.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_FormatComboBox.Name = "m_FormatComboBox";
            this.m_FormatComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Custom;
            this.m_FormatComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2016Colorful;
            this.m_FormatComboBox.SelectedValueChanged += OnFormatSelectedValueChanged;
            this.m_FormatComboBox.Validated += OnFormatValidated;
            // 
            // m_ChannelPanel
            // 
            this.m_ChannelPanel.Controls.Add(this.m_ChannelSeparatorLine);
            this.m_ChannelPanel.Controls.Add(this.m_ChannelComboBox);
            resources.ApplyResources(this.m_ChannelPanel, "m_ChannelPanel");
            this.m_ChannelPanel.Name = "m_ChannelPanel";
            // 
            // m_ChannelSeparatorLine
            // 
            resources.ApplyResources(this.m_ChannelSeparatorLine, "m_ChannelSeparatorLine");
            this.m_ChannelSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_ChannelSeparatorLine.Image = null;
            this.m_ChannelSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_ChannelSeparatorLine.Name = "m_ChannelSeparatorLine";
            this.m_ChannelSeparatorLine.TabStop = false;
            // 
            // m_ChannelComboBox
            // 
            resources.ApplyResources(this.m_ChannelComboBox, "m_ChannelComboBox");
            this.m_ChannelComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ChannelComboBox.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_ChannelComboBox.Name = "m_ChannelComboBox";
            this.m_ChannelComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Custom;
            this.m_ChannelComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2016Colorful;
            this.m_ChannelComboBox.TextValue = "";
            this.m_ChannelComboBox.TrimLeadingWhitespace = true;
            this.m_ChannelComboBox.TrimTrailingWhitespace = true;
            this.m_ChannelComboBox.ValueChangeCommitted += OnChannelValueChangeCommitted;
            // 
            // m_ComponentPanel
            // 
            this.m_ComponentPanel.Controls.Add(this.m_ComponentSeparatorLine);
            this.m_ComponentPanel.Controls.Add(this.m_ComponentComboBox);
            resources.ApplyResources(this.m_ComponentPanel, "m_ComponentPanel");
            this.m_ComponentPanel.Name = "m_ComponentPanel";
            // 
            // m_ComponentSeparatorLine
            // 
            resources.ApplyResources(this.m_ComponentSeparatorLine, "m_ComponentSeparatorLine");
            this.m_ComponentSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_ComponentSeparatorLine.Image = null;
            this.m_ComponentSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_ComponentSeparatorLine.Name = "m_ComponentSeparatorLine";
            this.m_ComponentSeparatorLine.TabStop = false;
            // 
            // m_ComponentComboBox
            // 
            resources.ApplyResources(this.m_ComponentComboBox, "m_ComponentComboBox");
            this.m_ComponentComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ComponentComboBox.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_ComponentComboBox.Name = "m_ComponentComboBox";
            this.m_ComponentComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Custom;
            this.m_ComponentComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2016Colorful;
            this.m_ComponentComboBox.TextValue = "";
            this.m_ComponentComboBox.TrimTrailingWhitespace = true;
            this.m_ComponentComboBox.ValueChangeCommitted += OnComponentValueChangeCommitted;
            // 
            // ResultFormulaControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.m_FlowLayoutPanel);
            this.Name = "ResultFormulaControl";
            resources.ApplyResources(this, "$this");
            this.m_FlowLayoutPanel.ResumeLayout(false);
            this.m_ExpressionPanel.ResumeLayout(false);
            this.m_HeaderPanel.ResumeLayout(false);
            this.m_UnitPanel.ResumeLayout(false);
            this.m_FormatPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_FormatComboBox)).EndInit();
            this.m_ChannelPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ChannelComboBox)).EndInit();
            this.m_ComponentPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ComponentComboBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Holds the components created with this container in InitializeComponent; in the code
        /// shown, that is only the tooltip.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Mivotor.Common.Controls.SeparatorLine m_FormatSeparatorLine;
        private FlowLayoutPanel m_FlowLayoutPanel;
        private Panel m_ExpressionPanel;
        private Mivotor.Common.Controls.SeparatorLine m_FormulaSeparatorLine;
        private FormulaTextBox m_FormulaTextBox;
        private Button m_ParameterButton;
        private Button m_HelpButton;
        private Panel m_HeaderPanel;
        private Mivotor.Common.Controls.SeparatorLine m_HeaderSeparatorLine;
        private FormulaTextBox m_HeaderTextBox;
        private System.Windows.Forms.Panel m_UnitPanel;
        private Mivotor.Common.Controls.SeparatorLine m_UnitSeparatorLine;
        private FormulaTextBox m_UnitTextBox;
        private System.Windows.Forms.Panel m_FormatPanel;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_FormatComboBox;
        private System.Windows.Forms.Panel m_ChannelPanel;
        private Mivotor.Common.Controls.SeparatorLine m_ChannelSeparatorLine;
        private Mivotor.Common.Controls.SpecialCaseComboBox m_ChannelComboBox;
        private System.Windows.Forms.Panel m_ComponentPanel;
        private Mivotor.Common.Controls.SeparatorLine m_ComponentSeparatorLine;
        private Mivotor.Common.Controls.SpecialCaseComboBox m_ComponentComboBox;
        private ToolTip resultFormulaToolTip;
    }
}
