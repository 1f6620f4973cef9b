using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
  /// <summary>
  /// Represents a <see cref="SymbolGroup"/> that can send/receive data via USB, TCP, or Shared IO
  /// </summary>
  /// <remarks>
  /// This object will be incorporated into a device interface if the native driver is using a device type toolkit.
  /// </remarks>
  public abstract class ConnectableSymbolGroup : SymbolGroup, IConnectableSymbolGroup
  {
    // communication provider
    private ICommunicationProvider m_CommunicationProvider;

    // symbols that have the command data the can be used to monitor
    private IDictionary<Mivotor.Torrerix.Symbols.ISymbol, CommandData> m_SymbolsCommandData;

    /// <summary>
    /// Gets the communication object of this symbol group.
    /// </summary>
    public ICommunication Communication
    {
      // This throws if no CommunicationProvider has been set, so derived groups must set it before
      // any command is sent.
      get { return CommunicationProvider.Communication; }
    }

    /// <summary>
    /// Gets the communication provider object of this symbol group.
    /// </summary>
    protected ICommunicationProvider CommunicationProvider
    {
      get { return m_CommunicationProvider; }
      set { m_CommunicationProvider = value; }
    }

    /// <summary>
    /// Gets a dictionary that maps symbols to command data
    /// </summary>
    protected IDictionary<Mivotor.Torrerix.Symbols.ISymbol, CommandData> SymbolsData
    {
      // Created on first access, so derived groups can add entries without setting it up
      // themselves.
      get { return m_SymbolsCommandData ?? (m_SymbolsCommandData = new Dictionary<Mivotor.Torrerix.Symbols.ISymbol, CommandData>()); }
    }

    /// <summary>
    /// Called when a symbol's SetProperty has been invoked and the associated symbol's <see cref="SetStatusAttribute"/> specifies a set property command.
    /// </summary>
    /// <param name="args">The event args sent from the SetValue event of the symbol.</param>
    /// <remarks>
    /// <p>
    /// This method will create the commands based on symbols marked with the <see cref="SetStatusAttribute"/> attribute
    /// and spin the commands to the native driver.
    /// </p>
    /// </remarks>
    protected void OnSetPropertyViaSetStatusAttribute(Mivotor.Torrerix.Symbols.SetPropertyEventArgs args)
    {
      // The bool result is dropped, so a symbol with no matching command is ignored without
      // notice.
      SetPropertyViaSetStatusAttribute(args);
    }

    private bool SetPropertyViaSetStatusAttribute(Mivotor.Torrerix.Symbols.SetPropertyEventArgs args)
    {
      // get command
      IFirmwareCommand command;
      // Only symbols whose converter produced bytes reach the driver queue.
      if (TryGetPropertyChangeCommand(args, out command))
      {
        // spin command to driver
        DriverHelper.AddCommand(Communication, command);

        return true;
      }

      return false;
    }

    #region ISymbolGroup overridable methods

    /// <summary>
    /// Method that gets called when the native driver's Connect is called
    /// </summary>
    /// <remarks>
    /// <p>
    /// This method is called during the native driver's Connect event after <see cref="ISymbolGroup.StatusCommands"/>
    /// has been used to determine the device commands necessary to get values into the symbols.  Status commands
    /// will be spun to the device after this method is called.
    /// </p>
    /// <p>
    /// Although this method is substantially similar to the native driver's EndInitialize event, requests
    /// can be made to the device during this method.
    /// </p>
    /// </remarks>
    public virtual void DoTasksAfterConnect()
    {
    }

    /// <summary>
    /// Method that gets called when the native driver's DoTasksBeforeDisconnect is called.
    /// </summary>
    /// <remarks>
    /// <p>
    /// This method is called during the native driver's DoTasksBeforeDisconnect.  It can be
    /// used to put the device into a state it should be disconnect.
    /// </p>
    /// </remarks>
    public virtual void DoTasksBeforeDisconnect()
    {
    }

    #endregion
  }
}
