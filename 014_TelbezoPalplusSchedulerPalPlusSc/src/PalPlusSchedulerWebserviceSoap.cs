#pragma warning disable 1591

namespace Telbezo.Palplus.Scheduler.PalPlusSchedulerWebservice {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.5485")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://telbezo.ch/pal3/api/v1/")]
    public enum SchedulerAccessMode {
        
        /// <remarks/>
        Shared,
        
        /// <remarks/>
        Exclusive,
    }
    
    /// <remarks/>
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://telbezo.ch/pal3/api/v1/", ConfigurationName="PalPlusSchedulerWebservice.PalPlusSchedulerWebserviceSoap")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public interface PalPlusSchedulerWebserviceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/GetConnectedCds", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        string[] GetConnectedCds();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/ReadSchedulerSettings", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        SchedulerSettingsType ReadSchedulerSettings();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/WriteSchedulerSettings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        SchedulerSettingsType WriteSchedulerSettings(string clientId, SchedulerSettingsType newSettings);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/Lock", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        bool Lock(string clientId, string cdsDescription);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/Unlock", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void Unlock(string clientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/CanLock", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        bool CanLock(string clientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/GetSystemConfigurationInformation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        string GetSystemConfigurationInformation();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/SetAccessMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void SetAccessMode(string clientId, SchedulerAccessMode newMode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/GetAccessMode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        SchedulerAccessMode GetAccessMode();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/ReadTimingInformationData", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        MethodTimingInformationDataType ReadTimingInformationData(string methodName, string methodHash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/WriteTimingInformationData", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void WriteTimingInformationData(string methodName, string methodHash, MethodTimingInformationDataType sampleTimingInformationData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/DeleteTimingInformationData", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void DeleteTimingInformationData(string methodName, string methodHash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/DeleteAllTimingInformationData", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void DeleteAllTimingInformationData();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/GetNumberOfStoredTimingInfos", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        int GetNumberOfStoredTimingInfos();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/DeleteSchedule", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void DeleteSchedule();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/CalculateSchedule", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void CalculateSchedule(string clientId, ScriptType[] samplesToCalculate);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/ReadSchedule", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        TimingInformationDataType ReadSchedule(string[] sampleIds, bool includeResources);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/ReadEntireSchedule", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        TimingInformationDataType ReadEntireSchedule();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/GetSampleExecutionStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        SampleExecutionStatusDataType GetSampleExecutionStatus(string clientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/GetSequenceStatus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        SequenceStatusDataType GetSequenceStatus(string clientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/CanExecuteSample", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        bool CanExecuteSample(string clientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/ExecuteSamples", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void ExecuteSamples(string clientId, ScriptType[] samplesToExecute, bool useOverlappingScheduler);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/ExecuteSamplesStepwise", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        ExecuteSamplesStepwise1 ExecuteSamplesForTesting(ExecuteSamplesStepwise request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/GetExecutionLog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        GetExecutionLogResponse GetExecutionLog(GetExecutionLogRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/StopMySamples", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void StopMySamples(string clientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/AbortMySamples", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void AbortMySamples(string clientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/AbortTheirSamples", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void AbortTheirSamples(string roleName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/AbortAllSamples", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void AbortAllSamples();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/IsCdsReady", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        bool IsCdsReady(string clientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/SetCdsReady", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void SetCdsReady(string clientId, bool state);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/DisableStepwiseExecution", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void DisableStepwiseExecution();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/StepToNextActivity", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void StepToNextActivity();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/DisableExecutor", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void DisableExecutor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/EnableExecutor", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        void EnableExecutor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/GetTotalNumberOfQueuedSamples", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        int GetTotalNumberOfQueuedSamples();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/GetNumberOfQueuedSamples", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        int GetNumberOfQueuedSamples(string clientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/GetTotalNumberOfRunningSamples", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        int GetTotalNumberOfRunningSamples();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/CurrentlyRunningSample", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        SampleExecutionInformationType CurrentlyRunningSample(string clientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telbezo.ch/pal3/api/v1/GetMaximumScriptSize", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ParameterType))]
        long GetMaximumScriptSize();
    }
}
#pragma warning restore 1591
