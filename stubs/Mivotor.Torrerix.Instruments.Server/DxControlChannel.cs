// Stand-in for the instrument server's duplex DX control channel: it subscribes its callback to an
// instrument's events and calls the callback on its own thread, one event at a time, in order.
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.Threading;

namespace Mivotor.Torrerix.Instruments.Server
{
    public class DxControlChannel : IWcfInstrumentDxControl
    {
        private readonly InstrumentServer m_Server;
        private readonly IWcfInstrumentDxControlCallback m_Callback;
        private readonly BlockingCollection<EventProperties> m_Events = new BlockingCollection<EventProperties>();
        private ServerInstrument m_Instrument;
        private volatile bool m_Faulted;

        internal DxControlChannel(InstrumentServer server, IWcfInstrumentDxControlCallback callback)
        {
            m_Server = server;
            m_Callback = callback;
            new Thread(Deliver) { IsBackground = true, Name = "DX control callbacks" }.Start();
        }

        public int InterfaceVersion()
        {
            CheckOpen();
            return 6;
        }

        public void Subscribe(SubscriptionParameters parameters)
        {
            CheckOpen();
            var instrument = m_Server.GetInstrument(parameters.InstrumentName);
            if (instrument == null)
            {
                throw new FaultException<InstrumentServerFault>(
                    new InstrumentServerFault(),
                    "Unknown instrument " + parameters.InstrumentName);
            }

            m_Instrument = instrument;
            instrument.AddSubscriber(this);
        }

        public void Unsubscribe(UnsubscriptionParameters parameters)
        {
            CheckOpen();
            if (m_Instrument != null)
            {
                m_Instrument.RemoveSubscriber(this);
                m_Instrument = null;
            }

            m_Events.CompleteAdding();
        }

        internal void Post(EventProperties properties)
        {
            if (!m_Faulted && !m_Events.IsAddingCompleted)
            {
                try
                {
                    m_Events.Add(properties);
                }
                catch (InvalidOperationException)
                {
                    // Unsubscribed meanwhile.
                }
            }
        }

        internal void Fault()
        {
            m_Faulted = true;
            if (m_Instrument != null)
            {
                m_Instrument.RemoveSubscriber(this);
            }

            m_Events.CompleteAdding();
        }

        private void CheckOpen()
        {
            if (m_Faulted)
            {
                throw new CommunicationObjectFaultedException("The DX control channel is faulted.");
            }

            m_Server.CheckUp();
        }

        private void Deliver()
        {
            foreach (var properties in m_Events.GetConsumingEnumerable())
            {
                try
                {
                    m_Callback.OnEventOccurred(properties);
                }
                catch (Exception)
                {
                    // A failing callback does not stop the delivery of later events.
                }
            }
        }
    }
}
