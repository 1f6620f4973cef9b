/*
 * Declares the enums and classes that the PalPlus machine web service contract exchanges, each in
 * one shared XML namespace so that WCF's XmlSerializer writes and matches their elements there.
 * None of these types has members. On the wire, each class is an element with no content. Each
 * enum holds only its underlying int value, which is zero by default and has no named member.
 */
namespace Telbezo.Palplus.PalPlusApi.PalPlusWebservice {
    using System.Xml.Serialization;

    // The data types of PalPlusMachineWebserviceSoap, in the service's XML namespace as the XmlSerializer
    // format needs them. The contract reads no member of them; the enums are used as plain values.

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public enum AccessLevels {
    }

    /// <summary>
    /// XmlType sets only the namespace here. Without a TypeName, the XML type name is the C# name,
    /// so renaming ParameterFragment also renames its type on the wire.
    /// </summary>
    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public enum ParameterFragment {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public enum RobotAxis {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public enum RobotPart {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public enum RobotResources {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public enum StackDrawerMagnetPlateLocation {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public enum SystemMessageSeverity {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public enum TeachingMode {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class ActivityEventDataType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class ActivityType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class CapabilityDescriptionType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class DataVersionType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class MachineObjectDescriptionType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class MachineObjectType {
    }

    /// <summary>
    /// Notification keeps its bare name in XML as well, because the XML type name follows the class
    /// name.
    /// </summary>
    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class Notification {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class ParameterDescriptionType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class ParameterType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class ReferenceType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class StateDescriptionType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class StatusMessageType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class StatusSubscriptionType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class StatusType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class SystemInformationType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class SystemSettingsType {
    }

    /// <summary>
    /// The classes rely on the implicit public parameterless constructor, which XmlSerializer needs
    /// in order to create them when it reads a message.
    /// </summary>
    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class Vector {
    }
}
