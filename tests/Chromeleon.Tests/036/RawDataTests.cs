/*
 * Round-trips signals and spectra through their writers and native readers. A signal writer
 * collects points and is closed; then its byte stream and a clone of its metadata go to
 * NativeSignalReader.Create. The tests compare points, encoding, axes, steps and metadata, and
 * they check integer scaling, hold periods, the copying writer, the ordering rule and a damaged
 * header. Spectra are encoded to bytes and decoded back, and a spectral field writer rejects a
 * spectrum earlier than the last one.
 */
using System;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.RawData;
using Xunit;

namespace Mivotor.Chromeleon.RawData.Tests
{
    public class SignalRoundTripTests
    {
        static SignalCreationMetadata Creation()
        {
            return new SignalCreationMetadata
            {
                TimeUnit = "min", SignalUnit = "mAU", SignalQuantity = "Absorbance", ChannelName = "UV_VIS_1",
                ChromatogramLabel = "", DetectorDevice = "UV", DriverId = "", User = "",
            };
        }

        /// <summary>
        /// The time steps are 0.25, 0.5 and 0.25, which give the StepMin and StepMax asserted
        /// below; the values include a negative and a zero.
        /// </summary>
        static readonly DataPoint[] Points = { new DataPoint(0.0, 1.5), new DataPoint(0.25, -2.0), new DataPoint(0.75, 4.25), new DataPoint(1.0, 0.0) };

        static ISignalReader Read(SignalWriterBase writer)
        {
            // Close comes first, so the byte array holds everything appended before reading
            // starts.
            writer.Close();
            return NativeSignalReader.Create(new MemoryStream(writer.DataPointStreamByteArray()), writer.MetadataClone(), NativeSignalReader.UseRetentionTimes);
        }

        [Theory]
        [InlineData("7.0.0.179", DataPointEncoding.BothValuesAsPlainDouble)]
        [InlineData("7.3.0.0", DataPointEncoding.BothValuesAsCompressedDouble)]
        public void WrittenSignalReadsBackWithItsPointsAndMetadata(string schema, DataPointEncoding expected)
        {
            var writer = new SignalWriterDoubleDoublePoints(Creation(), Guid.NewGuid(), new Version(schema), null);
            writer.AppendPoints(Points);
            Assert.Equal(expected, writer.PointEncoding);

            var reader = (NativeSignalReader)Read(writer);

            Assert.Equal(Points, reader.ToArray());
            Assert.Equal(expected, reader.Encoding);
            Assert.Equal("UV_VIS_1", reader.ChannelName);
            Assert.Equal("mAU", reader.SignalAxis.Unit);
            Assert.Equal(0.25, reader.StepMin);
            Assert.Equal(0.5, reader.StepMax);
            Assert.Equal(1.0, reader.TimeAxis.Max);
            // For both schema versions, the major creation version matches the running product's
            // version.
            Assert.Equal(Brimerel.Chromeleon.ProductInfo.Version.Major, reader.CreationVersion.Major);
        }

        [Fact]
        public void SignalCopiedWithoutAGivenEncodingReadsBack()
        {
            var writer = new SignalWriterDoubleDoublePoints(Creation(), Guid.NewGuid(), new Version("7.0.0.179"), null);
            writer.AppendPoints(Points);

            // The copying writer gets the reader and a new GUID but no encoding, and it must still
            // produce a stream that reads back to the same points.
            var copy = new SignalWriterForDataAccess(Read(writer), Guid.NewGuid(), null);
            copy.WriteEntireSignal();

            Assert.Equal(Points, Read(copy).ToArray());
        }

        [Fact]
        public void IntegerSignalValuesAreScaledOnEquidistantTimes()
        {
            var writer = new SignalWriterInt64Values(Creation(), Guid.NewGuid(), 0.5, 1, 10, 1, 4);
            writer.AppendPoints(new long[] { 4, 10, -2 });

            var reader = Read(writer);

            // The expected points show a start of 0.5, a step of 0.1 and values divided by 4 (4 →
            // 1.0, 10 → 2.5, −2 → −0.5). Times are rounded to 12 digits because steps of 0.1 do
            // not add up exactly in binary.
            Assert.Equal(new[] { new DataPoint(0.5, 1.0), new DataPoint(0.6, 2.5), new DataPoint(0.7, -0.5) },
                reader.Select(p => new DataPoint(Math.Round(p.X, 12), p.Y)).ToArray());
        }

        [Fact]
        public void HoldPeriodsAreTakenOutOfTheRetentionTimes()
        {
            var writer = new SignalWriterDoubleDoublePoints(Creation(), Guid.NewGuid(), new Version("7.0.0.179"), null);
            writer.AppendPoints(Points);
            // The hold from 0.2 to 0.5 lasts 0.3. The point at 0.25 falls inside it and is
            // dropped, and later points move back by 0.3: 0.75 → 0.45 and 1.0 → 0.7.
            writer.AppendHoldPeriod(new HoldPeriod(0.2, 0.5));

            var reader = Read(writer);

            // With a hold period, the reader returned is a RetentionTimeSignalReader rather than
            // the plain native reader.
            Assert.IsType<RetentionTimeSignalReader>(reader);
            Assert.Equal(new[] { new DataPoint(0.0, 1.5), new DataPoint(0.45, 4.25), new DataPoint(0.7, 0.0) },
                reader.Select(p => new DataPoint(Math.Round(p.X, 12), p.Y)).ToArray());
        }

