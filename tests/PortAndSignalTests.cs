using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Libraries.DataModel;
using Xunit;

namespace torneTec.Veos.Components.ValidationController.Tests
{
    public class PortAndSignalTests
    {
        [Fact]
        public void PortsAndSignalsAreValidatedAsChildren()
        {
            var controller = Host.Start();
            var application = Host.Application(out var process);
            var source = Host.Process(application, "P2");
            var sourcePort = new Port(source, "Out");
            var first = new OutSignal<double>(sourcePort, "a") { Origin = "P2/a", ShortElementPath = "a" };
            var second = new OutSignal<double>(sourcePort, "b") { Origin = "P2/b", ShortElementPath = "b" };
            var port = new Port(process, "In");
            var twice = new InSignal<double>(port, "x") { Origin = "P1/x", ShortElementPath = "x1" };
            var noOrigin = new InSignal<double>(port, "x") { Origin = "", ShortElementPath = "x2", AccessIndex = 1 };
            new SignalConnection(new CommunicationPackage(application, "Pkg1"), first, twice);
            new SignalConnection(new CommunicationPackage(application, "Pkg2"), second, noOrigin);

            var result = controller.StartValidation(application, ValidationPhasesEnum.Both);

            var portResult = Host.Tree(result).Single(o => o.ValidatedObjectUiName == "port In");
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(portResult, "signal.CollectionUniqueNames").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.Warning, Host.Rules(portResult, "ValidateUniqueComminicationPackagePerPort").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(portResult, "input signal.OriginNotEmpty").Last().Level);
            Assert.Equal(2, Host.Rules(result, "output signal.OriginNotEmpty").Count());
        }
    }
}
