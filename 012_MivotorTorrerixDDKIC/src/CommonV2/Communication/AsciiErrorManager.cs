namespace Mivotor.Torrerix.DDK.IC.CommonV2.Communication
{
    using Common;
    using Symbols;
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    ///   Error manager for Ascii based communication.
    /// </summary>
    public class AsciiErrorManager : ErrorManager
    {
        #region Properties

        /// <summary>
        ///   Gets or sets the list of LanErrorCodes which are always to be logged
        /// </summary>
        /// <value>the list of LanErrorCodes which are always to be logged</value>
        private IList<ushort> AlwaysLogErrorCodes { get; set; }

        #endregion //Properties

        #region Constructors and Destructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="AsciiErrorManager" /> class.
        /// </summary>
        /// <param name="context">The <see cref="IErrorContext" />.</param>
        /// <param name="errorTable">The error dictionary.</param>
        /// <param name="alwaysLogErrorCodes">The always log error codes</param>
        public AsciiErrorManager(IErrorContext context,
                          Dictionary<ushort, DriverError> errorTable,
                          IList<ushort> alwaysLogErrorCodes)
            : base(context, errorTable)
        {
            // May be null; HandleError then applies the display limit to every code.
            AlwaysLogErrorCodes = alwaysLogErrorCodes;
        }
        #endregion //Constructors and Destructors

        #region Methods

        /// <summary>
        /// Processes the errors which are included in the errorBuffer.
        /// </summary>
        /// <param name="errorBuffer">The error buffer.</param>
        public override void ProcessErrorBuffer(byte[] errorBuffer)
        {
            if (errorBuffer == null)
            {
                throw new ArgumentNullException("errorBuffer");
            }
            // Snapshot is taken before the new error is processed, so the active and inactive sets
            // are counted against the state before this buffer.
            TakeSnapshot();
            FirmwareError fwError = CommunicationHelper.FromBytes(errorBuffer);
            ProcessError(fwError);
            HandleError();
        }

        /// <summary>
        /// Handles the error
        /// </summary>
        protected override void HandleError()
        {
            foreach (var error in m_ActiveErrors)
            {
                // Codes in the always-log list are reported on every repeat; all others are
                // reported only while RepeatCount is no more than m_MaxErrorDisplay.
                if ((AlwaysLogErrorCodes != null && AlwaysLogErrorCodes.Contains(error.Key)) ||
                    error.Value.RepeatCount <= m_MaxErrorDisplay)
                {
                    m_Context.Respond(error.Key, error.Value);
                }
            }

            foreach (var error in m_InactiveErrors.Values)
            {
                // Only errors that were reported count toward clearing; those at zero are left
                // alone.
                if (error.RepeatCount > 0)
                {
                    error.ClearCount++;
                    // An error is cleared and audited only after staying inactive for
                    // m_MinErrorClearCount passes; resetting RepeatCount stops it from being
                    // audited again.
                    if (error.ClearCount >= m_MinErrorClearCount)
                    {
                        error.RepeatCount = 0;
                        string message = string.Format(CultureInfo.CurrentCulture, Common.Properties.Error.ErrorCleared, error.Message);
                        m_Context.Audit(AuditLevel.Information, message);
                    }
                }
            }
        }
        #endregion //Methods
    }
}
