/*
 * Lists asset classes; Undefined, being first, is the zero default.
 */
namespace NationalInstruments.Skyline.AssetPerformanceManagement.Repository.Asset.Model
{
    internal enum AssetClassEntry
    {
        Undefined,
        Discovered,
        Asset,
        Dut,
        Fixture
    }
}
