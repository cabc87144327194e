/*
 * Reads a GAML file into a sequence. Load checks that the file exists and is not empty, then has
 * GamlHelper parse and check the root. It names the sequence and turns each experiment child into
 * one injection, filled from that experiment's parameters and collect date. It then hands each
 * trace child to AddSignals, which pairs the x values of every Xdata with the y values of each
 * Ydata nested under it, scales x to minutes, and builds one signal per non-empty Ydata.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.RawData;

namespace Brimerel.DataImport.GamlShared
{
    /// <summary>
    /// A GAML (Generalized Analytical Markup Language) file read into a sequence: each experiment
    /// becomes an injection (its sample name, position, type, volume and comment from the
    /// parameters <see cref="GamlHelper"/> names, its inject time from the collection date), each
    /// trace's x/y data a signal of that injection.
    /// </summary>
    public class GamlFile
    {
        private GamlFile(ISequence sequence)
        {
            Sequence = sequence;
        }

        /// <summary>The sequence holding the file's experiments.</summary>
        public ISequence Sequence { get; private set; }

        /// <summary>
        /// Reads the file; null when there is no such file or it is empty, an exception when it is
        /// no GAML file.
        /// </summary>
        public static GamlFile Load(string fileName)
        {
            var file = new FileInfo(fileName);
            // A missing or zero-length file returns null before any parsing, so an empty file is
            // never reported as malformed. Any other file goes to ReadRoot, which throws
            // InvalidDataException when it is not GAML.
            if (!file.Exists || file.Length == 0)
                return null;

            XElement root = GamlHelper.ReadRoot(file);
            string name = (string)root.Attribute("name");
            // A blank or missing name attribute falls back to the file name without its extension,
            // so "run1.gaml" gives "run1". Otherwise the attribute is used trimmed.
            var sequence = new Sequence(string.IsNullOrWhiteSpace(name) ? Path.GetFileNameWithoutExtension(fileName) : name.Trim());

            foreach (XElement experiment in GamlHelper.Children(root, "experiment"))
            {
                // The parameters are read once per experiment for the volume and comment lookups
                // below. GetAdditionalInfo builds its own copy from the same element.
                var parameters = GamlHelper.Parameters(experiment);
                string sampleName, position, type;
                GamlHelper.GetAdditionalInfo(experiment, out sampleName, out position, out type);
                // The injection name falls back in this order: the sample name parameter, then the
                // experiment's name attribute, then an empty string.
                var injection = new Injection(sampleName ?? (string)experiment.Attribute("name") ?? string.Empty);
                sequence.Injections.Add(injection);

                if (position != null)
                    injection.Position.Value = position;
                // The type is always set: missing or unrecognised type text maps to
                // SampleType.Unknown.
                injection.Type.Value = (double)GamlHelper.ToSampleType(type);
                DateTimeOffset collected;
                if (GamlHelper.TryGetCollectDate(experiment, out collected))
                    injection.InjectTime.Value = collected;
                double volume;
                // Only the text before the first space is parsed, so "10 uL" gives a volume of 10.
                // Text that does not parse leaves the volume unset.
                if (GamlHelper.TryGetNumber(parameters, GamlHelper.InjectVolumeNames, out volume))
                    injection.InjectVolume.Value = volume;
                string comment = GamlHelper.Find(parameters, GamlHelper.CommentNames);
                if (comment != null)
                    injection.Comment.Value = comment;
                // Every injection read from a file is marked Finished, whatever data it holds.
                injection.Status.Value = (double)InjectionStatus.Finished;

                foreach (XElement trace in GamlHelper.Children(experiment, "trace"))
                    AddSignals(trace, injection);
            }
            return new GamlFile(sequence);
        }

        /// <summary>
        /// Each Ydata nested in an Xdata shares that Xdata's x values and time factor, and each
        /// non-empty one yields one signal.
        /// </summary>
        private static void AddSignals(XElement trace, IInjection injection)
        {
            foreach (XElement xdata in GamlHelper.Children(trace, "Xdata"))
            {
                double[] x = GamlHelper.Values(xdata);
                string xUnits = (string)xdata.Attribute("units");
                // The factor comes from the Xdata's units and is applied to every x value, so
                // seconds become minutes.
                double timeFactor = GamlHelper.MinutesPer(xUnits);
                foreach (XElement ydata in GamlHelper.Children(xdata, "Ydata"))
                {
                    double[] y = GamlHelper.Values(ydata);
                    var points = new DataPointList();
                    // Points are paired up to the shorter array, so 100 x values and 98 y values
                    // give 98 points.
                    for (int i = 0; i < Math.Min(x.Length, y.Length); i++)
                        points.Add(new DataPoint(x[i] * timeFactor, y[i]));
                    // A Ydata with no values child, or with nothing to pair, produces no signal.
                    if (points.Count == 0)
                        continue;

                    // The channel name falls back from the trace's name to the Ydata's label to
                    // "Channel", and is then sanitised with "_" as the replacement.
                    string channel = (string)trace.Attribute("name") ?? (string)ydata.Attribute("label") ?? "Channel";
                    var metadata = new SignalMetadata
                    {
                        ChannelName = Mivotor.Chromeleon.Data.Common.DataItemArgumentTester.SanitiseItemName(channel, Mivotor.Chromeleon.Data.Common.ItemTypeId.Signal, "_"),
                        TimeAxis = new Axis("min", (string)xdata.Attribute("label") ?? "Time"),
                        SignalAxis = new Axis((string)ydata.Attribute("units") ?? string.Empty, (string)ydata.Attribute("label") ?? string.Empty),
                        DetectorDevice = (string)trace.Attribute("technique") ?? string.Empty,
                        Label = string.Empty,
                        DriverId = string.Empty,
                        User = string.Empty,
                        IsFinished = true,
                        IsContinuous = true,
                    };
                    new Signal(new NativeSignalReader(points, metadata), injection);
                }
            }
        }
    }
}
