using System.Linq;
using Mivotor.Torrerix.DDK.Host;
using Mivotor.Torrerix.DDK.IC.CommonV2.Communication;
using Mivotor.Torrerix.DDK.IC.ICS4500Driver;
using Xunit;

namespace Embedded.Tests
{
    public class ICS4500Tests
    {
        private static string Value(InstrumentController controller, string name)
        {
            return ((Property)controller.FindSymbol(name)).ValueText;
        }

        private static string Send(ICS4500Driver driver, InstrumentController controller, string query)
        {
            driver.OnSendReceive(controller, query, out string reply);
            return reply;
        }

        [Fact]
        public void ConnectThroughTheEmulatorReportsIdentityAnswersHostQueriesAndDisconnects()
        {
            var driver = new ICS4500Driver();
            var controller = new InstrumentController(driver);
            controller.Init();
            controller.Connect();

            Assert.Equal(CommunicationSession.Connected, driver.CommunicationSession);
            Assert.Equal("Simulation", Value(controller, "ICS4500.SerialNumber").Trim());
            Assert.Equal("1.0.0", Value(controller, "ICS4500.FirmwareVersion"));
            Assert.Equal("Simulation", Value(controller, "CD.SerialNo").Trim());
            Assert.Equal(5, controller.InputPorts.Count);

            var info = Send(driver, controller, "GetSerialNumber_FirmwareVersion_HardwareOptions|Demo").Split('|');
            Assert.Equal(new[] { "Simulation", "1.0.0" }, info.Take(2).Select(s => s.Trim()));
            Assert.Equal("Simulation", Send(driver, controller, "CDSerialNumber").Trim());
            Assert.Equal("Yes", Send(driver, controller, "IsModuleIdle"));
            Assert.Equal(string.Empty, Send(driver, controller, "NoSuchQuery"));

            controller.DisconnectDriver();
            Assert.Null(driver.Communication);
            driver.Exit();
            driver.Dispose();
        }
    }
}
