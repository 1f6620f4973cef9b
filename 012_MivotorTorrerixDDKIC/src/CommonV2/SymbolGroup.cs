using System;
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
  /// <summary>
  /// Represents a symbol group
  /// </summary>
  /// <remarks>
  /// This object will be incorporated into a device interface if the native driver is using a device type toolkit.
  /// </remarks>
  public abstract class SymbolGroup : ISymbolGroup
  {
    // the set of commands that poll for status
    private IEnumerable<IFirmwareCommand> m_StatusCommands;

    // the emulation helper
    private EmulatorHelper m_EmulatorHelper;

    // a mapping of commands/symbols to set status attributes
    private Dictionary<IProperty, SetStatusAttribute> m_SetPropertyLookup;

    /// <summary>
    /// Indicates whether the device uses little endian byte order.
    /// </summary>
    protected bool UseSmallEndian;

    /// <summary>
    /// The emulator helper, that is configured during report simulation
    /// </summary>
    protected EmulatorHelper EmulatorHelper
    {
      // Created lazily so groups that never simulate do not allocate a helper.
      get { return m_EmulatorHelper ?? (m_EmulatorHelper = new EmulatorHelper()); }
    }

    /// <summary>
    /// Gets the <see cref="IFirmwareCommand"/> needed to change a symbol.
    /// </summary>
    /// <param name="args">The event args sent when the symbol's SetValue() method is invoked.</param>
    /// <param name="command">The firmware command needed to change the symbol is successful, otherwise <c>null</c>.</param>
    /// <returns><c>true</c> if change command was created successfully.</returns>
    protected bool TryGetPropertyChangeCommand(SetPropertyEventArgs args, out IFirmwareCommand command)
    {
      // The always-true predicate maps every SetStatus attribute, so all attributed symbols get
      // commands.
      return TryGetPropertyChangeCommand(args, attribute => true, out command);
    }

    /// <summary>
    /// Gets the <see cref="IFirmwareCommand"/> needed to change a symbol.
    /// </summary>
    /// <param name="args">The event args sent when the symbol's SetValue() method is invoked.</param>
    /// <param name="predicate">A function that determines whether a command should be created or not.</param>
    /// <param name="command">The firmware command needed to change the symbol is successful, otherwise <c>null</c>.</param>
    /// <returns><c>true</c> if change command was created successfully.</returns>
    protected bool TryGetPropertyChangeCommand(SetPropertyEventArgs args, Func<SetStatusAttribute, bool> predicate,
      out IFirmwareCommand command)
    {
      // init command to default value
      command = null;

      // determine if we have already created the set property lookup
      if (m_SetPropertyLookup == null)
      {
        // The lookup is built once with the predicate of the first call. Later calls with a
        // different predicate reuse it and their predicate is ignored.
        m_SetPropertyLookup =
          new Dictionary<IProperty, SetStatusAttribute>(FirmwareCommand.CreateSetPropertyLookup(this, predicate));
      }

      // determine if we have a command that can change this symbol
      if (m_SetPropertyLookup.ContainsKey(args.Property))
      {
        // get item set property attribute from the lookup
        var attribute = m_SetPropertyLookup[args.Property];

        // get byte array of new value from the bytes converter
        byte[] bytes;
        // A converter that refuses the value leaves command null, so no firmware command is sent
        // for it.
        if ((attribute != null) && attribute.StatusBridge.PropertyConverter.TryGetBytesFromProperty(args, out bytes))
        {
          // create firmware command
          command = new FirmwareCommand(attribute.FirmwareCommandInfo, bytes);
        }
      }

      return (null != command);
    }


    #region ISymbolGroup Members

    /// <summary>
    /// Gets an enumerable collection of firmware commands that will be used by the native driver to
    /// poll the device for feedback.
    /// </summary>
    /// <remarks>
    /// <p>
    /// This method is called during driver initialization. No commands will be sent during driver connect
    /// if this method throws an exception.
    /// </p>
    /// </remarks>
    public IEnumerable<IFirmwareCommand> StatusCommands
    {
      get
      {
        // determine if we have polled status commands
        if (m_StatusCommands == null)
        {
          // Status commands are created once and cached; later changes to the symbols are not
          // picked up.
          DriverHelper.DebugTrace("CreateStatusCommands for {0}", ToString());

          m_StatusCommands = CreateStatusCommands();
        }

        // return commands
        return m_StatusCommands;
      }
    }

    /// <summary>
    /// Creates the polled set of commands that will be executed against the devices to keep the symbols updated.
    /// </summary>
    /// <returns><c>IEnumerable</c> collection of firmware commands to be spooled when the driver has access to the port.</returns>
    protected virtual IEnumerable<IFirmwareCommand> CreateStatusCommands()
    {
      return FirmwareCommand.CreatePolledStatusCommands(this);
    }

    /// <summary>
    /// Emulates a send.
    /// </summary>
    /// <param name="input">The byte array sent to the native driver.</param>
    /// <param name="output">The byte array returned by the native driver, or null.</param>
    /// <returns><c>true</c> if native driver send was emulated.</returns>
    /// <remarks>
    /// <p>
    /// This method is used to emulate a device during report simulation.
    /// </p>
    /// </remarks>
    public bool EmulateWrite(byte[] input, out byte[] output)
    {
      return EmulateWriteCore(input, out output);
    }

    /// <summary>
    /// Emulates a get all.
    /// </summary>
    /// <returns>An array of the bytes returned from the native driver.</returns>
    /// <remarks>
    /// <p>
    /// This method is used to emulate a device during report simulation.
    /// </p>
    /// </remarks>
    public byte[] EmulateGetAll()
    {
      // create byte array large enough to hold the entire response
      var rawBytes = new byte[Communication.Emulator.GetAllBufferSize];
      // rawBytesLoc tracks how much of the fixed buffer has been filled.
      var rawBytesLoc = 0;

      // loop through all status commands and emulate sends
      foreach (var command in StatusCommands)
      {
        // skip upload data
        if (command.FirmwareCommandInfo.CommandType == CommandType.UploadData)
        {
          // Upload data commands are left out of the polled snapshot.
          continue;
        }

        // get bytes of command
        byte[] commandBytes = FirmwareCommand.ToBytes(command);
        
        // emulate write
        byte[] receivedBytes;
        EmulateWrite(commandBytes, out receivedBytes);
        if (null != receivedBytes)
        {
          // Responses are packed back to back in command order. If they total more than
          // GetAllBufferSize, Array.Copy throws.
          System.Array.Copy(receivedBytes, 0, rawBytes, rawBytesLoc, receivedBytes.Length);
          rawBytesLoc += receivedBytes.Length;
        }
      }

      // create output byte array large enough for entire response
      var outputBytes = new byte[rawBytesLoc];
      // The result is trimmed to the bytes actually written. Example: responses of 6 and 10 bytes
      // give a 16-byte array.
      System.Array.Copy(rawBytes, 0, outputBytes, 0, rawBytesLoc);

      return outputBytes;
    }

    /// <summary>
    /// Gets the bytes representing simulated changes
    /// </summary>
    /// <returns>An array of bytes</returns>
    /// <remarks>
    /// <p>
    /// This method is used to emulate additional bytes received from the native driver
    /// during report simulation.
    /// </p>
    /// </remarks>
    public byte[] EmulateGetSimulatedChanges()
    {
      // A null callback list means the device has no simulated changes, and the caller gets null
      // instead of an empty array.
      var list = EmulatorHelper.GetSimulatedChangesCallbacks;

      // determine if device supports simulation
      if (list != null)
      {
        // create byte array large enough to hold the entire response
        var rawBytes = new byte[Communication.Emulator.GetSimulatedChangesBufferSize];
        var rawBytesLoc = 0;

        // loop thru callbacks and return bytes
        foreach (var callback in list)
        {
          // Each callback gets the same shared packet, so callbacks must not modify it.
          byte[] receivedBytes = callback(GetSimulatedChangesCommandPacket);

          // determine if any bytes were received
          if (receivedBytes != null)
          {
            // copy raw bytes
            System.Array.Copy(receivedBytes, 0, rawBytes, rawBytesLoc, receivedBytes.Length);
            // Responses are appended in callback order and must fit GetSimulatedChangesBufferSize
            // in total.
            rawBytesLoc += receivedBytes.Length;
          }
        }

        // create output byte array large enough for entire response
        var outputBytes = new byte[rawBytesLoc];
        System.Array.Copy(rawBytes, 0, outputBytes, 0, rawBytesLoc);

        return outputBytes;
      }

      return null;
    }

    #endregion

    /// <summary>
    /// Emulates a send.
    /// </summary>
    /// <param name="input">The byte array sent to the native driver.</param>
    /// <param name="output">The byte array returned by the native driver, or null.</param>
    /// <returns><c>true</c> if native driver send was emulated.</returns>
    /// <remarks>
    /// <p>
    /// This method is used to emulate a device during report simulation.
    /// </p>
    /// </remarks>
    protected virtual bool EmulateWriteCore(byte[] input, out byte[] output)
    {
      return EmulatorHelper.TryWrite(input, out output);
    }

    // get simulated changes command
    public static readonly IFirmwareCommand GetSimulatedChangesCommand =
      FirmwareCommand.CreateCommand(
        new FirmwareCommandInfo(CommandType.Get, 9999, "simulated changes"));

    /// <summary>
    /// Static fields start in textual order, so GetSimulatedChangesCommand must stay above these
    /// two fields. Moved below, they would see null.
    /// </summary>
    private static byte[] GetSimulatedChangesCommandPacket = FirmwareCommand.ToBytes(GetSimulatedChangesCommand);
    internal static uint GetSimulatedChangesCommandUniqueId = GetSimulatedChangesCommand.FirmwareCommandInfo.UniqueCommandId;
  }
}
