/*
 * Finds one command description by its CommandType in a sequence of command infos, so callers pick
 * the get, set, read, write, control or other entry by type instead of by position. Every named
 * accessor funnels into GetCommandInfo, including the overloads on CommandData and
 * FirmwareByteCommandData<T> that read their CommandInfos. GetCommandInfo checks the sequence,
 * returns the first element of the requested type, and writes a debug trace before rethrowing when
 * no element matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
#pragma warning disable 1591
    /// <summary>
    /// Provides additional utility functions to access commands using a first, instead of index based system.
    /// </summary>
    public static class FirmwareCommandInfoExtensions
    {
        /// <summary>
        /// A null sequence throws ArgumentNullException and an empty one throws ArgumentException
        /// before any search. When several elements share a type, the earliest wins. For example,
        /// for the list from FirmwareCommandInfo.CreatePair(12, name), asking for Set returns the
        /// second element, because the search is by type and not by index.
        /// </summary>
        public static IFirmwareCommandInfo GetCommandInfo(this IEnumerable<IFirmwareCommandInfo> commandInfos, CommandType type)
        {
            if (commandInfos == null) { throw new ArgumentNullException("commandInfos"); }
            if (commandInfos.Any() == false) { throw new ArgumentException("commandInfos"); }
            
            // The sequence is enumerated separately by Any, by First and, on failure, by the
            // trace. A lazily built sequence is therefore evaluated up to three times.
            try
            {
                // First throws InvalidOperationException when no element has the requested type.
                // For example, asking for Get on a list made by CreateSingle(CommandType.Control,
                // ...) throws.
                return commandInfos.First(item => item.CommandType == type);
            }
            catch (Exception)
            {
                // The trace shows only the first element, which identifies the command list that
                // lacked the type. The bare throw then passes the original exception on with its
                // stack trace intact.
                DriverHelper.DebugTrace("Error: Invalid CommandType for command {0}", commandInfos.First());
                throw;
            }
        }

        /// <summary>
        /// This accessor and the ones after it differ only in the CommandType they pass, and each
        /// inherits GetCommandInfo's exceptions.
        /// </summary>
        public static IFirmwareCommandInfo Getter(this IEnumerable<IFirmwareCommandInfo> commandInfos)
        {
            return GetCommandInfo(commandInfos, CommandType.Get);
        }

        public static IFirmwareCommandInfo Setter(this IEnumerable<IFirmwareCommandInfo> commandInfos)
        {
            return GetCommandInfo(commandInfos, CommandType.Set);
        }

        public static IFirmwareCommandInfo Reader(this IEnumerable<IFirmwareCommandInfo> commandInfos)
        {
            return GetCommandInfo(commandInfos, CommandType.Read);
        }

        public static IFirmwareCommandInfo Writer(this IEnumerable<IFirmwareCommandInfo> commandInfos)
        {
            return GetCommandInfo(commandInfos, CommandType.Write);
        }

        public static IFirmwareCommandInfo Controller(this IEnumerable<IFirmwareCommandInfo> commandInfos)
        {
            return GetCommandInfo(commandInfos, CommandType.Control);
        }

        public static IFirmwareCommandInfo UploadData(this IEnumerable<IFirmwareCommandInfo> commandInfos)
        {
            return GetCommandInfo(commandInfos, CommandType.UploadData);
        }

        public static IFirmwareCommandInfo Handshaker(this IEnumerable<IFirmwareCommandInfo> commandInfos)
        {
            return GetCommandInfo(commandInfos, CommandType.Handshake);
        }

        public static IFirmwareCommandInfo Error(this IEnumerable<IFirmwareCommandInfo> commandInfos)
        {
            return GetCommandInfo(commandInfos, CommandType.Error);
        }


        /// <summary>
        /// These overloads read CommandInfos from the wrapper. A null wrapper throws
        /// NullReferenceException on that read, and a null CommandInfos reaches GetCommandInfo,
        /// which throws ArgumentNullException.
        /// </summary>
        public static IFirmwareCommandInfo Getter<T>(this FirmwareByteCommandData<T> byteCommandData)
        {
            return byteCommandData.CommandInfos.Getter();
        }

        public static IFirmwareCommandInfo Setter<T>(this FirmwareByteCommandData<T> byteCommandData)
        {
            return byteCommandData.CommandInfos.Setter();
        }

        public static IFirmwareCommandInfo Reader<T>(this FirmwareByteCommandData<T> byteCommandData)
        {
            return byteCommandData.CommandInfos.Reader();
        }

        public static IFirmwareCommandInfo Writer<T>(this FirmwareByteCommandData<T> byteCommandData)
        {
            return byteCommandData.CommandInfos.Writer();
        }

        public static IFirmwareCommandInfo Controller<T>(this FirmwareByteCommandData<T> byteCommandData)
        {
            return byteCommandData.CommandInfos.Controller();
        }


        /// <summary>
        /// These are the same lookups for CommandData, whose CommandInfos is the sequence passed to
        /// its constructor.
        /// </summary>
        public static IFirmwareCommandInfo Getter(this CommandData commandData)
        {
            return commandData.CommandInfos.Getter();
        }

        public static IFirmwareCommandInfo Setter(this CommandData commandData)
        {
            return commandData.CommandInfos.Setter();
        }

        public static IFirmwareCommandInfo Reader(this CommandData commandData)
        {
            return commandData.CommandInfos.Reader();
        }

        public static IFirmwareCommandInfo Writer(this CommandData commandData)
        {
            return commandData.CommandInfos.Writer();
        }

        public static IFirmwareCommandInfo UploadData(this CommandData commandData)
        {
            return commandData.CommandInfos.UploadData();
        }

        public static IFirmwareCommandInfo Controller(this CommandData commandData)
        {
            return commandData.CommandInfos.Controller();
        }
    }
}
