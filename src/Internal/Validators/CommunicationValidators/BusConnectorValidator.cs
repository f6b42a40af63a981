/*
 * Validates bus connectors from the data model and reports each check as a result with a level and
 * a resource-based reason. ValidateProperties is the main path: it takes the base named-entity
 * results, then checks origin, then protocol agreement with a connected channel, then settings.
 * Settings checks branch by protocol into CAN data-phase baud rate checks or Ethernet MAC,
 * interface, VLAN and IP configuration checks. For baud rates the phase sets severity: RtImport
 * gives InvalidDefault, other phases give AtLeastOnceInvalid. The public single-result methods
 * cover CAN settings, disconnecting a channel and new channel connections, and all callers share
 * one static instance.
 */
using System;
using System.Linq;
using torneTec.Veos.Components.Foundation;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.CommunicationValidators;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.CommunicationValidators
{
    /// <summary>
    /// Stateless validator, so the single shared instance can serve every connector.
    /// </summary>
    internal class BusConnectorValidator : NamedEntityValidator<IBusConnector>, IBusConnectorValidator
    {
        /// <summary>
        /// Private so that the static Instance below is the only way to obtain a validator.
        /// </summary>
        private BusConnectorValidator() { }

        internal static BusConnectorValidator Instance = new BusConnectorValidator();

        /// <summary>
        /// Performs no child checks; it only returns an empty result tagged with the connector's UI
        /// name and Id so it can be grouped with other object results.
        /// </summary>
        public override ObjectValidationResult ValidateChildren(IBusConnector connector, ValidationPhasesEnum phase)
        {
            if (connector == null)
            {
                return ReturnIsNullError();
            }

            return new ObjectValidationResult()
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(connector, typeof(IBusConnector)),
                Id = connector.Id.ToString()
            };
        }

        /// <inheritdoc />
        public override ObjectValidationResult ValidateProperties(IBusConnector connector, ValidationPhasesEnum phase)
        {
            // The connector must be non-null from here on, because Origin, ChannelReference and
            // BusConnectorSettings are read directly below.
            var result = base.ValidateProperties(connector, phase);

            var currentResult = ValidateBusConnectorOrigin(connector);
            result.AddResult(currentResult);

            // The protocol comparison needs the connected channel, so it runs only when a channel
            // reference is present; reading Value without one would throw.
            if (connector.ChannelReference.HasValue)
            {
                currentResult = ValidateProtocol(connector);
                result.AddResult(currentResult);
            }

            // Settings checks yield a whole object result rather than one rule, hence AddResults
            // instead of AddResult.
            var validationResult = ValidateBusConnectorSettings(connector, phase);
            result.AddResults(validationResult);

            return result;
        }

        private IObjectValidationResult ValidateBusConnectorSettings(IBusConnector connector, ValidationPhasesEnum phase)
        {
            var result = new ObjectValidationResult();
            // The default baud rate is checked for every protocol before the protocol-specific
            // checks are added.
            var currentResult = ValidateDefaultBaudRate(connector, phase);
            result.AddResult(currentResult);

            // LIN, MOST and J1939 get only the default baud rate check; a protocol value outside
            // the listed cases throws ArgumentOutOfRangeException.
            switch (connector.Protocol)
            {
                case BusProtocol.CAN:
                    // The as-cast hands the settings on as CAN settings, so a CAN connector is
                    // expected to carry ICanBusConnectorSettings.
                    result.AddResult(ValidateDataPhaseBaudRate(connector, connector.BusConnectorSettings as ICanBusConnectorSettings, phase));
                    break;
                case BusProtocol.ETH:
                    // The direct cast throws InvalidCastException if an Ethernet connector carries
                    // settings of another type.
                    result.AddResults(ValidateEthBusConnectorSettings((IEthBusConnectorSettings)connector.BusConnectorSettings));
                    break;
                case BusProtocol.LIN:
                case BusProtocol.MOST:
                case BusProtocol.J1939:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        private IObjectValidationResult ValidateEthBusConnectorSettings(IEthBusConnectorSettings busConnectorSettings)
        {
            var result = new ObjectValidationResult();

            // Raw settings only need a valid MAC, while stack settings need at least one network
            // interface and each interface is then checked in turn; settings matching neither type
            // add no results.
            switch (busConnectorSettings)
            {
                case IEthRawConnectorSettings rawSettings:
                    result.AddResult(ValidateEthernetMacAddressLength(rawSettings.MacAddress));
                    break;
                case IEthStackConnectorSettings stackSettings:
                    result.AddResult(ValidateNumberOfEthNetworkInterfaces(stackSettings));
                    foreach (var networkInterface in stackSettings.NetworkInterfaces)
                    {
                        result.AddResults(ValidateEthNetworkInterface(networkInterface));
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Collects the interface's own MAC check, then the results for each VLAN, then the results
        /// for each IP configuration held directly on the interface.
        /// </summary>
        private IObjectValidationResult ValidateEthNetworkInterface(IEthNetworkInterface networkInterface)
        {
            var result = new ObjectValidationResult();
            result.AddResult(ValidateEthernetMacAddressLength(networkInterface.MacAddress));
            foreach (var vlan in networkInterface.VLanInterfaces)
            {
                result.AddResults(ValidateEthVlanInterface(vlan));
            }
            foreach (var ipConfiguration in networkInterface.IPConfigurations)
            {
                result.AddResults(ValidateEthIpConfiguration(ipConfiguration));
            }

            return result;
        }

        /// <summary>
        /// A MAC address must be exactly 6 bytes; for example a null array or an 8-byte array gives
        /// InvalidDefault, while a 6-byte array gives Valid.
        /// </summary>
        private IValidationResult ValidateEthernetMacAddressLength(byte[] macAddress)
        {
            // The initial Valid level is always overwritten by one of the two branches below.
            ValidationResult validationResult = new ValidationResult
            {
                ValidationRuleName = nameof(this.ValidateEthernetMacAddressLength),
                Level = ValidationResultLevelsEnum.Valid
            };

            if (macAddress == null || macAddress.Length != 6)
            {
                validationResult.Level = ValidationResultLevelsEnum.InvalidDefault;
                validationResult.Reason = Resources.InvalideMacAddressLength;
            }
            else
            {
                validationResult.Level = ValidationResultLevelsEnum.Valid;
                validationResult.Reason = Resources.ValidMacAddressLength;
            }

            return validationResult;
        }

        private IObjectValidationResult ValidateEthVlanInterface(IEthVLanInterface vLanInterface)
        {
            var result = new ObjectValidationResult();
            result.AddResult(ValidateNumberOfIpConfigurationsForVlan(vLanInterface));
            foreach (var config in vLanInterface.IPConfigurations)
            {
                result.AddResults(ValidateEthIpConfiguration(config));
            }

            return result;
        }

        private IObjectValidationResult ValidateEthIpConfiguration(IEthIPConfiguration ipconfig)
        {
            var result = new ObjectValidationResult();
            ValidationResult singleResult = new ValidationResult
            {
                Level = ValidationResultLevelsEnum.Valid,
                ValidationRuleName = nameof(this.ValidateBusConnectorSettings),
                Reason = "nothing checked."
            };
            result.AddResult(singleResult);
            return result;
        }

        /// <summary>
        /// Zero network interfaces gives InvalidDefault, and any non-empty collection is Valid.
        /// </summary>
        private IValidationResult ValidateNumberOfEthNetworkInterfaces(IEthStackConnectorSettings busConnectorSettings)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = nameof(this.ValidateNumberOfEthNetworkInterfaces)
            };
            if (busConnectorSettings.NetworkInterfaces.Any() == false)
            {
                validationResult.Level = ValidationResultLevelsEnum.InvalidDefault;
                validationResult.Reason = Resources.InvalidNumberOfEthNetworkIf;
            }
            else
            {
                validationResult.Level = ValidationResultLevelsEnum.Valid;
                validationResult.Reason = Resources.ValidNumberOfEthNetworkIf;
            }

            return validationResult;
        }

        /// <summary>
        /// Every VLAN needs at least one IP configuration; the VLAN name is formatted into the
        /// reason in both outcomes so the user can tell which VLAN is meant.
        /// </summary>
        private IValidationResult ValidateNumberOfIpConfigurationsForVlan(IEthVLanInterface vLanInterface)
        {
            var validationResult = new ValidationResult
            {
                ValidationRuleName = nameof(this.ValidateNumberOfIpConfigurationsForVlan)
            };
            if (vLanInterface.IPConfigurations.Any() == false)
            {
                validationResult.Level = ValidationResultLevelsEnum.InvalidDefault;
                validationResult.Reason = string.Format(Resources.InValidNumberOfIpConfigsForVLan, vLanInterface.Name);
            }
            else
            {
                validationResult.Level = ValidationResultLevelsEnum.Valid;
                validationResult.Reason = string.Format(Resources.ValidNumberOfIpConfigsForVLan, vLanInterface.Name);
            }

            return validationResult;
        }

        /// <summary>
        /// Validates the bus connector origin.
        /// </summary>
        private IValidationResult ValidateBusConnectorOrigin(IBusConnector connector)
        {
            // Any non-empty origin is accepted; a null or empty origin gives InvalidDefault.
            var result = new ValidationResult
            {
                ValidationRuleName = nameof(this.ValidateBusConnectorOrigin)
            };

            if (string.IsNullOrEmpty(connector.Origin) == false)
            {
                result.Level = ValidationResultLevelsEnum.Valid;
                result.Reason = string.Format(Resources.ValidOriginString, connector.Origin);
            }
            else
            {
                result.Level = ValidationResultLevelsEnum.InvalidDefault;
                result.Reason = Resources.InvalidOriginString;
            }

            return result;
        }

        /// <summary>
        /// Checks proposed CAN settings and returns the first failing rule or the data-phase
        /// result; the default baud rate is read from the connector's current settings, while the
        /// data-phase check uses the canSettings argument.
        /// </summary>
        public IValidationResult ValidateCanBusConnectorSettings(IBusConnector connector, ICanBusConnectorSettings canSettings)
        {
            // Both null guards report the null error for IBusConnector and return only its first
            // property result, which may be null if that result has none.
            if (connector == null)
            {
                return ReturnIsNullError(typeof(IBusConnector)).PropertyResults.FirstOrDefault();
            }

            if (canSettings == null)
            {
                return ReturnIsNullError(typeof(IBusConnector)).PropertyResults.FirstOrDefault();
            }

            // CAN settings make sense only on a CAN connector, so any other protocol is rejected
            // before the baud rates are looked at.
            if (connector.Protocol != BusProtocol.CAN)
            {
                return new ValidationResult()
                {
                    Level = ValidationResultLevelsEnum.InvalidDefault,
                    ValidationRuleName = nameof(this.ValidateCanBusConnectorSettings),
                    Reason = Resources.CanSettingsForCanBusses
                };
            }

            // The phase is fixed to Cdm here, so a non-positive baud rate reports
            // AtLeastOnceInvalid rather than InvalidDefault.
            IValidationResult result = ValidateDefaultBaudRate(connector, ValidationPhasesEnum.Cdm);
            // Stops at the first non-valid rule, so a bad default baud rate hides the data-phase
            // result.
            if (result.Level != ValidationResultLevelsEnum.Valid)
            {
                return result;
            }

            return ValidateDataPhaseBaudRate(connector, canSettings, ValidationPhasesEnum.Cdm);
        }

        private IValidationResult ValidateDataPhaseBaudRate(IBusConnector connector, ICanBusConnectorSettings canBusConnectorSettings, ValidationPhasesEnum phase)
        {
            var result = new ValidationResult
            {
                ValidationRuleName = nameof(this.ValidateDataPhaseBaudRate)
            };

            // Classic mode needs no data-phase rate and is always valid; CAN_FD needs a positive
            // one; any other mode throws ArgumentOutOfRangeException.
            switch (canBusConnectorSettings.OperationMode)
            {
                case CanBusOperationMode.Classic:
                    result.Level = ValidationResultLevelsEnum.Valid;
                    result.Reason = string.Format(Resources.CanFdValidBaudRateString, connector.Name);
                    break;
                case CanBusOperationMode.CAN_FD:
                    if (canBusConnectorSettings.DataPhaseBaudRate <= 0)
                    {
                        // Example: CAN_FD with DataPhaseBaudRate 0 gives InvalidDefault during
                        // RtImport and AtLeastOnceInvalid in any other phase.
                        result.Level = phase == ValidationPhasesEnum.RtImport ? ValidationResultLevelsEnum.InvalidDefault : ValidationResultLevelsEnum.AtLeastOnceInvalid;
                        result.Reason = string.Format(Resources.CanFdInvalidBaudRateString, connector.Name, canBusConnectorSettings.DataPhaseBaudRate.ToString());
                    }
                    else
                    {
                        result.Level = ValidationResultLevelsEnum.Valid;
                        result.Reason = string.Format(Resources.CanFdValidBaudRateString, connector.Name);
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        /// <summary>
        /// Validates the default baud rate.
        /// </summary>
        private IValidationResult ValidateDefaultBaudRate(IBusConnector connector, ValidationPhasesEnum validationPhasesEnum)
        {
            var result = new ValidationResult
            {
                ValidationRuleName = nameof(this.ValidateDefaultBaudRate)
            };

            // A value of 0 or below is invalid, and as with the data phase the severity depends on
            // whether the phase is RtImport.
            if (connector.BusConnectorSettings.DefaultBaudRate <= 0)
            {
                result.Level = validationPhasesEnum == ValidationPhasesEnum.RtImport ? ValidationResultLevelsEnum.InvalidDefault : ValidationResultLevelsEnum.AtLeastOnceInvalid;
                result.Reason = string.Format(Resources.InvalidDefaultBaudRateString, connector.BusConnectorSettings.DefaultBaudRate);
            }
            else
            {
                result.Level = ValidationResultLevelsEnum.Valid;
                result.Reason = string.Format(Resources.ValidDefaultBaudRateString, connector.BusConnectorSettings.DefaultBaudRate);
            }

            return result;
        }

        /// <summary>
        /// Validates the protocol.
        /// </summary>
        private IValidationResult ValidateProtocol(IBusConnector connector)
        {
            // The rule is reported under this fixed name rather than the method name.
            var result = new ValidationResult
            {
                ValidationRuleName = "ValidateSameProtocolAsChannel"
            };

            // Only called when ChannelReference has a value, so Value is safe to read here.
            if (connector.Protocol == connector.ChannelReference.Value.Protocol)
            {
                result.Level = ValidationResultLevelsEnum.Valid;
                // The UI type names come from a lookup keyed by interface type, so both
                // IBusConnector and IBusChannel must have entries there.
                result.Reason = string.Format(Resources.SameProtocolString, ValidationControllerPart.userInterfaceTypeNames[typeof(IBusConnector)], ValidationControllerPart.userInterfaceTypeNames[typeof(IBusChannel)], connector.Protocol);
            }
            else
            {
                result.Level = ValidationResultLevelsEnum.InvalidDefault;
                result.Reason = string.Format(Resources.DifferentProtocolsString, ValidationControllerPart.userInterfaceTypeNames[typeof(IBusConnector)], ValidationControllerPart.userInterfaceTypeNames[typeof(IBusChannel)], connector.Protocol, connector.ChannelReference.Value.Protocol);
            }

            return result;
        }

        /// <summary>
        /// Disconnecting is valid only if the connector is currently attached to exactly the given
        /// channel.
        /// </summary>
        public IValidationResult ValidateDisconnectingChannel(IBusConnector connector, IBusChannel channel)
        {
            if (connector == null)
            {
                return ReturnIsNullError(typeof(IBusConnector)).PropertyResults.FirstOrDefault();
            }

            if (channel == null)
            {
                return ReturnIsNullError(typeof(IBusChannel)).PropertyResults.FirstOrDefault();
            }

            // Covers both a connector with no channel and one attached to a different channel;
            // either case gives InvalidDefault.
            if (!connector.ChannelReference.HasValue || connector.ChannelReference.Value != channel)
            {
                return new ValidationResult()
                {
                    ValidationRuleName = nameof(this.ValidateDisconnectingChannel),
                    Level = ValidationResultLevelsEnum.InvalidDefault,
                    Reason = Resources.InvalidDisconnectingNotConnectedElements
                };
            }

            return new ValidationResult()
            {
                ValidationRuleName = nameof(this.ValidateDisconnectingChannel),
                Level = ValidationResultLevelsEnum.Valid,
                Reason = string.Format(Resources.Valid2DisconnectString, connector.Name, channel.Name)
            };
        }

        /// <summary>
        /// Validates the new channel connection.
        /// </summary>
        public IValidationResult ValidateNewChannelConnection(IBusConnector connector, IBusChannel channel)
        {
            // Unlike the other public methods, these null guards call ReturnIsNullError without a
            // type argument.
            if (connector == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            if (channel == null)
            {
                return ReturnIsNullError().PropertyResults.FirstOrDefault();
            }

            var result = new ValidationResult
            {
                ValidationRuleName = nameof(this.ValidateNewChannelConnection)
            };

            // A connector that already references a channel is rejected whatever the protocols
            // are, so it has to be disconnected first.
            if (connector.ChannelReference.HasValue)
            {
                result.Level = ValidationResultLevelsEnum.InvalidDefault;
                result.Reason = string.Format(Resources.HasReferenceConnectorString, ValidationControllerPart.userInterfaceTypeNames[typeof(IBusConnector)]);
            }
            else if (connector.Protocol == channel.Protocol)
            {
                // On LIN a connector in Master mode may not join a channel that already has a
                // master; the reason reports the count after joining, for example 1 existing
                // master gives 2.
                if (connector.Protocol == BusProtocol.LIN)
                {
                    int numberOfMasters = BusChannelValidator.ComputeNumberOfMastersInLin(channel);
                    if (numberOfMasters > 0)
                    {
                        // The direct cast assumes a LIN connector carries ILinBusConnectorSettings
                        // and throws InvalidCastException otherwise.
                        if (((ILinBusConnectorSettings)connector.BusConnectorSettings).OperationMode == LinBusOperationMode.Master)
                        {
                            result.Level = ValidationResultLevelsEnum.AtLeastOnceInvalid;
                            result.Reason = string.Format(Resources.InvalidMasterConnectorsNumber, numberOfMasters + 1);
                            return result;
                        }
                    }
                }

                // different channel baudrates
                ulong? notSharedBaudRate = BusChannelValidator.TryGetDifferentBaudRate(channel, connector.BusConnectorSettings.DefaultBaudRate);
                // A value here is the channel rate that differs from this connector's default; for
                // example a connector at 500000 joining a channel using 250000 gives
                // AtLeastOnceInvalid naming both rates.
                if (notSharedBaudRate.HasValue)
                {
                    result.Level = ValidationResultLevelsEnum.AtLeastOnceInvalid;
                    result.Reason = string.Format(Resources.DifferentBaudRatesInChannel, connector.BusConnectorSettings.DefaultBaudRate, notSharedBaudRate.Value);
                    return result;
                }

                // Reached only when the protocols match, no extra LIN master would be added and no
                // differing baud rate was found.
                result.Level = ValidationResultLevelsEnum.Valid;
                result.Reason = string.Format(Resources.SameProtocolString, ValidationControllerPart.userInterfaceTypeNames[typeof(IBusConnector)], ValidationControllerPart.userInterfaceTypeNames[typeof(IBusChannel)], connector.Protocol);
            }
            else
            {
                // Mismatched protocols give InvalidDefault, and both protocols appear in the
                // reason.
                result.Level = ValidationResultLevelsEnum.InvalidDefault;
                result.Reason = string.Format(Resources.DifferentProtocolsString, ValidationControllerPart.userInterfaceTypeNames[typeof(IBusConnector)], ValidationControllerPart.userInterfaceTypeNames[typeof(IBusChannel)], connector.Protocol, channel.Protocol);
            }

            return result;
        }
    }
}
