// Stand-in for the instrument method editor ActiveX control wrapper (AxInstrumentEditorControlEDITMGRLib)
// of the dump window of part 002: a plain control whose text box holds the instrument's method XML.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Talrelor.Acquity.Driver;

namespace AxInstrumentEditorControlEDITMGRLib
{
  public class AxInstrumentEditorControlEditMgr : UserControl, ISupportInitialize
  {
    private readonly TextBox m_MethodText = new TextBox { Multiline = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };

    public AxInstrumentEditorControlEditMgr()
    {
      Controls.Add(m_MethodText);
    }

    /// <summary>The designer's saved ActiveX state; the stand-in keeps none.</summary>
    public AxHost.State OcxState { get; set; }

    public void Initialize(string connectInfo)
    {
      AcquityInstrument instrument = AcquityInstrument.Find(connectInfo);
      if (instrument == null)
      {
        throw new InvalidOperationException("No instrument at " + connectInfo);
      }
      m_MethodText.Text = instrument.DefaultMethod;
    }

    public void Show(object parameter)
    {
      Visible = true;
    }

    public string Method
    {
      get { return m_MethodText.Text; }
    }

    public void BeginInit()
    {
    }

    public void EndInit()
    {
    }
  }
}
