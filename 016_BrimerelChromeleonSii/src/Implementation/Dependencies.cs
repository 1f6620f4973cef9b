/*
 * Supplies the collaborators this component uses: one instrument callback created on first request
 * and reused afterwards, a scope manager taken from SiiCtrl, and a new CmSdkProxy on each call.
 */
using Brimerel.Chromeleon.Sii.Interfaces;
using Brimerel.Chromeleon.Sii.Utilities;

namespace Brimerel.Chromeleon.Sii.Implementation
{
  internal class Dependencies : IDependencies
  {
    private ISiiInstrumentCallback m_SiiInstrumentCallback;

    #region Implementation of IDependencies

    public ISiiInstrumentCallback GetInstrumentCallback()
    {
      if (m_SiiInstrumentCallback == null)
      {
        m_SiiInstrumentCallback = new InstrumentCallback();
      }

      return m_SiiInstrumentCallback;
    }

    public ISdkScopeManager GetSdkScopeManager()
    {
      return SiiCtrl.GetSdkScopeManager();
    }

    public ICmSdkProxy GetCmSdkProxy()
    {
      // Unlike the callback, nothing is cached here, so every call returns a separate proxy
      // instance.
      return new CmSdkProxy();
    }

    #endregion
  }
}
