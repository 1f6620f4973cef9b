using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Timers;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
	/// <summary>
	/// TrendableSymbolGroup object - combines SG and trendable functionality
	/// </summary>
	public class TrendableSymbolGroup : ConnectableTimerSymbolGroup
	{
		private static readonly int s_MaxQueue = 12;
		private readonly Queue<double> m_TrendQueue = new Queue<double>();

		#region Protected
		/// <summary>
		/// Initializes a new instance of the TrendableSymbolGroup object.
		/// </summary>
		public TrendableSymbolGroup() { }

		/// <summary>
		/// Gets or sets the Trend precision.
		/// </summary>
		/// <value>The Trend precision.</value>
		protected int TrendPrecision { get; set; }

		/// <summary>
		/// Gets or sets the Trend unit.
		/// </summary>
		/// <value>The Trend unit.</value>
		protected string TrendUnit { get; set; }

		/// <summary>
		/// Gets or sets the Trend audit level.
		/// </summary>
		/// <value>The Trend audit level.</value>
		protected AuditLevel TrendAuditLevel { get; set; }

		/// <summary>
		/// Gets or sets the Trend Name.
		/// </summary>
		/// <value>The Trend Name.</value>
		protected string TrendName { get; set; }
		#endregion

		#region Behaviour
		private IDDK m_Ddk;
		private IDevice m_Device;
		private TrendFunction m_TrendFunction;
		private TimeSpan m_Seconds;
		private string m_Unit;
		private bool m_TrendHold;
		private DateTime m_TrendHoldTime;

		/// <summary>
		/// Property.
		/// </summary>
		public bool TrendHold { get { return m_TrendHold; } }

		/// <summary>
		/// Property.
		/// </summary>
		public DateTime? TrendDateTime { get; set; }
		#endregion

		/// <summary>
		/// Initializes a Trendable SG.
		/// </summary>
		/// <param name="ddk">DDK.</param>
		/// <param name="device">Device.</param>
		/// <param name="trendFunction">Trend Function.</param>
		/// <param name="seconds">Trend Period - how often to create a Trend Instance.</param>
		/// <param name="precision">Trend Precision - how many decimal digits to report.</param>
		/// <param name="unit">Trend Unit - a string to append at the end of each Trend Instance.</param>
		/// <param name="name">Trend Name - when null the SG name is used.</param>
		public void InitializeTrend(IDDK ddk, IDevice device, TrendFunction trendFunction, int seconds, int precision, string unit, string name)
		{
			if (ddk == null)
				throw new ArgumentNullException("ddk");
			if (device == null)
				throw new ArgumentNullException("device");
			// Zero is allowed and makes the entry due right after the start event.
			if (0 > seconds)
				throw new ArgumentOutOfRangeException("seconds");

			m_Ddk = ddk;
			m_Device = device;
			m_TrendFunction = trendFunction;
			m_Seconds = TimeSpan.FromSeconds(seconds);

			// Run and program start arrive as broadcasts, so only these two functions need the
			// handler, which also covers pause, resume and program finished.
			if (trendFunction == TrendFunction.ProgramStart || trendFunction == TrendFunction.AcqOn)
				m_Device.OnBroadcast += OnBroadcast;

			TrendAuditLevel = AuditLevel.Normal;

			IChannel ch = m_Device as IChannel;
			if (ch != null)
			{
				// Hooked for every channel, but the handler acts only under AcqOn.
				ch.AcquisitionOnCommand.OnCommand += OnAcquisitionOn;

				if (trendFunction == TrendFunction.AcqOff)
					ch.OnDataFinished += OnDataFinished;
			}

			m_Unit = unit;
			// When no name is given the device name heads each entry.
			TrendName = name ?? m_Device.Name;
			TrendPrecision = precision;

			Initialize();
		}

		/// <summary>
		/// Initializes a Trendable SG with a physical unit.
		/// </summary>
		public void InitializeTrend(IDDK ddk, IDevice device, TrendFunction trendFunction, int seconds, int precision, CmHelpers.UnitConversion.PhysUnitEnum physicalUnit, string name)
		{
			// A unitless value gets an empty unit string, so no unit name is appended.
			InitializeTrend(ddk, device, trendFunction, seconds, precision,
				  (physicalUnit == CmHelpers.UnitConversion.PhysUnitEnum.UNITLESS) ? string.Empty : CmHelpers.UnitConversionEx.PhysUnitName(physicalUnit), name);
		}

		/// <summary>
		/// For the design of trending, see the documentation.
		/// </summary>
		protected void SetTrendDateTime(TrendFunction trendFunction)
		{
			if (m_TrendFunction == trendFunction)
			{
				// Sets the due time m_Seconds from now. AcqOff uses zero so the entry is due at
				// once, and a mismatched function leaves TrendDateTime unchanged.
				TrendDateTime = DateTime.Now + 
					TimeSpan.FromSeconds(trendFunction == TrendFunction.AcqOff ? 0 : m_Seconds.TotalSeconds);
			}
		}

		/// <summary>
		/// Overriden to add trending.
		/// </summary>
		protected override void OnTimeElapsed(object source, ElapsedEventArgs e)
		{
			// Writing on the timer lets an entry go out even if no new reading arrives after the
			// due time.
			if (TrendDateTime != null && TrendHold == false)
				if (DateTime.Now >= TrendDateTime)
					TrendToAudit();
		}

		private void OnAcquisitionOn(CommandEventArgs args)
		{
			if (TrendFunction.AcqOn == m_TrendFunction)
				SetTrendDateTime(m_TrendFunction);
		}

		private void OnDataFinished(DataFinishedEventArgs args)
		{
			if (TrendFunction.AcqOff == m_TrendFunction)
				TrendToAudit();
		}

		private void OnBroadcast(BroadcastEventArgs args)
		{
			switch (args.Broadcast)
			{
				case Broadcast.Run:
					if (TrendFunction.AcqOn == m_TrendFunction)
						TrendDateTime = DateTime.Now + m_Seconds;
					break;
				case Broadcast.ProgramStart:
					if (TrendFunction.ProgramStart == m_TrendFunction)
						TrendDateTime = DateTime.Now + m_Seconds;
					break;
				case Broadcast.SgOff:
					// Pausing only records when the pause began. Neither tick nor data path writes
					// an entry while the hold is set.
					m_TrendHold = true;
					m_TrendHoldTime = DateTime.Now;
					break;
				case Broadcast.SgOn:
					// Resumes after a pause by pushing the due time later by the pause length, so
					// the interval keeps its remaining time. If nothing is pending, TrendDateTime
					// stays null.
					TrendDateTime = TrendDateTime + (DateTime.Now - m_TrendHoldTime);
					m_TrendHold = false;
					break;
				case Broadcast.ProgramFinished:
					// Stopping the program drops any pending entry, and the data already queued
					// stays for the next average.
					TrendDateTime = null;
					break;
			}
		}

		/// <summary>
		/// Adds data to the queue, keeping only the most recent values.
		/// </summary>
		/// <param name="data">The data to add.</param>
		protected virtual void EnqueueTrendData(double? data)
		{
			// A null argument throws here, and callers must pass a value.
			m_TrendQueue.Enqueue(data.Value);
			// Keeps only the newest s_MaxQueue readings, so a 13th reading pushes out the oldest.
			if (m_TrendQueue.Count > s_MaxQueue)
				m_TrendQueue.Dequeue();
		}

		/// <summary>
		/// Validates the specified value by adding it to the data queue.
		/// </summary>
		/// <param name="value">The value to validate.</param>
		protected virtual void LogTrendIfDataIsInTime(double value)
		{
			EnqueueTrendData(value);

			if (TrendDateTime != null && TrendHold == false)
				if (DateTime.Now >= TrendDateTime)
					if (m_TrendFunction != TrendFunction.AcqOff)
						TrendToAudit();
		}

		/// <summary>
		/// Sends an average of the specified list to the Audit Trail.
		/// </summary>
		protected virtual double? TrendToAudit()
		{
			double? result = null;
			if (m_TrendQueue.Count > 0)
			{
				// Averages at most the last 12 readings. An empty queue writes nothing but still
				// clears the due time below.
				result = Common.DriverHelper.OlympicAverage(m_TrendQueue.ToList());

				string decimalPlaces = TrendPrecision.ToString(CultureInfo.InvariantCulture);
				// Builds the format in two steps so the precision becomes the F specifier. With a
				// precision of 2 the format is "{0}: {1:F2} {2}", giving e.g. "Name: 3.14 mV".
				string format = string.Format(CultureInfo.CurrentCulture, "{{0}}: {{1:F{0}}} {{2}}", decimalPlaces);
				string result2 = string.Format(CultureInfo.CurrentCulture, format, TrendName, result, m_Unit);
				m_Device.AuditMessage(TrendAuditLevel, result2);
			}
			// Always clears the due time, so each start event yields at most one entry.
			TrendDateTime = null;
			return result;
		}
	}
}
