namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    using Common;
    using Common.Communication;
    using Symbols;
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    ///   Keeps the errors the instrument reports: each error buffer makes the errors it holds
    ///   active and the others inactive; a derived class decides what is reported.
    /// </summary>
    public abstract class ErrorManager
    {
        protected readonly IErrorContext m_Context;
        protected readonly Dictionary<ushort, DriverError> m_ErrorTable;
        protected readonly Dictionary<ushort, DriverError> m_ActiveErrors = new Dictionary<ushort, DriverError>();
        protected readonly Dictionary<ushort, DriverError> m_InactiveErrors = new Dictionary<ushort, DriverError>();

        /// <summary>
        /// An active error is reported while its RepeatCount is at most this.
        /// </summary>
        protected int m_MaxErrorDisplay = 1;

        /// <summary>
        /// An error is cleared after this many error buffers without it.
        /// </summary>
        protected int m_MinErrorClearCount = 2;

        protected ErrorManager(IErrorContext context, Dictionary<ushort, DriverError> errorTable)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            if (errorTable == null)
            {
                throw new ArgumentNullException("errorTable");
            }
            m_Context = context;
            m_ErrorTable = errorTable;
        }

        /// <summary>
        /// Processes the errors which are included in the errorBuffer.
        /// </summary>
        public abstract void ProcessErrorBuffer(byte[] errorBuffer);

        /// <summary>
        /// Reports the active errors and clears the inactive ones.
        /// </summary>
        protected abstract void HandleError();

        /// <summary>
        /// Marks every active error inactive before a new error buffer is processed.
        /// </summary>
        protected void TakeSnapshot()
        {
            foreach (var error in m_ActiveErrors)
            {
                m_InactiveErrors[error.Key] = error.Value;
            }
            m_ActiveErrors.Clear();
        }

        /// <summary>
        /// Makes the error active (errors at level Ignore stay out); an error code the table does not
        /// hold becomes a warning that it is unknown, kept (among the inactive errors once seen) and
        /// reported like a known one.
        /// </summary>
        protected void ProcessError(FirmwareError firmwareError)
        {
            if (firmwareError == null)
            {
                throw new ArgumentNullException("firmwareError");
            }

            DriverError error;
            if (!m_ErrorTable.TryGetValue(firmwareError.Code, out error) && !m_InactiveErrors.TryGetValue(firmwareError.Code, out error))
            {
                error = new DriverError(string.Format(CultureInfo.CurrentCulture, Common.Properties.Error.ASCIIErrorFormat,
                    Common.Properties.Error.UnknownError + " ", string.Format(CultureInfo.CurrentCulture, Common.Properties.Error.Code, firmwareError.Code)), DriverErrorLevel.Warning);
            }

            if (error.Level == DriverErrorLevel.Ignore)
            {
                return;
            }

            m_InactiveErrors.Remove(firmwareError.Code);
            error.ClearCount = 0;
            error.RepeatCount++;
            m_ActiveErrors[firmwareError.Code] = error;
        }

        /// <summary>
        /// Forgets every error, active or not.
        /// </summary>
        public void Clear()
        {
            foreach (var error in m_ActiveErrors.Values)
            {
                error.RepeatCount = 0;
                error.ClearCount = 0;
            }
            foreach (var error in m_InactiveErrors.Values)
            {
                error.RepeatCount = 0;
                error.ClearCount = 0;
            }
            m_ActiveErrors.Clear();
            m_InactiveErrors.Clear();
        }
    }
}
