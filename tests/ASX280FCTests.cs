using System.Linq;
using Brimerel.ASX280FC;
using Mivotor.Torrerix.DDK.Host;
using Xunit;

namespace Embedded.Tests
{
    public class ASX280FCTests
    {
        private static InstrumentController Simulated(out ASX280FCDriver driver)
        {
            driver = new ASX280FCDriver();
            var controller = new InstrumentController(driver);
            controller.Init();
            controller.Connect();
            return controller;
        }

        private static string Value(InstrumentController controller, string name)
        {
            return ((Property)controller.FindSymbol(name)).ValueText;
        }

        [Fact]
        public void ConnectInSimulationCreatesTheFractionCollectorWithItsSymbols()
        {
            var controller = Simulated(out var driver);
            var device = (FractionCollection)controller.Devices.Single();
            Assert.Equal("FractionCollector", device.Name);
            Assert.Equal(17, device.Symbols.Count);
            Assert.Equal("(Simulation)", Value(controller, "FirmwareVersion"));
            Assert.Equal("96 (96Pos)", Value(controller, "Rack1"));
            Assert.Equal(96, device.TotalNumberInstalled);
            controller.DisconnectDriver();
            driver.Dispose();
        }
    }
}
