/*
 * Immutable pair of a number and its unit, printed as the value, a space, then the unit's own
 * text.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.Sii.Interfaces
{
	public class ValueUnitPair
	{
		public double Value { get; private set; }

		public Unit Unit { get; private set; }

        public ValueUnitPair(double value, Unit unit)
        {
			Value = value;
            Unit = unit;
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", Value, Unit);
        }
	}
}
