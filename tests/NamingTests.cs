/*
 * Tests name checks across the validators. AssertNaming runs the same five checks on any named
 * entity: its current name passes, a blank new name fails, renaming is allowed, a null entity
 * fails, and the rule name starts with the validator's user-facing label. The other tests cover
 * communication package names, including the reserved standard name and packages that cannot be
 * renamed, and names that must be unique among clusters and among a cluster's channels.
 */
using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;
using Xunit;

namespace torneTec.Veos.Components.ValidationController.Tests
{
    public class NamingTests
    {
        /// <summary>
        /// default is null for the entity classes passed here, so the fourth check offers a name
        /// for no entity.
        /// </summary>
        private static void AssertNaming<T>(INamedEntityValidator<T> validator, T entity, string uiName)
            where T : INamedSimulationEntity
        {
            var name = validator.ValidateName(entity);
            Assert.Equal(ValidationResultLevelsEnum.OK, name.Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateNewName(entity, " ").Level);
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.CanChangeName(entity).Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateNewName(default, "x").Level);
            // The rule name starts with the user-facing label, which is checked even though the
            // empty name itself fails.
            Assert.StartsWith(uiName, validator.ValidateNewName(entity, "").ValidationRuleName);
        }

        [Fact]
        public void EveryValidatorChecksNames()
        {
            var controller = Host.Start();
            var application = Host.Application(out var process);
            var port = new Port(process, "In");
            var inSignal = Host.In<double>(port, "a", SignalDataType.@double);
            var channel = new BusChannel(new BusCluster(application, "Cluster", BusProtocol.CAN), "Channel");
            var connector = new BusConnector(process, "CAN", BusProtocol.CAN, new CanBusConnectorSettings());

            // The labels differ from the type names, such as "VPU" for an application process and
            // "UserCommunicationPackage" for a user package.
            AssertNaming(controller.GetExecutableApplicationValidator(), application, "simulation system");
            AssertNaming(controller.GetApplicationProcessValidator(), process, "VPU");
            AssertNaming(controller.GetSimulatorExtensionValidator(), new SimulatorExtension(application, "SE"), "simulator extension");
            AssertNaming(controller.GetInSignalValidator(), inSignal, "input signal");
            AssertNaming(controller.GetBusConnectorValidator(), connector, "bus connector");
            AssertNaming(controller.GetBusChannelValidator(), channel, "bus channel");
            AssertNaming(controller.GetBusClusterValidator(), (IBusCluster)channel.Parent, "bus cluster");
            AssertNaming(controller.GetCommunicationPackageValidator(), new CommunicationPackage(application, "Pkg"), "UserCommunicationPackage");
        }

        [Fact]
        public void CommunicationPackageNames()
        {
            var controller = Host.Start();
            var validator = controller.GetCommunicationPackageValidator();
            var application = Host.Application(out _);
            var package = new CommunicationPackage(application, "Pkg");
            new CommunicationPackage(application, "Taken");
            var standard = new CommunicationPackage(application, "Standard.") { PackageType = CommunicationPackageType.standardCommunicationPackage };

            // The reserved name "Standard." is valid on a standard-type package but an error on a
            // user package.
            Assert.Equal("Standard.", controller.StandardCommunicationPackageReservedName);
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateName(standard).Level);
            package.Name = controller.StandardCommunicationPackageReservedName;
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateName(package).Level);
            package.Name = "Pkg";

            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateNewName(package, "Fresh").Level);
            // A name that differs from the existing "Taken" only by surrounding spaces is refused,
            // as is a null name.
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateNewName(package, " Taken ").Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateNewName(package, null).Level);
            // A standard package can neither be renamed nor offer a new name.
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateNewName(standard, "Fresh").Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.CanChangeName(standard).Level);
            var notAdded = new CommunicationPackage(null, "Loose");
            // A package with a null application can neither be renamed nor offer a new name.
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateNewName(notAdded, "Fresh").Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.CanChangeName(notAdded).Level);

            var result = controller.StartValidation(application, ValidationPhasesEnum.Both);
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(result, "communication package.CollectionUniqueNames").Single().Level);
            // A second package named "Pkg" makes the application-wide unique-name rule fail.
            new CommunicationPackage(application, "Pkg");
            result = controller.StartValidation(application, ValidationPhasesEnum.Both);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(result, "communication package.CollectionUniqueNames").Single().Level);
        }

        [Fact]
        public void BusClusterAndChannelNamesAreUniqueInTheirParent()
        {
            var controller = Host.Start();
            var application = Host.Application(out _);
            var cluster = new BusCluster(application, "Cluster", BusProtocol.CAN);
            new BusCluster(application, "Other", BusProtocol.CAN);
            var channel = new BusChannel(cluster, "Channel");
            new BusChannel(cluster, "Second");

            // "Other " differs from an existing cluster name only by a trailing space and is
            // refused; channel names must be unique within their cluster.
            Assert.Equal(ValidationResultLevelsEnum.Error, controller.GetBusClusterValidator().ValidateNewName(cluster, "Other ").Level);
            Assert.Equal(ValidationResultLevelsEnum.OK, controller.GetBusClusterValidator().ValidateNewName(cluster, "Free").Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, controller.GetBusChannelValidator().ValidateNewName(channel, "Second").Level);
            Assert.Equal(ValidationResultLevelsEnum.OK, controller.GetBusChannelValidator().ValidateNewName(channel, "Free").Level);

            // Two clusters named "Cluster" clash even with different protocols; the rule can
            // report more than once, so only its first result is checked.
            new BusCluster(application, "Cluster", BusProtocol.LIN);
            var result = controller.StartValidation(application, ValidationPhasesEnum.Both);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(result, "bus cluster.CollectionUniqueNames").First().Level);
        }
    }
}
