#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.Serialization;
using System.Security;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Mivotor.Torrerix.Common.UserManagement.Core;
using Mivotor.Torrerix.Common.UserManagement.Data;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Mivotor.Common.Utilities;
using log4net;

namespace Mivotor.Torrerix.Discovery.Interfaces.Storage
{
    /// <summary>
    /// File storage locator.
    /// </summary>
    public abstract class FileStorageManager : IStorageManager, IDisposable
    {
        private static readonly string s_ProductName = "Chromeleon" ;
        /// <summary>
        /// Base delay in milliseconds, multiplied by the attempt number in DoFileActionWithRetries.
        /// </summary>
        private static readonly Int32 s_RetryDelay = 200; // ms
        private static readonly Int32 s_Retries = 20;
        /// <summary>
        /// All derived managers log under the PanelStorageManager logger name, so log configuration
        /// must target that name.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof (PanelStorageManager));
        private DirectoryWatcher m_Watcher;
        private GenericEventManager<ObjectsChangedEventArgs> m_ObjectsChangedEventManager;

        /// <summary>
        /// Class to help consolidate exception handling for I/O exceptions used in 
        /// the derived storage managers.  If the exception is of any interesting type,
        /// write it out to the log and return, otherwise rethrow and force the outside
        /// world to deal with it.
        /// </summary>
        protected class StorageExceptionHelper
        {
            private readonly string m_FileName;

            /// <summary>
            /// Constructor, tells the helper what file is under construction in case something
            /// terrible happens.
            /// </summary>
            /// <param name="fileName">the name of the file that the derived storage manager
            /// was working on.</param>
            public StorageExceptionHelper(string fileName)
            {
                m_FileName = fileName;
            }
            /// <summary>
            /// Worker function for exception handler, it decides what to do about the given exception and how
            /// to handle it during the catch.
            /// </summary>
            /// <param name="exception">the exception that was thrown</param>
            public void HandleException(Exception exception)
            {
                // FileNotFoundException and DirectoryNotFoundException are IOExceptions, so they
                // too are only logged here. Anything not listed, such as
                // UnauthorizedAccessException, is rethrown to the caller.
                if (exception is SerializationException || exception is IOException ||
                    exception is XmlException || exception is XPathException ||
                    exception is InvalidDataException)
                {
                    WriteException(m_FileName, exception);
                }
                else
                {
                    throw exception;
                }
            }
        }

        //--------------------------------------------------------------------------------------------------
        // Constructors

        /// <summary>
        /// Contructs a file storage manger reading objects from and writing objects to the specified directory.
        /// </summary>
        /// <param name="directoryName">The directory the manager should use to store objects.</param>
        /// <exception cref="ArgumentNullException"><paramref name="directoryName"/> is <see langword="null"/> or empty.</exception>
        protected FileStorageManager(String directoryName)
        {
            if (String.IsNullOrEmpty(directoryName))
                throw new ArgumentNullException("directoryName");

            DirectoryName = directoryName;

            // create the directory if it does not exist, retrying on I/O errors
            if (!Directory.Exists(DirectoryName))
            {
                // If creation still fails, the exception leaves the constructor, so no watcher is
                // created.
                DoFileActionWithRetries(() => Directory.CreateDirectory(directoryName));
            }

            // The Id is only as unique as String.GetHashCode. Two directories can collide, and
            // paths differing only in case give different Ids. The invariant culture keeps the
            // digits and minus sign fixed, e.g. "-1234".
            Id = DirectoryName.GetHashCode().ToString(CultureInfo.InvariantCulture);

            DisplayName = DirectoryName;

            // The watcher is created only for an existing directory. m_Watcher can therefore be
            // null, and Dispose checks for that.
            if (Directory.Exists(DirectoryName))
            {
                m_Watcher = new DirectoryWatcher(DirectoryName, DirectoryWatcher.EventTypes.All);
                // Hooked up inside the base constructor. An override of HandleDirectoryChanged may
                // therefore be called before the derived constructor has finished.
                m_Watcher.DirectoryChanged += OnDirectoryChanged;
            }
        }

