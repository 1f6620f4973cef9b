/*
 * Builds a plain-text, tab-indented report of a Configuration's driver settings and its tree of
 * device configs. GetReport writes the driver-level lines, a components heading, then passes its
 * StringBuilder to DumpDeviceConfig, which walks devices and their SubModules depth-first. For
 * each device, DumpBaseInfo writes name, type and channels through DumpChannels, and
 * DumpSamplerInfos or DumpDetectorInfos add the type-specific lines. Every line comes from a
 * resource format string whose first argument is the indent; the number of tabs depends on the
 * kind of line, not on how deep the recursion is. All numbers are formatted with the current
 * culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Talrelor.VelnoZa;

using CommonResource = Talrelor.Acquity.Config.Properties.Resources;

namespace Talrelor.Acquity.Config
{
    /// <summary>
    /// Report Generator class
    /// </summary>
    class ReportGenerator
    {

        /// <summary>
        /// Configuration object to be used to generate report.
        /// </summary>
        private readonly Configuration m_Config;

        /// <summary>
        /// Constructor
        /// </summary>
        internal ReportGenerator(Configuration cfg)
        {
            // The stored configuration may be null; GetReport then yields an empty report, and
            // DumpSamplerInfos reads it again to decide version-dependent lines.
            m_Config = cfg;
        }

        /// <summary>
        /// Generator the report based on configuration object.
        /// </summary>
        internal string GetReport()
        {
            // A missing configuration or driver gives an empty string rather than an exception, so
            // callers need not check before asking for the report.
            if ((null == m_Config) || (null == m_Config.Driver))
            {
                return string.Empty;
            }
            var report = new StringBuilder();
            var driver = m_Config.Driver;

            // Each format string receives the indent as its first argument and the value(s) after
            // it.
            var desFormat = CommonResource.MSG_REP_OPERATION_MODE;
            var opMode = GetOperationMode(driver.OperationMode);
            report.AppendFormat(CultureInfo.CurrentCulture, desFormat, "\t", opMode);

            report.AppendLine();

            // Any mode other than Real, including DemoRead and DemoWrite, also prints the demo
            // file line.
            if (driver.OperationMode != OperationMode.Real)
            {
                desFormat = CommonResource.MSG_REP_DEMO_FILE_NAME;
                report.AppendFormat(CultureInfo.CurrentCulture, desFormat, "\t", driver.DemoFile);

                report.AppendLine();
            }

            desFormat = CommonResource.MSG_REP_SYSTEM_PRESSURE_UNIT;
            report.AppendFormat(CultureInfo.CurrentCulture, desFormat, "\t", driver.SystemPressureUnit);

            report.AppendLine();

            // A plain double comparison: a ConfigVersion of 3.1 omits the 3D license line, while
            // 3.2 includes it.
            if (m_Config.Driver.ConfigVersion > 3.1)
            {
                desFormat = CommonResource.MSG_REP_SYSTEM_REQUEST3DLicense;
                report.AppendFormat(CultureInfo.CurrentCulture, desFormat, "\t", driver.Request3DLicense);

                report.AppendLine();
            }
            if (null != driver.MainDevice)
            {
                desFormat = CommonResource.MSG_REP_DEVICE_NAME_F;
                report.AppendFormat(CultureInfo.CurrentCulture, desFormat, "\t", driver.MainDevice.InstrumentName);

                report.AppendLine();
                // The second empty line leaves a blank line between the driver header and the
                // components heading.
                report.AppendLine();
            }

            report.AppendFormat(CultureInfo.CurrentCulture,
                                CommonResource.MSG_REP_COMPONENTS_F,
                                "\t");
            report.AppendLine();

            if (null != driver.DeviceConfigs)
            {
                // DumpDeviceConfig appends into the builder it is given and returns that same
                // builder, so this assignment keeps the same reference.
                report = DumpDeviceConfig(report, driver.DeviceConfigs);
            }

            return report.ToString();
        }

        /// <summary>
        /// Dump one device configuration in turn.
        /// </summary>
        private StringBuilder DumpDeviceConfig(StringBuilder reportBuilder, List<DeviceConfig> deviceConfigs)
        {
            // Null entries are skipped. Each device's base info and type-specific lines come
            // before its SubModules, so a submodule appears directly after its parent at the same
            // indent.
            foreach (var config in deviceConfigs)
            {
                if (null != config)
                {
                    reportBuilder.Append(DumpBaseInfo(config));
                    // A device that is neither a sampler nor a detector gets only its base info.
                    if (config is SamplerConfig)
                    {
                        reportBuilder.Append(DumpSamplerInfos((config as SamplerConfig)));
                    }
                    else if (config is DetectorConfig)
                    {
                        reportBuilder.Append(DumpDetectorInfos((config as DetectorConfig)));
                    }
                    if ((null != config.SubModules))
                    {
                        // The recursion reuses and returns the same builder, so submodule text
                        // lands in order inside the parent's output.
                        reportBuilder = DumpDeviceConfig(reportBuilder, config.SubModules);
                    }
                }
            }

            return reportBuilder;
        }

        /// <summary>
        /// Dump common infos for all instruments
        /// </summary>
        private string DumpBaseInfo(DeviceConfig cfg)
        {
            if (null == cfg)
            {
                return string.Empty;
            }
            // 255 is only the starting capacity; the builder grows as needed.
            var pGetReport = new StringBuilder(255);
            var desFormat = CommonResource.MSG_REP_DEVICE_NAME_F;

            pGetReport.AppendFormat(CultureInfo.CurrentCulture, desFormat, "\t\t", cfg.InstrumentName);

            pGetReport.AppendLine();
            desFormat = CommonResource.MSG_REP_DEVICE_TYPE_F;
            pGetReport.AppendFormat(CultureInfo.CurrentCulture, desFormat, "\t\t", cfg.DeviceType);

            pGetReport.AppendLine();

            // NumberOfChannels, not the Channels collection, decides whether channels print; with
            // NumberOfChannels 0 and two entries in Channels, neither the header nor the channels
            // appear.
            if (cfg.NumberOfChannels > 0)
            {
                desFormat = CommonResource.MSG_REP_CHANNELS;
                pGetReport.AppendFormat(CultureInfo.CurrentCulture, desFormat, "\t\t");
                pGetReport.AppendLine();

                // DumpChannels returns an empty string for a null or empty collection, leaving
                // only the header.
                pGetReport.Append(this.DumpChannels<ChannelConfig>(cfg.Channels));
            }

            // Every device block ends with a blank line, even when it has no channels.
            pGetReport.AppendLine();

            return pGetReport.ToString();
        }

        /// <summary>
        /// Common dump channel infos
        /// </summary>
        private string DumpChannels<T>(ICollection<T> channels) where T : ChannelConfig
        {
            // Null or empty input gives an empty string so callers can append the result
            // unconditionally.
            if (null == channels || channels.Count == 0)
            {
                return string.Empty;
            }
            var reportStr = new StringBuilder(255);
            foreach (var channel in channels)
            {
                // Null channels are skipped silently; the rest keep their collection order.
                if (null != channel)
                {
                    var desFormat = CommonResource.MSG_REP_CHANNEL_NAME;
                    reportStr.AppendFormat(CultureInfo.CurrentCulture, desFormat, "\t\t\t", channel.DisplayName);

                    reportStr.AppendLine();
                    desFormat = CommonResource.MSG_REP_CHANNEL_TYPE;
                    reportStr.AppendFormat(CultureInfo.CurrentCulture, desFormat, "\t\t\t\t", channel.Type);

                    reportStr.AppendLine();

                    // Without a Signal only the name and type lines are written, followed by the
                    // blank separator line.
                    if (null != channel.Signal)
                    {
                        desFormat = CommonResource.MSG_REP_CHANNEL_UNIT;
                        reportStr.AppendFormat(CultureInfo.CurrentCulture, desFormat, "\t\t\t\t", channel.Signal.Unit);

                        reportStr.AppendLine();
                        desFormat = CommonResource.MSG_REP_CHANNEL_FACTOR;
                        // Values are converted to text with the current culture before formatting,
                        // so a factor of 0.5 appears as "0,5" under a comma-decimal culture.
                        reportStr.AppendFormat(CultureInfo.CurrentCulture,
                                                desFormat,
                                                "\t\t\t\t",
                                                channel.Signal.SignalFactor.ToString(CultureInfo.CurrentCulture));

                        reportStr.AppendLine();

                        desFormat = CommonResource.MSG_REP_CHANNEL_MIN_VAL;
                        reportStr.AppendFormat(CultureInfo.CurrentCulture,
                                                desFormat,
                                                "\t\t\t\t",
                                                channel.Signal.MinVal.ToString(CultureInfo.CurrentCulture));

                        reportStr.AppendLine();

                        desFormat = CommonResource.MSG_REP_CHANNEL_MAX_VAL;
                        reportStr.AppendFormat(CultureInfo.CurrentCulture,
                                                desFormat,
                                                "\t\t\t\t",
                                                channel.Signal.MaxVal.ToString(CultureInfo.CurrentCulture));
                        reportStr.AppendLine();
                    }

                    // A blank line separates each channel from the next.
                    reportStr.AppendLine();
                }
            }
            return reportStr.ToString();
        }

        /// <summary>
        /// Dump detector infos including channnels
        /// </summary>
        private string DumpDetectorInfos(DetectorConfig dCfg)
        {
            if (null == dCfg)
            {
                return string.Empty;
            }
            var reportStr = new StringBuilder(255);

            // The 3D channels follow the channels already written by DumpBaseInfo, with no heading
            // of their own and the same indents.
            if ((null != dCfg.Channels3D) && (dCfg.Channels3D.Count > 0))
            {
                reportStr.Append(this.DumpChannels<ChannelConfig>(dCfg.Channels3D));
            }

            // This blank line is added even when there are no 3D channels, so a detector block
            // ends with an extra empty line.
            reportStr.AppendLine();

            return reportStr.ToString();
        }

        /// <summary>
        /// Dump sampler infos including channnels
        /// </summary>
        private string DumpSamplerInfos(SamplerConfig sCfg)
        {
            if (null == sCfg)
            {
                return string.Empty;
            }
            var reportStr = new StringBuilder(255);
            // The tray-type permission line only appears for ConfigVersion above 3.2; the
            // configuration and driver are checked again because this method reads the shared
            // field directly.
            if (null != m_Config && null != m_Config.Driver && (m_Config.Driver.ConfigVersion > 3.2))
            {
                var desFormat = CommonResource.MSG_REP_ALLOW_USER_CHANGEOFTRAY;
                reportStr.AppendFormat(CultureInfo.CurrentCulture,
                                        desFormat,
                                        "\t\t",
                                        sCfg.AllowUsersToChangeTrayType.ToString(CultureInfo.CurrentCulture));

                reportStr.AppendLine();
            }

            if (null != sCfg.InjectInfo)
            {
                // LoopSize and NeedleVolume are each optional; their formats take three arguments:
                // indent, numeric value and unit.
                if (null != sCfg.InjectInfo.LoopSize)
                {
                    var desFormat = CommonResource.MSG_REP_LOOP_SIZE;
                    reportStr.AppendFormat(CultureInfo.CurrentCulture,
                                            desFormat,
                                            "\t\t",
                                            sCfg.InjectInfo.LoopSize.Value.ToString(CultureInfo.CurrentCulture),
                                            sCfg.InjectInfo.LoopSize.Unit);

                    reportStr.AppendLine();
                }

                if (null != sCfg.InjectInfo.NeedleVolume)
                {
                    var desFormat = CommonResource.MSG_REP_NEEDLE_SIZE;
                    reportStr.AppendFormat(CultureInfo.CurrentCulture,
                                            desFormat,
                                            "\t\t",
                                            sCfg.InjectInfo.NeedleVolume.Value.ToString(CultureInfo.CurrentCulture),
                                            sCfg.InjectInfo.NeedleVolume.Unit);
                    reportStr.AppendLine();
                }
            }

            // Plate assignments are listed only when users may not change the tray type; if
            // AllowUsersToChangeTrayType is true, no plate lines are written even when
            // PlateDefinitions has entries.
            if ((null != sCfg.PlateConfig) && (!sCfg.AllowUsersToChangeTrayType))
            {
                var plates = sCfg.PlateConfig.PlateDefinitions;
                if (null != plates && plates.Count > 0)
                {
                    foreach (var plate in plates)
                    {
                        if (null != plate)
                        {
                            var desFormat = CommonResource.MSG_REP_PLATE_NAME;
                            // Each plate line shows its position, formatted with the current
                            // culture, followed by its name.
                            reportStr.AppendFormat(CultureInfo.CurrentCulture,
                                                    desFormat,
                                                    "\t\t",
                                                    plate.Position.ToString(CultureInfo.CurrentCulture),
                                                    plate.PlateName);

                            reportStr.AppendLine();
                        }
                    }
                }
            }

            return reportStr.ToString();
        }

        /// <summary>
        /// Get Operation mode string representation.
        /// </summary>
        private string GetOperationMode(OperationMode mode)
        {
            // An operation mode not listed here maps to an empty string, so the report still shows
            // the operation mode label, with no value after it.
            switch (mode)
            {
                case OperationMode.DemoRead:
                    return CommonResource.MSG_REP_OPERATION_MODE_READ;
                case OperationMode.DemoWrite:
                    return CommonResource.MSG_REP_OPERATION_MODE_WRITE;
                case OperationMode.Real:
                    return CommonResource.MSG_REP_OPERATION_MODE_REAL;
                default:
                    return string.Empty;
            }
        }
    }
}
