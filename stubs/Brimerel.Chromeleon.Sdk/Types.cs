// Stand-in for the SDK's units, unit converter, logon and raw data point.
using System;
using System.Collections.Generic;
using System.Security;
using Brimerel.Chromeleon.Sdk.Interfaces.RawData;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    /// <summary>A unit; one instance per unit, so units compare by reference.</summary>
    public sealed class Unit
    {
        public static readonly Unit NONE = new Unit(string.Empty, string.Empty, 1);

        internal Unit(string symbol, string dimension, double factor)
        {
            Symbol = symbol;
            Dimension = dimension;
            Factor = factor;
        }

        public string Symbol { get; private set; }

        /// <summary>Units of one dimension convert into each other by their factors.</summary>
        internal string Dimension { get; private set; }

        internal double Factor { get; private set; }

        public override string ToString()
        {
            return Symbol;
        }
    }
}

namespace Brimerel.Chromeleon.Sdk.Types
{
    using Brimerel.Chromeleon.Sdk.Interfaces.Types;

    public class TypeFactory : ITypeFactory
    {
    }

    /// <summary>Volume (nl, µl, ml, l) and time (s, min, h) units.</summary>
    public class UnitConverter : IUnitConverter
    {
        private static readonly Dictionary<string, Unit> s_Units = new Dictionary<string, Unit>(StringComparer.OrdinalIgnoreCase);

        static UnitConverter()
        {
            Add(new Unit("nl", "volume", 1e-9));
            Add(new Unit("µl", "volume", 1e-6), "ul");
            Add(new Unit("ml", "volume", 1e-3));
            Add(new Unit("l", "volume", 1));
            Add(new Unit("s", "time", 1.0 / 60));
            Add(new Unit("min", "time", 1));
            Add(new Unit("h", "time", 60));
        }

        private static void Add(Unit unit, params string[] aliases)
        {
            s_Units[unit.Symbol] = unit;
            foreach (var alias in aliases)
            {
                s_Units[alias] = unit;
            }
        }

        public Unit GetUnit(string symbol)
        {
            Unit unit;
            return !string.IsNullOrEmpty(symbol) && s_Units.TryGetValue(symbol, out unit) ? unit : Unit.NONE;
        }

        public bool TryConvert(Unit from, Unit to, double value, out double result)
        {
            result = value;
            if (from == to)
            {
                return true;
            }

            if (from == null || to == null || from == Unit.NONE || to == Unit.NONE || from.Dimension != to.Dimension)
            {
                return false;
            }

            result = value * from.Factor / to.Factor;
            return true;
        }
    }
}

namespace Brimerel.Chromeleon.Sdk.UserManagement
{
    /// <summary>Stand-in logon: any user name is accepted; the password is not checked.</summary>
    public class Logon : ILogon
    {
        void ILogon.Logon(string userName, SecureString password)
        {
            UserName = userName;
            IsLoggedOn = true;
        }

        public void Logoff()
        {
            UserName = null;
            IsLoggedOn = false;
        }

        public bool IsLoggedOn { get; private set; }

        public string UserName { get; private set; }
    }
}

namespace Brimerel.Chromeleon.Sdk.RawData
{
    public class DataPoint : IDataPoint
    {
        public DataPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }
}
