/*
 * Exposes one analog output channel as a device that can have a mark command and polarity, offset,
 * calibration and range properties. Each of these is created only when the parameters' command map
 * has a matching entry. Each created symbol is mapped in SymbolsData to its CommandData, wired to
 * OnSetProperty or OnCommand, and registered with a nested Emulator that keeps one value per
 * setting. Writes are queued on Communication, and the range is divided by RangeFactor on the way
 * out and multiplied back when status is read. CreateProperties looks up the AnalogOutSource entry
 * without checking for it, so the command map needs that key.
 */
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;
using System;
using System.Collections.Generic;
using CmHelpers;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    //================================================================//
    public class AnalogOut : ConnectableSymbolGroup
    {
        // Device properties
        public IDevice Device { get; set; }
        /// <summary>
        /// Kept for its whole life: Min, Max, Digits and Unit shape the range property, and
        /// RangeFactor scales every range value sent or read.
        /// </summary>
        private AnalogOutParams Parameters { get; set; }
        private IIntProperty PolarityProperty { get; set; }
        private IIntProperty OffsetProperty { get; set; }
        private IIntProperty CalibrationProperty { get; set; }
        private IIntProperty FullScaleProperty { get; set; }
        private IDoubleProperty RangeProperty { get; set; }
        private ICommand MarkCommand { get; set; }

        /// <summary>
        /// Passes straight through to Parameters, so a change takes effect on the next SetRange or
        /// status read; with a factor of 1000, a user value of 2 is sent as 0.002, and a device
        /// reply of 0.002 is shown as 2.
        /// </summary>
        public double RangeFactor
        {
            get { return Parameters.RangeFactor; }
            set { Parameters.RangeFactor = value; }
        }

        /// <summary>
        /// Only the first element is sent by SetAnalogOutSource.
        /// </summary>
        public short[] AnalogOutSource { get; set; }

        /// <summary>
        /// Refers to the same dictionary passed in the parameters, and every symbol's CommandData
        /// is taken from it.
        /// </summary>
        private readonly IDictionary<AnalogOutCommandType, CommandData> m_CommandsData;
        public IDictionary<AnalogOutCommandType, CommandData> CommandsData { get { return m_CommandsData; } }

        private readonly Emulator m_Emulator;

        #region Constructor
        /// <summary>
        /// Parameters must be assigned before the emulator is built and before CreateProperties
        /// runs, since both read it.
        /// </summary>
        public AnalogOut(IDDK ddk, IDevice owner, ICommunicationProvider communicationProvider, AnalogOutParams parameters)
        {
            // Add device associated with this link symbol group
            Device = ddk.CreateDevice(parameters.Name, HelpId.AnalogOut);
            Device.SetOwner(owner);

            Parameters = parameters;

            CommunicationProvider = communicationProvider;
            m_CommandsData = parameters.CommandsData;
            AnalogOutSource = parameters.DetectorSource;

            // The emulator holds the range in device units, so with a default of 5 and a factor of
            // 10 it starts at 0.5.
            m_Emulator = new Emulator((float)(Parameters.RangeDefaultValue/Parameters.RangeFactor));

            // Create the symbols
            CreateProperties(ddk);
        }
        #endregion

        #region Create Properties
        // Create the symbols
        private void CreateProperties(IDDK ddk)
        {
            // Each block runs only when the command map has the key, so any of these symbols can
            // be absent and its property stays null.
            if (CommandsData.ContainsKey(AnalogOutCommandType.Mark))
            {
                MarkCommand = Device.CreateCommand(
                    AnalogOutCommandType.Mark.ToString(),
                    HelpId.RecorderMark);

                // Recorded marks are performed silently
                MarkCommand.AuditLevel = AuditLevel.Silent_User;
                SymbolsData[MarkCommand] = CommandsData[AnalogOutCommandType.Mark];
                MarkCommand.OnCommand += OnCommand;

                // Only a setter is registered, because a mark has no state to read back.
                EmulatorHelper.Add(SymbolsData[MarkCommand].Setter(), m_Emulator.Mark);
            }

            if (CommandsData.ContainsKey(AnalogOutCommandType.Polarity))
            {
                PolarityProperty = Common.DriverHelper.CreateNamedValueIntProperty(
                    ddk, Device, 
                    AnalogOutCommandType.Polarity.ToString(), 
                    HelpId.AnOutPolarity, s_PolarityOptions);

                PolarityProperty.Writeable = true;
                PolarityProperty.AuditLevel = AuditLevel.Silent_Application;
                // Starts at 0 until the first status read replaces it with the device value.
                PolarityProperty.Update(0);

                SymbolsData[PolarityProperty] = CommandsData[AnalogOutCommandType.Polarity];
                PolarityProperty.OnSetProperty += OnSetProperty;

                // The property is registered with a getter and a setter, so the emulator can
                // answer both reads and writes.
                EmulatorHelper.Add(SymbolsData[PolarityProperty].CommandInfos, m_Emulator.GetPolarity, m_Emulator.SetPolarity);
            }

            if (CommandsData.ContainsKey(AnalogOutCommandType.Offset_Level))
            {
                // The offset is limited to 0 to 100, shown in percent of full scale.
                var t = ddk.CreateInt(0, 100);
                t.Unit = UnitConversionEx.PhysUnitName(UnitConversion.PhysUnitEnum.PercentFullScale);

                OffsetProperty = Device.CreateProperty(
                    AnalogOutCommandType.Offset_Level.ToString(),
                    HelpId.AnOutOffset,
                    t);
                
                OffsetProperty.Writeable = true;
                OffsetProperty.AuditLevel = AuditLevel.Silent_Application;
                OffsetProperty.Update(0);

                SymbolsData[OffsetProperty] = CommandsData[AnalogOutCommandType.Offset_Level];
                OffsetProperty.OnSetProperty += OnSetProperty;

                EmulatorHelper.Add(SymbolsData[OffsetProperty].CommandInfos, m_Emulator.GetOffset, m_Emulator.SetOffset);
            }

            if (CommandsData.ContainsKey(AnalogOutCommandType.Recorder_Calibration))
            {
                CalibrationProperty = Common.DriverHelper.CreateNamedValueIntProperty(
                    ddk, Device, 
                    AnalogOutCommandType.Recorder_Calibration.ToString(), 
                    HelpId.RecorderCalibration, s_CalibrationOptions);

                CalibrationProperty.Writeable = true;
                CalibrationProperty.AuditLevel = AuditLevel.Silent_Application;
                CalibrationProperty.Update(0);

                SymbolsData[CalibrationProperty] = CommandsData[AnalogOutCommandType.Recorder_Calibration];
                CalibrationProperty.OnSetProperty += OnSetProperty;

                EmulatorHelper.Add(SymbolsData[CalibrationProperty].CommandInfos, m_Emulator.GetCalibration, m_Emulator.SetCalibration);
            }

            if (CommandsData.ContainsKey(AnalogOutCommandType.Recorder_Range))
            {
                var type = ddk.CreateDouble(Parameters.Min, Parameters.Max, Parameters.Digits);
                type.Unit = Parameters.Unit;
                RangeProperty = Device.CreateProperty(AnalogOutCommandType.Recorder_Range.ToString(), HelpId.RecorderRange, type);
                
                RangeProperty.Writeable = true;
                RangeProperty.AuditLevel = AuditLevel.Silent_Application;

                // Starts at the default in user units, which matches the emulator's value once it
                // is divided by RangeFactor.
                RangeProperty.Update(Parameters.RangeDefaultValue);

                SymbolsData[RangeProperty] = CommandsData[AnalogOutCommandType.Recorder_Range];
                RangeProperty.OnSetProperty += OnSetProperty;

                EmulatorHelper.Add(SymbolsData[RangeProperty].CommandInfos, m_Emulator.GetRange, m_Emulator.SetRange);
            }

            // The AnalogOutSource setter is registered with the emulator whether or not any other
            // symbol was created.
            EmulatorHelper.Add(CommandsData[AnalogOutCommandType.AnalogOutSource].Setter(), m_Emulator.SetAnalogOutSource);
        }
        #endregion

        #region Event Handling Methods
        //============================================================//
        // Event Handling Methods
        //============================================================//
        protected void OnSetProperty(SetPropertyEventArgs arguments)
        {
            // Symbols not created by this group are ignored.
            if (SymbolsData.ContainsKey(arguments.Property))
            {
                // The range is sent only when the event carries a double and the magnitude of
                // RangeFactor exceeds the epsilon for Digits, so SetRange never divides by a
                // factor that is effectively zero. If either check fails, nothing is sent, because
                // the generic path below is in the else branch. A null NewValue is sent as 0.
                if (arguments.Property == RangeProperty)
                {
                    var setDoublePropertyEventArgs = arguments as SetDoublePropertyEventArgs;
                    if ((setDoublePropertyEventArgs != null) && (Parameters != null) &&
                        (Math.Abs(Parameters.RangeFactor) > SharedHelper.GetEpsilonFromDigits(Parameters.Digits)))
                    {
                        SetRange(setDoublePropertyEventArgs.NewValue.GetValueOrDefault());
                        return;
                    }                    
                }
                else
                {
                    // The helper takes the value to send from the event arguments, using the
                    // property's CommandData.
                    DriverHelper.AddCommand(Communication, SymbolsData[arguments.Property], arguments);
                }
            }
        }

        // Handles all commands
        protected virtual void OnCommand(CommandEventArgs arguments)
        {
            if (SymbolsData.ContainsKey(arguments.Command))
            {
                // Commands send only their setter and carry no value.
                DriverHelper.AddCommand(Communication, SymbolsData[arguments.Command].Setter());
            }
        }
        #endregion

        #region Channel status commands
        // Create the commands for basic channel parameters for the instrument InSequence
        protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
        {
            // Builds one read-back command per property in SymbolsData; the mark command is
            // skipped because it is not an IProperty.
            var list = new List<IFirmwareCommand>();

            foreach (var symbolData in SymbolsData)
            {
                var property = symbolData.Key as IProperty;
                if (property != null)
                {
                    // The full-scale property gets no status read.
                    if (property == FullScaleProperty)
                    {
                        continue;
                    }

                    if (property == RangeProperty)
                    {
                        // The device reports the range as a float in device units, so the reply is
                        // multiplied by RangeFactor before the property is updated. A null reply
                        // leaves the property as it was.
                        list.Add(new FirmwareCommand(
                            SymbolsData[RangeProperty].Getter(),
                            x =>
                        {
                            if (x != null)
                            {
                                float parameterValue = DriverHelper.ConvertValue<float, float>(x);
                                RangeProperty.Update(parameterValue * Parameters.RangeFactor);
                            }
                        }));
                    }
                    else
                    {
                        // The other properties use the generic update command, which refreshes the
                        // property from the device reply.
                        list.Add(DriverHelper.CreateUpdateCommand(symbolData.Key as IProperty, Device, symbolData.Value, null));
                    }
                }
            }

            return list;
        }
        #endregion

        #region Public methods
        // Sets analog output source
        public void SetAnalogOutSource()
        {
            // Sends the first source entry as Int16; an empty array throws
            // IndexOutOfRangeException.
            DriverHelper.AddCommand(Communication, CommandsData[AnalogOutCommandType.AnalogOutSource].Setter(), (Int16)AnalogOutSource[0]);
        }

        // Sets recorder range
        private void SetRange(double value)
        {
            // Sends nothing if the range symbol was never added. It is only reached from
            // OnSetProperty for the range property, after RangeFactor has been checked against
            // epsilon.
            if (SymbolsData.ContainsKey(RangeProperty))
            {
                DriverHelper.AddCommand(
                    Communication,
                    SymbolsData[RangeProperty].CommandInfos.Setter(), 
                    (float)(value / Parameters.RangeFactor));
            }
        }
        #endregion

        /// <summary>
        /// Option names for the polarity named-value property.
        /// </summary>
        private static readonly List<string> s_PolarityOptions = new List<string>
        {
            "Negative",
            "Positive"
        };

        /// <summary>
        /// Option names for the recorder calibration named-value property.
        /// </summary>
        private static readonly List<string> s_CalibrationOptions = new List<string>
        {
            "Normal",
            "Zero",
            "FullScale"
        };

        #region Nested type: Emulator
        /// <summary>
        /// Stands in for the firmware: each Set handler stores the incoming value into its field
        /// through ref, and each Get handler replies with the field's current value. This lets a
        /// read that follows a write return the written value.
        /// </summary>
        private class Emulator
        {
            /// <summary>
            /// Updated by SetAnalogOutSource; nothing here reads it back.
            /// </summary>
            private short m_AnalogOutSource;
            private short m_Polarity;
            private short m_Offset;
            private short m_Calibration;
            /// <summary>
            /// Held in device units, already divided by RangeFactor.
            /// </summary>
            private float m_Range;

            public Emulator(float defaultRange)
            {
                m_Range = defaultRange;
            }

            public byte[] SetAnalogOutSource(byte[] data)
            {
                return data.DefaultSetResponse(ref m_AnalogOutSource);
            }

            public byte[] Mark(byte[] data)
            {
                // A mark changes no emulated state and gets a plain command response.
                return data.DefaultCommandResponse();
            }

            public byte[] GetPolarity(byte[] data)
            {
                return data.DefaultGetResponse(m_Polarity);
            }

            public byte[] SetPolarity(byte[] data)
            {
                return data.DefaultSetResponse(ref m_Polarity);
            }

            public byte[] GetOffset(byte[] data)
            {
                return data.DefaultGetResponse(m_Offset);
            }

            public byte[] SetOffset(byte[] data)
            {
                return data.DefaultSetResponse(ref m_Offset);
            }

            public byte[] GetCalibration(byte[] data)
            {
                return data.DefaultGetResponse(m_Calibration);
            }

            public byte[] SetCalibration(byte[] data)
            {
                return data.DefaultSetResponse(ref m_Calibration);
            }

            public byte[] GetRange(byte[] data)
            {
                return data.DefaultGetResponse(m_Range);
            }

            public byte[] SetRange(byte[] data)
            {
                return data.DefaultSetResponse(ref m_Range);
            }
        }
        #endregion
    }
    //------------------------------------------------------------//
}
