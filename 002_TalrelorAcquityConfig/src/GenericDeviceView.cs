/*
 * Lets the user edit one device's configuration: its instrument name, its 2D channel list in a
 * grid, and, for detectors that have 3D channels, the method element and display name of the first
 * 3D channel. The constructor copies each ChannelConfig into a ChannelCfgDataBindingObject in the
 * binding source. Edits go back into the DeviceConfig only after validation: RowValidating checks
 * a row, and RowValidated writes it into the channel at the same index or appends a new channel.
 * Grid row index and position in m_DevCfg.Channels are treated as the same, and RowsRemoved
 * deletes the channel at the removed row's index. Every validation handler reports its result to
 * the main form through SetFinishButtonStatus. Error display for a cell being edited is shared by
 * ShowErrorInEditMode and the paint, mouse and end-edit handlers through m_CellInError, the cell's
 * Tag and m_ErrorTooltip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Mivotor.Torrerix.DDK.HelpTopics;
using Talrelor.VelnoZa;
using Talrelor.Acquity.Config.Properties;
using System.Diagnostics;
using System.Globalization;

namespace Talrelor.Acquity.Config
{
    /// <summary>
    /// View for displaying a generic device with channel definitions
    /// </summary>
    public partial class GenericDeviceView : UserControl, AcquityConfigUi.IWizardPage
    {
        /// <summary>
        /// Column names that SetError uses to find cells in a row; each must equal the Name given
        /// to a grid column in InitializeComponent, or SetError silently sets nothing.
        /// </summary>
        private const string ColumnFactor = "signalFactorDataGridViewTextBoxColumn";
        private const string ColumnMin = "minimumDataGridViewTextBoxColumn";
        private const string ColumnMax = "maximumDataGridViewTextBoxColumn";
        private const string ColumnUnit = "unitDataGridViewTextBoxColumn";
        private const string ColumnAcqDisplayName = "acquityDisplayNameDataGridViewTextBoxColumn";
        private const string ColumncChanEnbaleElem = "channelActiveMethodElementDataGridViewTextBoxColumn";

        /// <summary>
        /// Column positions that CellValidating compares against, matching the order the columns
        /// are added in InitializeComponent: name 0, type 1, factor 2, unit 3, min 4, max 5.
        /// CreateComboBoxes replaces column 1 at the same index, so these positions stay valid.
        /// </summary>
        private const int NoColFactor = 2;
        private const int NoColName = 0;
        private const int NoColMin = 4;
        private const int NoColMax = 5;

        /// <summary>
        /// Extra multiplier applied with the signal factor before the range checks in
        /// CheckSignalFactor. For example, Minimum 5 with factor 2 is checked as 5 * 2 * 1000 =
        /// 10000, which must lie strictly inside the float range.
        /// </summary>
        private const double InternalCmScalingFactor = 1000.0;

        /// <summary>
        /// Set only in the constructor; m_DevCfg is edited in place by the Validated handlers and
        /// returned by GetCurrentConfig.
        /// </summary>
        private readonly DeviceConfig m_DevCfg;
        private readonly AcquityConfigUi m_MainForm;
        private readonly ValidationHelper m_ValidationHelper;
        /// <summary>
        /// Created on demand by ShowErrorInEditMode and disposed and set back to null by
        /// ChannelGrid_CellEndEdit.
        /// </summary>
        private ToolTip m_ErrorTooltip;

        /// <summary>
        /// Cell which contains the error.
        /// </summary>
        private Point m_CellInError = new Point(-2, -2);
        /// <summary>
        /// First 3D channel of a detector, set by Init3DFieldPanel; stays null when the 3D panel is
        /// hidden, so the 3D Validated handlers then write nothing.
        /// </summary>
        private ChannelConfig m_3DChanCfg = null;

        /// <summary>
        /// GenericDeviceView
        /// </summary>
        /// <param name="cfg">current device configuration</param>
        /// <param name="mainForm">acquity main configuration UI</param>
        /// <param name="validator">Validator which checks the input</param>
        public GenericDeviceView(DeviceConfig cfg, AcquityConfigUi mainForm, ValidationHelper validator)
        {
            // Must run first, because it creates the text box and grid that the following lines
            // and InitGrid fill.
            InitializeComponent();

            m_DevCfg = cfg;
            if (m_DevCfg != null)
            {
                m_TeboModuleName.Text = m_DevCfg.InstrumentName;
            }
            m_MainForm = mainForm;
            // Hidden in wizard mode or when there is no main form; wizard navigation shows the
            // page later through SetVisible.
            this.Visible = m_MainForm != null ? !m_MainForm.IsWizardMode : false;
            m_ValidationHelper = validator;

            //Initialize content of channel grid
            InitGrid();
        }

        /// <summary>
        /// Fills the 3D panel, then rebuilds the grid's rows from m_DevCfg.Channels, swaps the
        /// channel type column for a combo box column and sizes the columns to their content.
        /// </summary>
        private void InitGrid()
        {
            //Init 3D config panel.
            Init3DFieldPanel();

            if (m_DevCfg != null && m_DevCfg.Channels != null)
            {
                // Clearing first keeps a repeated call from adding the channels a second time.
                channelCfgDataBindingObjectBindingSource.Clear();
                foreach (ChannelConfig chanCfg in m_DevCfg.Channels)
                {
                    if (chanCfg != null)
                    {
                        ChannelCfgDataBindingObject newDataObject = new ChannelCfgDataBindingObject()
                        {
                            DisplayName = chanCfg.DisplayName,
                            ChanType = chanCfg.Type,
                            ChannelActiveMethodElement = chanCfg.ChannelEnabledMethodElement,
                            AcquityDisplayName = chanCfg.AcquityDisplayName
                        };

                        // Without a Signal, the unit, limits and factor keep whatever values the
                        // binding object starts with.
                        if (chanCfg.Signal != null)
                        {
                            newDataObject.Unit = chanCfg.Signal.Unit;
                            newDataObject.Minimum = chanCfg.Signal.MinVal;
                            newDataObject.Maximum = chanCfg.Signal.MaxVal;
                            newDataObject.SignalFactor = chanCfg.Signal.SignalFactor;
                        }

                        channelCfgDataBindingObjectBindingSource.Add(newDataObject);
                    }
                }
            }
            m_ChannelDataGrid.DataSource = channelCfgDataBindingObjectBindingSource;
            CreateComboBoxes();

            // Sizing runs after the combo box column is inserted so that column is sized too.
            m_ChannelDataGrid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        /// <summary>
        /// Init the 3d field panel.
        /// This panel appears only for 3D devices.
        /// </summary>
        private void Init3DFieldPanel()
        {
            // The panel is shown only for a device of type Detector that is a DetectorConfig with
            // at least one 3D channel; only the channel at index 0 is edited.
            if ((m_DevCfg == null) || (m_DevCfg.DeviceType != AcquityDeviceType.Detector))
            {
                m_3dPanel.Visible = false;
                return;
            }
            DetectorConfig detCfg = m_DevCfg as DetectorConfig;

            if ((detCfg == null) || (detCfg.Channels3D == null) || (detCfg.Channels3D.Count == 0))
            {
                m_3dPanel.Visible = false;
                return;
            }

            m_3DChanCfg = detCfg.Channels3D[0];
            tebo3dMethodEnableElem.Text = m_3DChanCfg.ChannelEnabledMethodElement;
            tebo3dDisplayName.Text = m_3DChanCfg.AcquityDisplayName;
        }

        /// <summary>
        /// Builds one combo item per AcquityChannelType name, with the item value being the enum
        /// value and the shown text read from the resource named HID_CoboEntry_ChanType_ followed
        /// by the name; ResourceManager gives null text when no such resource exists.
        /// </summary>
        private void CreateComboBoxes()
        {
            // Build channel type list
            string[] channelTypeNames = Enum.GetNames(typeof(AcquityChannelType));
            List<ItemForComboBoxColumnChannelType> channelTypeItems = new List<ItemForComboBoxColumnChannelType>();

            foreach (string typeName in channelTypeNames)
            {
                channelTypeItems.Add(new ItemForComboBoxColumnChannelType
                {
                    MyType = (AcquityChannelType)Enum.Parse(typeof(AcquityChannelType), typeName),
                    ToShow = Resources.ResourceManager.GetString(string.Format(CultureInfo.InvariantCulture, "HID_CoboEntry_ChanType_{0}", typeName))
                });
            }

            // Replace the channel type text column by a comboBox column.
            DataGridViewComboBoxColumn chanTypeColumn = new DataGridViewComboBoxColumn
            {
                DataPropertyName = m_ChannelDataGrid.Columns[1].DataPropertyName,
                HeaderText = m_ChannelDataGrid.Columns[1].HeaderText,
                DropDownWidth = 160,
                DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox,
                DataSource = channelTypeItems,
                ValueMember = "MyType",
                DisplayMember = "ToShow"
            };
            // The new column copies the old one's bound property and header before the old one is
            // removed, and goes back at index 1 so the other columns keep their positions.
            m_ChannelDataGrid.Columns.RemoveAt(1);
            m_ChannelDataGrid.Columns.Insert(1, chanTypeColumn);
        }

        /// <summary>
        /// Check if cell values are OK: Factor must not be 0, min &lt;= max!
        /// </summary>
        /// <param name="details">header details of the currently selected header</param>
        /// <param name="err">error message</param>
        /// <param name="colName">column containing the error</param>
        /// <returns>true if signal values are ok, false otherwise</returns>
        private bool CheckSignalFactor(ChannelCfgDataBindingObject details, out string err, out string colName)
        {
            // Both outputs are set to empty first so that every return path leaves them defined; a
            // null row counts as valid.
            err = string.Empty;
            colName = string.Empty;
            if (details == null)
                return true;

            // True only for a factor of exactly zero or the smallest denormal value either side of
            // it; any other small factor passes.
            if (Math.Abs(details.SignalFactor - 0.0) <= Double.Epsilon)
            {
                err = Resources.ERR_Factor;
                colName = ColumnFactor;
                return false;
            }

            // The scaled minimum must lie strictly inside the float range; reaching either float
            // limit counts as out of range.
            double min = details.Minimum * details.SignalFactor * InternalCmScalingFactor;
            if ((min <= Single.MinValue) || (min >= Single.MaxValue))
            {
                colName = ColumnMin;
                err = Resources.ERR_MinOutOfRange;
                return false;
            }

            double max = details.Maximum * details.SignalFactor * InternalCmScalingFactor;
            if ((max <= Single.MinValue) || (max >= Single.MaxValue))
            {
                colName = ColumnMax;
                err = Resources.ERR_MaxOutofRange;
                return false;
            }

            // The order is checked on scaled values, so a negative factor reverses it: Minimum 1,
            // Maximum 2, factor -1 gives -1000 and -2000, and the row fails as minimum bigger than
            // maximum.
            if (min > max)
            {
                colName = ColumnMin;
                err = Resources.ERR_MinBiggerMax;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps m_DevCfg.Channels in step when the user deletes a grid row, by removing the
        /// channel at the removed row's index.
        /// </summary>
        private void m_ChannelDataGrid_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            // Rows the grid drops itself when it rebinds (Mono's grid does so when it is placed on
            // the page) leave the bound list whole: only a deleted row removes its channel.
            if (!IsRowIndexValid(e.RowIndex) || m_DevCfg == null || m_DevCfg.Channels == null ||
                channelCfgDataBindingObjectBindingSource.Count >= m_DevCfg.Channels.Count)
            {
                // Proceeds only when the binding source holds fewer items than there are channels.
                // For example, with 3 channels, deleting row 1 leaves 2 bound items, so
                // Channels[1] is removed; with equal counts nothing is removed.
                return;
            }

            if (m_DevCfg != null && m_DevCfg.Channels != null)
            {
                try
                {
                    ChannelConfig chanCfg = m_DevCfg.Channels[e.RowIndex];
                    if (chanCfg != null)
                    {
                        m_DevCfg.Channels.Remove(chanCfg);
                    }
                }
                catch (Exception ex)
                {
                    // A failed removal is traced and reported as error text on the grid row
                    // instead of being thrown.
                    Trace.WriteLine("Failed to remove channel from channel config collection. Exp msg: " + ex.Message);
                    m_ChannelDataGrid.Rows[e.RowIndex].ErrorText = Resources.ERR_DeleteChanCfg;
                }
            }
        }

        /// <summary>
        /// Runs every check rather than stopping at the first failure, so each failing column gets
        /// its own error text; any failure cancels, which keeps the user in the row.
        /// </summary>
        private void m_ChannelDataGrid_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            // The new-row placeholder is skipped, so an empty new row never blocks leaving the
            // grid.
            if (!IsRowIndexValid(e.RowIndex) || m_ChannelDataGrid.Rows[e.RowIndex].IsNewRow)
            {
                return;
            }

            ChannelCfgDataBindingObject cfg = m_ChannelDataGrid.Rows[e.RowIndex].DataBoundItem as ChannelCfgDataBindingObject;
            if (cfg != null)
            {
                DataGridViewRow row = m_ChannelDataGrid.Rows[e.RowIndex];

                string err, colName;
                if (!CheckSignalFactor(cfg, out err, out colName))
                {
                    SetError(row, colName, err);
                    e.Cancel = true;
                }

                if (string.IsNullOrEmpty(cfg.AcquityDisplayName))
                {
                    SetError(row, ColumnAcqDisplayName, Resources.ERR_DeviceNameEmpty);
                    e.Cancel = true;
                }

                if (string.IsNullOrEmpty(cfg.ChannelActiveMethodElement))
                {
                    SetError(row, ColumncChanEnbaleElem, Resources.ERR_DeviceNameEmpty);
                    e.Cancel = true;
                }

                if (string.IsNullOrEmpty(cfg.Unit))
                {
                    SetError(row, ColumnUnit, Resources.ERR_DeviceNameEmpty);
                    e.Cancel = true;
                }
            }

            // The finish button follows this row's result alone; a row whose bound item is not a
            // ChannelCfgDataBindingObject enables it.
            if (m_MainForm != null)
            {
                m_MainForm.SetFinishButtonStatus(!e.Cancel);
            }
        }

        /// <summary>
        /// Runs only after RowValidating accepted the row; clears the row's error texts and writes
        /// the row into the device configuration.
        /// </summary>
        private void m_ChannelDataGrid_RowValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (!IsRowIndexValid(e.RowIndex)) return;

                // when validation failed, the cell's ErrorText is not cleared!

                if (m_ChannelDataGrid == null || m_ChannelDataGrid.Rows == null)
                {
                    return;
                }

                DataGridViewRow row = m_ChannelDataGrid.Rows[e.RowIndex];
                foreach (DataGridViewCell cell in row.Cells)
                {
                    cell.ErrorText = string.Empty;
                }

                ChannelCfgDataBindingObject cfg = m_ChannelDataGrid.Rows[e.RowIndex].DataBoundItem as ChannelCfgDataBindingObject;
                if (cfg != null && m_DevCfg != null && m_DevCfg.Channels != null)
                {
                    ChannelConfig chanCfg = null;
                    // A row index inside the channel list updates that channel; an index at or
                    // past its end appends a new channel.
                    if (e.RowIndex < m_DevCfg.Channels.Count)
                    {
                        chanCfg = m_DevCfg.Channels[e.RowIndex];
                    }

                    if (chanCfg != null)
                    {
                        UpdateChannelConfig(chanCfg, cfg);
                    }
                    else
                    {
                        // compare index with Count, in case it changed in row validating
                        if (e.RowIndex >= m_DevCfg.Channels.Count)
                        {
                            // New channels get Digits 2 and the property name Signal, the same
                            // defaults UpdateChannelConfig uses when a channel has no Signal yet.
                            var chanConfig = new ChannelConfig
                            {
                                DisplayName = cfg.DisplayName,
                                Type = cfg.ChanType,
                                ChannelEnabledMethodElement = cfg.ChannelActiveMethodElement,
                                AcquityDisplayName = cfg.AcquityDisplayName,
                                Signal = new NumericProperty
                                {
                                    Digits = 2,
                                    MaxVal = cfg.Maximum,
                                    MinVal = cfg.Minimum,
                                    CmPropertyName = "Signal",
                                    Unit = cfg.Unit,
                                    SignalFactor = cfg.SignalFactor
                                }
                            };
                            m_DevCfg.Channels.Add(chanConfig);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Any failure while writing back is only traced, so the grid edit stays even if
                // the configuration was not updated.
                Trace.WriteLine(string.Format("Exp: {0}{1}{2}", exp.Message, Environment.NewLine, exp.StackTrace));
            }
        }

        /// <summary>
        /// This method is a helper checking whether a passed index 
        /// is in the range of available table rows or not.
        /// </summary>
        /// <param name="index">index to check</param>
        /// <returns>true, if index is within the row count</returns>
        private bool IsRowIndexValid(int index)
        {
            // Valid means 0 <= index < Rows.Count; Rows.Count also counts the new-row placeholder
            // when the grid shows one.
            if (m_ChannelDataGrid == null ||
                m_ChannelDataGrid.Rows.Count == 0)
            {
                return false;
            }

            if (index >= m_ChannelDataGrid.Rows.Count ||
                index < 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if input values are OK
        /// 
        /// Factor must not be 0
        /// 
        /// </summary>
        /// <param name="sender">Datagrid</param>
        /// <param name="e">event argg</param>
        private void m_ChannelDataGrid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // A factor that parses in the current culture as zero is refused; ShowErrorInEditMode
            // sets the error text and cancels. Text that does not parse is left for the grid's own
            // conversion, which reports through DataError.
            if (e.ColumnIndex == NoColFactor && e.FormattedValue != null)
            {
                double val;
                string s = e.FormattedValue as string;
                if (!string.IsNullOrEmpty(s) && double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out val))
                {
                    if (Math.Abs(val - 0.0) <= double.Epsilon)
                    {
                        ShowErrorInEditMode(e, Resources.ERR_Factor);
                    }
                }
            }

            // The name is checked and registered by ValidateAndTryAddName with the device
            // configuration as its third argument; a refusal keeps the cell in edit mode with the
            // returned message.
            if (e.ColumnIndex == NoColName && e.FormattedValue != null)
            {
                string s = e.FormattedValue as string;
                string err;
                if (m_ValidationHelper != null && !m_ValidationHelper.ValidateAndTryAddName(s, out err, m_DevCfg))
                {
                    ShowErrorInEditMode(e, err);
                    e.Cancel = true;
                }
            }

            // when min or max is set to empty, assume the setting of -+float.max
            if (e.ColumnIndex == NoColMin || e.ColumnIndex == NoColMax)
            {
                // An emptied limit is written straight into the bound object as the float extreme;
                // this only happens when the row index is valid and its bound item is a
                // ChannelCfgDataBindingObject.
                if (e.FormattedValue != null)
                {
                    string s = e.FormattedValue as string;

                    if (string.IsNullOrEmpty(s))
                    {
                        // are there more rows present in the table?
                        if (IsRowIndexValid(e.RowIndex))
                        {
                            ChannelCfgDataBindingObject cfg = m_ChannelDataGrid.Rows[e.RowIndex].DataBoundItem as ChannelCfgDataBindingObject;
                            if (cfg != null)
                            {
                                if (e.ColumnIndex == NoColMin)
                                {
                                    cfg.Minimum = Single.MinValue;
                                }
                                if (e.ColumnIndex == NoColMax)
                                {
                                    cfg.Maximum = Single.MaxValue;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the factor cell's error once its value has been accepted; any exception from the
        /// cell lookup is ignored.
        /// </summary>
        private void m_ChannelDataGrid_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == NoColFactor && m_ChannelDataGrid != null)
            {
                try
                {
                    m_ChannelDataGrid[e.ColumnIndex, e.RowIndex].ErrorText = string.Empty;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs only after the name passed validation; clears every error shown by the
        /// ErrorProvider, not just this box's, and stores the text as the instrument name.
        /// </summary>
        private void teboModuleName_Validated(object sender, EventArgs e)
        {
            m_ErrorProvider.Clear();
            if (m_DevCfg != null)
            {
                m_DevCfg.InstrumentName = m_TeboModuleName.Text;
            }
        }

        /// <summary>
        /// Without both a main form and a validation helper the name is accepted unchecked. Unlike
        /// the grid name column, the text box itself is passed as the third argument.
        /// </summary>
        private void teboModuleName_Validating(object sender, CancelEventArgs e)
        {
            if (m_MainForm != null && m_ValidationHelper != null)
            {
                string err;
                if (!m_ValidationHelper.ValidateAndTryAddName(m_TeboModuleName.Text, out err, m_TeboModuleName))
                {
                    m_ErrorProvider.SetError(m_TeboModuleName, err);
                    e.Cancel = true;
                }
                m_MainForm.SetFinishButtonStatus(!e.Cancel);
            }
        }

        /// <summary>
        /// Validated follows only a Validating that did not cancel, so only non-empty text reaches
        /// the 3D channel.
        /// </summary>
        private void tebo3dDisplayName_Validated(object sender, EventArgs e)
        {
            if (m_3DChanCfg != null)
            {
                m_3DChanCfg.AcquityDisplayName = tebo3dDisplayName.Text;
            }
        }

        /// <summary>
        /// Empty text keeps focus in the box and disables finishing; non-empty text clears the
        /// box's error and enables finishing without consulting the other fields.
        /// </summary>
        private void tebo3dDisplayName_Validating(object sender, CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(tebo3dDisplayName.Text))
            {
                m_ErrorProvider.SetError(tebo3dDisplayName, Resources.ERR_DeviceNameEmpty);
                e.Cancel = true;
                if (m_MainForm != null)
                {
                    m_MainForm.SetFinishButtonStatus(!e.Cancel);
                }
            }
            else
            {
                m_ErrorProvider.SetError(tebo3dDisplayName, string.Empty);
                if (m_MainForm != null)
                {
                    m_MainForm.SetFinishButtonStatus(true);
                }
            }
        }

        /// <summary>
        /// Same rule as the 3D display name: empty text is refused and disables finishing, anything
        /// else clears the error and enables it.
        /// </summary>
        private void tebo3dMethodEnableElem_Validating(object sender, CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(tebo3dMethodEnableElem.Text))
            {
                m_ErrorProvider.SetError(tebo3dMethodEnableElem, Resources.ERR_DeviceNameEmpty);
                e.Cancel = true;
                if (m_MainForm != null)
                {
                    m_MainForm.SetFinishButtonStatus(!e.Cancel);
                }
            }
            else
            {
                m_ErrorProvider.SetError(tebo3dMethodEnableElem, string.Empty);
                if (m_MainForm != null)
                {
                    m_MainForm.SetFinishButtonStatus(true);
                }
            }
        }

        /// <summary>
        /// Stores the accepted text in the first 3D channel's method element; nothing happens when
        /// there is no 3D channel.
        /// </summary>
        private void tebo3dMethodEnableElem_Validated(object sender, EventArgs e)
        {
            if (m_3DChanCfg != null)
            {
                m_3DChanCfg.ChannelEnabledMethodElement = tebo3dMethodEnableElem.Text;
            }
        }

        //This method is called whenever an exception occurs within the columns, that are
        //bound to the datasource but whose values violate the CLR's property type at hand.
        //The exception message is shown as the cell's error text.
        private void m_ChannelDataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // The conversion error's message becomes the cell's error text instead of the grid's
            // default error dialog; rows outside the valid range are ignored.
            if (m_ChannelDataGrid != null && IsRowIndexValid(e.RowIndex))
            {
                DataGridViewCell cell = m_ChannelDataGrid[e.ColumnIndex, e.RowIndex];
                if (cell != null)
                {
                    cell.ErrorText = e.Exception.Message;
                }
            }
        }

        /// <summary>
        /// Copies the edited row into an existing channel. An existing Signal is updated in place,
        /// so its other fields such as Digits stay as they were; a missing one is created with the
        /// defaults used for new channels.
        /// </summary>
        private void UpdateChannelConfig(ChannelConfig chanCfg, ChannelCfgDataBindingObject channelUiConfig)
        {
            if (chanCfg == null || channelUiConfig == null)
            {
                return;
            }

            chanCfg.DisplayName = channelUiConfig.DisplayName;
            chanCfg.Type = channelUiConfig.ChanType;
            chanCfg.ChannelEnabledMethodElement = channelUiConfig.ChannelActiveMethodElement;
            chanCfg.AcquityDisplayName = channelUiConfig.AcquityDisplayName;

            if (chanCfg.Signal != null)
            {
                chanCfg.Signal.MaxVal = channelUiConfig.Maximum;
                chanCfg.Signal.MinVal = channelUiConfig.Minimum;
                chanCfg.Signal.Unit = channelUiConfig.Unit;
                chanCfg.Signal.SignalFactor = channelUiConfig.SignalFactor;
            }
            else
            {
                chanCfg.Signal = new NumericProperty
                {
                    Digits = 2,
                    MaxVal = channelUiConfig.Maximum,
                    MinVal = channelUiConfig.Minimum,
                    CmPropertyName = "Signal",
                    Unit = channelUiConfig.Unit,
                    SignalFactor = channelUiConfig.SignalFactor
                };
            }
        }

        /// <summary>
        /// Sets the error text of a cell in the given row.
        /// </summary>
        /// <param name="row">changed row</param>
        /// <param name="columnName">column name, which shall get the error msg</param>
        /// <param name="err">error msg</param>
        private void SetError(DataGridViewRow row, string columnName, string err)
        {
            // Finds the cell by column name; an unknown name throws, and ignoring that lets
            // RowValidating go on to its remaining checks.
            try
            {
                row.Cells[columnName].ErrorText = err;
            }
            catch (Exception)
            {
                // no action
            }
        }

        /// <summary>
        /// Show error in tooltip when the cell is still in edit mode
        /// </summary>
        /// <param name="e">DataGridViewCellValidatingEventArgs</param>
        /// <param name="errMsg">error msg for the cell</param>
        private void ShowErrorInEditMode(DataGridViewCellValidatingEventArgs e, string errMsg)
        {
            if (m_ChannelDataGrid == null)
            {
                return;
            }
            if (!IsRowIndexValid(e.RowIndex))
            {
                return;
            }

            // The Tag keeps the cell's original padding and is set only once, so a second error on
            // the same cell does not overwrite the saved value with the widened padding. The 18
            // pixels of right padding make room for the icon drawn by ChannelGrid_CellPainting.
            DataGridViewCell cell = m_ChannelDataGrid[e.ColumnIndex, e.RowIndex];
            if (cell.Tag == null)
            {
                cell.Tag = cell.Style.Padding;
                cell.Style.Padding = new Padding(0, 0, 18, 0);
                m_CellInError = new Point(e.ColumnIndex, e.RowIndex);
            }

            if (m_ErrorTooltip == null)
            {
                // The tooltip starts inactive; ChannelGrid_CellMouseMove shows and activates it
                // when the pointer enters the erroneous cell.
                m_ErrorTooltip = new ToolTip
                {
                    InitialDelay = 0,
                    ReshowDelay = 0,
                    Active = false
                };
            }
            cell.ErrorText = errMsg;
            // Cancels on the caller's behalf, so every error shown here keeps the cell in edit
            // mode.
            e.Cancel = true;
        }

        // Handle the ChannelGrid's CellPainting event to paint the error icon in the adjusted padding area.
        private void ChannelGrid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Custom painting applies only while the current cell holds an uncommitted edit and
            // the painted cell has error text; otherwise the grid paints normally.
            if (m_ChannelDataGrid.IsCurrentCellDirty && !string.IsNullOrEmpty(e.ErrorText))
            {
                e.Paint(e.ClipBounds, (DataGridViewPaintParts.Background | DataGridViewPaintParts.Border |
                                       DataGridViewPaintParts.ContentBackground |
                                       DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.Focus |
                                       DataGridViewPaintParts.SelectionBackground));
                // The 18 pixel shift is made inside a graphics container so EndContainer undoes it
                // before other cells are painted; Handled stops the grid from painting the icon a
                // second time.
                System.Drawing.Drawing2D.GraphicsContainer state = e.Graphics.BeginContainer();
                e.Graphics.TranslateTransform(18F, 0);
                e.Paint(ClientRectangle, DataGridViewPaintParts.ErrorIcon);
                e.Graphics.EndContainer(state);
                e.Handled = true;
            }
        }

        // Handle the ChannelGrid's CellEndEdit event to hide the error icon and adjusted padding.
        private void ChannelGrid_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Undoes what ShowErrorInEditMode set when editing of an erroneous cell ends, and
            // disposes the tooltip so the next error creates a fresh one.
            if (m_ChannelDataGrid[e.ColumnIndex, e.RowIndex].ErrorText != string.Empty)
            {
                DataGridViewCell cell = m_ChannelDataGrid[e.ColumnIndex, e.RowIndex];
                cell.ErrorText = string.Empty;
                // Column and row -2 match no cell, because even header cells use -1, so the mouse
                // handlers ignore every cell until a new error is recorded.
                m_CellInError = new Point(-2, -2);

                //Restore the cell's original padding
                if (cell.Tag != null)
                {
                    cell.Style.Padding = (Padding)cell.Tag;
                }

                if (m_ErrorTooltip != null)
                {
                    m_ErrorTooltip.Hide(m_ChannelDataGrid);
                    m_ErrorTooltip.Dispose();
                    m_ErrorTooltip = null;
                }
            }
        }

        // Handle the ChannelGrid's CellMouseMove event to update the error tooltip.
        private void ChannelGrid_CellMouseMove(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Acts only on the cell recorded by ShowErrorInEditMode. The Active flag marks the
            // tooltip as showing, so Show and the label update run once on entering the cell
            // rather than on every mouse move.
            if (m_CellInError.X == e.ColumnIndex && m_CellInError.Y == e.RowIndex)
            {
                DataGridViewCell cell = m_ChannelDataGrid[e.ColumnIndex, e.RowIndex];
                if (cell.ErrorText != string.Empty)
                {
                    if (!m_ErrorTooltip.Active)
                    {
                        m_ErrorTooltip.Show(cell.ErrorText, m_ChannelDataGrid);
                        laActiveErr.Text = string.Format(CultureInfo.CurrentCulture, Resources.INF_ActiveErr, cell.ErrorText);
                    }
                    m_ErrorTooltip.Active = true;
                }
            }
        }

        // Deactivate the tooltip when mouse leaves the erroneous cell.
        private void ChannelGrid_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
            // Hiding and deactivating lets the tooltip be shown again the next time the pointer
            // enters the cell.
            if (m_CellInError.X == e.ColumnIndex && m_CellInError.Y == e.RowIndex && m_ErrorTooltip.Active)
            {
                m_ErrorTooltip.Hide(m_ChannelDataGrid);
                m_ErrorTooltip.Active = false;
                laActiveErr.Text = string.Empty;
            }
        }

        #region IWizardPage Members

        /// <summary>
        /// Attatched Dispose method, because IWizardPage-Interface also implements IDispoable.
        /// </summary>
        void AcquityConfigUi.IWizardPage.Dispose()
        {
            // Routes the interface's Dispose to Dispose(true), which disposes the designer's
            // component container and then the control.
            Dispose(true);
        }

        /// <summary>
        /// toggle visibility. This is called by AcquityConfigUi's IWizardPage Navigation.
        /// </summary>
        public void SetVisible(bool b)
        {
            // Wizard navigation shows and hides pages through this, overriding the visibility set
            // in the constructor.
            Visible = b;
        }

        /// <summary>
        /// Sets focus to this user control.
        /// </summary>
        public void SetFocus()
        {
            Focus();
        }

        /// <summary>
        /// get current help topic
        /// </summary>
        /// <returns>help id</returns>
        public TopicId GetCurrentHelpTopic()
        {
            // The same help topic is returned in every state of the page.
            return TopicId.UUCDetectorReference;
        }

        /// <summary>
        /// Get current device configuration
        /// </summary>
        /// <returns>configuration</returns>
        public DeviceConfig GetCurrentConfig()
        {
           // Returns the instance passed to the constructor, with all edits accepted so far
           // already applied to it.
           return m_DevCfg;
        }

        #endregion
    }
}
