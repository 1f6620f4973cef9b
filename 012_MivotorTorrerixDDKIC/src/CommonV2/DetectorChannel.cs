/*
 * Wraps one DDK detector channel. It creates the channel symbol from a DetectorChannelData
 * description, fixes its time-step, signal-factor and averaging properties, and turns raw long
 * samples into scaled, time-stamped DataPointEx values. UpdateDataCollectionRateData sets Interval
 * and UpdateSignalFactor sets ConversionFactor. Convert uses both, stamping each stored point with
 * the acquisition-on offset plus Interval times the number of points stored so far.
 * UpdateChannelData takes raw batches only while AcquisitionRunning and BufferFlushed are both
 * true, and sends them straight to AddPoint or through DetectorFilter. Preflight handlers record
 * acquisition on/off times and the requested averaging value so that an averaging change during a
 * running acquisition is reported.
 */
namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using Mivotor.Torrerix.DDK;
	using Mivotor.Torrerix.DDK.IC.Common;
	using Mivotor.Torrerix.DDK.IC.Common.Driver.Detector.Filters;
	using Mivotor.Torrerix.DDK.IC.Common.Properties;
	using Mivotor.Torrerix.Symbols;
	[SuppressMessage("Microsoft.Design", "CA1063", Justification = "Not necessary for now.")]
	public class DetectorChannel : ConnectableSymbolGroup, IDataFilter<long>
	{
		/// <summary>
		/// Preflight record of acquisition-on and acquisition-off retention times, in the order the
		/// commands arrive, and of the requested averaging value; OnPreflightBegin replaces it for
		/// each preflight.
		/// </summary>
		internal class Preflight
		{
			public IList<RetentionTime> AcqOnRetentionTimes { get; set; }
			public IList<RetentionTime> AcqOffRetentionTimes { get; set; }
			/// <summary>
			/// Null means no averaging value was set in the current preflight, so
			/// OnPreflightSetProperty compares against the live AverageProperty instead.
			/// </summary>
			public int? Average { get; set; }
		}
		/// <summary>
		/// Fallback used by UpdateDataCollectionRateData when a time-step value is missing or the
		/// divisor is zero.
		/// </summary>
		public static readonly TimeSpan DefaultInterval = TimeSpan.FromMilliseconds(10);

		private static readonly int s_DataCollectionRateDigits = 4;
		/// <summary>
		/// 10^4 = 10000, so four decimal places of the rate survive the conversion to an integer
		/// divisor, e.g. a rate of 0.1234 becomes 1234.
		/// </summary>
		private static readonly int s_DataCollectionRateFactor = (int)Math.Pow(10, s_DataCollectionRateDigits);
		private static readonly int s_TimeStepMin = 1;
		/// <summary>
		/// 100 * 10000 = 1,000,000, which is also the fixed numerator written by
		/// UpdateDataCollectionRateData, so the divisor limit corresponds to a rate of 100.
		/// </summary>
		private static readonly int s_TimeStepMax = 100 * s_DataCollectionRateFactor;
		internal Preflight PreflightData { get; set; }

		/// <summary>
		/// Points already passed to the channel since InitData; Convert multiplies it by Interval
		/// to time-stamp the next point.
		/// </summary>
		private int StoredDataPoints { get; set; }

		public double ConversionFactor { get; set; }
		private ConfigNode ConfigNode { get; set; }
		/// <summary>
		/// True for the eight ED amplifier nodes; only those channels get the read-only DeviceType
		/// symbol in Create.
		/// </summary>
		private bool EDConfigNode
		{
			get
			{
				return ConfigNode == ConfigNode.ED1DCAmpMain
					|| ConfigNode == ConfigNode.ED1DCAmpTotal
					|| ConfigNode == ConfigNode.ED1IntAmpMain
					|| ConfigNode == ConfigNode.ED1IntAmpTotal
					|| ConfigNode == ConfigNode.ED2DCAmpMain
					|| ConfigNode == ConfigNode.ED2DCAmpTotal
					|| ConfigNode == ConfigNode.ED2IntAmpMain
					|| ConfigNode == ConfigNode.ED2IntAmpTotal;
			}
		}

		public IList<RetentionTime> PreflightAcqOnRetentionTimes
		{
			get
			{
				return PreflightData != null ? PreflightData.AcqOnRetentionTimes : null;
			}
		}
		public IList<RetentionTime> PreflightAcqOffRetentionTimes
		{
			get
			{
				return PreflightData != null ? PreflightData.AcqOffRetentionTimes : null;
			}
		}
		/// <summary>
		/// Raw samples accepted by UpdateChannelData since the last InitData, counted before
		/// filtering, so with a filter it can differ from StoredDataPoints.
		/// </summary>
		public int AcquiredDataPoints { get; private set; }
		public Stopwatch AcquisitionOnStopwatch { get; private set; }
		private Stopwatch PreviousLogStopwatch { get; set; }
		/// <summary>
		/// Retention time of the acquisition-on command in milliseconds, the time base added to
		/// every converted point.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1063", Justification = "Not necessary for now.")]
		internal int AcquisitionOnOffsetMilliseconds { get; set; }
		public DetectorFilter DetectorFilter { get; set; }

		public IChannel Channel { get; set; }
		public DetectorChannelData DetectorChannelData { get; set; }
		
		public bool OutputRawDataEnabled { get; set; }
		public int? FirFilterLongDownsampling { get; set; }
		/// <summary>
		/// When non-empty, each log method opens this file in append mode on every call and writes
		/// text lines to it.
		/// </summary>
		public string OutputRawDataFilename { get; set; }
		public TimeSpan Interval { get; private set; }
		/// <summary>
		/// Must be true, together with AcquisitionRunning, for UpdateChannelData to take samples;
		/// OnAcquisitionOn leaves it false, so only this setter or InitData(true) enables intake.
		/// </summary>
		public bool BufferFlushed { get; set; }
		public bool AcquisitionRunning { get; set; }
		public IStringProperty DeviceType { get; set; }

		public DetectorChannel(IDDK ddk, IDevice ownerDevice, string helpId, ConfigNode configNode,
			DetectorChannelData detectorChannelData)
		{
			if (detectorChannelData == null)
			{
				throw new ArgumentNullException("detectorChannelData");
			}
			// Checked up front because Create reads its Name and Unit and InitializeChannel reads
			// its Factor.
			if (detectorChannelData.ChannelParameters == null)
			{
				throw new ArgumentNullException("detectorChannelData.ChannelParameters");
			}
			Init(ddk, ownerDevice, helpId, configNode, detectorChannelData);
		}

		private void Init(IDDK ddk, IDevice owner, string helpId, ConfigNode configNode,
			DetectorChannelData detectorChannelData)
		{
			ConfigNode = configNode;
			DetectorChannelData = detectorChannelData;
			Create(ddk, owner, helpId);

			// Both stopwatches run from construction, so GetTotalAndElapsedMs has a start point
			// even before the first InitData.
			AcquisitionOnStopwatch = Stopwatch.StartNew();
			PreviousLogStopwatch = Stopwatch.StartNew();
		}

		private IDevice Create(IDDK ddk, IDevice ownerDevice, string helpId)
		{
			ITypeDouble type = ddk.CreateDouble(DetectorChannelData.SignalMin, DetectorChannelData.SignalMax,
				DetectorChannelData.SignalDigits);
			type.Unit = DetectorChannelData.ChannelParameters.Unit;
			Channel = ddk.CreateChannel(DetectorChannelData.ChannelParameters.Name, helpId, type);
			Channel.SetOwner(ownerDevice);
			Channel.PhysicalQuantity = DetectorChannelData.PhysicalQuantity;
			Channel.AuditLevel = AuditLevel.DataAll;
			// Total channels get no noise/drift calculator, so NoiseDriftParameters is read only
			// for the other nodes.
			if (!DriverHelper.IsTotalChannel(ConfigNode))
			{
				Channel.CreateNoiseDriftCalculator(
					DetectorChannelData.NoiseDriftParameters.DefaultNoiseLimit,
					DetectorChannelData.NoiseDriftParameters.DefaultDriftLimit,
					DetectorChannelData.NoiseDriftParameters.NoiseMin,
					DetectorChannelData.NoiseDriftParameters.NoiseMax,
					DetectorChannelData.NoiseDriftParameters.NoiseDigits,
					DetectorChannelData.NoiseDriftParameters.DriftMin,
					DetectorChannelData.NoiseDriftParameters.DriftMax,
					DetectorChannelData.NoiseDriftParameters.DriftDigits);
			}
			if (EDConfigNode)
			{
				DeviceType = Mivotor.Torrerix.DDK.IC.Common.DriverHelper.AddReadOnlyStringSymbol(ddk, Channel,
					CommonStringId.DeviceType.ToString(),
					Mivotor.Torrerix.DDK.IC.Common.Properties.HelpId.InternalUsed,
					EDModeName(), CommonConstants.DeviceTypeSize, AuditLevel.ConfigurationAll);
			}
			InitializeChannel();
			// Acquisition on arms data intake, and data finished disarms it through ResetData.
			Channel.AcquisitionOnCommand.OnCommand += OnAcquisitionOn;
			Channel.OnDataFinished += OnDataFinished;
			DetectorFilter = new DetectorFilter(this);
			return Channel;
		}

		private void InitializeChannel()
		{
			//	Time Step Factor
			Channel.TimeStepFactorProperty.DataType.Minimum = s_TimeStepMin;
			Channel.TimeStepFactorProperty.DataType.Maximum = s_TimeStepMax;
			// Users cannot write factor or divisor; UpdateDataCollectionRateData sets them.
			Channel.TimeStepFactorProperty.Writeable = false;
			Channel.TimeStepFactorProperty.AuditLevel = AuditLevel.ConfigurationAll;
			//	Time Step Divisor
			Channel.TimeStepDivisorProperty.DataType.Minimum = s_TimeStepMin;
			Channel.TimeStepDivisorProperty.DataType.Maximum = s_TimeStepMax;
			Channel.TimeStepDivisorProperty.Writeable = false;
			Channel.TimeStepDivisorProperty.AuditLevel = AuditLevel.ConfigurationAll;
			//	Signal Factor
			Channel.SignalFactorProperty.DataType.Digits = DetectorChannelData.SignalFactorDigits;
			Channel.SignalFactorProperty.AuditLevel = AuditLevel.ConfigurationAll;
			Channel.SignalFactorProperty.Update(DetectorChannelData.ChannelParameters.Factor);
			Channel.AcquisitionStateProperty.AuditLevel = AuditLevel.ConfigurationAll;
			Channel.NeedsIntegration = true;
			Channel.AverageProperty.ExcludeFromSymbolTable = false;
			// Averaging starts On; preflight changes to it are checked by OnPreflightSetProperty.
			Channel.AverageProperty.Update((int)CommonConstants.On);
			Channel.AverageProperty.OnPreflightSetProperty += OnPreflightSetProperty;
			Channel.AcquisitionOnCommand.OnPreflightCommand += OnPreflightCommand;
			Channel.AcquisitionOffCommand.OnPreflightCommand += OnPreflightCommand;
			Channel.OnPreflightBegin += OnPreflightBegin;
			Channel.OnPreflightEnd += OnPreflightEnd;
		}

		private string EDModeName()
		{
			switch (ConfigNode)
			{
				case ConfigNode.ED1DCAmpMain:
				case ConfigNode.ED1DCAmpTotal:
				case ConfigNode.ED2DCAmpMain:
				case ConfigNode.ED2DCAmpTotal:
					{
						return EDConstants.EdMode.DCAmp.ToString();
					}
				case ConfigNode.ED1IntAmpMain:
				case ConfigNode.ED1IntAmpTotal:
				case ConfigNode.ED2IntAmpMain:
				case ConfigNode.ED2IntAmpTotal:
					{
						return EDConstants.EdMode.IntAmp.ToString();
					}
				default:
					{
						return string.Empty;
					}
			}
		}

		/// <summary>
		/// Restarts the counters and stopwatches with BufferFlushed false, so incoming samples are
		/// ignored until BufferFlushed is set.
		/// </summary>
		private void OnAcquisitionOn(CommandEventArgs args)
		{
			ResetData();
			InitData(false);
			AcquisitionRunning = true;
			// Hundredths of a second to milliseconds, e.g. 150 becomes 1500 ms, the time stamp of
			// the first stored point.
			AcquisitionOnOffsetMilliseconds = args.RetentionTime.HundredthSeconds * 10;
		}

		/// <summary>
		/// Clearing both counters restarts time stamps at the acquisition-on offset.
		/// </summary>
		internal void InitData(bool bufferFlushed)
		{
			BufferFlushed = bufferFlushed;
			StoredDataPoints = 0;
			AcquiredDataPoints = 0;
			AcquisitionOnStopwatch.Reset();
			AcquisitionOnStopwatch.Start();
			PreviousLogStopwatch.Reset();
			PreviousLogStopwatch.Start();
		}

		/// <summary>
		/// UpdateChannelData then ignores samples until the next acquisition on.
		/// </summary>
		private void OnDataFinished(DataFinishedEventArgs args)
		{
			ResetData();
		}

		/// <summary>
		/// configuredFactor only updates the SignalFactor property; Convert multiplies raw values
		/// by conversionFactor, e.g. raw 2500 with 0.002 gives 5.0. Until this is called,
		/// ConversionFactor is 0.
		/// </summary>
		public void UpdateSignalFactor(double configuredFactor, double conversionFactor)
		{
			Channel.SignalFactorProperty.Update(configuredFactor);
			ConversionFactor = conversionFactor;
		}

		/// <summary>
		/// Interval = 1,000,000 / round(rate * 10000) * 10 ms, rounded to whole ms; e.g. rate 5
		/// gives divisor 50000, 1,000,000 / 50000 = 20, times 10 = 200 ms, and rate 0.5 gives 2000
		/// ms.
		/// </summary>
		public void UpdateDataCollectionRateData(double rate)
		{
			Channel.TimeStepFactorProperty.Update(s_TimeStepMax);
			Channel.TimeStepDivisorProperty.Update((int)Math.Round(rate * s_DataCollectionRateFactor));
			// The division is skipped when either value is missing or the divisor is zero, and
			// Interval falls back to DefaultInterval.
			if (Channel.TimeStepFactorProperty.Value != null
				&& Channel.TimeStepDivisorProperty.Value != null
				&& Channel.TimeStepDivisorProperty.Value != 0)
			{
				Interval = TimeSpan.FromMilliseconds(Math.Round((double)Channel.TimeStepFactorProperty.Value.Value
					/ (double)Channel.TimeStepDivisorProperty.Value.Value * 10));
			}
			else
			{
				Interval = DefaultInterval;
			}
		}

		/// <summary>
		/// Samples are dropped silently unless acquisition is running and the buffer is flushed,
		/// but the SignalFactor check throws even when they would be dropped.
		/// </summary>
		public void UpdateChannelData(long[] dataPoints)
		{
			if (dataPoints == null)
			{
				throw new ArgumentNullException("dataPoints");
			}
			if (Channel.SignalFactorProperty.Value == null)
			{
				throw new InvalidOperationException("Must set SignalFactor.");
			}
			if (AcquisitionRunning && BufferFlushed)
			{
				//	Need to store raw data only or send raw data to the filter?
				if (DetectorFilter.FilterType == FilterType.None)
				{
					LogAcquiredData(dataPoints);
					Array.ForEach(dataPoints, AddPoint);
				}
				else
				{
					LogFilterInputData(dataPoints);
					// Only the batch header is logged on this path, and the batch goes to
					// DetectorFilter instead of AddPoint.
					FilterHelper.AddPoints<long>(DetectorFilter, dataPoints);
				}
				// This runs after logging, so both log methods add the batch length themselves to
				// report the running total.
				AcquiredDataPoints += dataPoints.Length;
			}
		}

		internal void OnHardwareError()
		{
			Channel.NoMoreData();
		}

		public override void DoTasksAfterConnect()
		{
			Channel.AcquisitionStateProperty.Update(0);
		}

		/// <summary>
		/// Disarms intake and clears the FIR downsampling value; the point counters stay until the
		/// next InitData.
		/// </summary>
		private void ResetData()
		{
			BufferFlushed = false;
			FirFilterLongDownsampling = null;
			AcquisitionRunning = false;
		}

		/// <summary>
		/// Writes one line per sample with the raw value and the time stamp and scaled value from
		/// Convert. StoredDataPoints does not advance here, so every line of a batch shows the same
		/// time stamp. An empty batch writes nothing.
		/// </summary>
		private void LogAcquiredData(long[] dataPoints)
		{
			if (!String.IsNullOrEmpty(OutputRawDataFilename))
			{
				if (dataPoints.Length > 0)
				{
					long totalElapsedMs = 0;
					long elapsedMs = 0;
					GetTotalAndElapsedMs(out totalElapsedMs, out elapsedMs);
					using (StreamWriter writer = new StreamWriter(OutputRawDataFilename, true))
					{
						for (int i = 0; i < dataPoints.Length; i++)
						{
							var convertedPoint = Convert(dataPoints[i]);
							writer.WriteLine("Name = {0}, intervalMs = {1}, TotalElapsedMs = {2}, ElapsedMs = {3}, oldData = {4}, startTimestamp = {5}, newData = {6}, length = {7}, totalAcquiredPoints = {8}",
								Channel.Name,
								Interval.TotalMilliseconds,
								totalElapsedMs, 
								elapsedMs,
								dataPoints[i].ToString("F0", CultureInfo.CurrentCulture),
								convertedPoint.Retention.ToString("F6", CultureInfo.CurrentCulture),
								convertedPoint.Data.ToString("F12", CultureInfo.CurrentCulture),
								dataPoints.Length,
								AcquiredDataPoints + dataPoints.Length);
						}
					}
				}
			}
		}

		/// <summary>
		/// The total stopwatch keeps running across calls and gives time since InitData; the
		/// per-log stopwatch is reset and gives time since the previous log call.
		/// </summary>
		private void GetTotalAndElapsedMs(out long totalElapsedMs, out long previousLogElapsedMs)
		{
			AcquisitionOnStopwatch.Stop();
			PreviousLogStopwatch.Stop();
			totalElapsedMs = AcquisitionOnStopwatch.ElapsedMilliseconds;
			previousLogElapsedMs = PreviousLogStopwatch.ElapsedMilliseconds;
			AcquisitionOnStopwatch.Start();
			PreviousLogStopwatch.Reset();
			PreviousLogStopwatch.Start();
		}

		/// <summary>
		/// Writes a header per filtered batch, with an estimate of how many output points the
		/// filter should have produced from the running input total.
		/// </summary>
		private void LogFilterInputData(long[] dataPoints)
		{
			if (!String.IsNullOrEmpty(OutputRawDataFilename))
			{
				int totalAcquiredPoints = AcquiredDataPoints + dataPoints.Length;
				long totalElapsedMs = 0;
				long elapsedMs = 0;
				GetTotalAndElapsedMs(out totalElapsedMs, out elapsedMs);
				using (StreamWriter writer = new StreamWriter(OutputRawDataFilename, true))
				{
					int expectedPoints = 0;
					switch (DetectorFilter.FilterType)
					{
						// e.g. 1024 inputs and step 4 give (1024 - 512 - 6) / 4 + 1 = 127 with
						// integer division; 512 inputs give 0, and fewer give a negative estimate.
						case FilterType.AverageFilter:
							//	(totalAcquiredPoints - 512 - 3 * step / 2) / step + 1
							expectedPoints = (totalAcquiredPoints - 512 - 3 * DetectorFilter.Step / 2) / DetectorFilter.Step + 1;
							break;
						// e.g. 1024 inputs and step 4 give 1023 / 4 + 1 = 256; any filter type not
						// listed leaves the estimate at 0.
						case FilterType.DownsamplingFilter:
							//	(totalAcquiredPoints - 1) / step + 1
							expectedPoints = (totalAcquiredPoints - 1) / DetectorFilter.Step + 1;
							break;
						// e.g. 1024 inputs give 256 with step 4 and 341 with step 3.
						case FilterType.FirFilterLong:
							//	totalAcquiredPoints / step
							expectedPoints = totalAcquiredPoints / DetectorFilter.Step;
							break;
					}
					// Value.Value requires that UpdateDataCollectionRateData has set both
					// time-step values; a null value throws here.
					writer.WriteLine("Name = {0}, intervalMs = {1}, TotalElapsedMs = {2}, ElapsedMs = {3}, Step(Get1FromThis) = {4}, filterType = {5}, TimeStepFactor = {6}, TimeStepDivisor = {7}",
						Channel.Name,
						Interval.TotalMilliseconds,
						totalElapsedMs,
						elapsedMs,
						DetectorFilter.Step,
						DetectorFilter.FilterType,
						Channel.TimeStepFactorProperty.Value.Value,
						Channel.TimeStepDivisorProperty.Value.Value);
					writer.WriteLine("TotalAcquiredPoints = {0}, expectedPoints = {1}, dataPoints = {2}",
						totalAcquiredPoints, expectedPoints, dataPoints.Length);
					//	Title
					writer.WriteLine("========== Stored data: ChannelName, index, timestamp, value, filtered data, signal factor (filtered data * signal factor = value)");
				}
			}
		}

		/// <summary>
		/// Line holds the channel name, index of this stored point, time stamp, scaled value, raw
		/// point and ConversionFactor.
		/// </summary>
		private void LogFilteredPoint(long point, DataPointEx dataPoint)
		{
			if (!String.IsNullOrEmpty(OutputRawDataFilename))
			{
				using (StreamWriter writer = new StreamWriter(OutputRawDataFilename, true))
				{
					writer.WriteLine("{0}, {1}, {2}, {3} {4} {5}", Channel.Name, StoredDataPoints, dataPoint.Retention,
						dataPoint.Data.ToString("F12", CultureInfo.CurrentCulture), point, 
						ConversionFactor.ToString("F12", CultureInfo.CurrentCulture));
				}
			}
		}

		/// <summary>
		/// The time stamp uses StoredDataPoints before the increment, so the first point after
		/// InitData sits exactly at the acquisition-on offset.
		/// </summary>
		public void AddPoint(long point)
		{
			var convertedPoint = Convert(point);
			Channel.UpdateDataEx(new DataPointEx[] { convertedPoint });
			LogFilteredPoint(point, convertedPoint);
			StoredDataPoints++;
		}

		public IDataFilter<long> NextFilter
		{
			get
			{
				throw new NotImplementedException();
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Retention in ms = offset + Interval * index, e.g. offset 1500, Interval 200 ms and index
		/// 2 give 1900; value = raw * ConversionFactor.
		/// </summary>
		private DataPointEx Convert(long point)
		{
			return new DataPointEx(AcquisitionOnOffsetMilliseconds + Interval.TotalMilliseconds * StoredDataPoints, point * ConversionFactor);
		}

		#region EventHandlers
		/// <summary>
		/// Each preflight starts with empty on/off lists and no recorded average.
		/// </summary>
		private void OnPreflightBegin(PreflightEventArgs args)
		{
			PreflightData = new Preflight();
			PreflightData.AcqOnRetentionTimes = new List<RetentionTime>();
			PreflightData.AcqOffRetentionTimes = new List<RetentionTime>();
		}

		/// <summary>
		/// Reports an audit error if averaging changes while acquisition is running or will be
		/// running at that time. The new value is compared with the last preflight value, or with
		/// the live property if none was set. The value is recorded either way, and PreflightData
		/// must already exist from OnPreflightBegin.
		/// </summary>
		private void OnPreflightSetProperty(SetPropertyEventArgs args)
		{
			if (args.Property == Channel.AverageProperty)
			{
				SetIntPropertyEventArgs setIntEventArgs = args as SetIntPropertyEventArgs;
				if (setIntEventArgs != null)
				{
					if (PreflightAcquisitionRunning(args.RetentionTime)
						&& ((PreflightData.Average != null && setIntEventArgs.NewValue != PreflightData.Average)
						|| (PreflightData.Average == null && setIntEventArgs.NewValue != Channel.AverageProperty.Value)))
					{
						Channel.AuditMessage(AuditLevel.ErrorDescriptive,
							Mivotor.Torrerix.DDK.IC.Common.Properties.Resources.CantChangeAcquisitionParameters);
					}
					PreflightData.Average = setIntEventArgs.NewValue;
				}
			}
		}

		/// <summary>
		/// Appends each on/off time; PreflightAcqOnTime and PreflightAcqOffTime read only the first
		/// of each.
		/// </summary>
		private void OnPreflightCommand(CommandEventArgs args)
		{
			if (args.Command == Channel.AcquisitionOnCommand)
			{
				PreflightData.AcqOnRetentionTimes.Add(args.RetentionTime);
			}
			else if (args.Command == Channel.AcquisitionOffCommand)
			{
				PreflightData.AcqOffRetentionTimes.Add(args.RetentionTime);
			}
		}

		private void OnPreflightEnd(PreflightEventArgs args)
		{

		}
		#endregion EventHandlers
		/// <summary>
		/// True if preflight saw an acquisition on and no acquisition off and the given time is at
		/// or after that first on, or if a live acquisition is running; e.g. with on at 1.0 and no
		/// off, 0.5 gives false and 2.0 gives true.
		/// </summary>
		public bool PreflightAcquisitionRunning(RetentionTime retentionTime)
		{
			return (PreflightAcqOnTime != null
				&& PreflightAcqOffTime == null
				&& retentionTime != null
				&& retentionTime >= PreflightData.AcqOnRetentionTimes[0])
				|| AcquisitionRunning;
		}

		/// <summary>
		/// Same preflight test without the live AcquisitionRunning term.
		/// </summary>
		public bool PreflightOnlyAcquisitionRunning(RetentionTime retentionTime)
		{
			return (PreflightAcqOnTime != null
				&& PreflightAcqOffTime == null
				&& retentionTime != null
				&& retentionTime >= PreflightData.AcqOnRetentionTimes[0]);
		}

		/// <summary>
		/// Null when no preflight has begun or no acquisition on was recorded.
		/// </summary>
		public RetentionTime PreflightAcqOnTime
		{
			get
			{
				if (PreflightData != null && PreflightData.AcqOnRetentionTimes.Count > 0)
				{
					return PreflightData.AcqOnRetentionTimes[0];
				}
				return null;
			}
		}
		public RetentionTime PreflightAcqOffTime
		{
			get
			{
				if (PreflightData != null && PreflightData.AcqOffRetentionTimes.Count > 0)
				{
					return PreflightData.AcqOffRetentionTimes[0];
				}
				return null;
			}
		}
		/// <summary>
		/// True once the current preflight has set an averaging value; PreflightData must exist.
		/// </summary>
		public bool PreflightAverage => this.PreflightData.Average != null;
		
	}
}
