// Stand-in for the platform's data vault unavailability schedule: the times a data vault is not
// available, serialized as CmData; the time zone is written only under the SerializeTimeZoneInfo define.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Common.Serialization;

namespace Mivotor.Torrerix.Common.DataVaultUnavailability
{
    [CmDataContract]
    public class UnavailabilityPeriod
    {
        [CmDataMember]
        public DateTimeOffset Start { get; set; }

        [CmDataMember]
        public TimeSpan Duration { get; set; }
    }

    [CmDataContract]
    public class UnavailabilitySchedule : ICmSerializable
    {
        public const string TimeZoneDefine = "SerializeTimeZoneInfo";

        public List<UnavailabilityPeriod> Periods { get; } = new List<UnavailabilityPeriod>();

        public TimeZoneInfo TimeZone { get; set; } = TimeZoneInfo.Utc;

        public static UnavailabilitySchedule CreateEmptySchedule()
        {
            return new UnavailabilitySchedule();
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            source.RegisterKnownObject(typeof(UnavailabilityPeriod));
            var periods = source.ReadObject("Periods", new List<UnavailabilityPeriod>());
            Periods.Clear();
            Periods.AddRange(periods);
            string timeZone;
            if (source.Conditions.IsDefined(TimeZoneDefine) && source.ReadString("TimeZone", out timeZone, false))
                TimeZone = TimeZoneInfo.FromSerializedString(timeZone);
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject("Periods", Periods);
            if (target.Conditions.IsDefined(TimeZoneDefine))
                target.WriteString("TimeZone", TimeZone.ToSerializedString());
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "[timezone={0}; {1}]", TimeZone.Id,
                Periods.Count == 0 ? "always available" :
                String.Join("; ", Periods.Select(p => p.Start.ToString("o", CultureInfo.InvariantCulture) + " for " + p.Duration)));
        }
    }
}
