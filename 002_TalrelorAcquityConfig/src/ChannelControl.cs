/*
 * Edits the display name of one channel. Initialize sets the caption, binds the text box to the
 * channel's DisplayName and wires validation, so it must run before the control is used. Names are
 * checked for format and for duplicates through the shared ValidationHelper, and each check's
 * result enables or disables Finish on the main form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Talrelor.VelnoZa;


namespace Talrelor.Acquity.Config
{
    public partial class ChannelControl : UserControl
    {
        #region Members
        private AcquityConfigUi m_MainForm;
        private ValidationHelper m_ValidationHelper;
        #endregion

        public ChannelControl()
        {
            this.InitializeComponent();
        }

        public void Initialize(ValidationHelper validator, AcquityConfigUi mainForm, ChannelConfig cfg, int channelIndex)
        {
            m_ValidationHelper = validator;
            m_MainForm = mainForm;

            SetupChanLabel(cfg, channelIndex);
            SetupChanNameTebo(cfg);
        }

        #region EventHandling

        private void SetupChanLabel(ChannelConfig cfg, int idx)
        {
            // A 3D field channel gets a fixed caption; any other channel gets the channel caption
            // formatted with idx.
            if (cfg.Type == AcquityChannelType.Field3D)
            {
                this.m_LaChanName.Text = Properties.Resources.LabelText_3DField;
            }
            else
            {
                this.m_LaChanName.Text = string.Format(
                    Properties.Resources.LabelText_Channel, idx);
            }
        }

        private void SetupChanNameTebo(ChannelConfig cfg)
        {
            this.m_ChannelNameTebo.Validating += new CancelEventHandler(ChannelNameValidating);
            this.m_ChannelNameTebo.Validated += new EventHandler(ChannelNameValidated);
            this.m_ChannelNameTebo.CausesValidation = true;

            // OnPropertyChanged writes each text change into DisplayName, before validation runs.
            this.m_ChannelNameTebo.DataBindings.Add(
                                                "Text",
                                                cfg,
                                                "DisplayName",
                                                false,
                                                DataSourceUpdateMode.OnPropertyChanged);

            if (m_ValidationHelper != null)
            {
                // Registers the starting name, so a name already in use is flagged at once.
                if (!m_ValidationHelper.TryAddDeviceName(cfg.DisplayName, this.m_ChannelNameTebo))
                {
                    this.m_ErrorProvider.SetError(this.m_ChannelNameTebo, Talrelor.Acquity.Config.Properties.Resources.ERR_DuplicateName);
                }
            }  
        }
        private void ChannelNameValidating(object sender, CancelEventArgs e)
        {
            TextBox control = sender as TextBox;
            if (control != null &&
                m_ValidationHelper != null)
            {
                string error;
                if (!m_ValidationHelper.ValidateName(control.Text, out error))
                {
                    m_ErrorProvider.SetError(control, error);
                    // Cancelling keeps focus in the text box until the name is accepted.
                    e.Cancel = true;
                }

                try
                {
                    //no duplicated device name
                    if (m_ValidationHelper != null &&
                        !m_ValidationHelper.TryAddDeviceName(control.Text, control))
                    {
                        m_ErrorProvider.SetError(control, Talrelor.Acquity.Config.Properties.Resources.ERR_DuplicateName);
                        e.Cancel = true;
                    }
                }
                catch (Exception)
                {
                }

                // Finish is enabled only when neither check cancelled the validation.
                m_MainForm.SetFinishButtonStatus(!e.Cancel);
            }
        }

        private void ChannelNameValidated(object sender, EventArgs e)
        {
            TextBox control = sender as TextBox;
            if (control != null)
            {
                // Clears every error this provider shows, including a duplicate flag set during
                // setup.
                m_ErrorProvider.Clear();

                try
                {
                    // The first binding is the one added in SetupChanNameTebo; any exception here
                    // is swallowed.
                    ChannelConfig cfg = control.DataBindings[0].DataSource as ChannelConfig;
                    if (cfg != null)
                    {
                        cfg.DisplayName = control.Text;
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

       
    }
}
