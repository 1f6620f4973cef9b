/*
 * Turns the spectrum at one index of a SpectralFieldData block into a package of wavelength and
 * signal points. It also carries the block's units and error message, the retention time at that
 * index, and a state that the caller passes in.
 */
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.RawData;
using Brimerel.Chromeleon.Sii.Interfaces;
using Mivotor.Torrerix.Instruments.Server;

namespace Brimerel.Chromeleon.Sii.Implementation
{
    /// <summary>
    /// The spectrum at one index of a block of spectral field data: signal over the x axis (wavelength).
    /// </summary>
    internal class Signal3DDataPackage : ISiiSignal3DDataPackage
    {
        private readonly List<IDataPoint> m_DataPoints = new List<IDataPoint>();

        internal Signal3DDataPackage(SpectralFieldData spectralFieldData, int index, SiiSignalState state)
        {
            State = state;
            // The index must be valid for both RetentionTimes and RawSpectra; this constructor
            // does not check it.
            RetentionTime = spectralFieldData.RetentionTimes[index];
            XAxisUnit = spectralFieldData.XAxisUnit;
            SignalUnit = spectralFieldData.SignalUnit;
            TimeUnit = spectralFieldData.TimeUnit;
            ErrorMessage = spectralFieldData.ErrorMessage;

            var spectrum = spectralFieldData.RawSpectra[index];
            // Pairs values with wavelengths by position and stops at the shorter array, so a
            // spectrum of 5 values with 4 wavelengths gives 4 points and drops the last value.
            for (var i = 0; i < spectrum.Length && i < spectralFieldData.Wavelengths.Length; i++)
            {
                m_DataPoints.Add(new DataPoint(spectralFieldData.Wavelengths[i], spectrum[i]));
            }
        }

        public double RetentionTime { get; private set; }

        /// <summary>
        /// Returns the internal list itself, typed only as an enumerable.
        /// </summary>
        public IEnumerable<IDataPoint> DataPoints
        {
            get { return m_DataPoints; }
        }

        public string XAxisUnit { get; private set; }

        public string SignalUnit { get; private set; }

        public string TimeUnit { get; private set; }

        public SiiSignalState State { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}
