/*
 * Publishes a pump pressure reading as a DDK data channel that is sampled once per second while
 * acquisition runs. The constructor builds the channel in Create and then sets up trending. The
 * caller must assign PressureGroup and Factor before acquisition starts, since each timer tick
 * reads them. AcquisitionOn resets the tick counter and start time and then starts the timer, and
 * data-finished stops it. Each tick scales the group's instantaneous pressure into a three-decimal
 * integer and pushes it, adding a duplicate point when the sample count falls behind the elapsed
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    /// <summary>Handles the pump channel pressure.</summary>
    internal class ChannelPressure : TrendableSymbolGroup
    {
        #region static fields
        /// <summary>
        /// Raw samples are sent as pressure × 1000, and the signal factor is set to 1/1000, so the
        /// channel shows three decimals.
        /// </summary>
        private static readonly double m_Precision3ScaleFactor = 1000;
        private static readonly int s_SignalFactorDigits = 3;
        /// <summary>
        /// Initial time step factor. The divisor is set to 1, and m_TicksDivisor, also 1, scales
        /// the tick count in the lost-point check.
        /// </summary>
        private static readonly int m_TimeStepFactor = 100;
        private static readonly int m_TicksDivisor = 1;
        /// <summary>
        /// Channel limits in bar; Create converts them into the configured pressure unit.
        /// </summary>
        private static readonly double m_SignalMaximum = 10000;
        private static readonly double m_SignalMinimum = -10000;
        private static readonly int m_TimeStepFactorPropertyMaximum = 100;
        private static readonly int m_TimeStepDivisorPropertyMaximum = 100;
        /// <summary>
        /// Step settings applied in Create: step capped at 4.8 with a default of 0.5, and a maximum
        /// auto-step of 5.1.
        /// </summary>
        private static double m_StepPropertyMaximum = 4.8;
        private static double m_MaxAutoStepPropertyDefault = 5.1;
        private static double m_StepPropertyDefault = 0.5;
        #endregion

        #region Channel Pressure Emulator
        private class ChannelPressureEmulator
        {
            #region Private Data Members
            /// <summary>
            /// Returned as it stands by the emulator for the instantaneous-pressure getter.
            /// </summary>
            private float m_InstantaneousPressure;
            #endregion

            #region GetInstaneousPressure
            /// <summary>Get instantaneous pressure from emulator.</summary>
            /// <param name="data">Get pressure data</param>
            /// <returns>Emulator response</returns>
            public byte[] GetInstaneousPressure(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_InstantaneousPressure);
            }
            #endregion
        }
        #endregion

        #region private members
        private IChannel m_Channel;
        private PressureUnitType m_PumpPressureUnits;
        private long m_Ticks;
        /// <summary>
        /// Fires every 1000 ms, with AutoReset set in Create; it runs only between acquisition
        /// start and data finished.
        /// </summary>
        private System.Timers.Timer m_AcquisitionTimer = new System.Timers.Timer(1000.0);
        /// <summary>
        /// Start time of the current acquisition; the lost-point check compares the whole seconds
        /// elapsed since then with m_Ticks.
        /// </summary>
        private DateTime m_TrackCompensation;
        /// <summary>
        /// Starts as bar and is replaced in Create by the unit derived from the configured pressure
        /// unit.
        /// </summary>
        private CmHelpers.UnitConversion.PhysUnitEnum m_PhysicalPressureUnit = CmHelpers.UnitConversion.PhysUnitEnum.BAR;
        #endregion

        #region Channel Pressure Emulator
        private ChannelPressureEmulator m_ChannelPressureEmulator = new ChannelPressureEmulator();
        #endregion

        #region internal properties
        /// <summary>conversion factor of the instantaneous pressure to the unit of the channel pressure.</summary>
        internal float Factor { get; set; }

        /// <summary>gets or sets the pressure group of this channel</summary>
        internal PressureGroup PressureGroup { get; set; }
        #endregion

        #region constructor
        public ChannelPressure(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, string name, PressureUnitType pressureUnitType, TrendFunction trendFunction, int trendSeconds)
        {
            CommunicationProvider = communicationProvider;
            m_PumpPressureUnits = pressureUnitType;

            // Create runs first because InitializeTrend uses m_Channel and m_PhysicalPressureUnit,
            // which Create sets.
            Create(ddk, owner, name);

            // Any trend function other than AcqOff and AcqOn is reduced to Nothing before trending
            // is initialised.
            if (trendFunction != TrendFunction.AcqOff && trendFunction != TrendFunction.AcqOn)
            {
                trendFunction = TrendFunction.Nothing;
            }
            InitializeTrend(ddk, m_Channel, trendFunction, trendSeconds, s_SignalFactorDigits, m_PhysicalPressureUnit, CommonStringId.Pressure.ToString());
        }
        #endregion

        #region create
        #region Create
        private void Create(IDDK ddk, IDevice owner, string name)
        {
            m_PhysicalPressureUnit = SharedHelper.GetPhysicalPressureUnitType(m_PumpPressureUnits);

            // With bar as the unit, the range stays -10000 to 10000; with another unit, both ends
            // are converted from bar.
            double minimum = CmHelpers.UnitConversionEx.PhysUnitConvert(CmHelpers.UnitConversion.PhysUnitEnum.BAR, m_PhysicalPressureUnit, m_SignalMinimum);
            double maximum = CmHelpers.UnitConversionEx.PhysUnitConvert(CmHelpers.UnitConversion.PhysUnitEnum.BAR, m_PhysicalPressureUnit, m_SignalMaximum);
            var channelType = ddk.CreateDouble(minimum, maximum, s_SignalFactorDigits);
            channelType.Unit = Common.DriverHelper.GetConfigPressureUnitType(m_PumpPressureUnits);

            m_Channel = ddk.CreateChannel(name, CommonResourceId.PressureChannel.ToString(), channelType);
            (m_Channel as IDevice).SetOwner(owner);
            // Exposes the channel's standard properties in the symbol table.
            m_Channel.SignalProperty.ExcludeFromSymbolTable = false;
            m_Channel.StepProperty.ExcludeFromSymbolTable = false;
            m_Channel.AverageProperty.ExcludeFromSymbolTable = false;
            m_Channel.SignalFactorProperty.ExcludeFromSymbolTable = false;
            m_Channel.TimeStepDivisorProperty.ExcludeFromSymbolTable = false;
            m_Channel.TimeStepFactorProperty.ExcludeFromSymbolTable = false;
            m_Channel.MaxAutoStepProperty.ExcludeFromSymbolTable = false;
            m_Channel.AcquisitionStateProperty.ExcludeFromSymbolTable = false;

            m_Channel.StepProperty.DataType.Maximum = m_StepPropertyMaximum;
            m_Channel.MaxAutoStepProperty.Update(m_MaxAutoStepPropertyDefault);
            m_Channel.StepProperty.Update(m_StepPropertyDefault);
            m_Channel.AverageProperty.Update(0);

            // A factor of 0.001 with three digits reverses the ×1000 scaling of each raw sample.
            m_Channel.SignalFactorProperty.Update(1 / m_Precision3ScaleFactor);
            m_Channel.SignalFactorProperty.DataType.Digits = s_SignalFactorDigits;
            m_Channel.TimeStepFactorProperty.Update(m_TimeStepFactor);
            m_Channel.TimeStepDivisorProperty.Update(1);
            // Time step factor and divisor are each limited to 1 to 100.
            m_Channel.TimeStepFactorProperty.DataType.Minimum = 1;
            m_Channel.TimeStepFactorProperty.DataType.Maximum = m_TimeStepFactorPropertyMaximum;
            m_Channel.TimeStepDivisorProperty.DataType.Minimum = 1;
            m_Channel.TimeStepDivisorProperty.DataType.Maximum = m_TimeStepDivisorPropertyMaximum;
            m_Channel.NeedsIntegration = false;

            // The acquisition-start and data-finished events start and stop the sampling timer.
            m_Channel.AcquisitionOnCommand.OnCommand += OnAcquisitionOnCommand;
            m_Channel.OnDataFinished += OnDataFinished;
            m_AcquisitionTimer.Elapsed += OnAcquireData;
            m_AcquisitionTimer.AutoReset = true;

            // The emulator answers the instantaneous pressure getter with the instantaneous
            // pressure.
            EmulatorHelper.Add(Commands.s_Dictionary[CommandId.PressureInstantaneous].Getter(), m_ChannelPressureEmulator.GetInstaneousPressure);
        }
        #endregion

        #region OnAcquireData
        private void OnAcquireData(object sender, System.Timers.ElapsedEventArgs e)
        {
            // PressureGroup must be set before acquisition starts, or this line throws
            // NullReferenceException.
            float instantaneousPressure = PressureGroup.InstantaneousPressure;
            LogTrendIfDataIsInTime(instantaneousPressure);

            int[] data = new int[1];
            // Scaled to an integer with three implied decimals. For example, 1.2345 with Factor 1
            // gives 1234, shown as 1.234 through the signal factor. Truncation is toward zero, and
            // float rounding can shift the last digit.
            data[0] = (int)(instantaneousPressure * Factor * m_Precision3ScaleFactor);
            // Measured before m_Ticks is incremented; the check below compares elapsed whole
            // seconds with the number of points sent.
            TimeSpan compensationDiff = DateTime.Now - m_TrackCompensation;
            m_Ticks++;
            m_Channel.UpdateData(0, data);

            // Worked case: after the fifth tick's increment m_Ticks is 5; if 6.3 s have passed, 6
            // > 5, so the same sample is sent again and m_Ticks becomes 6. At most one extra point
            // is added per tick.
            long diffTimes = (long)compensationDiff.TotalSeconds;
            if (diffTimes > m_Ticks / m_TicksDivisor)
            {
                // Compensate for lost data points.
                m_Channel.UpdateData(0, data);
                m_Ticks++;
            }
        }
        #endregion

        #region OnAcquisitionOnCommand
        private void OnAcquisitionOnCommand(CommandEventArgs args)
        {
            // Resets the counter and the reference time before starting, so each acquisition run
            // measures lost points from its own start.
            m_Ticks = 0;
            m_TrackCompensation = System.DateTime.Now;
            m_AcquisitionTimer.Start();
        }
        #endregion

        #region OnDataFinished
        private void OnDataFinished(DataFinishedEventArgs e)
        {
            // Ends sampling; a later AcquisitionOn restarts it with a fresh counter.
            m_AcquisitionTimer.Stop();
        }
        #endregion
        #endregion
        #region GetStatus

        /// <summary>Creates the status commands for the pressure channel</summary>
        /// <returns>status commands</returns>
        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            // Returns no commands; this group's pressure value is read from PressureGroup on each
            // tick.
            var commands = Enumerable.Empty<IFirmwareCommand>();
            return commands;
        }
        #endregion
    }
}
