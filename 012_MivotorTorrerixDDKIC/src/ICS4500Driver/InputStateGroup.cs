/*
 * Builds and starts the driver objects for the instrument's TTL inputs, one slot per input index
 * up to Definitions.MaxInputStateDevices. At construction, each slot's mode, function, name and
 * configured flag are read from the configuration. Only configured slots get an InputState, which
 * is handed that input's command table and port and is added to the shared symbol group list.
 * Initialize must be called after construction; it pushes the stored function and then the mode to
 * each configured device. Unconfigured slots stay null and are skipped wherever the configured
 * flag is checked.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Config;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
  internal class InputStateGroup
  {
    private readonly IDDK m_Ddk;
    private readonly IDevice m_OwnerDevice;
    private readonly ICommunicationProvider m_CommunicationProvider;
    private readonly ICS4500Configuration m_Config;
    private readonly IList<ISymbolGroup> m_SymbolGroups;

    /// <summary>
    /// These five arrays run in parallel, all indexed by the TTL input number. An entry of
    /// m_InputStateDevices is non-null only where m_InputStateConfigured is true at the same index.
    /// </summary>
    private readonly InputState[] m_InputStateDevices = new InputState[Definitions.MaxInputStateDevices];
    private readonly string[] m_InputStateDeviceNames = new string[Definitions.MaxInputStateDevices];
    private readonly bool[] m_InputStateConfigured = new bool[Definitions.MaxInputStateDevices];
    private readonly int[] m_InputStateFunctions = new int[Definitions.MaxInputStateDevices];
    private readonly short[] m_InputStateModes = new short[Definitions.MaxInputStateDevices];

    /// <summary>
    /// There is one command table per TTL input, in input order, and it is indexed by the same loop
    /// counter as the arrays above. Each table maps the three InputState command keys to that
    /// input's state, mode and function commands, all carried as ushort properties. Because the
    /// array has four entries, Definitions.MaxInputStateDevices must not exceed four, or
    /// CreateDevices will index past the end.
    /// </summary>
    private static readonly IDictionary<InputState.CommandKey, CommandData>[] s_CommandDictionaries = new IDictionary<InputState.CommandKey, CommandData>[]{
          // TTL input 1
          new Dictionary<InputState.CommandKey, CommandData>()
          {
            { InputState.CommandKey.GetInput, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlInput1State) },
            { InputState.CommandKey.Mode, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlInput1Mode) },
            { InputState.CommandKey.InputCtrlFunc, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlInput1Function) }
          },
          
          // TTL input 2
          new Dictionary<InputState.CommandKey, CommandData>()
          {
            { InputState.CommandKey.GetInput, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlInput2State) },
            { InputState.CommandKey.Mode, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlInput2Mode) },
            { InputState.CommandKey.InputCtrlFunc, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlInput2Function) }
          },

          // TTL input 3
          new Dictionary<InputState.CommandKey, CommandData>()
          {
            { InputState.CommandKey.GetInput, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlInput3State) },
            { InputState.CommandKey.Mode, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlInput3Mode) },
            { InputState.CommandKey.InputCtrlFunc, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlInput3Function) }
          },

          // TTL input 4
          new Dictionary<InputState.CommandKey, CommandData>()
          {
            { InputState.CommandKey.GetInput, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlInput4State) },
            { InputState.CommandKey.Mode, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlInput4Mode) },
            { InputState.CommandKey.InputCtrlFunc, ICS4500CommandsData.CreatePropertyCommandData<ushort>(CommandId.TtlInput4Function) }
          }
        };

    public InputStateGroup(IDDK ddk, ICommunicationProvider communicationProvider,
                           IDevice ownerDevice, ICS4500Configuration config,
                           IList<ISymbolGroup> symbolGroups, IList<IInputPort_Provider> inputPorts)
    {
      m_Ddk = ddk;
      m_CommunicationProvider = communicationProvider;
      m_OwnerDevice = ownerDevice;
      m_Config = config;
      m_SymbolGroups = symbolGroups;

      CreateDevices(inputPorts);
    }

    /// <summary>
    /// Configuration values are cached for every slot, configured or not, so that Initialize can
    /// use them later without reading the configuration again.
    /// </summary>
    private void CreateDevices(IList<IInputPort_Provider> inputPorts)
    {
      for (int i = 0; i < Definitions.MaxInputStateDevices; i++)
      {
        m_InputStateModes[i] = m_Config.GetTtlInputMode(i);
        m_InputStateFunctions[i] = m_Config.GetTtlInputFunction(i);
        m_InputStateDeviceNames[i] = m_Config.GetTtlInputName(i);
        m_InputStateConfigured[i] = m_Config.GetTtlInputConfigured(i);

        // If input 2 is not configured, slot 2 keeps a null device, gets no port, and adds nothing
        // to the symbol groups.
        if (m_InputStateConfigured[i])
        {
          m_InputStateDevices[i] = new InputState(m_Ddk, m_OwnerDevice, m_CommunicationProvider,
                                                  m_InputStateDeviceNames[i], s_CommandDictionaries[i]);
          // inputPorts is read only at configured indices. It must therefore hold an entry at
          // every index whose input is configured.
          m_InputStateDevices[i].InputPort = inputPorts[i];
          m_SymbolGroups.Add(m_InputStateDevices[i]);
        }
      }
    }

    /// <summary>
    /// This relies on CreateDevices having filled the cached mode, function and configured flag for
    /// every slot.
    /// </summary>
    public void Initialize()
    {
      for (int i = 0; i < Definitions.MaxInputStateDevices; i++)
      {
        if (m_InputStateConfigured[i])
        {
          // The function is applied before the mode, and this order holds for every configured
          // input.
          m_InputStateDevices[i].InitializeFunction(m_InputStateFunctions[i]);
          m_InputStateDevices[i].InitializeMode(m_InputStateModes[i]);
        }
      }
    }
  }
}
