/*
 * Validates an executable application entity and offers helpers for port checks and for generating
 * names. ValidateProperties first runs the inherited named-entity checks and returns at once
 * unless they are fully Valid. It then gathers the application's own rule results: source
 * container, bus-cluster names, file-system identifier, TCP and UDP ports. After those it merges
 * the global-property results that the VPU, application-process, target-machine and
 * communication-package validators compute over the same application. ValidateChildren is
 * separate: it hands every child entity to the matching validator's full Validate and nests those
 * results. Each port check builds a fresh port-to-process dictionary on each call, so nothing is
 * shared between calls.
 */
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.CommunicationValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.SimExtValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.TargetMachineValidators;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators
{
    /// <summary>
    /// Has only a private constructor, so callers reach it through the static Instance field; the
    /// class keeps no per-call state, so that one object serves every validation.
    /// </summary>
    internal class ExecutableApplicationValidator : NamedEntityValidator<IExecutableApplication>, IExecutableApplicationValidator
    {
        #region Constructors and destructor

        private ExecutableApplicationValidator() { }

        #endregion


        #region Instance

        /// <summary>
        /// Shared entry point for other validators and for GetNextAutoClusterName below.
        /// </summary>
        internal static ExecutableApplicationValidator Instance = new ExecutableApplicationValidator();

        #endregion

        #region Constants
        /// <summary>
        /// Rule names written into ValidationRuleName of the port results, so the TCP and UDP
        /// checks can be told apart in the output.
        /// </summary>
        private const string ValidationNameUniqueTcpPorts = "ValidateUniqueTcpPorts";
        private const string ValidationNameUniqueUdpPorts = "ValidateUniqueUdpPorts";
        #endregion

        #region Validation methods

        public override ObjectValidationResult ValidateProperties(IExecutableApplication executableApplication, ValidationPhasesEnum phase)
        {
            // Starts from the inherited result and adds every further rule to this same object.
            ObjectValidationResult objectValidationResult = base.ValidateProperties(executableApplication, phase);

            // Any level other than Valid, a warning included, returns only the inherited results
            // and skips every check below.
            if (objectValidationResult.GlobalLevel != ValidationResultLevelsEnum.Valid)
            {
                return objectValidationResult;
            }

            IValidationResult validationResult;

            // The source container is checked only in the Internal and Backend phases; the other
            // checks below run in every phase.
            if (phase == ValidationPhasesEnum.Internal || phase == ValidationPhasesEnum.Backend)
            {
                validationResult = ValidateSourceContainer(executableApplication.SourceContainer);
                objectValidationResult.AddResult(validationResult);
            }

            validationResult = ValidateBusClustersUniqueNames(executableApplication);
            objectValidationResult.AddResult(validationResult);

            #region Properties with intern level restriction for the modified entities

            // The file-system identifier and both port checks run in every phase.
            validationResult = ValidateFileSystemIdentifier(executableApplication);
            objectValidationResult.AddResult(validationResult);

            validationResult = ValidateUniqueTcpPorts(executableApplication);
            objectValidationResult.AddResult(validationResult);

            validationResult = ValidateUniqueUdpPorts(executableApplication);
            objectValidationResult.AddResult(validationResult);
            #endregion

            // Each sibling validator gets the whole application rather than a child, and
            // AddResults merges all of its results into this object.
            ObjectValidationResult vpuValidationResult = VpuValidator<IVpu>.Instance.ValidateGlobalProperties(executableApplication, phase);
            objectValidationResult.AddResults(vpuValidationResult);

            ObjectValidationResult applicationProcessConfigurationValidationResult = ApplicationProcessValidator.Instance.ValidateGlobalProperties(executableApplication, phase);
            objectValidationResult.AddResults(applicationProcessConfigurationValidationResult);

            ObjectValidationResult targetMachineValidationResult = TargetMachineValidator.Instance.ValidateGlobalProperties(executableApplication, phase);
            objectValidationResult.AddResults(targetMachineValidationResult);

            ObjectValidationResult communicationPackageValidationResult = CommunicationPackageValidator.Instance.ValidateGlobalProperties(executableApplication, phase);
            objectValidationResult.AddResults(communicationPackageValidationResult);

            // Duplicate bus-channel names are checked only in the Internal phase; each conflict
            // arrives as its own result and is added one by one.
            if (phase == ValidationPhasesEnum.Internal)
            {
                var busChannelResults = ValidateBusChannelsUniqueNames(executableApplication, phase);
                foreach (var busChannelResult in busChannelResults)
                {
                    objectValidationResult.AddResult(busChannelResult);
                }
            }

            return objectValidationResult;
        }

        /// <summary>
        /// A missing standard communication package still yields Valid, only with a different
        /// reason; Invalid is returned only when a package exists and its name differs from the
        /// resource name.
        /// </summary>
        public IValidationResult ValidateStandardCommunicationPackage(IExecutableApplication executableApplication)
        {
            ValidationResult validationResult = new ValidationResult
            {
                Level = ValidationResultLevelsEnum.Valid,
                ValidationRuleName = nameof(ValidateStandardCommunicationPackage),
                Reason = "The standard communication package is valid."
            };

            if (executableApplication.StandardCommunicationPackage.HasValue == false)
                validationResult.Reason = "No standard communication package found in the system.";

            else if (executableApplication.StandardCommunicationPackage.Value.Name != Resources.StandardCommunicationPackageName)
            {
                validationResult.Level = ValidationResultLevelsEnum.Invalid;
                validationResult.Reason = string.Format(
                    Resources.InvalidCommunicationPackageNameString,
                    Resources.StandardCommunicationPackageName,
                    executableApplication.StandardCommunicationPackage.Value.Name);
            }
            
            return validationResult;
        }

        /// <summary>
        /// XCP backend TCP ports (taken only when BackendTcpEnabled is set) and bypass-service
        /// ports go into one dictionary, so a clash between the two kinds is also caught, even
        /// within a single process. For example, if process A has XCP TCP port 5000 and process B
        /// has bypass port 5000, the second TryAdd fails and the result is Invalid for port 5000.
        /// The first clash found returns at once, so at most one conflict is reported.
        /// </summary>
        public IValidationResult ValidateUniqueTcpPorts(IExecutableApplication executableApplication, ushort? additionalPort = null, string? applicationProcessToIgnore = null)
        {
            ValidationResult validationResult = new ValidationResult();

            validationResult.ValidationRuleName = ValidationNameUniqueTcpPorts;

            Dictionary<ushort, string> processPorts = new Dictionary<ushort, string>();

            foreach (var applicationProcessObj in executableApplication.ApplicationProcesses)
            {
                // Matching uses invariant-culture comparison; the named process's current ports
                // are left out of the set, so a candidate port for that process is not compared
                // with its own old values.
                if (applicationProcessToIgnore != null && string.Equals(applicationProcessObj.Name, applicationProcessToIgnore,StringComparison.InvariantCulture))
                {
                    continue;
                }

                IExperimentationConfiguration configuration = applicationProcessObj.ExperimentConfiguration;

                if (configuration.XcpService.HasValue)
                {
                    var xcpService = configuration.XcpService.Value;

                    if (xcpService.BackendTcpEnabled)
                    {
                        // TryAdd returns false when the port is already a key; the value keeps the
                        // name of the first process that claimed the port.
                        if (processPorts.TryAdd(xcpService.TcpPort, applicationProcessObj.Name) == false)
                        {
                            validationResult.Level = ValidationResultLevelsEnum.Invalid;
                            validationResult.Reason = string.Format(Resources.UniqueTcpPortsViolatedstring
                                , xcpService.TcpPort);

                            return validationResult;
                        }
                    }
                }

                // The bypass port is added whether or not XCP is configured, and after the XCP
                // port, so a process using one port for both is flagged.
                if (configuration.BypassService.HasValue)
                {
                    IBypassService bypassService = applicationProcessObj.ExperimentConfiguration.BypassService.Value;

                    if (processPorts.TryAdd(bypassService.BypassServicePort, applicationProcessObj.Name) == false)
                    {
                        validationResult.Level = ValidationResultLevelsEnum.Invalid;
                        validationResult.Reason = string.Format(Resources.UniqueTcpPortsViolatedstring
                            , bypassService.BypassServicePort);

                        return validationResult;
                    }
                }
            }

            // The candidate port is tested only after all processes are collected, so the error
            // can name the process that holds it. For example, additionalPort 5000 held by process
            // A produces the "already in use" message with 5000 and A.
            if(additionalPort.HasValue)
            {
                // The candidate is stored with an empty process name; the dictionary is discarded
                // on return, so that entry is never read.
                if (processPorts.TryAdd(additionalPort.Value, string.Empty) == false)
                {
                    validationResult.Level = ValidationResultLevelsEnum.Invalid;
                    validationResult.Reason = string.Format(Resources.UniqueTcpPortsPortAlreadyInUseByProcess
                                                         , additionalPort, processPorts[additionalPort.Value]);

                    return validationResult;
                }
            }

            validationResult.Level = ValidationResultLevelsEnum.Valid;
            validationResult.Reason = Resources.UniqueTcpPortsString;

            return validationResult;
        }

        /// <summary>
        /// Works like the TCP check, but only XCP UDP ports are collected, with no enable flag, and
        /// a null port is skipped. TCP and UDP use separate dictionaries, so the same number used
        /// once for TCP and once for UDP is not a conflict.
        /// </summary>
        public IValidationResult ValidateUniqueUdpPorts(IExecutableApplication executableApplication, ushort? additionalPort = null, string? applicationProcessToIgnore = null)
        {
            ValidationResult validationResult = new ValidationResult();
            validationResult.ValidationRuleName = ValidationNameUniqueUdpPorts;

            Dictionary<ushort, string> processPorts = new Dictionary<ushort, string>();

            foreach (var applicationProcessObj in executableApplication.ApplicationProcesses)
            {
                if (applicationProcessToIgnore != null && string.Equals(applicationProcessObj.Name, applicationProcessToIgnore, StringComparison.InvariantCulture))
                {
                    continue;
                }

                if (applicationProcessObj.ExperimentConfiguration.XcpService.HasValue)
                {
                    IXcpService xcpService = applicationProcessObj.ExperimentConfiguration.XcpService.Value;

                    ushort? udpPort = xcpService.UdpPort;

                    if (udpPort != null)
                    {
                        if (processPorts.TryAdd(udpPort.Value, applicationProcessObj.Name) == false)
                        {
                            validationResult.Level = ValidationResultLevelsEnum.Invalid;
                            validationResult.Reason = string.Format(Resources.UniqueUdpPortsViolatedstring
                                , udpPort.Value);

                            return validationResult;
                        }
                    }
                }
            }

            if (additionalPort.HasValue)
            {
                if (processPorts.TryAdd(additionalPort.Value, string.Empty) == false)
                {
                    validationResult.Level = ValidationResultLevelsEnum.Invalid;
                    validationResult.Reason = string.Format(Resources.UniqueUdpPortsPortAlreadyInUseByProcess
                                                         , additionalPort, processPorts[additionalPort.Value]);

                    return validationResult;
                }
            }

            validationResult.Level = ValidationResultLevelsEnum.Valid;
            validationResult.Reason = Resources.UniqueTcpPortsString;

            return validationResult;
        }

        /// <summary>
        /// Uniqueness of cluster names is delegated to the generic collection validator, with the
        /// cluster name as the compared key.
        /// </summary>
        private IValidationResult ValidateBusClustersUniqueNames(IExecutableApplication executableApplication)
        {
            return CollectionUniquePropertyValidator<IBusCluster>.Instance.Validate<IExecutableApplication>(executableApplication.BusClusters, 
                obj => obj.Name, 
                nameof(IBusCluster.Name));
        }

        /// <summary>
        /// Flattens the channels of all clusters, groups them by name and keeps groups with more
        /// than one channel, then splits those groups by protocol and keeps subgroups that still
        /// hold more than one. A CAN and a LIN channel both named Ch1 therefore do not conflict,
        /// but two CAN channels named Ch1 in clusters X and Y do. The queries are deferred, so they
        /// run once for Any and again when the caller iterates the returned results.
        /// </summary>
        private IEnumerable<IValidationResult> ValidateBusChannelsUniqueNames(IExecutableApplication executableApplication, ValidationPhasesEnum phase)
        {
            var nameDuplicates = executableApplication.BusClusters.SelectMany(cluster => cluster.Channels)
                                                  .GroupBy(channel => channel.Name)
                                                  .Where(groupByName => groupByName.Count() > 1);

            var nameAndProtocolDuplicates = nameDuplicates.SelectMany(groupByName => groupByName.GroupBy(channel => channel.Protocol))
                                                         .Where(groupByNameAndProtocol => groupByNameAndProtocol.Count() > 1);

            var conflicts = nameAndProtocolDuplicates.Select(groupByNameAndProtocol => new
            {
                Name = groupByNameAndProtocol.First().Name,
                Protocol = groupByNameAndProtocol.First().Protocol,
                ParentNames = groupByNameAndProtocol.Select(channel => channel.Parent.Name)
            });

            // With no conflicts a single Valid result is returned, so the rule still shows up in
            // the output.
            if (!conflicts.Any())
            {
                return
                    [
                        new ValidationResult()
                        {
                            Level = ValidationResultLevelsEnum.Valid,
                            ValidationRuleName = nameof(ValidateBusChannelsUniqueNames),
                            Reason = Resources.UniqueBusChannelNames,
                        }
                    ];
            }

            // Format protocol names
            Func<BusProtocol, string> formatProtocol = protocol =>
                protocol is BusProtocol.CAN or BusProtocol.CANFD
                    ? protocol.ToString().ToUpper()
                    : protocol.ToString();

            // One Warning, not Invalid, is produced per name-and-protocol group. CAN and CANFD are
            // shown uppercased and other protocols as their enum names. The parent names of the
            // clashing channels are joined with ", ", so a clash inside one cluster lists that
            // cluster twice.
            return conflicts.Select(conflict => new ValidationResult
            {
                Level = ValidationResultLevelsEnum.Warning,
                ValidationRuleName = nameof(ValidateBusChannelsUniqueNames),
                Reason = string.Format(Resources.DuplicateBusChannelNames,
                                       conflict.Name,
                                       formatProtocol(conflict.Protocol),
                                       string.Join(", ", conflict.ParentNames))
            });
        }

        /// <summary>
        /// Checks the identifier the application already has; the null-conditional passes null
        /// instead of throwing here when the application is null.
        /// </summary>
        public IValidationResult ValidateFileSystemIdentifier(IExecutableApplication executableApplication)
            => ValidateNewFileSystemIdentifier(executableApplication, executableApplication?.FileSystemIdentifier);

        /// <summary>
        /// Forwards to the three-argument overload with true, for checking a proposed identifier
        /// before it is assigned.
        /// </summary>
        public IValidationResult ValidateNewFileSystemIdentifier(IExecutableApplication executableApplication, string newFileSystemIdentifier)
            => ValidateNewFileSystemIdentifier(executableApplication, newFileSystemIdentifier, true);

        #endregion

        /// <summary>
        /// A null application yields the is-null error result, and no child validator runs.
        /// </summary>
        public override ObjectValidationResult ValidateChildren(IExecutableApplication executableApplication, ValidationPhasesEnum phase)
        {
            if (executableApplication == null)
            {
                return ReturnIsNullError();
            }
            // The parent result carries the UI name and Id, and each child result is nested under
            // it.
            ObjectValidationResult executableApplicationValidationResult = new ObjectValidationResult() { ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(executableApplication, typeof(IExecutableApplication)), Id = executableApplication.Id.ToString() };

            // Children are validated in this order: processes, target machines, simulator
            // extensions, communication packages, bus clusters. Unlike ValidateProperties there is
            // no early exit, so every child is checked.
            foreach (var childObj in executableApplication.ApplicationProcesses)
            {
               IObjectValidationResult applicationProcessConfigurationValidationResult = ApplicationProcessValidator.Instance.Validate(childObj, phase);
               executableApplicationValidationResult.AddChildResults(applicationProcessConfigurationValidationResult);
            }

            foreach (var childObj in executableApplication.TargetMachines)
            {
                IObjectValidationResult targetMachineConfigurationValidationResult = TargetMachineValidator.Instance.Validate(childObj, phase);
                executableApplicationValidationResult.AddChildResults(targetMachineConfigurationValidationResult);
            }

            foreach (var childObj in executableApplication.SimulatorExtensions)
            {
                IObjectValidationResult simulatorExtensionConfigurationValidationResult = SimulatorExtensionValidator.Instance.Validate(childObj, phase);
                executableApplicationValidationResult.AddChildResults(simulatorExtensionConfigurationValidationResult);
            }

            foreach (var childObj in executableApplication.CommunicationPackages)
            {
                IObjectValidationResult builtInCommunicationPackageConfigurationValidationResult = CommunicationPackageValidator.Instance.Validate(childObj, phase);
                executableApplicationValidationResult.AddChildResults(builtInCommunicationPackageConfigurationValidationResult);
            }

            foreach (var childObj in executableApplication.BusClusters)
            {
                IObjectValidationResult busClusterConfigurationValidationResult = BusClusterValidator.Instance.Validate(childObj, phase);
                executableApplicationValidationResult.AddChildResults(busClusterConfigurationValidationResult);
            }

            return executableApplicationValidationResult;
        }

        /// <summary>
        /// Appends 1, 2, 3 and so on to baseName and returns the first result that no entity
        /// already uses; names are compared with ==, which is ordinal and case-sensitive. With
        /// Cluster_1 and Cluster_2 taken it returns Cluster_3. It fills gaps, so if only Cluster_2
        /// exists it returns Cluster_1.
        /// </summary>
        internal string GetNextAvailableName(string baseName, IEnumerable<INamedSimulationEntity> namedSimulationEntities)
        {
            int number = 0;
            string availableName;
            // The input is turned into an array once, so the repeated Any calls in the loop do not
            // enumerate the source again.
            var entities = namedSimulationEntities as INamedSimulationEntity[] ?? namedSimulationEntities.ToArray();

            do
            {
                // Pre-increment makes numbering start at 1, not 0.
                availableName = baseName + ++number;
            } while (entities.Any(e => e.Name == availableName));

            return availableName;
        }

        /// <summary>
        /// The prefix is the protocol name in upper case plus "Cluster_", so BusProtocol.CAN yields
        /// CANCluster_1 when no cluster has that name yet.
        /// </summary>
        public string GetNextAutoClusterName(IExecutableApplication executableApplication, BusProtocol protocol)
            => Instance.GetNextAvailableName(
                protocol.ToString().ToUpper() + "Cluster_",
                executableApplication.BusClusters);
    }
}