        //--------------------------------------------------------------------------------------------------

        protected void OnDirectoryChanged(object sender, DataEventArgs<FileSystemEventArgs[]> e)
        {
            HandleDirectoryChanged(e);
        }

        /// <summary>
        /// Returns friendly name of this object.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// The actual handler for specific derivedclasses, this just gives compile time security against
        /// delegate goofys like typos in formation and casting.  The base class action is to do nothing.
        /// </summary>
        /// <param name="e">the event arguments giving the notification information</param>
        protected virtual void HandleDirectoryChanged(DataEventArgs<FileSystemEventArgs[]> e)
        {
        }

        /// <summary>
        /// Gets or sets the objects user friendly display name.
        /// </summary>          
        protected string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the objects changed event manager.
        /// </summary>
        protected GenericEventManager<ObjectsChangedEventArgs> ObjectsChangedEventManager
        {
            // Created on first use. The add and remove accessors reach it under
            // m_SubscriptionLock.
            get { return m_ObjectsChangedEventManager ?? (m_ObjectsChangedEventManager = new GenericEventManager<ObjectsChangedEventArgs>() { RaiseMostRecentEventForNewSubscribers = true}); }
        }

        //--------------------------------------------------------------------------------------------------

        /// <summary>
        /// Gets the directory the manager uses to store objects.
        /// </summary>             
        public string DirectoryName { get; private set; }

        //--------------------------------------------------------------------------------------------------

        /// <summary>
        /// Determines whether an object with the specified name exists.
        /// </summary>
        /// <param name="name">The name of the object to check.</param>
        /// <returns><see langword="true"/> if the object for the specfied name, otherwise <see langword="false"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/> or empty.</exception>
        public bool ObjectExists(String name)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            return File.Exists(FileName(name));
        }

