/*
 * A diagnostic form that connects to an instrument system through a connection string and appends
 * its configuration, detailed status, supported plates, the method from the embedded method
 * editor, or the active channels as text to a file the user picks. Init runs once from the
 * constructor. Each dump button checks that init succeeded and that the path is non-empty, opens
 * the shared writer m_Sw, writes, and closes it again. Active channels can also be shown as
 * indented XML in a modal read-only window.
 */
using System;
using System.Globalization;
using Talrelor.Acquity.Config.Properties;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using Talrelor.ACQUITY;

namespace Talrelor.Acquity.Config
{
	public partial class DumpWindow : Form
	{
		#region Members

		private InstrumentSystemClient m_Isc;
		/// <summary>
		/// Set only when the client initializes without an exception; the configuration, status,
		/// plates and channel handlers check it before using m_Isc.
		/// </summary>
		private bool m_InitSuccessful;
		/// <summary>
		/// Null between dumps; OpenStream reuses it if it is already open, and CloseStream nulls it
		/// only after Close succeeds.
		/// </summary>
		private StreamWriter m_Sw;

		#endregion Members

		public DumpWindow(string connectionInfo)
		{
			InitializeComponent();
			m_SaveFileDialog.DefaultExt = "xml";//for time being
			// Init uses the designer controls, so it must run after InitializeComponent.
			Init(connectionInfo);
		}


		#region public methods

		private void buSelectPath_Click(object sender, EventArgs e)
		{
			if (m_SaveFileDialog.ShowDialog() == DialogResult.OK)
			{
				teboDumpPath.Text = m_SaveFileDialog.FileName;
				IsPathOk();
			}
		}


		private void budumpConfig_Click(object sender, EventArgs e)
		{
			// Short-circuit order matters: the path is checked before a stream is opened, so an
			// empty path only shows an error and creates no file.
			if(m_InitSuccessful && IsPathOk() && OpenStream())
			{
				Write(m_Isc.Configuration);
				CloseStream();
			}
		}

		private void buDumpDetailedStatus_Click(object sender, EventArgs e)
		{
			if(m_InitSuccessful && IsPathOk() && OpenStream())
			{
				Write(m_Isc.StatusDetail);
				CloseStream();
            }
        }


		private void buDumpSupportedPlates_Click(object sender, EventArgs e)
		{
			if (m_InitSuccessful && IsPathOk() && OpenStream())
            {
				Write(m_Isc.SupportedPlates);
				CloseStream();
			}
		}


		private void buDumpMethod_Click(object sender, EventArgs e)
		{
			// The method dump does not check m_InitSuccessful, because the method comes from the
			// editor rather than from the instrument client.
			if (m_MethodEditor != null && IsPathOk() && OpenStream())
			{
				Write(m_MethodEditor.Method);
				CloseStream();
			}
		}
		#endregion public methods


		#region private methods
		private bool IsPathOk()
		{
			if (string.IsNullOrEmpty(teboDumpPath.Text))
			{
				m_ErrorProvider.SetError(teboDumpPath, Resources.ERR_EmptyDumpFilePath);
				return false;
			}
			m_ErrorProvider.Clear();
			return true;
		}


		/// <summary>
		/// The client and the method editor initialize independently. A client failure still lets
		/// the editor load, and an editor failure disables only the method panel and button.
		/// </summary>
		private void Init(string connectInfo)
		{
			if (string.IsNullOrEmpty(connectInfo))
			{
				buDumpSupportedPlates.Enabled = budumpConfig.Enabled = buDumpMethod.Enabled = buDumpDetailedStatus.Enabled = m_TalrelorEditorPanel.Enabled = false;
				MessageBox.Show(Resources.ERR_EmptyConnectInfo);
				return;
			}
			try
			{
				m_Isc = new InstrumentSystemClient();
				m_Isc.Initialize(connectInfo);
				m_InitSuccessful = true;
			}
			catch (Exception e)
			{
				MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Resources.ERR_InitTalrelorException, e.Message));
				m_InitSuccessful = false;
			}

