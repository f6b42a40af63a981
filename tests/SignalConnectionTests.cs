/*
 * Checks the signal-connection validator for a proposed connection, for disconnecting, and for the
 * data types and sampling intervals of existing connections. xUnit creates a new instance for each
 * test, so the field initializer and the constructor give each test its own validator and
 * application. That application has a source port on process P2 and a destination port on the
 * first process.
 */
using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.CommunicationValidators;
using torneTec.Veos.Libraries.DataModel;
using Xunit;

namespace torneTec.Veos.Components.ValidationController.Tests
{
    public class SignalConnectionTests
    {
        private readonly ISignalConnectionValidator validator = Host.Start().GetSignalConnectionValidator();

        private readonly ExecutableApplication application;

        private readonly Port sourcePort;

        private readonly Port destinationPort;

        public SignalConnectionTests()
        {
            application = Host.Application(out var process);
            sourcePort = new Port(Host.Process(application, "P2"), "Out");
            destinationPort = new Port(process, "In");
        }

        /// <summary>
        /// Checks the level that ValidateNewConnection returns and requires
        /// ValidateConsistentNewConnection to give the same reason for the same pair. It returns
        /// that reason so the caller can compare reasons between cases.
        /// </summary>
        private string Reason(IOutSignal source, IInSignal destination, ValidationResultLevelsEnum level)
        {
            var result = validator.ValidateNewConnection(source, destination);
            Assert.Equal(level, result.Level);
            Assert.Equal(result.Reason, validator.ValidateConsistentNewConnection(source, destination).Reason);
            return result.Reason;
        }

        [Fact]
        public void NewConnectionChecks()
        {
            var source = Host.Out<int>(sourcePort, "o", SignalDataType.int32);
            var destination = Host.In<int>(destinationPort, "i", SignalDataType.int32);
            // The OK reason is kept so it can later be shown to differ from each rejection reason.
            string valid = Reason(source, destination, ValidationResultLevelsEnum.OK);

            // loose lies on a simulator extension port and elsewhere in another application, and
            // both are rejected as destinations.
            var loose = Host.In<int>(new Port(new SimulatorExtension(application, "SE"), "SEPort"), "i", SignalDataType.int32);
            var elsewhere = Host.In<int>(new Port(Host.Process(new ExecutableApplication("Other"), "X"), "In"), "i", SignalDataType.int32);
            var variable = Host.Out<int>(sourcePort, "v", SignalDataType.int32);
            // variable is a variable-size output of 4 elements. It is rejected toward the
            // fixed-size destination and toward shortVariable, a variable-size input of only 2
            // elements.
            variable.IsVariableSize = true;
            variable.NumberOfElements = 4;
            var shortVariable = Host.In<int>(destinationPort, "sv", SignalDataType.int32);
            shortVariable.IsVariableSize = true;
            shortVariable.NumberOfElements = 2;
            // An int32 output into this generic input fails, while the int8 output below is
            // accepted.
            var binary = Host.In<byte>(destinationPort, "b", SignalDataType.generic);
            var reasons = new[]
            {
                Reason(source, loose, ValidationResultLevelsEnum.Error),
                Reason(source, elsewhere, ValidationResultLevelsEnum.Error),
                Reason(variable, destination, ValidationResultLevelsEnum.Error),
                Reason(variable, shortVariable, ValidationResultLevelsEnum.Error),
                Reason(source, binary, ValidationResultLevelsEnum.Error),
            };
            // Adding the OK reason to the five rejection reasons gives 6 distinct values only if
            // all six differ, so each failing case must report its own reason.
            Assert.Equal(reasons.Length + 1, reasons.Append(valid).Distinct().Count());
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateNewConnection(Host.Out<sbyte>(sourcePort, "s", SignalDataType.int8), binary).Level);

            // Once this pair is connected, proposing it again only warns, while a second source o2
            // into the already fed destination is an Error.
            new SignalConnection(new CommunicationPackage(application, "Pkg"), source, destination);
            Reason(source, destination, ValidationResultLevelsEnum.Warning);
            Reason(Host.Out<int>(sourcePort, "o2", SignalDataType.int32), destination, ValidationResultLevelsEnum.Error);
        }

        [Fact]
        public void DisconnectingNeedsAConnection()
        {
            var source = Host.Out<int>(sourcePort, "o", SignalDataType.int32);
            var destination = Host.In<int>(destinationPort, "i", SignalDataType.int32);

            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateDisconnectingConnection(source, destination).Level);
            new SignalConnection(new CommunicationPackage(application, "Pkg"), source, destination);
            // The existing connection is still found with the arguments swapped, while a signal
            // paired with itself is an Error.
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateDisconnectingConnection(destination, source).Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateDisconnectingConnection(source, source).Level);
        }

        [Fact]
        public void DataTypesAndSamplingIntervalsOfAConnection()
        {
            // All four connections share one package that uses the Pwf protocol.
            var package = new CommunicationPackage(application, "Pkg") { Protocol = CommunicationProtocol.Pwf };
            var wider = new SignalConnection(package, Host.Out<short>(sourcePort, "s", SignalDataType.int16), Host.In<double>(destinationPort, "d", SignalDataType.@double));
            var narrower = new SignalConnection(package, Host.Out<double>(sourcePort, "d", SignalDataType.@double), Host.In<short>(destinationPort, "s", SignalDataType.int16));
            var fromBinary = new SignalConnection(package, Host.Out<byte>(sourcePort, "g", SignalDataType.generic), Host.In<int>(destinationPort, "i", SignalDataType.int32));
            var slow = Host.Out<double>(sourcePort, "slow", SignalDataType.@double);
            var fast = Host.In<double>(destinationPort, "fast", SignalDataType.@double);
            slow.SamplingInterval = 0.003;
            fast.SamplingInterval = 0.002;
            var sampled = new SignalConnection(package, slow, fast);

            // An int16 source into a double destination is OK at Build. A double source into int16
            // warns at Save but gives OK for Both. A generic source into int32 is an Error at
            // Build.
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.Validate(wider, ValidationPhasesEnum.Build).GlobalLevel);
            Assert.Equal(ValidationResultLevelsEnum.Warning, validator.Validate(narrower, ValidationPhasesEnum.Save).GlobalLevel);
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.Validate(narrower, ValidationPhasesEnum.Both).GlobalLevel);
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.Validate(fromBinary, ValidationPhasesEnum.Build).GlobalLevel);

            // The default Validate call yields a single property result, the sampling check. A
            // destination interval of 0.002 against a source of 0.003 warns, while 0.006, twice
            // the source's interval, passes.
            var intervals = validator.Validate(sampled).PropertyResults.Single();
            Assert.Equal(ValidationResultLevelsEnum.Warning, intervals.Level);
            fast.SamplingInterval = 0.006;
            Assert.Equal(ValidationResultLevelsEnum.OK, validator.Validate(sampled).GlobalLevel);
        }
    }
}
