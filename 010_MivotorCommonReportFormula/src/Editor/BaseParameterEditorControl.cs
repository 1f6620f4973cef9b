/*
 * A base WinForms control for editing an IParameterContainer. Setting EditedParameters calls
 * FillControls and then GetValues while IsInitializing is true, and marks the parameters
 * representable only when their invariant argument string is the same afterwards.
 * AttachEventHandlerToControls routes child-control change events to OnParameterChanged. Outside
 * initialization, that method calls GetValues, then FillControls, then raises ParameterChanged.
 * SetContext stores the context before calling OnContextChanged.
 */
namespace Mivotor.Common.ReportFormula.Editor
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using Mivotor.Common.ReportFormula;
  using Mivotor.Common.ReportFormula.Categories;
  using Mivotor.Common.ReportFormula.Extension;

  public class BaseParameterEditorControl : UserControl, IParameterEditorControl
  {
    private IParameterContainer m_EditedParameters;
    private IContainer components;
    private bool m_CanCommit = true;

    public BaseParameterEditorControl()
    {
      try
      {
        // Keeps the flag set while designer code runs, so events raised during InitializeComponent
        // do not reach OnParameterChanged.
        IsInitializing = true;

        InitializeComponent();
      }
      finally
      {
        IsInitializing = false;
      }
    }

    protected bool IsInitializing { get; private set; }

    [DefaultValue(null)]
    public IReportObject Context { get; private set; }

    [DefaultValue(null)]
    public IParameterContainer EditedParameters
    {
      get
      {
        return m_EditedParameters;
      }
      set
      {
        if (m_EditedParameters != value)
        {
          // Cleared first, so assigning null leaves the control marked not representable after the
          // early return.
          AreParametersRepresentable = false;

          m_EditedParameters = value;

          if ( value == null )
            return;

          // Captured before the controls are filled, to detect whether the round trip through the
          // controls changes the arguments.
          var oldArguments = CurrentArguments;

          IsInitializing = true;
          try
          {
            FillControls(value);
            GetValues(value);

            // Example: if the arguments read "x" before and "x" after FillControls and GetValues,
            // this is true. If GetValues writes back something the controls could not express, the
            // strings differ and this is false.
            AreParametersRepresentable = oldArguments == CurrentArguments;
          }
          finally
          {
            IsInitializing = false;
          }
        }
      }
    }

    private string CurrentArguments
    {
      get
      {
        // Uses the invariant localization, so the comparison does not depend on the UI culture. It
        // is read only after a non-null container is stored.
        return m_EditedParameters.GetArguments( ReportFormula.InvariantParserLocalization );
      }
    }

    [DefaultValue( null )]
    public IFormulaTreeNode TriggerFormulaNode { get; private set; }

    [DefaultValue( false )]
    public bool AreParametersRepresentable
    {
      get;
      private set;
    }

    [DefaultValue( true )]
    public bool AllowFormulaCustomization
    {
      get;
      set;
    }

    protected void CheckRadioButton( GroupBox box, string tagString )
    {
      foreach ( Control container in box.Controls )
      {
        {
          var radiok = container as RadioButton;
          if ( radiok != null )
          {
            // Every radio button among the direct children is set, so the one whose Tag matches
            // case-insensitively is checked and the rest are unchecked.
            radiok.Checked = tagString.Equals( (string)radiok.Tag, StringComparison.OrdinalIgnoreCase );
          }
        }
      }
    }

    protected string GetCheckedValue( GroupBox box )
    {
      foreach ( Control container in box.Controls )
      {
        {
          var radiok = container as RadioButton;
          if ( radiok != null )
          {
            if ( radiok.Checked )
              return (string)radiok.Tag;
          }
        }
      }
      // Returned when no direct-child radio button is checked.
      return "unchecked";
    }

    protected virtual void FillControls( IParameterContainer parameters )
    {
    }

    protected virtual void GetValues( IParameterContainer parameters )
    {
    }

    public event EventHandler ParameterChanged;

    protected virtual void OnParameterChanged()
    {
      // Ignores changes made during initialization or while nothing is being edited.
      if ( !IsInitializing && EditedParameters != null )
      {
        GetValues( this.EditedParameters );
        FillControls( this.EditedParameters );

        if ( ParameterChanged != null )
          ParameterChanged( this, EventArgs.Empty );
      }
    }

    protected void OnParameterChanged( object sender, EventArgs e )
    {
      OnParameterChanged();
    }

    protected virtual void OnContextChanged()
    {
    }

    /// <summary>
    /// Radio buttons, check boxes, numeric fields and observable controls get their value event and
    /// are not searched further. Any other control gets Validated, and its children are visited
    /// recursively, starting from this control itself.
    /// </summary>
    private void AttachEventHandlerToControls( Control control )
    {
      if ( control as RadioButton != null )
      {
        ( control as RadioButton ).CheckedChanged += this.OnParameterChanged;
        return;
      }

      if ( control as CheckBox != null )
      {
        ( control as CheckBox ).CheckedChanged += this.OnParameterChanged;
        return;
      }

      if ( control as NumericUpDown != null )
      {
        ( control as NumericUpDown ).ValueChanged += this.OnParameterChanged;
        return;
      }

      if ( control as IBaseParameterEditorControlObservable != null )
      {
        ( control as IBaseParameterEditorControlObservable ).ValueChanged += this.OnParameterChanged;
        return;
      }

      control.Validated += this.OnParameterChanged;

      foreach ( Control container in control.Controls )
      {
        this.AttachEventHandlerToControls( container );
      }

    }

    protected void AttachEventHandlerToControls()
    {
      this.AttachEventHandlerToControls( this );
    }

    public virtual
    void InitializeFor( IReportVariableDescription description, Type parameterContainerType )
    {

    }

    public void SetContext( IReportObject context, IFormulaTreeNode triggerFormulaNode )
    {
      this.Context = context;
      this.TriggerFormulaNode = triggerFormulaNode;

      OnContextChanged();
    }

    #region Implementation of IParameterEditorControl

    /// <summary>
    /// Indicates that editor is valid and can commit the value
    /// </summary>
    public bool CanCommit
    {
      get
      {
        return m_CanCommit;
      }
      set
      {
        // Raises CanCommitChanged only on a real change.
        if ( m_CanCommit != value )
        {
          m_CanCommit = value;
          OnCanCommitChanged();
        }
      }
    }

    protected virtual void OnCanCommitChanged()
    {
      if ( CanCommitChanged != null )
      {
        CanCommitChanged( this, EventArgs.Empty );
      }
    }

    /// <summary>
    /// Event indicating that CanCommit property has been changed
    /// </summary>
    public event EventHandler CanCommitChanged;

    #endregion Implementation of IParameterEditorControl

    protected override void Dispose( bool disposing )
    {
      // Disposes the designer components only on explicit disposal, not during finalization.
      if ( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager( typeof( BaseParameterEditorControl ) );
      this.SuspendLayout();
      resources.ApplyResources( this, "$this" );
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Name = "BaseParameterEditorControl";
      this.ResumeLayout( false );
    }
  }
}