        /// <summary>
        /// Gets when the object with the specified name was saved last.
        /// </summary>
        /// <param name="name">The name of the object.</param>
        /// <returns>The date and time when the object with the specified name was saved last.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/> or empty.</exception>
        public virtual DateTimeOffset LastUpdate(String name)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            // GetLastWriteTimeUtc returns a Utc-kind value. The zero offset is the only one
            // DateTimeOffset accepts for it. For a missing file no exception is thrown; File
            // returns its fixed earliest file time instead.
            return new DateTimeOffset(File.GetLastWriteTimeUtc(FileName(name)), TimeSpan.Zero);
        }

        /// <summary>
        /// Attempts to open the data stream for an object.
        /// </summary>
        /// <param name="name">The name of the object to open the stream for.</param>
        /// <param name="stream">The data stream of the object if the method call was successful, otherwise <see langword="null"/>.</param>
        /// <returns><see langword="true"/> if the data stream was successfully opened, otherwise <see langword="false"/>.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/> or empty.</exception>
        public bool TryOpenDataStream(String name, out Stream stream)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            // An out parameter must be assigned on every path; null here is what makes the return
            // value false on failure.
            stream = null;

            var fileName = FileName(name);
            if (File.Exists(fileName))
            {
                try
                {
                    // open with retries, which handles transient I/O errors for us
                    Stream fileStream = null;
                    // The File.Exists check above does not guarantee the file is still there. If
                    // it vanishes first, the FileNotFoundException, or an IOException after
                    // exhausted retries, is swallowed below and the method returns false. Other
                    // exception types, such as access denied, still propagate.
                    DoFileActionWithRetries(() => fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read));

                    stream = fileStream;
                }
                catch (IOException)
                {
                }
            }

            return (null != stream);
        }

        //--------------------------------------------------------------------------------------------------

        // A simple private lock that only this file uses to prevent file renaming and deletions if they happen
        // in a way we can catch.
        private readonly object m_FileLock = new object();

        /// <summary>
        /// This does what the name implies, wraps my file operations in a number of retry attempts with timing
        /// in between them.  This is supposed to solve a poorly reported file not found when attempting to
        /// even just open a file.
        /// </summary>
        /// <param name="action">the file action that is desired to be done</param>
        protected void DoFileActionWithRetries(Action action)
        {
            Exception notFound = null;
            // The lock is held through the sleeps. Every file action on this instance therefore
            // queues behind one that is retrying, possibly for the full 42 s. It is a per-instance
            // monitor, so other instances and other processes are not held back by it.
            lock (m_FileLock)
            {
                // Retries only transient IOExceptions, at most s_Retries times, waiting a little
                // longer after each failure: 200, 400, … 4000 ms. That adds up to 200 × (1 + … +
                // 20) = 42000 ms, about 42 s, before giving up. The wait runs even after the last
                // failed attempt.
                for (Int32 i = 0; i < s_Retries; i++)
                {
                    try
                    {
                        action();
                        // Clears the IOException kept from an earlier failed attempt, so a late
                        // success does not throw.
                        notFound = null;
                        break;
                    }
                    catch (FileNotFoundException e)
                    {
                        // FileNotFoundException and DirectoryNotFoundException derive from
                        // IOException. Their handlers must stay ahead of the IOException handler,
                        // or a missing file would be retried for the whole delay before failing.
                        notFound = e;
                        break;
                    }
                    catch (DirectoryNotFoundException e)
                    {
                        // special case of rarely seen condition of file not found because it was deleted by the
                        // time of attempted access.
                        notFound = e;
                        break;
                    }
                    catch (IOException e)
                    {
                        // save the exception and try to rerty
                        notFound = e;
                        // sleep 
                        Thread.Sleep(s_RetryDelay * (i + 1));
                    }
                    catch
                    {
                        // this is more serious, only exceptions of type IOException or one of its 
                        // derivatives are retried.
                        throw;
                    }
                }
            }

            // Set only when the target was missing or every attempt failed. In the second case it
            // holds the IOException from the last attempt.
            if (notFound != null)
            {
                throw notFound;
            }
        }
        //--------------------------------------------------------------------------------------------------

        /// <summary>
        /// Gets the user name for the specified user data.
        /// </summary>
        /// <param name="logonUserData">The user data to get the user name for.</param>
        /// <returns>The user name for the specified user.</returns>
        public static String UserName(LogonUserData logonUserData)
        {
            // Which user property is used depends on the global user mode setting, so the same
            // user can get different names in different modes.
            return LogonData.IsUserModeEnabled ? logonUserData.User.Name : logonUserData.User.FullName;
        }

        //--------------------------------------------------------------------------------------------------

        /// <summary>
        /// Gets the path of the root storage directory.
        /// </summary>            
        protected static String RootStorageDirectory
        {
            // Resolves to <CommonApplicationData>\<AssemblyHelper.Company>\Chromeleon.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AssemblyHelper.Company, s_ProductName); }
        }

        /// <summary>
        /// Writes an error message for the specified exception to the log.
        /// </summary>
        /// <param name="fileName">The file that caused the exception.</param>
        /// <param name="exception">The exception that has been thrown.</param>
        protected static void WriteException(String fileName, Exception exception)
        {
            string error = String.Format(CultureInfo.InvariantCulture, "Error opening {0}: {1}", fileName, exception.Message);
            s_Logger.Error(error);
        }

        //--------------------------------------------------------------------------------------------------

        /// <summary>
        /// Deletes the object with the specified name.
        /// </summary>
        /// <param name="logonUserData">The user data of the user requesting the operation.</param>
        /// <param name="name">The name of the object to delete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="logonUserData"/> or <paramref name="name"/> is <see langword="null"/> or empty.</exception>
        public virtual void DeleteObject(LogonUserData logonUserData, String name)
        {
            if (logonUserData == null)
                throw new ArgumentNullException("logonUserData");
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            var fileName = FileName(name);
            // File.Delete does not throw for a missing file. It does throw
            // DirectoryNotFoundException when the folder is gone, and that is rethrown without
            // retrying.
            DoFileActionWithRetries(() => File.Delete(fileName));
        }

        /// <summary>
        /// Check if the specified logon user data has the specified privilege.
        /// </summary>
        /// <param name="logonUserData">The user data to check for.</param>
        /// <param name="privilegeId">The ID of the privilege to check for.</param>
        protected static void CheckPrivilege(LogonUserData logonUserData, String privilegeId)
        {
            if (!logonUserData.LogonRole.HasPrivilege(privilegeId))
                throw new MissingPrivilegeException(privilegeId);
        }

        //--------------------------------------------------------------------------------------------------

        /// <summary>
        /// Gets the identifier of the storage manager.
        /// </summary>
        public String Id { get; protected set; }

        /// <summary>
        /// Gets the binary data for an object with the specified name.
        /// </summary>
        /// <param name="logonUserData">The user data of the user requesting the operation.</param>
        /// <param name="name">The name of the object.</param>
        /// <returns>The binary data of the object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="logonUserData"/> or <paramref name="name"/> is <see langword="null"/> or empty.</exception>
        public virtual byte[] LoadObject(LogonUserData logonUserData, String name)
        {
            if (logonUserData == null)
                throw new ArgumentNullException("logonUserData");
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            byte[] data = null;

            var fileName = FileName(name);
            // Returns only after a successful read; every failure leaves by exception, so null is
            // never returned.
            DoFileActionWithRetries(() => data = File.ReadAllBytes(fileName));
            return data;
        }

        /// <summary>
        /// Renames the object with the specified name.
        /// </summary>
        /// <param name="logonUserData">The user data of the user requesting the operation.</param>
        /// <param name="oldName">The name of the object to rename.</param>
        /// <param name="newName">The new name of the object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="logonUserData"/>, <paramref name="oldName"/> or <paramref name="newName"/> is <see langword="null"/> or empty.</exception>
        public virtual void RenameObject(LogonUserData logonUserData, String oldName, String newName)
        {
            if (logonUserData == null) throw new ArgumentNullException("logonUserData");
            if (String.IsNullOrEmpty(oldName)) throw new ArgumentNullException("oldName");
            if (String.IsNullOrEmpty(newName)) throw new ArgumentNullException("newName");

            var oldFileName = FileName(oldName);
            var newFileName = FileName(newName);
            // File.Move throws an IOException when the new name already exists. That is not one of
            // the not-found cases, so it is retried for the full delay before being rethrown. A
            // missing old file fails at once.
            DoFileActionWithRetries(() => File.Move(oldFileName, newFileName));
        }
        /// <summary>
        /// Saves data to an object with the specified name.
        /// </summary>
        /// <param name="logonUserData">The user data of the user requesting the operation.</param>
        /// <param name="name">The name of the object to save the data for.</param>
        /// <param name="data">The bindary data to save to the object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="logonUserData"/> or <paramref name="name"/> is <see langword="null"/> or empty.</exception>
        public virtual void SaveObject(LogonUserData logonUserData, String name, Byte[] data)
        {
            if (logonUserData == null) throw new ArgumentNullException("logonUserData");
            if (String.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

            var fileName = FileName(name);

            // Overwrites an existing file. A null data array throws ArgumentNullException, which
            // is not retried and propagates unchanged.
            DoFileActionWithRetries(() => File.WriteAllBytes(fileName, data));
        }


        // Object used to lock event subscription while we take care of our housekeeing.
        private readonly object m_SubscriptionLock = new object();
        /// <summary>
        /// Occurs when the directory is changed.
        /// </summary>
        public event EventHandler<ObjectsChangedEventArgs> ObjectsChanged
        {
            add
            {
                lock (m_SubscriptionLock)
                {
                    // HandleFirstSubscription runs only when an Add succeeds and the count becomes
                    // one. That is each time the subscriber count goes from zero to one, so again
                    // after everyone unsubscribes and someone subscribes anew. It runs while
                    // m_SubscriptionLock is held, so add and remove on other threads wait until it
                    // returns.
                    if (ObjectsChangedEventManager.Add(value) && ObjectsChangedEventManager.SubscriberCount == 1)
                    {
                        HandleFirstSubscription();
                    }
                }
            }
            remove
            {
                lock (m_SubscriptionLock)
                {
                    ObjectsChangedEventManager.Remove(value);
                }
            }
        }

        /// <summary>
        /// Derived classes can handle the additional properties of the subscription by overriding this,
        /// the base class does nothing.
        /// </summary>
        protected virtual void HandleFirstSubscription()
        {
        }

        /// <summary>
        /// Virtual function takes the place of the name requested from the type of storage, it can just turn
        /// a name into a file name in most cases.
        /// </summary>
        /// <param name="name">the robust name given to us probably by the controller</param>
        /// <returns>a file name nicely formatted and encoded from the given robust name</returns>
        protected abstract String FileName(String name);

        //--------------------------------------------------------------------------------------------------

        /// <summary>
        /// This method may be overridden by specific kinds of storage managers to allow them to be able to handle
        /// the decode and validate all or select class of  objects.  The filter has a small language it is available
        /// for an example or two in the panel manager derived of this.
        /// </summary>
        /// <param name="match">only objects that check out with the given filter get returned, maybe</param>
        /// <returns>a list of data objects that check out with the filter, if any</returns>
        public abstract XElement QueryObjects(String match);

        /// <summary>
        /// This method stub allows a derived class to return the object associated with the named filter argument.
        /// </summary>
        /// <param name="match">this can be what ever, you have defined to obtain the XElement object you intend to implement.</param>
        /// <returns>the XElement for that object.</returns>
        protected abstract XElement GetObjectData(string match);

        /// <summary>
        /// Call this with the logon user data and the named control action returned from QueryObjects
        /// a result of ControlActionInformation and exception of type ActionForbiddenException if the
        /// logon user data does not have access to that action.  All control actions are considered
        /// write permission, there is allways internal read permission for everyone.
        /// </summary>
        /// <param name="logonUserData">that information of the current user</param>
        /// <param name="name">the control action about to be performed</param>
        protected abstract void CheckAccess(LogonUserData logonUserData, String name);

        //--------------------------------------------------------------------------------------------------
        // Dispose

        private Boolean m_Disposed;

        /// <summary>
        /// Gets a value indicating whether the object has been disposed of.
        /// </summary>          
        protected Boolean Disposed
        {
            [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            get
            {
                lock (this)
                {
                    return m_Disposed;
                }
            }
        }

        /// <summary>
        /// Perform tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Cant compile if fxCop satisfied")]
        public void Dispose()
        {
            lock (this)
            {
                // Dispose(true) runs at most once. The flag is set only after it returns, so an
                // exception from an override leaves the object still marked as not disposed.
                if (!m_Disposed)
                {
                    Dispose(true);
                    m_Disposed = true;
                    // Stops the finalizer from running Dispose(false) for an object already
                    // cleaned up.
                    GC.SuppressFinalize(this);
                }
            }
        }
        /// <summary>
        /// Overrideable Disposable checker, final release of object.
        /// </summary>
        /// <param name="disposing">the current state</param>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                if (m_Watcher != null)
                {
                    m_Watcher.Dispose();
                }
            }
        }

        /// <summary>
        /// Destructor, last chance to cleanup if not disposed.
        /// </summary>
        ~FileStorageManager()
        {
            // The watcher is released only when disposing is true, never from the finalizer.
            // Overrides must not touch managed members when disposing is false.
            Dispose(false);
        }

        /// <summary>
        /// Call this before using this objects public member functions, proper object disposal.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        protected void CheckDisposed()
        {
            if (Disposed)
            {
                // The message is the display name, which is the directory path.
                throw new ObjectDisposedException(ToString());
            }
        }

    }
}
