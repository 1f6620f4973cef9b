/*
 * Pairs each operation of the PalPlus machine web service contract with a request class and a
 * response class. WCF turns the request into the SOAP body on send and builds the response object
 * from the reply body on receive. No class declares a header or a body member, so each body is a
 * single empty wrapper element. Class names never reach the wire, only the attribute values do.
 * Renaming a class leaves the message unchanged, but editing a WrapperName or WrapperNamespace
 * changes it.
 */
namespace Telbezo.Palplus.PalPlusApi.PalPlusWebservice {
    using System.ServiceModel;

    // The message contracts of PalPlusMachineWebserviceSoap. The contract reads no member of them, so they
    // carry only the wrapper elements WCF's XmlSerializer format needs: the request is wrapped in the
    // operation's wire name, the response in <wire name>Response, both in the service's XML namespace.
    // For the five operations whose method name differs from the Action, the request class carries the
    // wire name and the response class the generator's suffix 1.

    [MessageContract(WrapperName="GetIncompleteComposites", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetIncompleteCompositesRequest {
    }

    /// <summary>
    /// The response wrapper is the request's wire name, GetIncompleteComposites, with Response
    /// appended. Every pair below follows this pattern.
    /// </summary>
    [MessageContract(WrapperName="GetIncompleteCompositesResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetIncompleteCompositesResponse {
    }

    /// <summary>
    /// Here the class name and the wire name differ by the Request suffix. This class sends a body
    /// element named GetPalBusDevices, not GetPalBusDevicesRequest, because WrapperName alone sets
    /// the element name.
    /// </summary>
    [MessageContract(WrapperName="GetPalBusDevices", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetPalBusDevicesRequest {
    }

    [MessageContract(WrapperName="GetPalBusDevicesResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetPalBusDevicesResponse {
    }

    /// <summary>
    /// IsWrapped=true makes WCF write the WrapperName element around the body parts. With no parts
    /// declared, the element is written empty, for example an empty GetCandidatesForDeviceFunction
    /// element in the service namespace.
    /// </summary>
    [MessageContract(WrapperName="GetCandidatesForDeviceFunction", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetCandidatesForDeviceFunctionRequest {
    }

    [MessageContract(WrapperName="GetCandidatesForDeviceFunctionResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetCandidatesForDeviceFunctionResponse {
    }

    /// <summary>
    /// None of these classes needs an explicit constructor. WCF creates a message contract through
    /// its public parameterless constructor, and C# supplies one implicitly as long as no other
    /// constructor is declared.
    /// </summary>
    [MessageContract(WrapperName="GetMissingDevices", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMissingDevicesRequest {
    }

    [MessageContract(WrapperName="GetMissingDevicesResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMissingDevicesResponse {
    }

    [MessageContract(WrapperName="GetCandidatesForMissingDevice", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetCandidatesForMissingDeviceRequest {
    }

    [MessageContract(WrapperName="GetCandidatesForMissingDeviceResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetCandidatesForMissingDeviceResponse {
    }

    /// <summary>
    /// Each wire name appears in exactly two attributes: its request and its Response. Editing one
    /// without the other breaks the pattern that every pair shares.
    /// </summary>
    [MessageContract(WrapperName="GetBackup", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetBackupRequest {
    }

    [MessageContract(WrapperName="GetBackupResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetBackupResponse {
    }

    [MessageContract(WrapperName="GetBackupArchives", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetBackupArchivesRequest {
    }

    [MessageContract(WrapperName="GetBackupArchivesResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetBackupArchivesResponse {
    }

    [MessageContract(WrapperName="ImportTemplates", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class ImportTemplatesRequest {
    }

    [MessageContract(WrapperName="ImportTemplatesResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class ImportTemplatesResponse {
    }

    /// <summary>
    /// In the Request/Response pairs, the response class name equals its wrapper name, as
    /// TeachResponse does here. Only the request class carries a suffix that the wire never sees.
    /// </summary>
    [MessageContract(WrapperName="Teach", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class TeachRequest {
    }

    [MessageContract(WrapperName="TeachResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class TeachResponse {
    }

    [MessageContract(WrapperName="GetEventMessages", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetEventMessagesRequest {
    }

    [MessageContract(WrapperName="GetEventMessagesResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetEventMessagesResponse {
    }

    [MessageContract(WrapperName="GetMachineObjectByName", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectByNameRequest {
    }

    [MessageContract(WrapperName="GetMachineObjectByNameResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectByNameResponse {
    }

    /// <summary>
    /// GetMachineObjectByNamePath is an operation of its own, distinct from GetMachineObjectByName
    /// above. Its body is an empty GetMachineObjectByNamePath element, and its reply is read from
    /// GetMachineObjectByNamePathResponse.
    /// </summary>
    [MessageContract(WrapperName="GetMachineObjectByNamePath", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectByNamePathRequest {
    }

    [MessageContract(WrapperName="GetMachineObjectByNamePathResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectByNamePathResponse {
    }

    [MessageContract(WrapperName="GetObstacles", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetObstaclesRequest {
    }

    [MessageContract(WrapperName="GetObstaclesResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetObstaclesResponse {
    }

    /// <summary>
    /// The plural Objects sits inside this wire name, before References. The wrapper is matched by
    /// its exact spelling, so it cannot be normalised to the singular used elsewhere.
    /// </summary>
    [MessageContract(WrapperName="GetMachineObjectsReferences", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectsReferencesRequest {
    }

    [MessageContract(WrapperName="GetMachineObjectsReferencesResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectsReferencesResponse {
    }

    [MessageContract(WrapperName="GetMatchingMachineObjects", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMatchingMachineObjectsRequest {
    }

    [MessageContract(WrapperName="GetMatchingMachineObjectsResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMatchingMachineObjectsResponse {
    }

    [MessageContract(WrapperName="GetMachineObjects", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectsRequest {
    }

    [MessageContract(WrapperName="GetMachineObjectsResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectsResponse {
    }

    /// <summary>
    /// GetMachineObjectsRecursive has its own wrappers, separate from GetMachineObjects above, even
    /// though one name starts with the other.
    /// </summary>
    [MessageContract(WrapperName="GetMachineObjectsRecursive", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectsRecursiveRequest {
    }

    [MessageContract(WrapperName="GetMachineObjectsRecursiveResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectsRecursiveResponse {
    }

    [MessageContract(WrapperName="GetMachineObjectsOfType", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectsOfTypeRequest {
    }

    [MessageContract(WrapperName="GetMachineObjectsOfTypeResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectsOfTypeResponse {
    }

    [MessageContract(WrapperName="GetMachineObjectTree", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectTreeRequest {
    }

    [MessageContract(WrapperName="GetMachineObjectTreeResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectTreeResponse {
    }

    [MessageContract(WrapperName="GetMachineObjectDescriptions", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectDescriptionsRequest {
    }

    [MessageContract(WrapperName="GetMachineObjectDescriptionsResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetMachineObjectDescriptionsResponse {
    }

    [MessageContract(WrapperName="GetSupportedMachineObjectChildren", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetSupportedMachineObjectChildrenRequest {
    }

    [MessageContract(WrapperName="GetSupportedMachineObjectChildrenResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetSupportedMachineObjectChildrenResponse {
    }

    [MessageContract(WrapperName="GetCapabilityDescriptions", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetCapabilityDescriptionsRequest {
    }

    /// <summary>
    /// WrapperNamespace is set on every attribute separately, and nothing ties a response to its
    /// request's namespace. Both strings of a pair therefore have to stay identical to the
    /// namespace the service uses.
    /// </summary>
    [MessageContract(WrapperName="GetCapabilityDescriptionsResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetCapabilityDescriptionsResponse {
    }

    [MessageContract(WrapperName="GetActivityDescriptions", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetActivityDescriptionsRequest {
    }

    [MessageContract(WrapperName="GetActivityDescriptionsResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetActivityDescriptionsResponse {
    }

    [MessageContract(WrapperName="GetUtilityActivities", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetUtilityActivitiesRequest {
    }

    [MessageContract(WrapperName="GetUtilityActivitiesResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetUtilityActivitiesResponse {
    }

    [MessageContract(WrapperName="GetRunningActivities", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetRunningActivitiesRequest {
    }

    [MessageContract(WrapperName="GetRunningActivitiesResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetRunningActivitiesResponse {
    }

    [MessageContract(WrapperName="GetSystemMessages", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetSystemMessagesRequest {
    }

    [MessageContract(WrapperName="GetSystemMessagesResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetSystemMessagesResponse {
    }

    /// <summary>
    /// Async is part of the wire name itself. The request element is ExecuteActivityAsync, and the
    /// reply element is ExecuteActivityAsyncResponse.
    /// </summary>
    [MessageContract(WrapperName="ExecuteActivityAsync", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class ExecuteActivityAsyncRequest {
    }

    [MessageContract(WrapperName="ExecuteActivityAsyncResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class ExecuteActivityAsyncResponse {
    }

    /// <summary>
    /// From here on, the pairs use the other naming. The request class is named exactly like its
    /// wrapper, TestRoundtrip, and the response class adds 1, so TestRoundtrip1 maps to
    /// TestRoundtripResponse.
    /// </summary>
    [MessageContract(WrapperName="TestRoundtrip", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class TestRoundtrip {
    }

    [MessageContract(WrapperName="TestRoundtripResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class TestRoundtrip1 {
    }

    [MessageContract(WrapperName="RegisterVolatileObject", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class RegisterVolatileObject {
    }

    /// <summary>
    /// RegisterVolatileObject1 follows the same rule. The digit exists only in C#, and the element
    /// on the wire is RegisterVolatileObjectResponse.
    /// </summary>
    [MessageContract(WrapperName="RegisterVolatileObjectResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class RegisterVolatileObject1 {
    }

    [MessageContract(WrapperName="GetActivityDescription", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetActivityDescription {
    }

    /// <summary>
    /// GetActivityDescription is a different operation from GetActivityDescriptions above. The two
    /// wrappers differ only by the trailing s, so copying between them takes care.
    /// </summary>
    [MessageContract(WrapperName="GetActivityDescriptionResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class GetActivityDescription1 {
    }

    [MessageContract(WrapperName="SetActivityExecutionMode", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class SetActivityExecutionMode {
    }

    [MessageContract(WrapperName="SetActivityExecutionModeResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class SetActivityExecutionMode1 {
    }

    [MessageContract(WrapperName="SetOperationSetupMode", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class SetOperationSetupMode {
    }

    /// <summary>
    /// This is the last of the five suffix-1 pairs. SetOperationSetupMode1 is read from a
    /// SetOperationSetupModeResponse element in the service namespace.
    /// </summary>
    [MessageContract(WrapperName="SetOperationSetupModeResponse", WrapperNamespace="http://telbezo.ch/pal3/api/v1/", IsWrapped=true)]
    public class SetOperationSetupMode1 {
    }
}
