/*
 * Builds small applications through the Host helpers, validates them and checks which named rules
 * report which level. The first and third tests validate a whole application and search the result
 * tree by rule name, so they depend on the exact text of those names. The second test calls
 * ValidateNewInitialValues directly with arrays of strings.
 */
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
            // The P2 process feeds the In port on the first process through two output signals.
            var sourcePort = new Port(source, "Out");
            var first = new OutSignal<double>(sourcePort, "a") { Origin = "P2/a", ShortElementPath = "a" };
            // The empty ShortElementPath of the second output is the Error that the last assertion
            // expects.
            var second = new OutSignal<double>(sourcePort, "b") { Origin = "P2/b", ShortElementPath = "" };
            var port = new Port(process, "In");
            // Both inputs are named x on the same port, which gives a name clash at the port, and
            // noOrigin also has an empty Origin.
            var twice = new InSignal<double>(port, "x") { Origin = "P1/x", ShortElementPath = "x1" };
            var noOrigin = new InSignal<double>(port, "x") { Origin = "", ShortElementPath = "x2", AccessIndex = 1 };
            // Each connection uses its own package, so port In is fed through two packages, which
            // the test expects to warn rather than fail.
            new SignalConnection(new CommunicationPackage(application, "Pkg1"), first, twice);
            new SignalConnection(new CommunicationPackage(application, "Pkg2"), second, noOrigin);

            var result = controller.StartValidation(application, ValidationPhasesEnum.Both);

            var portResult = Host.Tree(result).Single(o => o.ValidatedObjectUiName == "port In");
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(portResult, "signal.CollectionUniqueNames").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.Warning, Host.Rules(portResult, "ValidateUniqueComminicationPackagePerPort").Single().Level);
            // Last picks noOrigin's result, which relies on the results following the order in
            // which the inputs were added.
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(portResult, "input signal.OriginNotEmpty").Last().Level);
            // Two results means one OriginNotEmpty result for each output signal, though both
            // outputs have an origin.
            Assert.Equal(2, Host.Rules(result, "output signal.OriginNotEmpty").Count());
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(result, "output signal.ShortElementPathNotEmpty").Last().Level);
        }

        [Fact]
        public void InitialValuesAreCountedAndParsedForTheDataType()
        {
            var validator = Host.Start().GetInSignalValidator();
            Host.Application(out var process);
            var port = new Port(process, "In");

            var vector = Host.In<int>(port, "v", SignalDataType.int32);
            // With two elements, two initial values fit and three are rejected.
            vector.NumberOfElements = 2;
            var fits = validator.ValidateNewInitialValues(vector, new[] { "1", "-2" });
            Assert.Equal(ValidationResultLevelsEnum.OK, fits.GlobalLevel);
            Assert.Equal("input signal v", fits.ValidatedObjectUiName);
            Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateNewInitialValues(vector, new[] { "1", "2", "3" }).GlobalLevel);
            var large = Host.In<double>(port, "large", SignalDataType.@double);
            // A single valid value "1" still gives an Error here, so the rule reacts to the
            // element count of 300000000 rather than to the value.
            large.NumberOfElements = 300000000;
            var tooLarge = validator.ValidateNewInitialValues(large, new[] { "1" }).PropertyResults.Single(r => r.Level == ValidationResultLevelsEnum.Error);
            Assert.Equal("ValidateNewInitialValues", tooLarge.ValidationRuleName);

            // Every row uses bool as the generic argument, so only the SignalDataType set on the
            // signal decides how the values are parsed.
            var cases = new (InSignal<bool> Signal, string Good, string Bad)[]
            {
                (Host.In<bool>(port, "bool", SignalDataType.boolean), "True", "2"),
                (Host.In<bool>(port, "generic", SignalDataType.generic), "255", "256"),
                (Host.In<bool>(port, "int8", SignalDataType.int8), "-128", "128"),
                (Host.In<bool>(port, "uint16", SignalDataType.uint16), "65535", "-1"),
                (Host.In<bool>(port, "int64", SignalDataType.int64), "-9223372036854775808", "1.5"),
                (Host.In<bool>(port, "single", SignalDataType.single), "1.5e3", "1,5,x"),
                (Host.In<bool>(port, "double", SignalDataType.@double), "-0.25", "abc"),
            };
            // The values sit at or just past a type's limits: -128 passes and 128 fails for int8,
            // and 65535 passes and -1 fails for uint16.
            foreach (var (signal, good, bad) in cases)
            {
                Assert.Equal(ValidationResultLevelsEnum.OK, validator.ValidateNewInitialValues(signal, new[] { good }).GlobalLevel);
                Assert.Equal(ValidationResultLevelsEnum.Error, validator.ValidateNewInitialValues(signal, new[] { bad }).GlobalLevel);
            }
        }

        [Fact]
        public void SignalsOfAProcessNeedUniqueOriginsAccessIndicesAndConnections()
        {
            var controller = Host.Start();
            var application = Host.Application(out var process);
            var port = new Port(process, "In");
            // Both inputs share the origin "same" and neither sets an AccessIndex, which is
            // expected to give one uniqueness Error for origins and one for access indices.
            Host.In<int>(port, "a", SignalDataType.int32).Origin = "same";
            Host.In<int>(port, "b", SignalDataType.int32).Origin = "same";
            // A port group without ports fails port group.NotEmpty, and the unconnected port In
            // only warns.
            new PortGroup(process, "Group");

            var result = controller.StartValidation(application, ValidationPhasesEnum.Both);

            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(result, "signal.CollectionUniqueOrigins").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(result, "ValidateUniqueAccessIndecies").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.Warning, Host.Rules(result, "ValidatePortsAreConnected").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(result, "port group.NotEmpty").Single().Level);
        }
    }
}
