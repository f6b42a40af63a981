/*
 * The tests build an executable application with one application process through Host, then
 * validate it with the application process validator or, for the whole application, with the
 * controller's StartValidation. Each assertion picks the results of one named rule, expects
 * exactly one of them, and checks its level. This fixes which rules run in which validation phase
 * and how severe each finding is. The tests change the same model objects between validations, so
 * each check depends on the changes made before it.
 */
using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Libraries.DataModel;
using torneTec.Veos.Libraries.DataModel.CoreConfiguration;
using Xunit;

namespace torneTec.Veos.Components.ValidationController.Tests
{
    public class ApplicationProcessTests
    {
        [Fact]
        public void DenialReasonIsAWarningOnlineAndAnErrorInSetup()
        {
            var validator = Host.Start().GetApplicationProcessValidator();
            Host.Application(out var process);

            // With no denial reason set, ValidateDenial reports OK in Setup. Once a reason is set,
            // the same rule gives a Warning in Online and an Error in Setup, so the phase decides
            // the severity.
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(validator.Validate(process, ValidationPhasesEnum.Setup), "ValidateDenial").Single().Level);
            process.ApplicationProcessSimulationDenialReason = "no licence for the model";
            Assert.Equal(ValidationResultLevelsEnum.Warning, Host.Rules(validator.Validate(process, ValidationPhasesEnum.Online), "ValidateDenial").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(validator.Validate(process, ValidationPhasesEnum.Setup), "ValidateDenial").Single().Level);
        }

        [Fact]
        public void SmartServicesAreCheckedBeforeTheSimulationStarts()
        {
            var validator = Host.Start().GetApplicationProcessValidator();
            Host.Application(out var process);
            // Before any smart service is configured, the RTT step-size rule already runs in
            // BeforeSimulationStart and reports OK.
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(validator.Validate(process, ValidationPhasesEnum.BeforeSimulationStart), "ValidateRttBaseStepSize").Single().Level);
            // A base step size of 0, an RTT base step size of 0.001 and a bypass port of 80
            // together make the bypass, RTT step-size and real-time testing rules report errors
            // below.
            process.TargetSoftware = new TargetSoftware { BaseStepSize = 0 };
            process.ExperimentConfiguration = new ExperimentationConfiguration
            {
                BypassService = new SimulationObjectNullable<IBypassService>(new BypassService { BypassServicePort = 80 }),
                RttService = new SimulationObjectNullable<IRttService>(new RttService { RttBaseStepSize = 0.001 }),
            };

            var both = validator.Validate(process, ValidationPhasesEnum.Both);
            var start = validator.Validate(process, ValidationPhasesEnum.BeforeSimulationStart);

            // Under Both the bypass rule gives no result at all, while BeforeSimulationStart gives
            // an Error. Both is therefore not a superset of BeforeSimulationStart for this rule.
            Assert.Empty(Host.Rules(both, "ValidateBypassService"));
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(start, "ValidateBypassService").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(start, "ValidateRttBaseStepSize").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(start, "ValidateRealTimeTesting").Single().Level);
            // No XCP service is set here, and ValidateTcpPort still reports OK.
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(start, "ValidateTcpPort").Single().Level);
        }

        [Fact]
        public void LargeSignalsOfA32BitProcessGiveAWarning()
        {
            var validator = Host.Start().GetApplicationProcessValidator();
            Host.Application(out var process);
            // This is a vector of doubles on a new port of the process; 60000 elements at 8 bytes
            // each take 480,000 bytes.
            var signal = Host.In<double>(new Port(process, "In"), "big", SignalDataType.@double);
            signal.IsVectorial = true;
            signal.NumberOfElements = 60000;

            // With the default simulation module and with a 32-bit one, 60000 elements stay OK.
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(validator.Validate(process), "ValidateSignalMemoryUsage").Single().Level);
            process.TargetSimulationModule = new TargetSimulationModule { InstructionSetArchitecture = InstructionSetArchitecture.Target32Bit };
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(validator.Validate(process), "ValidateSignalMemoryUsage").Single().Level);
            // 200,000,000 doubles take 1,600,000,000 bytes, which the rule flags as a Warning for
            // the 32-bit process.
            signal.NumberOfElements = 200_000_000;

            Assert.Equal(ValidationResultLevelsEnum.Warning, Host.Rules(validator.Validate(process), "ValidateSignalMemoryUsage").Single().Level);
            signal.IsVariableSize = true;

            // Marking the signal as variable size does not remove the warning.
            Assert.Equal(ValidationResultLevelsEnum.Warning, Host.Rules(validator.Validate(process), "ValidateSignalMemoryUsage").Single().Level);
        }

        [Fact]
        public void ProcessesWithDifferentOsTypes()
        {
            var controller = Host.Start();
            var application = Host.Application(out _);
            // This adds a second process, P2, set to Linux64Ubuntu22, next to the process that
            // Host.Application created.
            Host.Process(application, "P2").TargetSimulationModule = new TargetSimulationModule { OsType = OsType.Linux64Ubuntu22 };

            // The OS-type rule comes from the controller's application-wide validation: mixed
            // processes give a Warning under Both and an Error in Setup.
            Assert.Equal(ValidationResultLevelsEnum.Warning, Host.Rules(controller.StartValidation(application, ValidationPhasesEnum.Both), "ApplicationProcessOsTypes").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(controller.StartValidation(application, ValidationPhasesEnum.Setup), "ApplicationProcessOsTypes").Single().Level);
        }
    }
}
