// The namespace that PalPlusMachineWebserviceSoap.cs names in a using directive. No type of it is used,
// so it stays empty.
namespace Telbezo.Palplus.PalPlusApi.PalPlusConversion {
}
