/*
 * Turns ready-check outcomes into one validity flag plus the list of items. For SDK results, items
 * at Critical or CriticalAck level make the result invalid. For server items, Error or ErrorAck
 * does, and each server item is wrapped as an SDK item. Join merges two results.
 */
using System.Collections.Generic;
using System.Linq;
using Mivotor.Torrerix.Instruments.Server;
using Mivotor.Torrerix.Instruments.Server.Interfaces;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;
using Brimerel.Chromeleon.Sii.Interfaces;

namespace Brimerel.Chromeleon.Sii.Implementation
{
	class SiiValidationResult : ISiiValidationResult
	{
		#region Properties

		public IEnumerable<IReadyCheckResultItem> Items { get; internal set; }

		public bool IsValid { get; internal set; }

		#endregion

		#region Constructor

		/// <summary>
		/// A default result is invalid and has no items; Join starts from one and then overwrites
		/// both values.
		/// </summary>
		internal SiiValidationResult()
		{
			Items = new List<IReadyCheckResultItem>();
			IsValid = false;
		}

		/// <summary>
		/// A null input leaves the result valid.
		/// </summary>
		internal SiiValidationResult(IReadyCheckResults checkResults)
		{
			IsValid = true;
			if (checkResults != null)
			{
				Items = checkResults.Items;
				if (checkResults.Items.Any(item => item.Level == AuditLevel.Critical || item.Level == AuditLevel.CriticalAck))
				{
					IsValid = false;
				}
			}
		}

		internal SiiValidationResult(IEnumerable<ReadyCheckResultItem> checkResults)
		{
			IsValid = true;
			var items = new List<IReadyCheckResultItem>();
			if (checkResults != null)
			{
				foreach (var item in checkResults)
				{
					if (item.Level == Mivotor.Torrerix.Common.Symbols.Interfaces.AuditLevel.Error ||
					    item.Level == Mivotor.Torrerix.Common.Symbols.Interfaces.AuditLevel.ErrorAck)
					{
						IsValid = false;
					}
					items.Add(new Brimerel.Chromeleon.Sdk.Instruments.ReadyCheckResultItem(item));
				}
			}
			Items = items;
		}

		#endregion


		/// <summary>
		/// The joined result is valid only if both inputs are, and it lists the items of first
		/// before those of second. The instance it is called on is not used.
		/// </summary>
		internal SiiValidationResult Join(SiiValidationResult first, SiiValidationResult second)
		{
			var rv = new SiiValidationResult();
			rv.IsValid = first.IsValid && second.IsValid;

			var items = new List<IReadyCheckResultItem>(first.Items);
			items.AddRange(second.Items);
			rv.Items = items;
			
            return rv;
		}


	}

}
