/*
 * Tests the communication package validator: a BLOCKING package refuses a connection whose signals
 * sit in the same process, while Pwf allows it. A package that already holds such a connection
 * cannot be switched to BLOCKING. Only user packages that belong to an application can be removed.
 */
using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Libraries.DataModel;
using Xunit;

namespace torneTec.Veos.Components.ValidationController.Tests
{
    public class CommunicationPackageTests
    {
        [Fact]
        public void BlockingPackageRefusesConnectionsInsideOneProcess()
        {
            var controller = Host.Start();
            var validator = controller.GetCommunicationPackageValidator();
            var application = Host.Application(out var process);
            var other = Host.Process(application, "P2");
            var source = Host.Out<int>(new Port(process, "Out"), "o", SignalDataType.int32);
            var destination = Host.In<int>(new Port(process, "In"), "i", SignalDataType.int32);
            var otherDestination = Host.In<int>(new Port(other, "In"), "i", SignalDataType.int32);
            var package = new CommunicationPackage(application, "Pkg") { Protocol = CommunicationProtocol.BLOCKING };

            // source and destination both live in P1, so both connection checks refuse them under
            // BLOCKING, while a destination in P2 is accepted.
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateNewConnection(package, source, destination).Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateConsistentNewConnection(package, source, destination).Level);
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateNewConnection(package, source, otherDestination).Level);
            package.Protocol = CommunicationProtocol.Pwf;
            // Pwf has no same-process restriction.
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateConsistentNewConnection(package, source, destination).Level);

            new SignalConnection(package, source, destination);
            // Once a same-process connection exists, the package cannot be switched to BLOCKING.
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateNewProtocol(package, CommunicationProtocol.BLOCKING).Level);
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateNewProtocol(package, CommunicationProtocol.Pwf).Level);
            package.Protocol = CommunicationProtocol.BLOCKING;
            // Setting Protocol directly skips ValidateNewProtocol, so the full validation reports
            // the conflict under ValidateCommunicationProtocol.
            var result = controller.StartValidation(application, ValidationPhasesEnum.Both);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(result, "ValidateCommunicationProtocol").Single().Level);
        }

        [Fact]
        public void OnlyAddedUserPackagesCanBeRemoved()
        {
            var validator = Host.Start().GetCommunicationPackageValidator();
            var application = Host.Application(out _);

            // A user package that belongs to an application may be removed; a standard package, or
            // one with a null application, may not.
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.CanRemovedByUser(new CommunicationPackage(application, "User")).Level);
            var standard = new CommunicationPackage(application, "Standard.") { PackageType = CommunicationPackageType.standardCommunicationPackage };
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.CanRemovedByUser(standard).Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.CanRemovedByUser(new CommunicationPackage(null, "Loose")).Level);
        }
    }
}
