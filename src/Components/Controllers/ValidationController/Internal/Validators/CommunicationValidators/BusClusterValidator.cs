/*
 * Validates bus clusters: their own properties, their channels and proposed changes to their name
 * or protocol. ValidateProperties runs the base named-entity checks, then protocol consistency,
 * Ethernet MAC uniqueness, channel name uniqueness and non-empty channels, folding each result
 * into one ObjectValidationResult. ValidateChildren hands each channel to BusChannelValidator.
 * ValidateNewName and ValidateNewProtocol check a proposed value before it is applied;
 * ValidateProtocol reuses ValidateNewProtocol with the cluster's current protocol.
 */
namespace torneTec.Veos.Components.ValidationController.Internal.Validators.CommunicationValidators
{
    using torneTec.Veos.Components.ValidationController.Enums;
    using torneTec.Veos.Components.ValidationController.Interfaces;
    using torneTec.Veos.Components.ValidationController.Interfaces.Validators.CommunicationValidators;
    using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
    using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
    using torneTec.Veos.Components.ValidationController.Properties;
    using torneTec.Veos.Libraries.DataModel;
    using System.Collections.Generic;
    using System.Linq;

    internal class BusClusterValidator : NamedEntityValidator<IBusCluster>, IBusClusterValidator
    {
        /// <summary>
        /// Shared instance; the constructor is private, so callers use this field instead of
        /// creating validators.
        /// </summary>
        internal static BusClusterValidator Instance = new BusClusterValidator();

        private BusClusterValidator()
        {
        }

        public override ObjectValidationResult ValidateChildren(IBusCluster busCluster, ValidationPhasesEnum phase)
        {
            if (busCluster is null)
            {
                return ReturnIsNullError();
            }

            // The result carries the cluster's UI name and id so each channel result added below
            // is grouped under this cluster.
            ObjectValidationResult result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(busCluster, typeof(IBusCluster)),
                Id = busCluster.Id.ToString()
            };

            foreach (IBusChannel channel in busCluster.Channels)
            {
                var childResult = BusChannelValidator.Instance.Validate(channel, phase);
                result.AddChildResults(childResult);
            }

            return result;
        }

        public override ObjectValidationResult ValidateProperties(IBusCluster namedEntity, ValidationPhasesEnum phase)
        {
            if (namedEntity is null)
            {
                return ReturnIsNullError();
            }

            ObjectValidationResult result = base.ValidateProperties(namedEntity, phase);

            IValidationResult validationResult = ValidateProtocol(namedEntity);
            result.AddResult(validationResult);

            // MAC uniqueness is checked only for Ethernet clusters; for other protocols no result
            // is added for this rule.
            if (namedEntity.Protocol == BusProtocol.Ethernet)
            {
                validationResult = ValidateEthernetClusterUniqueMacAddresses(namedEntity);
                result.AddResult(validationResult);
            }

            validationResult = ValidateBusChannelUniqueNames(namedEntity);
            result.AddResult(validationResult);

            validationResult = ValidateBusChannelsNotEmpty(namedEntity);
            result.AddResult(validationResult);

            return result;
        }

