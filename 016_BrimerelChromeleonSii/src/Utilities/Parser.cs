/*
 * Walks an instrument's symbol tree and a method script's stages. GetChannels collects channel
 * symbols depth-first. GetMethodProperties combines that list with the AcqOn and AcqOff steps of
 * the timed steps to give each acquired channel a window within the run's span.
 * GetIncompatibleMethodSteps resolves each step's dotted name against the tree and returns the
 * steps that do not resolve. Names are compared ignoring case throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sii.Implementation;
using Brimerel.Chromeleon.Sii.Interfaces;

namespace Brimerel.Chromeleon.Sii.Utilities
{
    /// <summary>
    /// Reads channels from an instrument's symbol tree and channels, run window and unknown steps
    /// from a method script.
    /// </summary>
    internal static class Parser
    {
        /// <summary>
        /// A command is the part of a step name after its last dot, and it is compared ignoring
        /// case.
        /// </summary>
        private const string AcquisitionOn = "AcqOn";
        private const string AcquisitionOff = "AcqOff";

        /// <summary>All channels of the symbol tree, in tree order.</summary>
        internal static List<IChannel> GetChannels(ISymbol rootSymbol)
        {
            var channels = new List<IChannel>();
            CollectChannels(rootSymbol, channels);
            return channels;
        }

        /// <summary>
        /// The run window spans the timed steps; a channel is recorded from its AcqOn step to its
        /// AcqOff step, or to the end of the run without one.
        /// </summary>
        internal static ISiiMethodProperties GetMethodProperties(IStageCollection stages, ISymbol rootSymbol)
        {
            var channels = GetChannels(rootSymbol);
            // Keyed by the whole path before the command and matched against channel.Name. A step
            // "Detector.UV.AcqOn" therefore matches only a channel whose Name is "Detector.UV".
            var starts = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            var stops = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
            double? first = null;
            double? last = null;

            // Steps without a time in minutes count neither toward the run window nor as AcqOn or
            // AcqOff.
            foreach (var timeStep in stages.SelectMany(stage => stage.TimeSteps).Where(timeStep => timeStep.Time.Minutes.HasValue))
            {
                var minutes = timeStep.Time.Minutes.Value;
                // Tracks the earliest and latest step times: steps at 0, 2.5 and 10 min give a run
                // window of 0..10 min. With no timed step both stay null and the window becomes
                // 0..0.
                first = Math.Min(first ?? minutes, minutes);
                last = Math.Max(last ?? minutes, minutes);
                foreach (var step in timeStep.Steps)
                {
                    var dot = step.Name.LastIndexOf('.');
                    // A name without a dot has no command part and cannot switch acquisition.
                    if (dot < 0)
                    {
                        continue;
                    }

                    var command = step.Name.Substring(dot + 1);
                    var symbol = step.Name.Substring(0, dot);
                    if (string.Equals(command, AcquisitionOn, StringComparison.OrdinalIgnoreCase))
                    {
                        // A later AcqOn or AcqOff for the same symbol, in iteration order,
                        // overwrites the earlier time.
                        starts[symbol] = minutes;
                    }
                    else if (string.Equals(command, AcquisitionOff, StringComparison.OrdinalIgnoreCase))
                    {
                        stops[symbol] = minutes;
                    }
                }
            }

            var properties = new SiiMethodProperties
            {
                StartTime = TimeSpan.FromMinutes(first ?? 0),
                StopTime = TimeSpan.FromMinutes(last ?? 0),
            };

            // Only channels with an AcqOn are listed; an AcqOff without a matching AcqOn adds
            // nothing.
            foreach (var channel in channels.Where(channel => starts.ContainsKey(channel.Name)))
            {
                double stop;
                var start = TimeSpan.FromMinutes(starts[channel.Name]);
                // Without an AcqOff the channel runs to the last timed step, so AcqOn at 1 min
                // with a last step at 10 min gives 1..10 min.
                var end = stops.TryGetValue(channel.Name, out stop) ? TimeSpan.FromMinutes(stop) : properties.StopTime;
                if (channel.Is3DChannel)
                {
                    properties.Channels3D.Add(new MethodChannel3DProperties(channel, start, end));
                }
                else
                {
                    properties.Channels2D.Add(new MethodChannel2DProperties(channel, start, end));
                }
            }

            return properties;
        }

        /// <summary>The steps whose symbol path the instrument does not have.</summary>
        internal static List<IStep> GetIncompatibleMethodSteps(IStageCollection stages, ISymbol rootSymbol)
        {
            // Checks every step of every timed step, including steps that have no time.
            return stages.SelectMany(stage => stage.TimeSteps)
                         .SelectMany(timeStep => timeStep.Steps)
                         .Where(step => FindSymbol(rootSymbol, step.Name) == null)
                         .ToList();
        }

        private static void CollectChannels(ISymbol symbol, List<IChannel> channels)
        {
            if (symbol == null)
            {
                return;
            }

            // A channel is added before its children, so parents come first, and the children of a
            // channel are searched too.
            var channel = symbol as IChannel;
            if (channel != null)
            {
                channels.Add(channel);
            }

            foreach (var child in symbol.Children)
            {
                CollectChannels(child, channels);
            }
        }

        private static ISymbol FindSymbol(ISymbol rootSymbol, string path)
        {
            var symbol = rootSymbol;
            // Each dot-separated part must name a direct child of the symbol found so far. Once a
            // part fails, the result stays null. The root itself is never matched, so a path
            // starts below it.
            foreach (var part in (path ?? string.Empty).Split('.'))
            {
                symbol = symbol == null ? null : symbol.Children.FirstOrDefault(child => string.Equals(child.Name, part, StringComparison.OrdinalIgnoreCase));
            }

            return symbol;
        }
    }
}
