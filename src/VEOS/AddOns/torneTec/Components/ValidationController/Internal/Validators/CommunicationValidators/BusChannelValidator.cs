/*
 * Validates a bus channel. Property validation starts from the base named-entity results and adds
 * three rules: one LIN master (LIN channels only), matching default baud rates, and at least one
 * connected connector. ValidateNewName applies the base name rule first, then checks uniqueness
 * among the sibling channels of the parent cluster using the proposed name. The checks for
 * connecting and disconnecting a connector are passed to BusConnectorValidator with the arguments
 * in connector-first order. The master count and the baud-rate comparison are internal static
 * helpers that can be called without the instance.
 */
using System;
using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.CommunicationValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.CommunicationValidators;

/// <summary>
/// Validates the general properties of the bus channels.
/// </summary>
internal class BusChannelValidator : NamedEntityValidator<IBusChannel>, IBusChannelValidator
{
    /// <summary>
    /// Because the constructor is private, this field is the only way to obtain the validator.
    /// </summary>
    internal static BusChannelValidator Instance = new BusChannelValidator();

    private BusChannelValidator()
    {
    }

    public override ObjectValidationResult ValidateChildren(IBusChannel busChannel,
        ValidationPhasesEnum phase)
    {
        if (busChannel == null)
        {
            // A null channel gets the base null-error result and no further checks.
            return ReturnIsNullError();
        }

        var result = new ObjectValidationResult
        {
            ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(busChannel, typeof(IBusChannel)),
            Id = busChannel.Id.ToString(),
        };

        // No child objects are validated, so the result only identifies the channel.
        return result;
    }

    public override ObjectValidationResult ValidateProperties(
        IBusChannel busChannel,
        ValidationPhasesEnum phase)
    {
        // The base result object is the container that the added rules are appended to.
        var result = base.ValidateProperties(busChannel, phase);

        if (busChannel.Protocol == BusProtocol.Lin)
        {
            var linResult = ValidateLinChannelSinglMaster(busChannel, phase);
            result.AddResult(linResult);
        }

        var sameDefaultBaudRateResult = ValidateSameDefaultBaudRate(busChannel, phase);
        result.AddResult(sameDefaultBaudRateResult);

        var busConnectorsNotEmptyResult = ValidateBusConnectorsNotEmpty(busChannel);
        result.AddResult(busConnectorsNotEmptyResult);

        return result;
    }

    private IValidationResult ValidateBusConnectorsNotEmpty(IBusChannel busChannel)
    {
        var result = new ValidationResult
        {
            ValidationRuleName = nameof(ValidateBusConnectorsNotEmpty)
        };

        // Any connector count above zero is Info and reports the count. Zero connectors is an
        // Error whose message uses the UI type names from userInterfaceTypeNames.
        if (busChannel.ConnectorReferences.Count > 0)
        {
            result.Level = ValidationResultLevelsEnum.Info;
            result.Reason = string.Format(Resources.NumberOfElementsString, busChannel.ConnectorReferences.Count);
        }
        else
        {
            result.Level = ValidationResultLevelsEnum.Error;
            result.Reason = string.Format(
                Resources.NoElementExistsString,
                ValidationControllerPart.userInterfaceTypeNames[typeof(IBusConnector)],
                ValidationControllerPart.userInterfaceTypeNames[typeof(IBusChannel)]);
        }

        return result;
    }

    public override IValidationResult ValidateNewName(IBusChannel busChannel, string newName)
    {
        if (busChannel == null)
        {
            // Unwraps the first property-level result of the null error to fit the single-result
            // return type.
            return ReturnIsNullError().PropertyResults.FirstOrDefault();
        }

        var result = base.ValidateNewName(busChannel, newName);
        
        // A Warning or Error from the base name rule is returned at once, so uniqueness is checked
        // only for names that pass it.
        if (result.Level != ValidationResultLevelsEnum.Info)
        {
            return result;
        }

        // A channel with no parent cluster has no siblings, so the uniqueness check is skipped.
        if (busChannel.Parent != null)
        {
            result = ValidateBusChannelUniqueNames(busChannel, newName);
            if (result.Level != ValidationResultLevelsEnum.Info)
            {
                return result;
            }
        }

        return new ValidationResult
        {
            ValidationRuleName = "BusChannelNewName",
            Level = ValidationResultLevelsEnum.Info,
            Reason = string.Format(Resources.ValidNameString, newName)
        };
    }

    private IValidationResult ValidateBusChannelUniqueNames(IBusChannel busChannel, string newName)
    {
        // The renamed channel is keyed by the proposed name and its siblings by their current
        // names, all trimmed. For example, renaming to "Ch1 " collides with a sibling named "Ch1".
        return CollectionUniquePropertyValidator<IBusChannel>.Instance.Validate<IBusCluster>(busChannel.Parent.Channels,
            o => o == busChannel ? newName.Trim() : o.Name.Trim(),
            "Name");
    }