        public override IValidationResult ValidateNewName(IBusCluster busCluster, string newName)
        {
            if (busCluster is null)
            {
                // A null cluster yields the first property result of the null error, or null if
                // that error has no property results.
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            // Base name rules run first; on any non-success level that result is returned and the
            // sibling uniqueness check is skipped.
            var validationResult = base.ValidateNewName(busCluster, newName);
            if (validationResult.Level != ValidationResultLevelsEnum.Success)
            {
                return validationResult;
            }

            // Without a parent there are no sibling clusters, so only the base rules apply.
            if (busCluster.Parent != null)
            {
                validationResult = ValidateBusClusterUniqueNames(busCluster, newName);
                if (validationResult.Level != ValidationResultLevelsEnum.Success)
                {
                    return validationResult;
                }
            }

            return new ValidationResult() { ValidationRuleName = "BusClusterNewName", Level = ValidationResultLevelsEnum.Success, Reason = string.Format(Resources.ValidNameString, newName) };
        }

        private IValidationResult ValidateProtocol(IBusCluster busCluster)
        {
            // The cast relies on ValidateNewProtocol returning a ValidationResult; only the rule
            // name is changed so the current protocol check reports under its own rule.
            var result = (ValidationResult)ValidateNewProtocol(busCluster, busCluster.Protocol);
            result.ValidationRuleName = ValidationControllerPart.userInterfaceTypeNames[typeof(IBusCluster)] + ".ValidateProtocol";
            return result;
        }

        private IValidationResult ValidateBusChannelsNotEmpty(IBusCluster busCluster)
        {
            var result = new ValidationResult()
            {
                ValidationRuleName = "ValidateBusChannelsNotEmpty"
            };

            if (busCluster.Channels.Count > 0)
            {
                result.Level = ValidationResultLevelsEnum.Success;
                result.Reason = string.Format(Resources.NumberOfElementsString, busCluster.Channels.Count);
            }
            else
            {
                // Zero channels is rated Emergency, the same level as a connected channel whose
                // protocol differs from the cluster's.
                result.Level = ValidationResultLevelsEnum.Emergency;
                result.Reason = string.Format(Resources.NoElementExistsString, ValidationControllerPart.userInterfaceTypeNames[typeof(IBusChannel)], ValidationControllerPart.userInterfaceTypeNames[typeof(IBusCluster)]);
            }
            return result;
        }

        private IValidationResult ValidateBusChannelUniqueNames(IBusCluster busCluster)
        {
            // Names are trimmed before comparison, so "Ch1" and "Ch1 " count as duplicates.
            return CollectionUniquePropertyValidator<IBusChannel>.Instance.Validate<IBusCluster>(busCluster.Channels,
                                                                                    o => o.Name.Trim(),
                                                                                    nameof(IBusChannel.Name));
        }

        private IValidationResult ValidateBusClusterUniqueNames(IBusCluster busCluster, string newName)
        {
            // The cluster being renamed is mapped to the proposed name and every sibling to its
            // current name, so the check answers whether the rename would collide; e.g. renaming
            // "A" to "B " fails when a sibling is named "B".
            return CollectionUniquePropertyValidator<IBusCluster>.Instance.Validate<IExecutableApplication>(busCluster.Parent.BusClusters,
                                                                                     o => o == busCluster ? newName.Trim() : o.Name.Trim(),
                                                                                     nameof(IBusCluster.Name));
        }

        private IValidationResult ValidateEthernetClusterUniqueMacAddresses(IBusCluster busCluster)
        {
            var result = new ValidationResult()
            {
                ValidationRuleName = ValidationControllerPart.userInterfaceTypeNames[typeof(IBusCluster)] + ".ValidateEthernetClusterUniqueMacAddresses"
            };
            // Arrays as keys compare by reference, so lookups are done by content in
            // CheckOrAddMacAddress and the dictionary serves as a list of address/owner pairs.
            Dictionary<byte[], string> usedMacAddresses = new Dictionary<byte[], string>();
            foreach (IBusConnectorSettings settings in busCluster.Channels.SelectMany(c => c.ConnectorReferences).Select(r => r.BusConnectorSettings).Where(s => s is IEthBusConnectorSettings))
            {
                // Connector settings in D_NET operation mode are left out of the MAC check.
                if (((IEthBusConnectorSettings)settings).OperationMode != EthOperationMode.D_NET)
                {
                    string vpuName = settings.Parent.Parent.Name;
                    string connectorName = settings.Parent.Name;
                    // Raw connectors contribute one MAC address; a false return means the address
                    // was new and was recorded, so the loop moves on, while true means a duplicate
                    // has already been written into result.
                    if (settings is IEthRawConnectorSettings rawSettings)
                    {
                        var macAddress = rawSettings.MacAddress;
                        if (!CheckOrAddMacAddress(result, usedMacAddresses, macAddress, connectorName + " (VPU: " + vpuName + ")", busCluster.Name))
                        {
                            continue;
                        }
                        return result;
                    }
                    else if (settings is IEthStackConnectorSettings stackSettings)
                    {
                        // Stack connectors contribute one address per network interface, so two
                        // interfaces of the same connector with equal addresses are also reported
                        // as duplicates.
                        foreach (var macAddress in stackSettings.NetworkInterfaces.Select(n => n.MacAddress))
                        {
                            if (CheckOrAddMacAddress(result, usedMacAddresses, macAddress, connectorName + " (VPU: " + vpuName + ")", busCluster.Name))
                            {
                                return result;
                            }
                        }
                    }
                }
            }
            // Reached only when no duplicate was found; the first duplicate ends the method with
            // an Error result.
            result.Level = ValidationResultLevelsEnum.Success;
            result.Reason = string.Format(Resources.NoDuplicatedMACAddressInEthCluster, busCluster.Name);
            return result;
        }

        /// <summary>
        /// Returns true and sets result to Error when the address is already recorded; otherwise
        /// records it with its connector label and returns false.
        /// </summary>
        private bool CheckOrAddMacAddress(ValidationResult result, Dictionary<byte[], string> usedMacAddresses, byte[] macAddress, string connectorName, string busClusterName)
        {
            // Linear search comparing bytes; e.g. a second connector with the same six bytes as
            // "Eth1 (VPU: V1)" finds that label and the reason names both connectors and the
            // cluster.
            string otherConnector = usedMacAddresses.FirstOrDefault(e => macAddress.SequenceEqual(e.Key)).Value;
            if (otherConnector != null)
            {
                result.Level = ValidationResultLevelsEnum.Error;
                result.Reason = string.Format(Resources.DuplicatedMACAddressInEthCluster, connectorName, otherConnector, busClusterName);
                return true;
            }
            usedMacAddresses.Add(macAddress, connectorName);
            return false;
        }

        public IValidationResult ValidateNewProtocol(IBusCluster busCluster, BusProtocol newProtocol)
        {
            var result = new ValidationResult()
            {
                ValidationRuleName = ValidationControllerPart.userInterfaceTypeNames[typeof(IBusCluster)] + ".ValidateNewProtocol"
            };

            // The first channel with a different protocol decides the result and later channels
            // are not examined; with no channels the result is Success.
            foreach (var channel in busCluster.Channels)
            {
                if (channel.Protocol != newProtocol)
                {
                    // A channel that already has connector references makes the mismatch an
                    // Emergency; an unconnected one only an Error.
                    if (channel.ConnectorReferences.Count > 0)
                    {
                        result.Level = ValidationResultLevelsEnum.Emergency;
                        result.Reason = string.Format(Resources.DifferentProtocolClusterChannelString, ValidationControllerPart.userInterfaceTypeNames[typeof(IBusChannel)], ValidationControllerPart.userInterfaceTypeNames[typeof(IBusCluster)]);
                        return result;
                    }
                    else
                    {
                        result.Level = ValidationResultLevelsEnum.Error;
                        result.Reason = string.Format(Resources.DifferentProtocolClusterChannelNotConnectedString, ValidationControllerPart.userInterfaceTypeNames[typeof(IBusChannel)], ValidationControllerPart.userInterfaceTypeNames[typeof(IBusCluster)]);
                        return result;
                    }
                }
            }
            result.Level = ValidationResultLevelsEnum.Success;
            result.Reason = string.Format(Resources.SameProtocolClusterChannelString, ValidationControllerPart.userInterfaceTypeNames[typeof(IBusCluster)], ValidationControllerPart.userInterfaceTypeNames[typeof(IBusChannel)]);
            return result;
        }

        public string GetNextAutoChannelName(IBusCluster busCluster)
        {
            // The prefix is the upper-cased protocol name plus "Channel_", e.g. "ETHERNETChannel_"
            // for Ethernet, passed with the existing channels to the shared name generator.
            return ExecutableApplicationValidator.Instance.GetNextAvailableName(busCluster.Protocol.ToString().ToUpper() + "Channel_", busCluster.Channels);
        }
    }
}
