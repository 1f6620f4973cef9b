using System;
using System.Text;
using CmHelpers;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// This class represents the week data of CrtcBlockData, including backgound conductivity, average flowrate, average current, average pump pressure etc.
    /// </summary>    
    public class CrtcBlockWeekData
    {
        #region Internal Fields

        /// <summary>
        /// The S_ week data factor
        /// </summary>
        internal static readonly float s_WeekDataFactor = 10.0F;
        private static readonly float s_DefaultBackgroundConductivity = 1.0F;
        private static readonly float s_DefaultAverageFlowrate = 3.0F;
        private static readonly float s_DefaultAverageCurrent = 2.0F;
        private static readonly float s_DefaultAveragePumpPressure = 200.0F;

        #endregion

        #region Internal Properties

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        internal uint Date
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the background conductivity ( uS/cm ).
        /// </summary>
        /// <value>
        /// The background conductivity.
        /// </value>
        internal float BackgroundConductivity
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the average flowrate.
        /// </summary>
        /// <value>
        /// The average flowrate.
        /// </value>
        internal float AverageFlowrate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the average current.
        /// </summary>
        /// <value>
        /// The average current.
        /// </value>
        internal float AverageCurrent
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the average pump pressure.
        /// </summary>
        /// <value>
        /// The average pump pressure.
        /// </value>
        internal float AveragePumpPressure
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Gets the default week data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="index">The index.</param>
        /// <param name="nowDate">Now date.</param>
        /// <returns></returns>
        public static CrtcBlockWeekData GetDefaultWeekData(CrtcBlockWeekData data, int index, uint nowDate)
        {
            data.AverageCurrent = s_DefaultAverageCurrent;
            data.BackgroundConductivity = s_DefaultBackgroundConductivity;
            data.AverageFlowrate = s_DefaultAverageFlowrate;
            // The date is in minutes: slot 0 is 26 weeks before nowDate and slot 25 is one week
            // before it.
            data.Date = nowDate - ((uint)(CrtcBlockProperties.s_TotalWeeks - index)) * CrtcBlockData.s_OneWeekOffset; //in minutes
            data.AveragePumpPressure = s_DefaultAveragePumpPressure;
            // Fills the passed instance in place and always returns null; use the argument, not
            // the return value.
            return null;
        }

        /// <summary>
        /// Froms the bytes.
        /// </summary>
        /// <param name="weekBytes">The week bytes.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">weekBytes</exception>
        /// <exception cref="System.InvalidOperationException">invalid weekBytes length</exception>
        public static CrtcBlockWeekData FromBytes(byte[] weekBytes)
        {
            if (weekBytes == null)
            {
                throw new ArgumentNullException("weekBytes");
            }
            if (weekBytes.Length < CrtcBlockData.s_BytesPerWeek)
            {
                throw new InvalidOperationException("invalid weekBytes length");
            }
            var returnData = new CrtcBlockWeekData();
            int currStartIndex = 0;
            returnData.Date = BitConverter.ToUInt32(weekBytes, currStartIndex);
            currStartIndex += 4;
            // The values are stored as tenths: a raw 2000 reads as 200.0.
            returnData.BackgroundConductivity = BitConverter.ToUInt16(weekBytes, currStartIndex) / s_WeekDataFactor;
            currStartIndex += 2;
            returnData.AverageFlowrate = BitConverter.ToUInt16(weekBytes, currStartIndex) / s_WeekDataFactor;
            currStartIndex += 2;
            returnData.AverageCurrent = BitConverter.ToUInt16(weekBytes, currStartIndex) / s_WeekDataFactor;
            currStartIndex += 2;
            returnData.AveragePumpPressure = BitConverter.ToUInt16(weekBytes, currStartIndex) / s_WeekDataFactor;
            return returnData;
        }

        /// <summary>
        /// Toes the bytes.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">data</exception>
        public static byte[] ToBytes(CrtcBlockWeekData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            byte[] weekBytesresult = new byte[CrtcBlockData.s_BytesPerWeek];
            int currStartIndex = 0;
            Array.Copy(BitConverter.GetBytes(data.Date), 0, weekBytesresult, currStartIndex, 4);
            currStartIndex += 4;
            // Values are scaled by 10 and cast to short, so fractions below 0.1 are truncated; for
            // example 200.0 is written as 2000.
            Array.Copy(BitConverter.GetBytes((short)(data.BackgroundConductivity * s_WeekDataFactor)), 0, weekBytesresult, currStartIndex, 2);
            currStartIndex += 2;
            Array.Copy(BitConverter.GetBytes((short)(data.AverageFlowrate * s_WeekDataFactor)), 0, weekBytesresult, currStartIndex, 2);
            currStartIndex += 2;
            Array.Copy(BitConverter.GetBytes((short)(data.AverageCurrent * s_WeekDataFactor)), 0, weekBytesresult, currStartIndex, 2);
            currStartIndex += 2;
            Array.Copy(BitConverter.GetBytes((short)(data.AveragePumpPressure * s_WeekDataFactor)), 0, weekBytesresult, currStartIndex, 2);
            return weekBytesresult;
        }
    }
}
