/*
 * Converts a list of firmware error records to and from a flat byte array: a two-byte count
 * followed by four bytes per error (code, then severity, two bytes each) in BitConverter's machine
 * byte order. FromBytes and ToBytes use the same offsets, and Size gives the exact length ToBytes
 * allocates.
 */
using System;
using System.Collections.Generic;
namespace Mivotor.Torrerix.DDK.IC.Common
{
	public class FirmwareErrorResponse : ITransmittable
	{
		private static readonly int m_CountSize = 2;
		private static readonly int m_ErrorSize = 4;
		/// <summary>
		/// Created on first read of Errors, so reading through that property never yields null.
		/// </summary>
		private List<FirmwareError> m_Errors;
		public IList<FirmwareError> Errors
		{
			get
			{
				if (m_Errors == null)
				{
					m_Errors = new List<FirmwareError>();
				}
				return m_Errors;
			}
		}
		public static FirmwareErrorResponse FromBytes(byte[] data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			FirmwareErrorResponse firmwareErrorResponse = new FirmwareErrorResponse();
			// This count drives the loop, so data shorter than 2 + 4 × count makes BitConverter
			// throw.
			ushort num = BitConverter.ToUInt16(data, 0);
			for (int i = 0; i < (int)num; i++)
			{
				// For i = 1, the code is read at offset 6 and the severity at offset 8.
				firmwareErrorResponse.Errors.Add(new FirmwareError(BitConverter.ToUInt16(data, FirmwareErrorResponse.m_CountSize + FirmwareErrorResponse.m_ErrorSize * i), BitConverter.ToUInt16(data, FirmwareErrorResponse.m_CountSize + 2 + FirmwareErrorResponse.m_ErrorSize * i)));
			}
			return firmwareErrorResponse;
		}
		public byte[] ToBytes()
		{
			ushort num = (ushort)this.Errors.Count;
			byte[] array = new byte[this.Size];
			Array.Copy(BitConverter.GetBytes(num), array, FirmwareErrorResponse.m_CountSize);
			for (int i = 0; i < (int)num; i++)
			{
				Array.Copy(BitConverter.GetBytes(this.Errors[i].Code), 0, array, FirmwareErrorResponse.m_CountSize + FirmwareErrorResponse.m_ErrorSize * i, 2);
				Array.Copy(BitConverter.GetBytes(this.Errors[i].Severity), 0, array, FirmwareErrorResponse.m_CountSize + 2 + FirmwareErrorResponse.m_ErrorSize * i, 2);
			}
			return array;
		}
		public int Size
		{
			get
			{
				// For example, three errors give 2 + 4 × 3 = 14 bytes.
				return FirmwareErrorResponse.m_CountSize + FirmwareErrorResponse.m_ErrorSize * this.Errors.Count;
			}
		}
	}
}
