/*
 * Acts as the component part behind IValidationController: it hands out each validator through
 * that validator's static Instance member, starts a whole-application validation through the
 * executable application validator, and maps data model interface types to the display names used
 * to label validated objects. The name table is filled once in the static constructor and only
 * read afterwards. The core services reference is injected by the owning component when it starts.
 */
using System;
using System.Collections.Generic;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.CommunicationValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.CommunicationValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.SimExtValidators;
using torneTec.Veos.Libraries.DataModel;
using Enums = torneTec.Veos.Components.ValidationController.Enums;

namespace torneTec.Veos.Components.ValidationController.Internal {
    internal sealed class ValidationControllerPart : IValidationController {
        /// <summary>
        /// Written by the owning component at start; only this class can read it back.
        /// </summary>
        internal IApplicationCoreServices ApplicationCoreServices { private get; set; }

        /// <summary>
        /// Ports below 1024 fall in the well-known range 0–1023.
        /// </summary>
        internal const int MinimumAllowedTcpPort = 1024;

        /// <summary>
        /// Keyed by the exact data model interface type, so a lookup does not fall back from a
        /// derived interface such as IInSignal to ISignal.
        /// </summary>
        internal static readonly Dictionary<Type, string> userInterfaceTypeNames;

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each interface type may be registered only
        /// once here.
        /// </summary>
        static ValidationControllerPart() {
            userInterfaceTypeNames = new Dictionary<Type, string>();
            userInterfaceTypeNames.Add(typeof(IApplicationProcess), "VPU");
            userInterfaceTypeNames.Add(typeof(IExecutableApplication), "simulation system");
            userInterfaceTypeNames.Add(typeof(ICommunicationPackage), "communication package");
            userInterfaceTypeNames.Add(typeof(IBusCluster), "bus cluster");
            userInterfaceTypeNames.Add(typeof(IBusChannel), "bus channel");
            userInterfaceTypeNames.Add(typeof(IBusConnector), "bus connector");
            userInterfaceTypeNames.Add(typeof(IInSignal), "input signal");
            userInterfaceTypeNames.Add(typeof(IOutSignal), "output signal");
            userInterfaceTypeNames.Add(typeof(ISignal), "signal");
            userInterfaceTypeNames.Add(typeof(IPort), "port");
            userInterfaceTypeNames.Add(typeof(IPortGroup), "port group");
            userInterfaceTypeNames.Add(typeof(ISignalGroup), "signal group");
            userInterfaceTypeNames.Add(typeof(ISignalConnection), "port connection");
            userInterfaceTypeNames.Add(typeof(ITargetMachine), "target machine");
            userInterfaceTypeNames.Add(typeof(ISimulatorExtension), "simulator extension");
        }

        /// <summary>
        /// The caller chooses which interface type labels the entity, independent of its runtime
        /// type.
        /// </summary>
        internal static string GetValidatedObjectUiName(INamedSimulationEntity namedSimulationEntity,
            Type dataModelInterfaceType) {
            // A null entity yields "null" before the map is read, so even an unregistered type
            // does not throw in this case.
            if (namedSimulationEntity == null) {
                return "null";
            }

            // An unregistered type throws KeyNotFoundException; for example, a port named P1 with
            // typeof(IPort) gives "port P1".
            return userInterfaceTypeNames[dataModelInterfaceType] + " " + namedSimulationEntity.Name;
        }

        /// <summary>
        /// Delegates the whole run, for the given phase, to the executable application validator
        /// and returns its result unchanged.
        /// </summary>
        public IObjectValidationResult StartValidation(IExecutableApplication executableApplication,
            Enums.ValidationPhasesEnum validationPhase) {
            return ExecutableApplicationValidator.Instance.Validate(executableApplication, validationPhase);
        }

        /// <summary>
        /// This getter and the ones below return the validator's static Instance rather than
        /// building a new object.
        /// </summary>
        public IExecutableApplicationValidator GetExecutableApplicationValidator() {
            return ExecutableApplicationValidator.Instance;
        }

        public IApplicationProcessValidator GetApplicationProcessValidator() {
            return Validators.ApplicationProcessValidators.ApplicationProcessValidator.Instance;
        }

        public ISimulatorExtensionValidator GetSimulatorExtensionValidator() {
            return SimulatorExtensionValidator.Instance;
        }

        public ICommunicationPackageValidator GetCommunicationPackageValidator() {
            return CommunicationPackageValidator.Instance;
        }

        public ISignalConnectionValidator GetSignalConnectionValidator() {
            return SignalConnectionValidator.Instance;
        }

        public IBusConnectorValidator GetBusConnectorValidator() {
            return BusConnectorValidator.Instance;
        }

        public IBusChannelValidator GetBusChannelValidator() {
            return BusChannelValidator.Instance;
        }

        public IBusClusterValidator GetBusClusterValidator() {
            return Validators.CommunicationValidators.BusClusterValidator.Instance;
        }

        public IInSignalValidator GetInSignalValidator() {
            return InSignalValidator.Instance;
        }

        /// <summary>
        /// Read from the project resources, not hard-coded here.
        /// </summary>
        public string StandardCommunicationPackageReservedName => Properties.Resources.StandardCommunicationPackageName;
    }
}
