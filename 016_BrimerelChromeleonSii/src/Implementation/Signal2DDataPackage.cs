/*
 * Builds one batch of two-dimensional signal points from a SingleSignalData snapshot, keeping only
 * samples newer than the last time seen by earlier batches. The caller passes that time by
 * reference, so successive Initialize calls on successive packages give a sequence with no
 * repeated points. The package also copies the units, state and error text and logs a summary for
 * the state.
 */
using System;
using System.Collections.Generic;
using Mivotor.Torrerix.Instruments.Server;
using log4net;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.RawData;
using Brimerel.Chromeleon.Sii.Interfaces;

namespace Brimerel.Chromeleon.Sii.Implementation
{
    class Signal2DDataPackage : ISiiSignal2DDataPackage
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Signal2DDataPackage));

        readonly List<IDataPoint> m_DataPoints;

        #region properties

        public IEnumerable<IDataPoint> DataPoints
        {
            get { return m_DataPoints; }
        }

        public int DataPointCount
        {
            get { return m_DataPoints.Count; }
        }

        public string SignalUnit { get; private set; }

        public string TimeUnit { get; private set; }

        public SiiSignalState State { get; private set; }

        public string ErrorMessage { get; private set; }

        #endregion

        #region constructors

        internal Signal2DDataPackage()
        {
            m_DataPoints = new List<IDataPoint>();
        }

        #endregion

        #region methods

        /// <summary>
        /// lastTime is both read and advanced: null means no earlier package, and afterwards it
        /// holds the time of the last point added, or stays unchanged if none was added.
        /// </summary>
        internal void Initialize(SingleSignalData signalData, ref double? lastTime)
        {
            SignalUnit = signalData.SignalUnit;
            TimeUnit = signalData.TimeUnit;
            // Converted by numeric value, so each source state becomes the SiiSignalState member
            // with the same underlying number.
            State = (SiiSignalState)signalData.State;
            ErrorMessage = signalData.ErrorMessage;

            // If either list is null no points are added, but the state is still logged below.
            if (signalData.SignalValues != null && signalData.Times != null)
            {
                // Values and times are paired by index, and the tail of the longer list is
                // ignored, e.g. 5 values and 4 times give at most 4 points.
                var dataPointCount = Math.Min(signalData.SignalValues.Count, signalData.Times.Count);

                for (int dataPointIdx = 0;
                     dataPointIdx < dataPointCount;
                     dataPointIdx++)
                {
                    var time = signalData.Times[dataPointIdx];

                    // The comparison is strict, so repeats are dropped: with lastTime 2.0 and
                    // times 1.5, 2.0, 2.5, only 2.5 is added. lastTime moves inside the loop, so a
                    // time lower than an earlier one in the same list is skipped too.
                    if (!lastTime.HasValue // no previous data packages
                        || time > lastTime.Value) // first retrieval
                    {
                        m_DataPoints.Add(new DataPoint(time, signalData.SignalValues[dataPointIdx]));
                        lastTime = time;
                    }
                }
            }

            // States other than these three are not logged.
            switch (State)
            {
                case SiiSignalState.Error:
                    s_Logger.Error(string.Format("Signal {0}: error during data access. {1}", signalData.ChannelName, ErrorMessage));
                    break;
                case SiiSignalState.InAcquisition:
                    s_Logger.Debug(m_DataPoints.Count > 0
                                       ? string.Format("Signal {0}: {1} data points, last time: {2}", signalData.ChannelName, m_DataPoints.Count, lastTime)
                                       : string.Format("Signal {0}: no data points", signalData.ChannelName));
                    break;
                case SiiSignalState.Finished:
                    s_Logger.Debug(m_DataPoints.Count > 0
                                       ? string.Format("Signal {0}: {1} data points, last time: {2}", signalData.ChannelName, m_DataPoints.Count, lastTime)
                                       : string.Format("SignalData {0}: no data points", signalData.ChannelName));
                    s_Logger.Debug(string.Format("Signal {0}: no more signal data available", signalData.ChannelName));
                    break;
            }
        }

        #endregion
    }
}
