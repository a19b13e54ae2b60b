/*
 * Builds stored asset, calibration and location entries, maps them to report models with their
 * mappers, and writes them with ReportGenerator under each report policy, then compares the CSV
 * text exactly. CsvLines decodes the generated file as UTF-8 and splits it on CRLF, keeping empty
 * pieces, so a terminated last row leaves an empty final element. The tests fix the column order
 * of every policy and how dates, temperatures, flags and missing values print. They also check
 * that the external calibration data of an asset that does not support it is blanked.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NationalInstruments.Skyline.AssetPerformanceManagement.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Location.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Report;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Calibration.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Core.Model;
using NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Location.Model;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemsManagement;
using Xunit;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests.Report
{
    /// <summary>
    /// The CSV text of the assets, calibrated assets, calibration history and location history
    /// reports, from models mapped from stored entries as the report facade maps them.
    /// </summary>
    [UseInvariantCulture]
    public class ReportGeneratorTests
    {
        /// <summary>
        /// Identifier carried by every calibration and location entry built here.
        /// </summary>
        private const string AssetId = "1955;01A2B3C4;4243;1";

        private static string[] CsvLines<T>(IReportPolicy<T> policy, IEnumerable<T> rows)
        {
            var file = new ReportGenerator<T>(policy).GetCsvReport(policy.ReportName, rows);

            // StringSplitOptions.None keeps empty pieces, so a report ending in CRLF yields an
            // empty last element that the row tests assert.
            return Encoding.UTF8.GetString(file.Content).Split(new[] { "\r\n" }, StringSplitOptions.None);
        }

        private static LocationHistoryEntry Location(string systemName, string parent, int slotNumber, ConnectionState connection,
            IsPresentStatus presence, DateTime createdDate)
        {
            // Minion id and resource URI are derived from the system name, so SysA gives
            // minion-SysA and uri/SysA, as the expected rows repeat.
            return LocationHistoryEntry.CreateBuilder()
                .WithAssetIdentifier(AssetId)
                .WithMinionId("minion-" + systemName)
                .WithSystemName(systemName)
                .WithResourceUri("uri/" + systemName)
                .WithParent(parent)
                .WithSlotNumber(slotNumber)
                .WithState(new AssetStateEntry(connection, presence))
                .WithCreatedDate(createdDate)
                .Build();
        }

        private static CalibrationHistoryEntry.Builder Calibration(CalibrationTypeEntry type, DateTime date, params SensorTemperatureEntry[] sensors)
        {
            // Returns the builder unbuilt so each caller can add an interval, next date, operator,
            // comments or limited flag; the created date is fixed and in UTC.
            return CalibrationHistoryEntry.CreateBuilder()
                .WithAssetIdentifier(AssetId)
                .WithCalibrationType(type)
                .WithCalibrationDate(date)
                .WithTemperatureSensors(sensors)
                .WithCreatedDate(new DateTime(2023, 6, 1, 8, 0, 0, DateTimeKind.Utc));
        }

        public static IEnumerable<object[]> Headers()
        {
            // A local generic function lets the row type of each policy be inferred. The delegate
            // defers generation until the test invokes it.
            object[] Case<T>(IReportPolicy<T> policy, string header) =>
                new object[] { header, (Func<byte[]>)(() => new ReportGenerator<T>(policy).GetCsvReport(policy.ReportName, new T[0]).Content) };

            yield return Case(new AssetReportPolicy(),
                "Minion Id,System,Connection,Name,Vendor,Model,Serial Number,Bus Type,Resource URI,Firmware Version,Hardware Version," +
                "VISA Resource Name,Parent,Slot Number,Presence,Last External Calibration Date,Recommended Calibration Date," +
                "External Calibration Recommended Interval (Months),External Calibration Temperature (Celsius),External Calibration Is Limited," +
                "External Calibration Comments,Last Self-Calibration Date,Self-Calibration Is Limited,Self-Calibration Temperature (Celsius)");
            yield return Case(new CalibratedAssetReportPolicy(),
                "Minion Id,System,Connection,Name,Vendor,Model,Serial Number,Slot Number,Presence,Last External Calibration Date," +
                "Recommended Calibration Date,External Calibration Recommended Interval (Months),External Calibration Temperature (Celsius)," +
                "External Calibration Is Limited,External Calibration Comments,Last Self-Calibration Date,Self-Calibration Is Limited," +
                "Self-Calibration Temperature (Celsius)");
            yield return Case(new CalibrationHistoryReportPolicy(),
                "Name,Calibration Date,Calibration Type,External Calibration Recommended Interval (Months),Recommended Calibration Date," +
                "Calibration Entry,User,Temperature (Celsius),Is Limited,Comments");
            yield return Case(new LocationHistoryReportPolicy(),
                "Name,Timestamp,System,Connection,Minion Id,Resource URI,Parent,Slot Number,Presence");
        }

        [Theory]
        [MemberData(nameof(Headers))]
        public void FirstRowNamesThePolicyColumnsInOrder(string expectedHeader, Func<byte[]> generateEmptyReport)
        {
            // An empty row set writes the header followed by a single CRLF and nothing more.
            Assert.Equal(expectedHeader + "\r\n", Encoding.UTF8.GetString(generateEmptyReport()));
        }

        [Fact]
        public void AssetRowsFormatLocationAndCalibrationAndBlankWhatTheAssetDoesNotSupport()
        {
            var calibrated = AssetEntry.CreateBuilder()
                .WithIdentification(1955, "PXIe-4139", "01A2B3C4", 4243, "NI", AttrBusType.PciPxi)
                .WithAssetName("Scope")
                .WithFirmwareVersion("1.2.0")
                .WithHardwareVersion("B")
                .WithVisaResourceName("PXI1Slot2")
                .WithLocation(Location("SysA", "Chassis 1", 2, ConnectionState.Connected, IsPresentStatus.Present, DateTime.UtcNow))
                .WithSupportsExternalCalibration(true)
                .WithExternalCalibration(Calibration(CalibrationTypeEntry.ExternalCalibration, new DateTime(2023, 3, 15, 9, 0, 0, DateTimeKind.Utc),
                        new SensorTemperatureEntry("Ambient", 23.5), new SensorTemperatureEntry("", 41))
                    .WithRecommendedInterval(12)
                    .WithNextRecommendedDate(new DateTime(2024, 3, 15, 0, 0, 0, DateTimeKind.Utc))
                    .WithIsLimited(true)
                    .WithComments("Annual")
                    .Build())
                .WithSupportsSelfCalibration(true)
                .WithSelfCalibration(Calibration(CalibrationTypeEntry.SelfCalibration, new DateTime(2023, 5, 2, 10, 20, 30, DateTimeKind.Utc),
                    new SensorTemperatureEntry("", double.NaN)).Build())
                .Build();
            // External calibration data of an asset that does not support it is left out.
            var unsupported = AssetEntry.CreateBuilder()
                .WithIdentification(0, "34465A", "MY123", 0, "Keysight", AttrBusType.Gpib)
                .WithAssetName("")
                .WithVisaResourceName("GPIB0::5::INSTR")
                .WithLocation(Location("SysB", "", 0, ConnectionState.Disconnected, IsPresentStatus.NotPresent, DateTime.UtcNow))
                .WithSupportsExternalCalibration(false)
                .WithExternalCalibration(Calibration(CalibrationTypeEntry.ExternalCalibration, new DateTime(2023, 3, 15)).WithIsLimited(true).Build())
                .Build();
            var mapper = AssetModel.CreateMapper(30);

            // Rows are written in the order given, the supported asset first.
            var lines = CsvLines(new AssetReportPolicy(), new[] { mapper.MapTo(calibrated), mapper.MapTo(unsupported) });

            // Two rows give four pieces: the header, two data rows and the empty piece after the
            // final CRLF.
            Assert.Equal(4, lines.Length);
            // External dates print as month/day/year with no time, and IsLimited prints Yes.
            // Sensors print as <name: reading>, or <reading> when the name is empty. The
            // self-calibration date keeps its time in round-trip form. The unnamed NaN sensor
            // leaves the self-calibration temperature empty.
            Assert.Equal(
                "minion-SysA,SysA,Connected,Scope,NI,PXIe-4139,01A2B3C4,PciPxi,uri/SysA,1.2.0,B,PXI1Slot2,Chassis 1,2,Present," +
                "03/15/2023,03/15/2024,12,<Ambient: 23.5><41>,Yes,Annual,2023-05-02T10:20:30.0000000Z,No,",
                lines[1]);
            // The empty asset name falls back to the VISA resource name. Unset firmware, hardware
            // and parent, and slot 0, print empty. With external calibration unsupported, its
            // date, interval, temperature and comments are blank, and its limited flag prints No
            // although it was set true.
            Assert.Equal(
                "minion-SysB,SysB,Disconnected,GPIB0::5::INSTR,Keysight,34465A,MY123,Gpib,uri/SysB,,,GPIB0::5::INSTR,,,NotPresent," +
                ",,,,No,,,No,",
                lines[2]);
            Assert.Equal("", lines[3]);
        }

        [Fact]
        public void HistoryRowsPrintExternalCalibrationsByDateAndOtherEntriesWithTheirTime()
        {
            var external = Calibration(CalibrationTypeEntry.ExternalCalibration, new DateTime(2023, 3, 15, 9, 0, 0, DateTimeKind.Utc),
                    new SensorTemperatureEntry("", 22.25))
                .WithRecommendedInterval(12)
                .WithNextRecommendedDate(new DateTime(2024, 3, 15, 0, 0, 0, DateTimeKind.Utc))
                .WithIsAutomaticEntryType(false)
                .WithOperator(new OperatorEntry("Ada", "u1"))
                .WithComments("Annual")
                .Build();
            var self = Calibration(CalibrationTypeEntry.SelfCalibration, new DateTime(2023, 5, 2, 10, 20, 30, DateTimeKind.Utc),
                    new SensorTemperatureEntry("Board", 40), new SensorTemperatureEntry("Core", double.NaN))
                .WithIsLimited(true)
                .Build();
            var calibrationMapper = CalibrationHistoryModel.CreateMapper();
            // UnsetSlotNumber and the empty parent both print as empty columns.
            var moved = Location("SysB", "", LocationHistoryEntry.UnsetSlotNumber, ConnectionState.Connected, IsPresentStatus.NotPresent,
                new DateTime(2023, 4, 1, 7, 30, 0, DateTimeKind.Utc));

            var calibrationLines = CsvLines(new CalibrationHistoryReportPolicy(), new[]
            {
                new CalibrationHistoryReportModel("Scope", calibrationMapper.MapTo(external)),
                new CalibrationHistoryReportModel("Scope", calibrationMapper.MapTo(self))
            });
            var locationLines = CsvLines(new LocationHistoryReportPolicy(), new[]
            {
                new LocationHistoryReportModel("Scope", LocationHistoryModel.CreateMapper().MapTo(moved))
            });

            // An external entry prints its date without time and Manual because it is not
            // automatic. Its single unnamed sensor prints as a bare number with no brackets.
            Assert.Equal("Scope,03/15/2023,ExternalCalibration,12,03/15/2024,Manual,Ada,22.25,No,Annual", calibrationLines[1]);
            // A self calibration prints its date with time, blank interval and next date,
            // Automatic, and no user. Each sensor is bracketed with its name, and a NaN reading
            // becomes the no-data text.
            Assert.Equal("Scope,2023-05-02T10:20:30.0000000Z,SelfCalibration,,,Automatic,,<Board: 40><Core: No temperature sensor data>,Yes,", calibrationLines[2]);
            // A location row's timestamp is the entry's created date in round-trip form, followed
            // by the location columns in policy order.
            Assert.Equal("Scope,2023-04-01T07:30:00.0000000Z,SysB,Connected,minion-SysB,uri/SysB,,,NotPresent", locationLines[1]);
        }
    }
}
