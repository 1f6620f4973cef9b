/*
 * Drives an instrument's injection sequence. The collection is initialized with an emergency
 * instrument method and finalized at the end; in between, injections are created, methods are
 * added or replaced in a cache, and the run is validated, started, continued or aborted. Smart
 * startup, standby and shutdown run through the same control. Events report changes in injection
 * status, the collection state, and incoming 2D and 3D signals.
 */
namespace Brimerel.Chromeleon.Sii.Interfaces
{
    using System.Xml;

    public interface ISiiInjectionControl
    {
        void InitializeInjectionCollection(XmlReader emergencyInstrumentMethodReader);
        void FinalizeInjectionCollection();
        
        ISiiInjectionCollection Injections { get; }
        InjectionCollectionState InjectionsState { get; }

        ISiiInjection CreateInjection(ValueUnitPair volume, string position, SiiInjectionType type, string methodName, object tag);

        string AddAndCacheMethod(XmlReader methodReader, string proposedMethodName);

        void ReplaceAndCacheMethod(XmlReader methodReader, string methodName);

        /// <summary>
        /// Validate, StartInjection and the three Smart calls each return an ISiiValidationResult,
        /// whose IsValid and Items give the outcome.
        /// </summary>
        ISiiValidationResult Validate();

        ISiiValidationResult StartInjection(bool holdInject);
        void ContinueWithInjectStage();

        void Abort();

        ISiiValidationResult ExecuteSmartStartup(string methodNamne);
        ISiiValidationResult ExecuteSmartStandby();
        ISiiValidationResult ExecuteSmartShutdown();
        
        event InjectionStatusChangedHandler InjectionStatusChanged;
        event Signal2DReceivedHandler Signal2DReceived;
        event Signal3DReceivedHandler Signal3DReceived;
        event InjectionCollectionStateHandler InjectionsStatusChanged;
    }
}