    private IValidationResult ValidateSameDefaultBaudRate(
        IBusChannel busChannel,
        ValidationPhasesEnum phase)
    {
        // This preset Info result is returned unchanged when the channel has no connector
        // references.
        var result = new ValidationResult
        {
            ValidationRuleName = nameof(ValidateSameDefaultBaudRate),
            Level = ValidationResultLevelsEnum.Info,
            Reason = Resources.NoBuConnectorConnected
        };

        if (busChannel.ConnectorReferences.Any())
        {
            // The first connector's default baud rate is the reference that the others are
            // compared with.
            var baudRate = busChannel.ConnectorReferences.FirstOrDefault()?.BusConnectorSettings.DefaultBaudRate;

            if (!baudRate.HasValue)
            {
                // A missing reference rate is only a Warning during InitialConfiguration and an
                // Error in the later listed phases. Any other phase value throws.
                result.Level = phase switch
                {
                    ValidationPhasesEnum.InitialConfiguration => ValidationResultLevelsEnum.Warning,
                    ValidationPhasesEnum.Configure or
                        ValidationPhasesEnum.Compile or
                        ValidationPhasesEnum.Execute or
                        ValidationPhasesEnum.StoreModel => ValidationResultLevelsEnum.Error,
                    _ => throw new ArgumentOutOfRangeException(nameof(phase), phase, null),
                };

                result.Reason = string.Format(Resources.AllDefaultBaudRatesAreNull, busChannel.Parent.Name);
            }
            else if (phase == ValidationPhasesEnum.Configure)
            {
                // For example, rates 500000, 500000 and 250000 return 250000, and the Error
                // reports both 500000 and 250000.
                var differentBaudRate = TryGetDifferentBaudRate(busChannel, baudRate.Value);

                if (differentBaudRate != null)
                {
                    result.Level = ValidationResultLevelsEnum.Error;
                    result.Reason = string.Format(
                        Resources.DifferentBaudRatesInChannel,
                        baudRate.Value,
                        differentBaudRate.Value);
                    return result;
                }

                result.Reason = string.Format(Resources.SimilarBaudRateInChannel, baudRate.Value);
            }
        }

        return result;
    }

    /// <summary>
    /// Walks the connectors in order and returns the first default baud rate that differs from the
    /// reference. It returns null when every rate matches.
    /// </summary>
    internal static ulong? TryGetDifferentBaudRate(
        IBusChannel busChannel, ulong referenceBaudRate)
    {
        ulong? different = null;
        foreach (var connector in busChannel.ConnectorReferences)
        {
            var baudRate = connector.BusConnectorSettings.DefaultBaudRate;
            if (baudRate != referenceBaudRate)
            {
                different = baudRate;
                break;
            }
        }

        return different;
    }

    private IValidationResult ValidateLinChannelSinglMaster(IBusChannel busChannel,
        ValidationPhasesEnum phase)
    {
        var result = new ValidationResult
        {
            ValidationRuleName = nameof(ValidateLinChannelSinglMaster)
        };

        var numberOfMasters = ComputeNumberOfMastersInLin(busChannel);

        // The pattern groups as numberOfMasters > 1 && (Configure or StoreModel). In any other
        // phase, several masters still give Info.
        if (numberOfMasters > 1 &&
            phase is ValidationPhasesEnum.Configure or ValidationPhasesEnum.StoreModel)
        {
            result.Level = ValidationResultLevelsEnum.Error;
            result.Reason = string.Format(Resources.InvalidMasterConnectorsNumber, numberOfMasters);
            return result;
        }

        result.Level = ValidationResultLevelsEnum.Info;
        result.Reason = string.Format(Resources.ValidMasterConnectorsNumber, numberOfMasters);
        return result;
    }

    internal static int ComputeNumberOfMastersInLin(IBusChannel busChannel)
    {
        var masterConnectors = 0;
        if (busChannel.Protocol != BusProtocol.Lin)
        {
            // -1 marks a non-LIN channel. ValidateLinChannelSinglMaster calls this only for LIN
            // channels, so it never receives -1.
            return -1;
        }

        foreach (var connector in busChannel.ConnectorReferences)
        {
            // Counts only LIN settings whose OperationMode is Master. Connectors with any other
            // settings type are not counted.
            if (connector.BusConnectorSettings is ILinBusConnectorSettings { OperationMode: LinBusOperationMode.Master })
            {
                masterConnectors++;
            }
        }

        return masterConnectors;
    }

    public IValidationResult ValidateNewConnectorConnection(IBusChannel channel, IBusConnector connector)
    {
        // Reuses the connector-side rule, passing the connector first and the channel second.
        return BusConnectorValidator.Instance.ValidateNewChannelConnection(connector, channel);
    }

    public IValidationResult ValidateDisconnectingConnector(IBusChannel channel, IBusConnector connector)
    {
        return BusConnectorValidator.Instance.ValidateDisconnectingChannel(connector, channel);
    }
}
