// Stand-in for the DDK's driver API (Mivotor.Torrerix.DDK): what a driver implements and the
// IDDK it gets from the instrument controller. Only members the parts call; Host/ implements them.
using System;
using Mivotor.Torrerix.Symbols;

namespace Mivotor.Torrerix.DDK
{
    /// <summary>Names the driver (and its configuration plug-in) for the host.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DriverIDAttribute : Attribute
    {
        public DriverIDAttribute(string id)
        {
        }
    }

    public interface IDriver
    {
        void Init(IDDK ddk);
        void Connect();
        void Disconnect();
    }

    /// <summary>Answers requests of the driver's configuration plug-in.</summary>
    public interface IDriverSendReceive
    {
        void OnSendReceive(IDDK ddk, string input, out string output);
    }

    public interface IDDK
    {
        IDevice CreateDevice(string name, string helpText);
        /// <summary>A device with the host's fraction collection engine; its symbols are prefixed.</summary>
        IFractionCollection CreateFractionCollection(string name, string prefix, bool integratedEngine, int maximumNumberOfDetectionChannels);
        ITypeInt CreateInt(int minimum, int maximum);
        ITypeDouble CreateDouble(double minimum, double maximum, int digits);
        ITypeString CreateString(int length);
        /// <summary>The driver asks the host to take it offline.</summary>
        void Disconnect();
        IChannel CreateChannel(string name, string helpText, ITypeDouble signalType);
        IInputPort_Provider CreateInputPort(IPortProvidingDriver driver, string name);
        /// <summary>Connects the driver to a port another driver provides (by link name); null when there is none.</summary>
        IPort AllocatePort(IPortUsingDriver driver, PortTypes type, string link);
        string GetInstrumentName(InstrumentID instrument);
        /// <summary>Asks for a property of another device; the callback gets the value (or Found false).</summary>
        void RequestPropertyValue(string instrument, string symbol, string property, RequestPropertyValueCallback callback);
        void AuditMessage(AuditLevel level, string text);
        int? InstrumentMap { get; }
        ServerVersionInfo ServerVersion { get; }
    }

    public interface IFractionCollection : IDevice
    {
        event FractionCollectionEventHandler OnStartCollect;
        event FractionCollectionEventHandler OnSwitchTube;
        event FractionCollectionEventHandler OnEndCollect;
        IRackLayoutDescriptionBuilder CreateRackLayoutDescriptionBuilder();
        void WriteFractionTrayDescription(string description);
        void SetTotalNumberInstalled(int tubes);
    }

    public class FractionCollectionEventArgs : EventArgs
    {
        public FractionCollectionEventArgs(int tubeNumber)
        {
            TubeNumber = tubeNumber;
        }

        public int TubeNumber { get; }
    }

    public delegate void FractionCollectionEventHandler(FractionCollectionEventArgs args);

    public interface IRackLayoutDescriptionBuilder
    {
        void Reset();
        ITray AddTray(string name, double x, double y);
        string Description { get; }
    }

    public interface ITray
    {
        void SetRectangularForm(double width, double height);
        void Rotate(double angle, double x, double y);
        ITubesGroup AddTubesGroup();
    }

    public interface ITubesGroup
    {
        void SetEllipsoidForm(double width, double height);
        IRectangularTubeCollection AddRectangle(int columns, int rows, double x, double y, double distanceX, double distanceY);
    }

    public interface IRectangularTubeCollection
    {
        void SetDistortion(Distortion distortion);
        void AddEnumeration(EnumerationScheme scheme, int first, int firstNumber);
    }

    public enum Distortion
    {
        NotDistorted,
        DistortAlongDimension1,
        DistortAlongDimension2,
        DistortAlongDimension1ReverseOrder,
        DistortAlongDimension2ReverseOrder,
        DistortAlongDimension1Shifted,
        DistortAlongDimension2Shifted,
    }

    public enum EnumerationScheme
    {
        HorizontalSlaveleastSignificant,
        VerticalSlaveleastSignificant,
        HorizontalSlavemostSignificant,
        VerticalSlavemostSignificant,
    }
}
