// Stand-in for the SDK's interfaces, written from what Brimerel.Chromeleon.Sii calls.
using System;
using System.Collections.Generic;
using System.Security;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    public interface ITypeFactory
    {
    }

    public interface IUnitConverter
    {
        Unit GetUnit(string symbol);
        bool TryConvert(Unit from, Unit to, double value, out double result);
    }

    public interface IValueRange
    {
        double Minimum { get; }
        double Maximum { get; }
    }

    public interface INumericType
    {
        string Unit { get; }
        int Digits { get; }
        IValueRange Range { get; }
    }
}

namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
    public interface ILogon
    {
        void Logon(string userName, SecureString password);
        void Logoff();
        bool IsLoggedOn { get; }
        string UserName { get; }
    }
}

namespace Brimerel.Chromeleon.Sdk.Interfaces.RawData
{
    public interface IDataPoint
    {
        double X { get; }
        double Y { get; }
    }
}

namespace Brimerel.Chromeleon.Sdk.AccessLayer
{
    public enum InjectionType { SampleRun, Blank }
}

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    using Brimerel.Chromeleon.Sdk.Interfaces.Types;

    public interface ISymbol
    {
        string Name { get; }
        IEnumerable<ISymbol> Children { get; }
    }

    public enum ChannelEvaluationType { Evaluation, Diagnostic }

    public interface IChannel : ISymbol
    {
        bool Is3DChannel { get; }
        ChannelEvaluationType EvaluationType { get; }
        ISymbol SignalProperty { get; }
    }

    public interface INumericProperty : ISymbol
    {
        INumericType CmType { get; }
    }
}

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common
{
    public enum AuditLevel { Normal, Warning, Critical, CriticalAck }

    public interface IReadyCheckResultItem
    {
        AuditLevel Level { get; }
        string DeviceName { get; }
        string Message { get; }
    }

    public interface IReadyCheckResults
    {
        IEnumerable<IReadyCheckResultItem> Items { get; }
    }
}

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments
{
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
    using Brimerel.Chromeleon.Sdk.Interfaces.Types;

    public enum Progress { NotStarted, Running, Completed, Failed }

    public enum PropertyValueFormatOption { Converted, Unconverted }

    public interface IAuditTrailMessage
    {
        string Id { get; }
        DateTime Time { get; }
        string Level { get; }
        string Text { get; }
    }

    public delegate void AuditTrailMessagesReceivedHandler(IEnumerable<IAuditTrailMessage> messages);

    public interface ISamplerPositions
    {
        IEnumerable<string> Positions { get; }
    }

    public interface IInstrument
    {
        string Name { get; }
        string ServerName { get; }
        Uri ApplicationUri { get; }
        Progress Connection { get; }
        string Error { get; }
        ISymbol RootSymbol { get; }
        IAsyncResult BeginConnect(AsyncCallback callback, object state);
        void Disconnect();
        IEnumerable<string> GetInjectDeviceNames();
        ISamplerPositions GetSamplerPositions();
        INumericType GetInjectVolumeType();
        bool TryGetPropertyValue(string name, PropertyValueFormatOption option, out string value);
    }

    public interface IInstrumentAccess
    {
        IEnumerable<IInstrument> Instruments { get; }
    }
}

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    public enum ScriptType { Standard, Immediate }

    /// <summary>The time of a time step: Initial, or minutes after the start.</summary>
    public sealed class MethodTime
    {
        public static readonly MethodTime Initial = new MethodTime(null);

        private MethodTime(double? minutes)
        {
            Minutes = minutes;
        }

        public double? Minutes { get; private set; }

        public static MethodTime FromMinutes(double minutes)
        {
            return new MethodTime(minutes);
        }

        public override string ToString()
        {
            return Minutes.HasValue ? Minutes.Value.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) : "Initial";
        }
    }

    public interface IStep
    {
        /// <summary>The symbol path, e.g. "UV_VIS_1.AcqOn" or "Pump.Flow".</summary>
        string Name { get; }
        /// <summary>The value assigned, or null for a command.</summary>
        string Value { get; }
    }

    public interface ITimeStep
    {
        MethodTime Time { get; }
        IList<IStep> Steps { get; }
    }

    public interface IStage
    {
        string Name { get; }
        IList<ITimeStep> TimeSteps { get; }
    }

    public interface IStageCollection : IEnumerable<IStage>
    {
        IStage GetOrInsertStage(string name);
    }

    public interface IElementFactory
    {
        IStep CreateStep(string name);
        ITimeStep CreateTimeStep(MethodTime time);
    }

    public interface IScript
    {
        IStageCollection Stages { get; }
        IElementFactory ElementFactory { get; }
    }
}

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using Brimerel.Chromeleon.Sdk.AccessLayer;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
    using Brimerel.Chromeleon.Sdk.Interfaces.Types;

    public interface IDataItem : IDisposable
    {
        string Name { get; set; }
        Uri Url { get; }
        void Delete();
    }

    public interface IDataField<T>
    {
        T Value { get; set; }
    }

    public interface IQuantityType
    {
        Unit Unit { get; }
    }

    public interface IQuantityField : IDataField<double>
    {
        IQuantityType CmType { get; }
    }

    public interface ISequence : IDataItem
    {
        Uri InstrumentUri { get; set; }
    }

    public interface IInstrumentMethod : IDataItem
    {
        IScript Script { get; }
    }

    public interface IInjection : IDataItem
    {
        IDataField<string> ReplicateId { get; }
        IDataField<string> InstrumentMethodName { get; }
        IQuantityField InjectionVolume { get; }
        IDataField<string> Position { get; }
        InjectionType InjectionType { get; set; }
    }

    public interface IFolder : IDataItem
    {
        void Reload();
        IEnumerable<IDataItem> Children { get; }
    }

    public interface IAuditTrailUpdate
    {
        DateTimeOffset StartTime { get; }
    }

    public interface IAuditTrail : IDataItem
    {
        IAuditTrailUpdate LastUpdate { get; }
    }

    public interface IItemFactory
    {
        ISequence CreateSequence(string name);
        IInjection CreateInjection(string name);
        IInstrumentMethod CreateInstrumentMethod(string name, IInstrument instrument, ScriptType scriptType);
        IInstrumentMethod ReadInstrumentMethodFrom(System.Xml.XmlReader reader);
        bool TryGetItem<T>(Uri url, out T item) where T : class, IDataItem;
        void Flush();
    }
}
