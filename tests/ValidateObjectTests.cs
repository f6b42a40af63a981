/*
 * Runs validators from the controller, each against one object of its kind, through one helper.
 * The helper checks the result's UI name, its children in order, and agreement between Validate,
 * ValidateProperties and ValidateChildren. It also checks the answer for a missing object.
 */
using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;
using Xunit;

namespace torneTec.Veos.Components.ValidationController.Tests
{
    public class ValidateObjectTests
    {
        /// <summary>
        /// children lists the expected child UI names in order, and an empty list means the result
        /// must have no children.
        /// </summary>
        private static void AssertValidates<T>(IBaseValidator<T> validator, T simulationObject, string uiName, params string[] children)
            where T : ISimulationObject
        {
            var result = validator.Validate(simulationObject);
            Assert.Equal(uiName, result.ValidatedObjectUiName);
            Assert.Equal(children, result.ChildrenResults.Select(c => c.ValidatedObjectUiName));
            // ValidateProperties must give the same rule names in the same order as Validate, and
            // ValidateChildren the same children.
            Assert.Equal(result.PropertyResults.Select(r => r.ValidationRuleName), validator.ValidateProperties(simulationObject).PropertyResults.Select(r => r.ValidationRuleName));
            Assert.Equal(children, validator.ValidateChildren(simulationObject).ChildrenResults.Select(c => c.ValidatedObjectUiName));
            // Passing ValidationPhasesEnum.Both explicitly must give as many property results as
            // the call without a phase.
            Assert.Equal(result.PropertyResults.Count(), validator.Validate(simulationObject, ValidationPhasesEnum.Both).PropertyResults.Count());

            // For the reference types used here default is null, which must yield only an Error
            // from the NotNull rule.
            var nullResult = validator.Validate(default);
            Assert.Equal(ValidationResultLevelsEnum.Error, nullResult.GlobalLevel);
            Assert.Equal("NotNull", nullResult.PropertyResults.Single().ValidationRuleName);
        }

        [Fact]
        public void EveryValidatorValidatesOneObject()
        {
            var controller = Host.Start();
            var application = Host.Application(out var process);
            var source = Host.Process(application, "P2");
            var inSignal = Host.In<int>(new Port(process, "In"), "a", SignalDataType.int32);
            var package = new CommunicationPackage(application, "Pkg");
            var connection = new SignalConnection(package, Host.Out<int>(new Port(source, "Out"), "a", SignalDataType.int32), inSignal);
            var cluster = new BusCluster(application, "Cluster", BusProtocol.CAN);
            var channel = new BusChannel(cluster, "Channel");
            // The CAN connector sits on process P1, so it appears among the process's children,
            // while the channel result has none.
            var connector = new BusConnector(process, "CAN", BusProtocol.CAN, new CanBusConnectorSettings { DefaultBaudRate = 500000 }) { Origin = "P1/CAN" };
            channel.Connect(connector);
            var extension = new SimulatorExtension(application, "SE") { ExtensionType = "FMU" };
            // This port gives the extension result its one child.
            new Port(extension, "SEPort");

            AssertValidates(controller.GetExecutableApplicationValidator(), application, "simulation system App",
                "VPU P1", "VPU P2", "simulator extension SE", "communication package Pkg", "bus cluster Cluster");
            // Besides the port and the connector, the process result holds a child for its file
            // references, named after the process.
            AssertValidates(controller.GetApplicationProcessValidator(), process, "VPU P1", "port In", "bus connector CAN", "VPU P1.FileReferences");
            AssertValidates(controller.GetSimulatorExtensionValidator(), extension, "simulator extension SE", "port SEPort");
            AssertValidates(controller.GetCommunicationPackageValidator(), package, "communication package Pkg", "SignalConnection");
            AssertValidates(controller.GetSignalConnectionValidator(), connection, "SignalConnection");
            AssertValidates(controller.GetBusConnectorValidator(), connector, "bus connector CAN");
            AssertValidates(controller.GetBusChannelValidator(), channel, "bus channel Channel");
            AssertValidates(controller.GetBusClusterValidator(), cluster, "bus cluster Cluster", "bus channel Channel");
            AssertValidates(controller.GetInSignalValidator(), inSignal, "input signal a");
        }
    }
}
