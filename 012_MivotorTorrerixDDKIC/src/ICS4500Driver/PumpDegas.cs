/*
 * Creates a pump degas device under an owner device, with a writable Mode property and a read-only
 * Status property. Both are named-value int properties whose names come from the Mode and Status
 * enums. The SetStatus and GetStatus attributes tie each property to a firmware command carried as
 * a short. Writes to Mode go through OnSetProperty to the base class's attribute-driven handler. A
 * nested Emulator keeps the mode and status as shorts and answers those commands through the
 * handlers registered with EmulatorHelper.
 */
using Mivotor.Torrerix.DDK.IC.Common;
using Mivotor.Torrerix.DDK.IC.CommonV2;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver.Properties;
using Mivotor.Torrerix.Symbols;
using DriverHelper = Mivotor.Torrerix.DDK.IC.Common.DriverHelper;

namespace Mivotor.Torrerix.DDK.IC.ICS4500Driver
{
    internal class PumpDegas : ConnectableSymbolGroup
    {
        public PumpDegas(IDDK ddk, ICommunicationProvider communicationProvider, IDevice owner, string name)
        {
            CommunicationProvider = communicationProvider;
            Create(ddk, owner, name);
        }

        private IDevice Device { get; set; }
        
        /// <summary>
        /// Mode is both written and read through the same degas mode command id, while Status below
        /// is only read.
        /// </summary>
        [SetStatus(Commands.s_PumpDegasModeId, commandString: "LP degas mode", firmwareType: typeof(short))]
        [GetStatus(Commands.s_PumpDegasModeId, commandString: "LP degas mode", firmwareType: typeof(short))]
        public IIntProperty ModeProperty { get; private set; }

        [GetStatus(Commands.s_PumpDegasStatusId, commandString: "LP degas status", firmwareType: typeof(short))]
        public IIntProperty StatusProperty { get; private set; }

        /// <summary>
        /// Off is 0 and AlwaysOn is 1. These are the integers that Mode holds and that the emulator
        /// stores as a short.
        /// </summary>
        enum Mode
        {
            Off,
            AlwaysOn
        }

        enum Status
        {
            NotUnderVacuum,
            UnderVacuum
        }
        
        private void Create(IDDK ddk, IDevice owner, string name)
        {
            // The device must exist before CreateProperties runs, because every property is
            // created on Device.
            Device = ddk.CreateDevice(name, HelpId.PumpDegas);
            Device.SetOwner(owner);

            CreateProperties(ddk);
        }

        private void CreateProperties(IDDK ddk)
        {
            ModeProperty = DriverHelper.CreateNamedValueIntProperty(ddk, Device, CommonStringId.Mode.ToString(), HelpId.PumpDegasMode, typeof(Mode));
            ModeProperty.Writeable = true;
            ModeProperty.AuditLevel = AuditLevel.UserConfig | AuditLevel.UserPriviliged | AuditLevel.ServiceMode;
            // The displayed start value is AlwaysOn, the same value the emulator's m_Mode starts
            // with.
            ModeProperty.Update((int)Mode.AlwaysOn);
            ModeProperty.OnSetProperty += OnSetProperty;
            // Registers both a getter and a setter for the mode command, so emulated writes change
            // the value that later reads return.
            EmulatorHelper.Add(Commands.s_Dictionary[CommandId.PumpDegasMode], m_Emulator.GetMode, m_Emulator.SetMode);

            const string statusName = "Status";
            StatusProperty = DriverHelper.CreateNamedValueIntProperty(ddk, Device, statusName, HelpId.PumpDegasStatus, typeof(Status)); 
            StatusProperty.AuditLevel = AuditLevel.ServiceMode | AuditLevel.FactoryService;
            // The status starts as NotUnderVacuum (0), which matches the emulator's m_Status left
            // at its default of 0.
            StatusProperty.Update((int)Status.NotUnderVacuum);
            // Only a getter is registered for status, so the emulator answers status reads but has
            // no status write handler.
            EmulatorHelper.Add(Commands.s_Dictionary[CommandId.PumpDegasStatus].Getter(), m_Emulator.GetStatus);
        }
        
        private void OnSetProperty(SetPropertyEventArgs args)
        {
            OnSetPropertyViaSetStatusAttribute(args);
        }

        private readonly Emulator m_Emulator = new Emulator();

        private class Emulator
        {
            /// <summary>
            /// Nothing in the emulator assigns this field, so reads always report 0, which is
            /// NotUnderVacuum.
            /// </summary>
            private short m_Status;

            public byte[] GetStatus(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Status);
            }

            public byte[] GetMode(byte[] data)
            {
                return CommunicationHelper.DefaultGetResponse(data, m_Mode);
            }

            public byte[] SetMode(byte[] data)
            {
                // The decoded value is stored into m_Mode by reference, so the next GetMode
                // returns it.
                return CommunicationHelper.DefaultSetResponse(data, ref m_Mode);
            }

            private short m_Mode = (short)Mode.AlwaysOn;
        }
    }
}
