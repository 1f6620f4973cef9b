using System;
using System.Text;
using Mivotor.Torrerix.Symbols;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.Common;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// Represents the option takes only two states: uninstalled and installed.
    /// </summary>
    public class HardwareOption
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Mivotor.Torrerix.DDK.IC.CommonV2.HardwareOption"/> is installed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if installed; otherwise, <c>false</c>.
        /// </value>
        public bool Installed
        {
            get
            {
                // NotSet reads as not installed.
                return (m_Installed == InstallState.Installed);
            }
            set
            {
                m_Installed = (value ? InstallState.Installed : InstallState.Uninstalled);
                // The first value set after Reset also becomes the baseline, so a first read never
                // counts as a change.
                if (m_PreviousInstalled == HardwareOption.InstallState.NotSet)
                {
                    m_PreviousInstalled = m_Installed;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [option changed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [option changed]; otherwise, <c>false</c>.
        /// </value>
        public bool OptionChanged
        {
            get
            {
                // A change is reported only when both states are known and they differ; it stays
                // reported until UpdateOption accepts it.
                return (m_Installed != m_PreviousInstalled) && (m_Installed != InstallState.NotSet) && (m_PreviousInstalled != InstallState.NotSet);
            }
        }

        /// <summary>
        /// Gets the firmware command info.
        /// </summary>
        /// <value>
        /// The firmware command info.
        /// </value>
        public IFirmwareCommandInfo FirmwareCommandInfo
        {
            get;
            private set;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareOption"/> class.
        /// </summary>
        /// <param name="firmwareCommandInfo">The firmware command info.</param>
        public HardwareOption(IFirmwareCommandInfo firmwareCommandInfo)
        {
            FirmwareCommandInfo = firmwareCommandInfo;
            Reset();
        }

        /// <summary>
        /// Froms the bytes.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        public void FromBytes(byte[] bytes)
        {
            // The payload is an ASCII number; any nonzero value means installed. A non-numeric
            // payload makes byte.Parse throw.
            Installed = (byte.Parse(Encoding.ASCII.GetString(bytes)) == 0) ? false : true;
        }

        /// <summary>
        /// Updates the option.
        /// </summary>
        public void UpdateOption()
        {
            // Accepts the current state as the new baseline, clearing OptionChanged.
            m_PreviousInstalled = m_Installed;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            // Both states go back to NotSet, so the next Installed assignment sets the baseline
            // again.
            m_Installed = (InstallState.NotSet);
            m_PreviousInstalled = (InstallState.NotSet);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return (Installed) ? "1" : "0";
        }

        /// <summary>
        /// This enum defines the hardware option install state.
        /// </summary>
        public enum InstallState
        {
            Uninstalled = 0,
            Installed = 1,
            NotSet = 2,
        }

        private InstallState m_Installed;
        private InstallState m_PreviousInstalled;
    }
}
