/*
 * Handles product-data strings read from firmware. RenameFirmwareStringPropertyConverter pads the
 * incoming text like its base class, then swaps a known substring found at a fixed position for
 * one that is the same length or shorter before storing it in a string property. ProductDataHelper
 * holds property names, field sizes and shared converters, and builds the five product-data string
 * properties (id, type, best-used-by date, serial number, lot number) in a fixed array order. Each
 * property is created only when the command dictionary contains startCommandId plus the matching
 * ProductDataInfo offset, and its getter command is wired to the emulator at that same offset.
 * ProductDataHelper also creates the total-injections integer property and the max-seen double
 * properties.
 */
using System.Collections.Generic;
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.Common.Properties;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK.IC.CommonV2
{
	public class RenameFirmwareStringPropertyConverter : PaddedFirmwareStringPropertyConverter
	{
		private readonly string m_OldString;
		private readonly string m_NewString;
		private readonly int m_StartIndex;

		public RenameFirmwareStringPropertyConverter(int length, Padding padding, char fillChar, string oldString, string newString, int startIndex)
			: base(length, padding, fillChar)
		{
			if (string.IsNullOrEmpty(oldString))
			{
				throw new System.ArgumentNullException("oldString");
			}
			if (string.IsNullOrEmpty(newString))
			{
				throw new System.ArgumentNullException("newString");
			}
			// Because the replacement is never longer than the text it replaces, renaming can
			// never make the result wider than the padded length.
			if (newString.Length > oldString.Length)
			{
				throw new System.InvalidOperationException("newString length should be less or equal to oldString length");
			}

			m_OldString = oldString;
			m_NewString = newString;
			m_StartIndex = startIndex;
		}

		/// <summary>
		/// A property that is not a string property is left untouched and the method returns false;
		/// a string property gets the padded text from the bytes, renamed, and the method returns
		/// true.
		/// </summary>
		public override bool TryUpdatePropertyFromBytes(IProperty property, byte[] bytes)
		{
			if (property == null)
			{
				throw new System.ArgumentNullException("property");
			}
			if (bytes == null)
			{
				throw new System.ArgumentNullException("bytes");
			}

			if (property is IStringProperty)
			{
				var stringProperty = property as IStringProperty;
				var tmp = GetPaddedData(bytes);
				tmp = GetRenamedData(tmp, m_OldString, m_NewString, m_StartIndex);
				stringProperty.Update(tmp);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Offers the same pad-then-rename steps for a string that is already decoded rather than
		/// raw bytes, using explicit padding settings instead of an instance's settings.
		/// </summary>
		public static string GetRenamedData(string data, string oldString, string newString, int startIndex, int length, Padding padding, char fillChar)
		{
			data = GetPaddedData(length, data, padding, fillChar);
			data = GetRenamedData(data, oldString, newString, startIndex);
			return data;
		}

		private static string GetRenamedData(string data, string oldString, string newString, int startIndex)
		{
			if (data == null)
			{
				throw new System.ArgumentNullException("data");
			}
			if (oldString == null)
			{
				throw new System.ArgumentNullException("oldString");
			}
			if (newString == null)
			{
				throw new System.ArgumentNullException("newString");
			}
			// An empty data string is always rejected here, since no index is both at least 0 and
			// below length 0.
			if (startIndex < 0 || startIndex >= data.Length)
			{
				throw new System.ArgumentNullException("startIndex");
			}

			// Only the first case-insensitive (current culture) occurrence counts: if oldString
			// appears before startIndex or not at all, data comes back unchanged. Example:
			// "021234" with "02" to "SP" at index 0 gives "SP" + "1234" = "SP1234". A shorter
			// newString shortens the result. The length test also covers the public static
			// overload, which does not pass through the constructor's check.
			if (data.IndexOf(oldString, System.StringComparison.CurrentCultureIgnoreCase) == startIndex && newString.Length <= oldString.Length)
			{
				data = data.Substring(0, startIndex) + newString + data.Substring(startIndex + oldString.Length);
			}
			return data;
		}
	}

	internal static class ProductDataHelper
	{
		public static readonly string WeekPrefix = "wk";
		/// <summary>
		/// RenameIdConverter uses these two prefixes at index 0 of the six-character,
		/// zero-front-padded product id.
		/// </summary>
		public static readonly string FwFakeIdPrefix = "02";
		public static readonly string RealIdPrefix = "SP";
		public static readonly int MaxInstallationDate = 999999;

		public static readonly AuditLevel DefaultAuditLevel = AuditLevel.AuditLevelMonitor | AuditLevel.AuditLevelDevice | AuditLevel.AuditLevelProject | AuditLevel.AuditLevelSecurity;
		public static readonly string Epc = "Epc";
		public static readonly string RealTime = "RealTime";
		public static readonly string TotalInjections = "TotalInjections";
		public static readonly string RealTimeTotalInjections = RealTime + TotalInjections;

		public static readonly string MaxVoltageSeen = "MaxVoltageSeen";
		public static readonly string MaxCurrentSeen = "MaxCurrentSeen";
		public static readonly string RealTimeMaxVoltageSeen = RealTime + MaxVoltageSeen;
		public static readonly string RealTimeMaxCurrentSeen = RealTime + MaxCurrentSeen;

		/// <summary>
		/// Sets the array size in CreateProductDataProperties and the minimum emulator count;
		/// ResetProperties requires the same count, five.
		/// </summary>
		public static readonly int ProductDataCount = 5;
		public static readonly int SerialNoSize = 9;
		public static readonly int LotNoSize = 9;

		public const int IdSize = 6;
		public const int TypeSize = 6;
		public const int BestUsedByDateSize = 16;

		public static readonly IPropertyConverter IdConverter = new PaddedFirmwareStringPropertyConverter(IdSize, Padding.Front, '0');
		public static readonly IPropertyConverter RenameIdConverter = new RenameFirmwareStringPropertyConverter(IdSize, Padding.Front, '0', FwFakeIdPrefix, RealIdPrefix, 0);
		public static readonly IPropertyConverter SerialNoConverter = new FirmwareStringPropertyConverter(SerialNoSize);
		public static readonly IPropertyConverter TypeConverter = new FirmwareStringPropertyConverter(TypeSize);
		public static readonly IPropertyConverter BestUsedByDateConverter = new ManufacturingDatePropertyConverter(ManufacturingDateFormat.YYMMDD);
		public static readonly IPropertyConverter LotNoConverter = new LotNoPropertyConverter(LotNoSize, Padding.Front, '0', LotNoPropertyConverter.DefaultConversionTable);

		public static readonly string ProductId = "ProductId";
		public static readonly string SerialNo = "SerialNo";
		public static readonly string LotNo = "LotNo";
		public static readonly string ProductType = "ProductType";
		public static readonly string BestUsedByDate = "BestUsedByDate";

		/// <summary>
		/// Returns an array with slot 0 for the id, 1 for the type, 2 for the best-used-by date, 3
		/// for the serial number and 4 for the lot number. A slot stays null when its command id is
		/// not in commandDictionary. The emulators list is indexed by ProductDataInfo value, not by
		/// slot.
		/// </summary>
		public static IProperty[] CreateProductDataProperties(IDDK ddk, IDevice device, IDictionary<int, CommandData> commandDictionary, int startCommandId, string prefix, string suffix, EmulatorHelper emulatorHelper, AuditLevel level, IList<System.Func<byte[], byte[]>> emulators)
		{
			if (emulators.Count < ProductDataCount)
			{
				throw new System.ArgumentOutOfRangeException("emulators");
			}

			var productData = new IProperty[ProductDataCount];

			int productDataIndex = 0;
			productData[productDataIndex] = CreateProperty(ddk, device, commandDictionary, startCommandId, prefix, suffix, emulatorHelper,
			                                               level, emulators, ProductDataInfo.Id, ProductId, HelpId.ProductDataProductId, IdSize);

			productDataIndex = 1;
			productData[productDataIndex] = CreateProperty(ddk, device, commandDictionary, startCommandId, prefix, suffix, emulatorHelper,
			                                               level, emulators, ProductDataInfo.Type, ProductType, HelpId.ProductDataType, TypeSize);

			productDataIndex = 2;
			productData[productDataIndex] = CreateProperty(ddk, device, commandDictionary, startCommandId, prefix, suffix, emulatorHelper,
			                                               level, emulators, ProductDataInfo.BestUsedByDate, BestUsedByDate, HelpId.ProductDataBestUsedByDate, BestUsedByDateSize);
			productDataIndex = 3;
			// Without a prefix, the serial number becomes the device's standard serial-number
			// property rather than a named one. With a prefix, it is a prefix + "SerialNo" +
			// suffix property like the others; for example, prefix "Left" and an empty suffix give
			// "LeftSerialNo".
			if (string.IsNullOrEmpty(prefix))
			{
				var id = startCommandId + (int)ProductDataInfo.SerialNumber;
				if (commandDictionary.ContainsKey(id))
				{
					productData[productDataIndex] = device.CreateStandardProperty(StandardPropertyID.StandardSerialNumberPropertyID, ddk.CreateString(SerialNoSize));
					productData[productDataIndex].AuditLevel = level;
					(productData[productDataIndex] as IStringProperty).Update(string.Empty);
					emulatorHelper.Add(commandDictionary[id].Getter(), emulators[(int)ProductDataInfo.SerialNumber]);
				}
			}
			else
			{
				productData[productDataIndex] = CreateProperty(ddk, device, commandDictionary, startCommandId, prefix, suffix, emulatorHelper,
				                                               level, emulators, ProductDataInfo.SerialNumber, SerialNo, HelpId.ProductDataSerialNo, SerialNoSize);
			}

			productDataIndex = 4;
			productData[productDataIndex] = CreateProperty(ddk, device, commandDictionary, startCommandId, prefix, suffix, emulatorHelper,
			                                               level, emulators, ProductDataInfo.LotNumber, LotNo, HelpId.ProductDataLotNo, LotNoSize);

			return productData;
		}

		private static IProperty CreateProperty(IDDK ddk, IDevice device, IDictionary<int, CommandData> commandDictionary, int startCommandId, string prefix, string suffix, EmulatorHelper emulatorHelper,
		                                        AuditLevel level, IList<System.Func<System.Byte[], System.Byte[]>> emulators, ProductDataInfo dataInfo, string name, string helpMessage, int size)
		{
			// The result stays null when the command is absent, which is how a missing command
			// leaves its slot in the returned array empty.
			var result = null as IStringProperty;

			var id = startCommandId + (int)dataInfo;
			if (commandDictionary.ContainsKey(id))
			{
				// The property is created with a string type of the given size, starts as an empty
				// string, and takes the caller's audit level before its getter is linked to the
				// emulator.
				result = device.CreateProperty(prefix + name + suffix, helpMessage, ddk.CreateString(size)) as IStringProperty;
				result.AuditLevel = level;
				result.Update(string.Empty);
				emulatorHelper.Add(commandDictionary[id].Getter(), emulators[(int)dataInfo]);
			}

			return result;
		}

		/// <summary>
		/// Clears all five product-data strings to empty, for example after a device is
		/// disconnected or replaced; any array whose length is not exactly five is rejected.
		/// </summary>
		public static void ResetProperties(IProperty[] properties)
		{
			if (properties.Length != 5)
			{
				throw new System.ArgumentOutOfRangeException("properties");
			}

			(properties[0] as IStringProperty).Update(string.Empty);
			(properties[1] as IStringProperty).Update(string.Empty);
			(properties[3] as IStringProperty).Update(string.Empty);
			(properties[2] as IStringProperty).Update(string.Empty);
			(properties[4] as IStringProperty).Update(string.Empty);
		}

		/// <summary>
		/// Creates an integer property whose range runs from 0 to int.MaxValue, carrying the given
		/// name, help text and audit level.
		/// </summary>
		public static IIntProperty CreateTotalInjectionsProperty(IDDK ddk, IDevice device, string name, string help, AuditLevel level)
		{
			var type = ddk.CreateInt(0, int.MaxValue);
			var result = device.CreateProperty(name, help, type);
			result.AuditLevel = level;
			return result;
		}

		/// <summary>
		/// Creates a double property whose range runs from 0 to the largest float value, using the
		/// given decimal precision and unit label.
		/// </summary>
		public static IDoubleProperty CreateMaxDataSeenProperty(IDDK ddk, IDevice device, string name, string help, string unit, AuditLevel level, int precision)
		{
			var type = ddk.CreateDouble(0, System.Single.MaxValue, precision);
			type.Unit = unit;
			var result = device.CreateProperty(name, help, type);
			result.AuditLevel = level;
			return result;
		}
	}
}
