/*
 * Converts a waveform (name, description, mode and up to 100 timed steps) to and from a fixed-size
 * firmware byte layout, and builds the default DCAmp and IntAmp waveforms. The layout places a
 * space-padded name, a space-padded description, a mode field and then step slots back to back, in
 * that order. Voltage and DataCollectionRate are not stored in the bytes. SetOtherProperties
 * derives them from Mode and the step list, so FromBytes and both factory methods call it once
 * their steps are in place. A waveform built with a constructor gets neither value until
 * SetOtherProperties runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.DDK.IC.Common;

using WaveformStep = Mivotor.Torrerix.DDK.IC.Common.WaveformStep;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
    /// <summary>
    /// Waveform details.
    /// </summary>
    public class Waveform
    {
        private static readonly int s_NameSize = 64;
        private static readonly int s_DescriptionSize = 64;
        private static readonly int s_ModeSize = 4;
        private static readonly int s_MaxSteps = 100;
        /// <summary>
        /// The step area is always reserved at full capacity, so Size is the same however many
        /// steps a waveform holds.
        /// </summary>
        private static readonly int s_StepsSize = s_MaxSteps * WaveformStep.Size;

        private static readonly string s_DefaultDCAmpName = "DCAmp waveform";
        private static readonly string s_DefaultDCAmpDescription = "Default waveform for DCAmp mode";

        private static readonly string s_DefaultIntAmpName = "IntAmp waveform";
        private static readonly string s_DefaultIntAmpDescription = "Default waveform for IntAmp mode";

        /// <summary>
        /// Number reference for the running waveform.
        /// </summary>
        public static readonly short RunningWaveformNumber = 0;

        /// <summary>
        /// Size of waveform in bytes.
        /// </summary>
        public static readonly int Size = s_NameSize + s_DescriptionSize + s_ModeSize + s_StepsSize;

        /// <summary>
        /// Backing field for Steps. It may be null until Steps is first read.
        /// </summary>
        private List<WaveformStep> m_Steps;

        /// <summary>
        /// Gets name
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// Gets description
        /// </summary>
        public String Description { get; private set; }

        /// <summary>
        /// Gets mode
        /// </summary>
        public Int32 Mode { get; private set; }

        /// <summary>
        /// Gets waveform steps, the collection doesn't guarantee that the steps are sorted; the caller is supposed to
        /// call <see cref="Sort"/> method explicitly to sort the steps if needed
        /// </summary>
        public List<WaveformStep> Steps
        {
            // Creates an empty list on first read, so Steps never returns null, even after a
            // constructor was passed a null list.
            get
            {
                if (m_Steps == null)
                {
                    m_Steps = new List<WaveformStep>();
                }

                return m_Steps;
            }

            private set
            {
                m_Steps = value;
            }
        }

        /// <summary>
        /// Gets voltage
        /// </summary>
        public double Voltage { get; private set; }

        /// <summary>
        /// Gets data collection rate
        /// </summary>
        public double DataCollectionRate { get; private set; }

        /// <summary>
        /// Returns wether the waveform is set to a valid mode, DCAmp or IntAmp
        /// </summary>
        public bool ValidMode
        {
            get
            {
                // Mode 1 means DCAmp and mode 0 means IntAmp; any other value makes ValidMode
                // false.
                return DCAmpMode || IntAmpMode;
            }
        }

        private bool DCAmpMode
        {
            get
            {
                return Mode == 1;
            }
        }

        private bool IntAmpMode
        {
            get
            {
                return Mode == 0;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Waveform()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Waveform(String name, String description, int mode)
        {
            Name = name;
            Description = description;
            Mode = mode;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Waveform(String name, String description, int mode, List<WaveformStep> steps)
            : this(name, description, mode)
        {
            // Assigns the caller's list directly, so later changes to that list show up in this
            // waveform.
            Steps = steps;
        }

        /// <summary>
        /// Convert Waveform to byte array format
        /// </summary>
        public static byte[] ToBytes(Waveform waveform)
        {
            // Unused step slots stay zero-filled. BytesToWaveformSteps skips all-zero slots when
            // reading them back.
            byte[] waveformBytes = new byte[Size];

            int index = 0;

            // Add name
            Common.FirmwareString name = new Common.FirmwareString(waveform.Name, s_NameSize, Common.CommonConstants.SpaceChar);
            // The name is padded with spaces to s_NameSize bytes; FromBytes trims those spaces off
            // again.
            Array.Copy(name.ToBytes(), 0, waveformBytes, index, s_NameSize);
            index += s_NameSize;

            // Add description
            Common.FirmwareString description = new Common.FirmwareString(waveform.Description, s_DescriptionSize, Common.CommonConstants.SpaceChar);
            Array.Copy(description.ToBytes(), 0, waveformBytes, index, s_DescriptionSize);
            index += s_DescriptionSize;

            // Add mode
            Array.Copy(BitConverter.GetBytes(waveform.Mode), 0, waveformBytes, index, s_ModeSize);
            index += s_ModeSize;

            // Add steps
            for (int stepIndex = 0; stepIndex < waveform.Steps.Count; stepIndex++)
            {
                // Each step takes the next WaveformStep.Size slot in order. At most s_MaxSteps
                // steps fit; one more would run past the end of waveformBytes, and Array.Copy
                // would throw.
                Array.Copy(WaveformStep.ToBytes(waveform.Steps[stepIndex]), 0, waveformBytes, index, WaveformStep.Size);
                index += WaveformStep.Size;
            }

            // Return results
            return waveformBytes;
        }

        /// <summary>
        /// Convert byte array to Waveform format
        /// </summary>
        public static Waveform FromBytes(byte[] bytes)
        {
            // The input must hold at least Size bytes; a shorter array makes one of the Array.Copy
            // calls throw.
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            Waveform waveform = new Waveform();
            byte[] temp = new byte[s_NameSize];
            int index = 0;

            // Read name
            Array.Copy(bytes, index, temp, 0, s_NameSize);
            char[] charsToTrim = { Common.CommonConstants.SpaceChar };
            waveform.Name = new Common.FirmwareString(temp).ToString(charsToTrim);

            // Read description
            temp = new byte[s_DescriptionSize];
            index += s_NameSize;
            Array.Copy(bytes, index, temp, 0, s_DescriptionSize);
            waveform.Description = new Common.FirmwareString(temp).ToString(charsToTrim);

            // Read mode
            temp = new byte[s_ModeSize];
            index += s_DescriptionSize;
            Array.Copy(bytes, index, temp, 0, s_ModeSize);
            waveform.Mode = BitConverter.ToInt16(temp, 0);

            // Read steps
            temp = new byte[s_StepsSize];
            index += s_ModeSize;
            // The full step area is copied even when few slots are used; trailing empty slots are
            // discarded while parsing.
            Array.Copy(bytes, index, temp, 0, s_StepsSize);
            waveform.Steps = BytesToWaveformSteps(temp);

            // Steps are parsed before this call, because Voltage and DataCollectionRate are
            // derived from them.
            SetOtherProperties(waveform);

            return waveform;
        }

        public static Waveform GetDefaultDCAmpWaveform(double voltage)
        {
            Waveform waveform = new Waveform(s_DefaultDCAmpName,
                s_DefaultDCAmpDescription,
                1);

            // The cast to short truncates the fractional part and does not guard against values
            // outside the short range.
            short mV = (short)(voltage * CommonConstants.MilliFactor);

            waveform.Steps.Add(new WaveformStep(0, mV, WaveformStep.Flags.Integration | WaveformStep.Flags.GainRegion));
            // Both steps share the same potential, so SetVoltage reads the requested voltage back
            // from the first step. The last step at time 100 gives a DataCollectionRate of
            // MilliFactor divided by 100.
            waveform.Steps.Add(new WaveformStep(100, mV, WaveformStep.Flags.LastStep));

            SetOtherProperties(waveform);

            return waveform;
        }
        public static Waveform GetDefaultIntAmpWaveform()
        {
            Waveform waveform = new Waveform(
                s_DefaultIntAmpName,
                s_DefaultIntAmpDescription,
                0);

            // All four steps have potential 0. The final step at time 500 with LastStep gives a
            // DataCollectionRate of MilliFactor divided by 500.
            waveform.Steps.Add(new WaveformStep(0, 0, WaveformStep.Flags.GainRegion));
            waveform.Steps.Add(new WaveformStep(100, 0, WaveformStep.Flags.Integration | WaveformStep.Flags.GainRegion));
            waveform.Steps.Add(new WaveformStep(200, 0, WaveformStep.Flags.GainRegion));
            waveform.Steps.Add(new WaveformStep(500, 0, WaveformStep.Flags.LastStep));

            SetOtherProperties(waveform);

            return waveform;
        }

        private static List<WaveformStep> BytesToWaveformSteps(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }

            List<WaveformStep> waveformSteps = new List<WaveformStep>();
            byte[] bytesForOneStep = new byte[WaveformStep.Size];

            // Scans every slot in order. An all-zero slot is skipped rather than treated as the
            // end, so parsing continues past gaps. It stops right after the first step that
            // carries the LastStep flag.
            for (int stepIndex = 0; stepIndex < s_MaxSteps; stepIndex++)
            {
                // Gets the waveform step from the array
                Array.Copy(bytes, stepIndex * WaveformStep.Size, bytesForOneStep, 0, WaveformStep.Size);
                WaveformStep waveformStep = WaveformStep.FromBytes(bytesForOneStep);

                // Only adds the step which is not empty
                if ((waveformStep.Potential != 0) ||
                    (waveformStep.StepFlags != 0) ||
                    (waveformStep.Time != 0))
                {
                    // A real step at time 0 with potential 0 is kept only if it has a flag. For
                    // example, the first IntAmp default step survives because of GainRegion.
                    waveformSteps.Add(waveformStep);

                    // Checks if it is the last step, if it is, stop parsing.
                    if (waveformStep.GetFlag(WaveformStep.Flags.LastStep))
                    {
                        break;
                    }
                }
            }

            return waveformSteps;
        }

        /// <summary>
        /// Sorts the waveform steps collection by step time in place
        /// </summary>         
        public void Sort()
        {
            // Orders by Time only. List.Sort is not stable, so steps with equal times may swap
            // places.
            Steps.Sort((WaveformStep step1, WaveformStep step2) =>
                {
                    return step1.Time.CompareTo(step2.Time);
                });
        }

        /// <summary>
        /// Must run after Steps is complete. Both results depend on the step list and on Mode.
        /// </summary>
        internal static void SetOtherProperties(Waveform waveform)
        {
            SetVoltage(waveform);
            SetDataCollectionRate(waveform);
        }

        private static void SetVoltage(Waveform waveform)
        {
            // For a mode that is neither IntAmp nor DCAmp, Voltage keeps its previous value. A
            // DCAmp waveform with no steps throws at Steps[0].
            if (waveform.IntAmpMode)
            {
                waveform.Voltage = 0;
            }
            else if (waveform.DCAmpMode)
            {
                // The first step's potential is stored in millivolts; dividing by MilliFactor
                // converts it back to volts.
                waveform.Voltage = ((double)waveform.Steps[0].Potential) / CommonConstants.MilliFactor;
            }
        }

        private static void SetDataCollectionRate(Waveform waveform)
        {
            // The rate is taken from the last list element, so it is meaningful only when that
            // element is the final, LastStep-flagged step with a positive time. FromBytes ensures
            // this, because parsing ends at that step.
            bool valid = (waveform.Steps.Count >= 2) &&
                (waveform.Steps[waveform.Steps.Count - 1].Time > 0) &&
                (waveform.Steps[waveform.Steps.Count - 1].GetFlag(WaveformStep.Flags.LastStep));

            // When those checks fail, for example with fewer than two steps or a last time of 0,
            // the ED default rate is used instead. This also keeps the division away from zero.
            waveform.DataCollectionRate = valid ?
                CommonConstants.MilliFactor / waveform.Steps[waveform.Steps.Count - 1].Time :
                EDConstants.EDDefaultDataCollectionRate;
        }
    }
}
