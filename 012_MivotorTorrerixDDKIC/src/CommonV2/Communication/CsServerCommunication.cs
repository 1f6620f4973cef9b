using System;
using System.Collections.Generic;
using System.Threading;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.Common.Communication;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    #region Enums

    /// <summary>
    /// Defines the communication session state.
    /// </summary>
    public enum CommunicationSession
    {
        /// <summary>
        /// Sessions progress Configuring, then Connecting, then Connected.
        /// </summary>
        Configuring,
        Connecting,
        Connected,
    }

    /// <summary>
    /// Chooses whether DeviceCallback runs after the command is sent, after the response arrives,
    /// or not at all.
    /// </summary>
    public enum CallbackTime { None, AfterSent, AfterReceived }

    /// <summary>
    /// This enum shares its name with Common.Communication.FirmwareErrorLevel but has different
    /// members; which one applies depends on the using directives.
    /// </summary>
    public enum FirmwareErrorLevel { Unknown, Info, Warning, Serious, }

    public enum MultiplePacketsType { GetAll, GetConfig }

    public enum CommandType { None, Get, Set, Control, Handshake, UploadData, DownloadFirmware, Error, Read, Write }

    #endregion

    #region Interfaces

    /// <summary>
    /// Command Data interface needed to get a list of firmware commands required for operation. 
    /// </summary>
    public interface ICommandData
    {
        IEnumerable<IFirmwareCommandInfo> CommandInfos { get; }
    }

    public interface ICommunicationProvider
    {
        ICommunication Communication { get; }
        CommunicationSession CommunicationSession { get; set; }
    }

    /// <summary>
    /// CanExecuteCommand should be checked before calling Execute or QueueCmd.
    /// </summary>
    public interface ICommunication : IDisposable
    {
        CommunicationLock CommunicationLock { get; set; }

        string UsbAddress { get; }

        bool CanExecuteCommand { get; }

        bool Open();

        void Close();

        /// <summary>
        /// Executes given command and waits for a response.
        /// </summary>
        /// <param name="command">The command that should be sent to the device.</param>
        /// <returns>True if command execution is successful, otherwise False.</returns>
        bool Execute(IFirmwareCommand command);

        /// <summary>
        /// Queue given command and returns immediately.
        /// </summary>
        /// <param name="command">The command that should be sent to the device.</param>
        void QueueCmd(IFirmwareCommand command);

        IDataProvider DataProvider { get; }

        void UpdateStatusCommandCollection();

        /// <summary>
        ///  blocking Send & receive method, return true when response is received without timeout,
        ///  return false if timeout
        ///  Note: should be used only when necessary (since I cannot make it truly synchronous
        ///       Still give asynchronous callback for backward compatibility)
        /// </summary>
        /// <typeparam name="T">To send to the data parameter</typeparam>
        /// <param name="firmwareCommand">the command to be sent</param>
        /// <param name="data">the data to be sent with the command</param>
        /// <param name="callback">the older version asynchronous callback fashion for handling received data after timeout </param>
        /// <param name="disconnectCommand">indicate whether this command should be canceled at the disconnection phase</param>
        /// <param name="timeout">Timeout (after which you want return)</param>
        bool SendBlockingCommand<T>(IFirmwareCommandInfo firmwareCommand, T data, Action<byte[]> callback,
            Boolean disconnectCommand, TimeSpan timeout);

        TimeSpan FirmwareDownloadResponseTimeout { get; set; }

        TimeSpan ResponseTimeout { get; set; }
    }

    public interface ICommunicationContext
    {
        void AuditMessage(AuditLevel auditLevel, String message);

        void DisconnectDriver();

        IEnumerable<ISymbolGroup> CmSymbolGroups { get; }
    }

    /// <summary>
    /// Read and Write report bytes moved through the ref parameter, which can be fewer than size.
    /// </summary>
    public interface IDataProvider : IDisposable
    {
        void Open();

        void Close();

        void ReOpen();

        bool IsOpen();

        bool IsOpenUsb();

        uint SelectBootCfg();

        long Read(byte[] buffer, uint size, ref uint bytes);

        void Write(byte[] buffer, uint size, ref uint written);

        string ProductName { get; }

        string UsbAddress { get; }

        ICommunicationContext Context { get; set; }
    }

    #endregion
}
