namespace Telbezo.Palplus.Scheduler.PalPlusSchedulerWebservice {
    using System.ServiceModel;
    using System.Xml.Serialization;

    // The data types and message contracts of PalPlusSchedulerWebserviceSoap, in the service's XML
    // namespace as the XmlSerializer format needs them (like SchedulerAccessMode). The contract reads no
    // member of them.

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class ParameterType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class ScriptType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class SchedulerSettingsType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class MethodTimingInformationDataType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class TimingInformationDataType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class SampleExecutionStatusDataType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class SequenceStatusDataType {
    }

    [XmlType(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public class SampleExecutionInformationType {
    }

    // ExecuteSamplesForTesting goes on the wire as ExecuteSamplesStepwise; the response takes the
    // generator's suffix 1.
    [MessageContract(WrapperName="ExecuteSamplesStepwise", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class ExecuteSamplesStepwise {
    }

    [MessageContract(WrapperName="ExecuteSamplesStepwiseResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class ExecuteSamplesStepwise1 {
    }

    [MessageContract(WrapperName="GetExecutionLog", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetExecutionLogRequest {
    }

    [MessageContract(WrapperName="GetExecutionLogResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetExecutionLogResponse {
    }
}