			try
			{
				m_MethodEditor.Initialize(connectInfo);
				m_MethodEditor.Show(null);
			}
			catch (Exception e)
			{
				MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.ERR_InitMethodEditor, e.Message));
				m_TalrelorEditorPanel.Enabled = false;
				buDumpMethod.Enabled = false;
			}
		}


		private bool OpenStream()
		{
			if (m_Sw == null)
			{
				try
				{
					// Append mode, so repeated dumps to the same file accumulate, one WriteLine
					// each.
					m_Sw = new StreamWriter(teboDumpPath.Text, true);
				}
				catch (Exception e)
				{
					MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Resources.Err_DumpFileCreation, e.Message));
					return false;
				}
			}
			return true;
		}


		private void CloseStream()
		{
			if (m_Sw != null)
			{
				try
				{
					m_Sw.Close();
					m_Sw = null;
				}
				catch (Exception e)
				{
					MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Resources.ERR_DumpFileClosing, e.Message));
				}
			}
		}


		private void Write(string xml)
		{
			// Null or empty data writes nothing.
			if (string.IsNullOrEmpty(xml))
			{
				return;
			}

			if (m_Sw == null)
			{
				OpenStream();
			}
			try
			{
				m_Sw.WriteLine(xml);
			}
			catch (Exception e)
			{
				MessageBox.Show(String.Format(CultureInfo.CurrentCulture, Resources.ERR_FailedToWriteData, e.Message));
			}
		}

		private void buDispActiveChan_Click(object sender, EventArgs e)
		{
			if (!m_InitSuccessful || m_MethodEditor == null)
			{
				return;
			}

			string rawData;
			bool isError = false;
			try
			{
				rawData = m_Isc.GetChannels(m_MethodEditor.Method);
            }
			catch (Exception ex)
			{
				// On failure the exception text is shown in place of data, and isError skips XML
				// formatting.
				rawData = ex.Message + Environment.NewLine + ex.StackTrace;
				isError = true;
			}

			using (Form f = new Form { ShowIcon = false, ShowInTaskbar = false })
			{
				if (!isError)
				{
					rawData = FormatXml(rawData);
				}
				f.Controls.Add(new RichTextBox { Dock = DockStyle.Fill, ReadOnly = true, Text = rawData });
				f.ShowDialog(this);
			}
		}


		private string FormatXml(string rawData)
		{
            // A null XmlResolver keeps LoadXml from resolving external resources referenced by the
            // document.
            var xmlDoc = new XmlDocument { XmlResolver = null };
            try 
            {
                xmlDoc.LoadXml(rawData);
            }
            catch(XmlException xmlEx)
            {
                // Text that does not parse yields the parse error instead of the data.
                return xmlEx.Message + Environment.NewLine + xmlEx.StackTrace;
            }
			var sb = new System.Text.StringBuilder();
			var sw = new StringWriter(sb);
			XmlTextWriter xtw = null;
			try
			{
				xtw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
				xmlDoc.WriteTo(xtw);
			}
			finally
			{
				// Closing the writer flushes the indented output into sb before it is read.
				if (xtw != null)
					xtw.Close();
			}
			return sb.ToString();
		}


		private void buDumpActiveChannels_Click(object sender, EventArgs e)
		{
			if (m_MethodEditor != null && IsPathOk() && OpenStream() && m_InitSuccessful)
			{
				try
				{
					string s = m_Isc.GetChannels(m_MethodEditor.Method);
					Write(s);

				}
				catch (Exception)
				{
					// Failures from GetChannels or Write are marked on the button, and the stream
					// is still closed afterwards.
					m_ErrorProvider.SetError(buDumpActiveChannels, "Failed to store data");
				}
				CloseStream();
			}
		}
		#endregion private methods
	}
}