        [Fact]
        public void PointNotAfterTheLastOneIsRejected()
        {
            var writer = new SignalWriterDoubleDoublePoints(Creation(), Guid.NewGuid(), new Version("7.0.0.179"), null);
            writer.AppendPoint(new DataPoint(1.0, 0.0));

            // An equal time counts as not after the last point, and the failed point is not added.
            Assert.Throws<ArgumentOutOfRangeException>(() => writer.AppendPoint(new DataPoint(1.0, 2.0)));
            Assert.Equal(1, writer.DataPointCount);
        }

        [Fact]
        public void DamagedSignalHeaderFailsAsRawDataException()
        {
            var writer = new SignalWriterDoubleDoublePoints(Creation(), Guid.NewGuid(), new Version("7.0.0.179"), null);
            writer.AppendPoints(Points);
            writer.Close();
            byte[] bytes = writer.DataPointStreamByteArray();
            // Inverting every bit of the first byte damages the header, and the failure surfaces
            // as a RawDataException wrapping an InvalidDataException.
            bytes[0] ^= 0xFF;

            var e = Assert.Throws<RawDataException>(() => NativeSignalReader.Create(new MemoryStream(bytes), writer.MetadataClone(), false));
            Assert.IsType<InvalidDataException>(e.InnerException);
        }
    }

    public class SpectrumRoundTripTests
    {
        [Theory]
        [InlineData(new[] { 200.0, 201.0, 202.0 }, DataPointEncoding.SignalValueAsPlainDouble)]
        [InlineData(new[] { 200.0, 200.5, 202.0 }, DataPointEncoding.BothValuesAsPlainDouble)]
        public void EncodedSpectrumDecodesWithPointsTimeAndMetadata(double[] wavelengths, DataPointEncoding encoding)
        {
            // The intensities are i × 0.5 − 1, that is −1, −0.5 and 0.
            var points = new DataPointList(wavelengths.Select((w, i) => new DataPoint(w, i * 0.5 - 1)));
            var metadata = new SpectrumMetadata(2.5, new Axis("nm", "Wavelength"), new Axis("mAU", "Absorbance")) { Comment = "peak apex", IntegrationTime = 0.1 };
            metadata.AdditionalData.Add("Bw", new MetadataItem("Bw", "Bandwidth", 4.0, 1, "nm"));

            // Encoding and decoding go through a plain byte array, so everything asserted below
            // must survive serialization.
            byte[] encoded = SpectralFieldWriter.EncodeSpectrum(points, metadata, new Version("7.0.0.179")).ToArray();
            Spectrum spectrum = NativeSpectralFieldReader.DecodeSpectrum(encoded);

            Assert.Equal(points, spectrum.ToArray());
            Assert.Equal(2.5, spectrum.RetentionTime);
            Assert.Equal("peak apex", spectrum.Comment);
            Assert.Equal(0.1, spectrum.IntegrationTime);
            Assert.Equal("nm", spectrum.ScanAxis.Unit);
            // ScanAxis.Max is the last wavelength, 202 in both cases.
            Assert.Equal(wavelengths.Last(), spectrum.ScanAxis.Max);
            Assert.Equal(4.0, spectrum.AdditionalMetadata["Bw"].NumericValue);
        }

        [Fact]
        public void WriterRejectsSpectrumBeforeTheLastOne()
        {
            var field = new SpectralFieldMetadata
            {
                Name = "3DFIELD", TimeAxis = new Axis("min", "Time"), ScanAxis = new Axis("nm", "Wavelength"),
                SignalAxis = new Axis("mAU", "Absorbance"), DetectorDevice = "DAD", DriverId = "",
            };
            var writer = new SpectralFieldWriter(field, new Version("7.0.0.179"), null);
            var points = new DataPointList { new DataPoint(200, 1), new DataPoint(201, 2) };
            writer.AppendSpectrum(points, new SpectrumMetadata(1.0));
            writer.AppendSpectrum(points, new SpectrumMetadata(2.0));

            // Times must rise: 1.5 comes after 2.0 and is rejected, which leaves the count at 2.
            Assert.Throws<ArgumentOutOfRangeException>(() => writer.AppendSpectrum(points, new SpectrumMetadata(1.5)));
            Assert.Equal(2, writer.SpectrumCount);
            Assert.Equal(RawSpectraKind.CompleteSpectra, field.RawSpectraKind);
            // The writer updates the field metadata it was given: the step from 1.0 to 2.0 becomes
            // StepMin 1.0, and the kind is set to complete spectra.
            Assert.Equal(1.0, field.StepMin);
        }
    }
}
