/*
 * Checks a VPU that owns bus connectors, with the work split between its connectors and its own
 * properties. ValidateChildren runs BusConnectorValidator on each connector and attaches each
 * outcome as a child result. ValidateProperties chooses rules by phase. The channel-connection
 * check runs in every phase except StoreModel. The rules for unique names, unique handle ids and
 * unique Ethernet interface handle ids run only in Configure and StoreModel, and only for objects
 * that are not read-only. The base named-entity results are appended last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Internal.Validators.CommunicationValidators;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.BusCommunicationValidators;

/// <summary>
/// Validates objects of vpu type which have bus communication.
/// </summary>
internal class BusConnectorContainerValidator<T> : NamedEntityValidator<T>
    where T : IBusConnectorContainer, IVpu
{
    /// <summary>
    /// Static fields of a generic class are separate for each type argument, so there is one shared
    /// instance for each closed type T.
    /// </summary>
    internal static BusConnectorContainerValidator<T> Instance = new BusConnectorContainerValidator<T>();

    public override ObjectValidationResult ValidateChildren(T busConnectorContainer, ValidationPhasesEnum phase)
    {
        var result = new ObjectValidationResult
        {
            ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(busConnectorContainer, typeof(T)),
            Id = busConnectorContainer.Id.ToString()
        };

        // A container with no connectors yields a result that has identity data but no child
        // entries.
        foreach (var connector in busConnectorContainer.BusConnectors)
        {
            var connectorResult = BusConnectorValidator.Instance.Validate(connector, phase);
            result.AddChildResults(connectorResult);
        }

        return result;
    }

    public override ObjectValidationResult ValidateProperties(
        T busConnectorContainer,
        ValidationPhasesEnum phase)
    {
        var result = new ObjectValidationResult
        {
            ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(busConnectorContainer, typeof(T)),
            Id = busConnectorContainer.Id.ToString()
        };

        // Every phase except StoreModel requires each connector to reference a channel.
        if (phase != ValidationPhasesEnum.StoreModel)
        {
            var validationResult = ValidateBussesAreConnected(busConnectorContainer);
            result.AddResult(validationResult);
        }

        if (phase == ValidationPhasesEnum.Configure || phase == ValidationPhasesEnum.StoreModel)
        {
            // Read-only containers skip all three uniqueness rules, so their result holds only the
            // connection check (outside StoreModel) and the base results.
            if (busConnectorContainer.IsReadOnly == false)
            {
                var validationResult = ValidateBusConnectorUniqueNames(busConnectorContainer);
                result.AddResult(validationResult);

                validationResult = ValidateBusConnectorsUniqueHandleId(busConnectorContainer);
                result.AddResult(validationResult);

                validationResult = ValidateEthInterfacesHandleId(busConnectorContainer);
                result.AddResult(validationResult);
            }
        }

        // Base named-entity property results are merged after the bus-specific ones.
        result.AddResults(base.ValidateProperties(busConnectorContainer, phase));

        return result;
    }

    private IValidationResult ValidateBusConnectorUniqueNames(IBusConnectorContainer vpu)
    {
        return CollectionUniquePropertyValidator<IBusConnector>.Instance.Validate<T>(
            vpu.BusConnectors, o => o.Name, "Name");
    }

    private IValidationResult ValidateEthInterfacesHandleId(IBusConnectorContainer vpu)
    {
        // Only Ethernet connectors whose settings implement IEthStackConnectorSettings contribute;
        // connectors of any other kind are ignored here.
        var ethStackConnectors = vpu.BusConnectors
            .Where(b => b.Protocol == BusProtocol.Ethernet && b.BusConnectorSettings is IEthStackConnectorSettings)
            .Select(b => (IEthStackConnectorSettings)b.BusConnectorSettings);

        var ethInterfaces = ethStackConnectors.SelectMany(s => s.NetworkInterfaces).ToArray();
        var vLanInterfaces = ethInterfaces.SelectMany(n => n.VLanInterfaces).ToArray();
        // Interface ids and their VLAN ids share one pool. For example, interfaces 1 and 2 plus a
        // VLAN under interface 1 with id 2 give [1, 2, 2], which collides on 2.
        var handleIds = ethInterfaces.Select(n => n.HandleId).Concat(vLanInterfaces.Select(v => v.HandleId)).ToArray();
        var result = new ValidationResult { ValidationRuleName = "EthStackConnector.CollectionUnique.HandleIds" };

        var set = new HashSet<IComparable>();
        foreach (var item in handleIds)
        {
            // The scan stops at the first duplicate, and only that value is reported. A duplicate
            // is a Warning, not an Error.
            if (!set.Add(item))
            {
                result.Level = ValidationResultLevelsEnum.Warning;
                result.Reason = string.Format(
                    Resources.UniqueNamesInCollectionViolatedString,
                    "EthStackConnector",
                    "HandleId".ToLower(),
                    item,
                    "EthStackConnector");

                return result;
            }
        }

        result.Level = ValidationResultLevelsEnum.Info;
        // When there are no handle ids at all, the Info reason says that no element exists instead
        // of confirming uniqueness.
        result.Reason = handleIds.Any() ?
            string.Format(
                Resources.UniqueNamesInCollectionString,
                "EthStackConnector",
                "HandleId".ToLower()) :
            string.Format(
                Resources.NoElementExistsString,
                "EthStackConnector",
                nameof(IBusConnectorContainer));

        return result;
    }

    private IValidationResult ValidateBusConnectorsUniqueHandleId(IBusConnectorContainer vpu)
    {
        // The key joins handle id and protocol, so the same handle id on connectors of different
        // protocols is not a collision.
        return CollectionUniquePropertyValidator<IBusConnector>.Instance.Validate<T>(
            vpu.BusConnectors,
            o => o.HandleId + ", " + o.Protocol,
            "Handle Id");
    }

    private IValidationResult ValidateBussesAreConnected(IBusConnectorContainer vpu)
    {
        var result = new ValidationResult
        {
            ValidationRuleName = nameof(ValidateBussesAreConnected)
        };

        // Only the first connector without a ChannelReference is named. An empty connector list
        // passes as Info.
        var unconnectedConnector = vpu.BusConnectors.FirstOrDefault(c => !c.ChannelReference.HasValue);

        if (unconnectedConnector != null)
        {
            result.Level = ValidationResultLevelsEnum.Error;
            result.Reason = string.Format(Resources.BusConnectorsAreNotConnected, unconnectedConnector.Name);
        }
        else
        {
            result.Level = ValidationResultLevelsEnum.Info;
            result.Reason = Resources.BusConnectorsAreConnected;
        }

        return result;
    }
}
