/*
 * Error sink that lets code write audit messages and return an error response.
 */
using Mivotor.Torrerix.DDK.IC.Common.Communication;

namespace Mivotor.Torrerix.DDK.IC.Common
{
    public interface IErrorContext
    {
        void Audit(Symbols.AuditLevel auditLevel, string message);
        void Respond(ushort errorCode, DriverError driverError);
    }
}
