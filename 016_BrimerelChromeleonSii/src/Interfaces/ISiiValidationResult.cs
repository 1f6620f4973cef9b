/*
 * Outcome of a readiness check: the individual ready-check items and an overall validity flag.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;

    public interface ISiiValidationResult
    {
        IEnumerable<IReadyCheckResultItem> Items { get; }

        bool IsValid { get; }
    }
}
