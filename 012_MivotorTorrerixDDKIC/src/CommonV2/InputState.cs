/*
 * Exposes one hardware input channel as a child device with three properties: a trigger mode
 * chosen from named values, an on/off state, and a control-function number. Each property is bound
 * to a firmware command taken from a CommandData table keyed by CommandKey. The constructor
 * validates its arguments, creates the child device, then the properties, and registers emulator
 * handlers for the three commands, so commandData must hold entries for Mode, GetInput and
 * InputCtrlFunc or the dictionary lookups throw. CreateStatusCommands turns the
 * property-to-command map into status commands, and also pushes the state reading to InputPort
 * when one is attached.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
	public class InputState : ConnectableSymbolGroup
	{
		/// <summary>
		/// Holds the values the emulated firmware reports and accepts, all starting at zero;
		/// m_Input has no setter, so the emulated input always reads 0.
		/// </summary>
		private class InputStateEmulator
		{
			private short m_Mode = 0;
			private short m_Input = 0;
			private int m_CtrlFunc = 0;

			public byte[] GetMode(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse<short>(data, m_Mode);
			}

			public byte[] SetMode(byte[] data)
			{
				return CommunicationHelper.DefaultSetResponse<short>(data, ref m_Mode);
			}

			public byte[] GetInput(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse<short>(data, m_Input);
			}

			public byte[] GetCtrlFunc(byte[] data)
			{
				return CommunicationHelper.DefaultGetResponse<int>(data, m_CtrlFunc);
			}

			public byte[] SetCtrlFunc(byte[] data)
			{
				return CommunicationHelper.DefaultSetResponse<int>(data, ref m_CtrlFunc);
			}
		}

		/// <summary>
		/// Keys the caller's commandData dictionary must contain; the constructor and
		/// CreateProperties index all three.
		/// </summary>
		public enum CommandKey
		{
			Mode,
			InputCtrlFunc,
			GetInput
		}

		private readonly IDDK m_Ddk;

		private readonly IDevice m_OwnerDevice;
		private IDevice m_Device;
		private IIntProperty m_TriggerModeProperty;
		private IIntProperty m_StateProperty;
		private IIntProperty m_FunctionsProperty;

		private readonly string m_Name;
		private readonly IDictionary<CommandKey, CommandData> m_CommandData;
		/// <summary>
		/// Maps each created property to the command that reads or writes it; CreateProperties
		/// fills it, and CreateStatusCommands and the Initialize methods read it.
		/// </summary>
		private IDictionary<IProperty, CommandData> m_PropertiesData;

		public IInputPort_Provider InputPort { get; set; }

		private readonly InputStateEmulator m_Emulator = new InputStateEmulator();
		/// <summary>
		/// The defaults apply unless the constructor receives its own texts.
		/// </summary>
		private readonly string[] m_StateText = s_DefaultStateText;
		private readonly string[] m_ModesText = s_DefaultModesText;

		private static readonly string[] s_DefaultStateText = new[] { CommonConstants.TtlOn, CommonConstants.TtlOff };
		private static readonly string[] s_DefaultModesText = CommonConstants.DefaultModesText;

		public InputState(IDDK ddk, IDevice owner, ICommunicationProvider communicationProvider, string name, IDictionary<CommandKey, CommandData> commandData, string[] stateText, string[] modesText)
		{
			if (ddk == null)
			{
				throw new System.ArgumentNullException("ddk");
			}

			if (communicationProvider == null)
			{
				throw new System.ArgumentNullException("communicationProvider");
			}

			if (owner == null)
			{
				throw new System.ArgumentNullException("owner");
			}

			if (string.IsNullOrEmpty(name))
			{
				throw new System.ArgumentNullException("name");
			}

			if (commandData == null)
			{
				throw new System.ArgumentNullException("commandData");
			}

			// A null stateText keeps the defaults; a non-null one must have exactly two entries,
			// because indexes 0 and 1 become the two labels of the boolean state property.
			if (stateText != null)
			{
				if (2 != stateText.Length)
				{
					throw new System.ArgumentOutOfRangeException("stateText");
				}
				m_StateText = stateText;
			}
			// The mode count sets the mode range 0..Length-1, so an empty array, which would give
			// an upper bound of -1, is rejected.
			if (modesText != null)
			{
				if (1 > modesText.Length)
				{
					throw new System.ArgumentOutOfRangeException("modesText");
				}
				m_ModesText = modesText;
			}

			CommunicationProvider = communicationProvider;

			m_Ddk = ddk;

			m_OwnerDevice = owner;
			m_Name = name;
			m_CommandData = commandData;

			// The device must exist before CreateProperties, which creates every property on it.
			CreateDevice();
			CreateProperties();

			// Mode and InputCtrlFunc get both read and write handlers, while GetInput gets only a
			// read handler.
			EmulatorHelper.Add(m_CommandData[CommandKey.Mode].CommandInfos, m_Emulator.GetMode, m_Emulator.SetMode);
			EmulatorHelper.Add(m_CommandData[CommandKey.GetInput].Getter(), m_Emulator.GetInput);
			EmulatorHelper.Add(m_CommandData[CommandKey.InputCtrlFunc].CommandInfos, m_Emulator.GetCtrlFunc, m_Emulator.SetCtrlFunc);
		}

		public InputState(IDDK ddk, IDevice owner, ICommunicationProvider communicationProvider, string name, IDictionary<CommandKey, CommandData> commandData)
				: this(ddk, owner, communicationProvider, name, commandData, s_DefaultStateText, s_DefaultModesText)
		{
		}

		private void CreateDevice()
		{
			m_Device = m_Ddk.CreateDevice(m_Name, HelpId.InputDevice);
			m_Device.SetOwner(m_OwnerDevice);
		}

		private void CreateProperties()
		{
			// Example: three mode names give an int range 0..2, where value i is named
			// modesText[i].
			var typeInt = m_Ddk.CreateInt(0, m_ModesText.Length - 1);
			for (int i = 0; i < m_ModesText.Length; ++i)
			{
				typeInt.AddNamedValue(m_ModesText[i], i);
			}
			m_TriggerModeProperty = m_Device.CreateProperty(CommonStringId.Mode.ToString(),
				HelpId.InputMode, typeInt);
			m_TriggerModeProperty.Update(0);
			PropertiesData[m_TriggerModeProperty] = m_CommandData[CommandKey.Mode];

			m_StateProperty = m_Device.CreateBooleanProperty(CommonStringId.State.ToString(), HelpId.InputState,
				m_StateText[0], m_StateText[1]);
			m_StateProperty.Update(0);
			PropertiesData[m_StateProperty] = m_CommandData[CommandKey.GetInput];

			var typeFunctions = m_Ddk.CreateInt(0, int.MaxValue);
			m_FunctionsProperty = m_Device.CreateProperty(CommonStringId.Function.ToString(),
				HelpId.InputFunction, typeFunctions);
			m_FunctionsProperty.Update(0);
			m_FunctionsProperty.AuditLevel = AuditLevel.AuditLevelProject | AuditLevel.AuditLevelSecurity;
			PropertiesData[m_FunctionsProperty] = m_CommandData[CommandKey.InputCtrlFunc];
		}

		/// <summary>
		/// Hands the mode, together with the Mode command data, to DriverHelper.AddCommand on
		/// Communication; InitializeFunction below passes the Setter of the function command
		/// explicitly.
		/// </summary>
		public void InitializeMode(short mode)
		{
			DriverHelper.AddCommand(Communication, PropertiesData[m_TriggerModeProperty], mode);
		}

		public void InitializeFunction(int function)
		{
			DriverHelper.AddCommand(Communication, PropertiesData[m_FunctionsProperty].Setter(), function);
		}

		private IDictionary<IProperty, CommandData> PropertiesData
		{
			get
			{
				return m_PropertiesData ?? (m_PropertiesData = new Dictionary<IProperty, CommandData>());
			}
		}

		protected override IEnumerable<IFirmwareCommand> CreateStatusCommands()
		{
			List<IFirmwareCommand> statusCommands = new List<IFirmwareCommand>();
			foreach (IProperty property in PropertiesData.Keys)
			{
				// Only the state property gets a custom callback, and only while InputPort is set;
				// otherwise it gets the same generic update command as the other properties.
				if (property == m_StateProperty && InputPort != null)
				{
					statusCommands.Add(
						new FirmwareCommand(PropertiesData[property].Getter(),
							x =>
							{
								// A null reply is skipped; the value is read as a short, and only
								// 1 marks the port active. For example, 1 gives state 1 and
								// InputPort.Update(true), while 0 gives state 0 and false.
								if (x != null)
								{
									var y = DriverHelper.ConvertValue<short, short>(x);

									m_StateProperty.Update(y);
									InputPort.Update(y == 1);
								}
							}
						));
				}
				else
				{
					statusCommands.Add(DriverHelper.CreateUpdateCommand(property, m_Device, PropertiesData[property], null));
				}
			}

			return statusCommands;
		}
	}
}
