/*
 * Validates objects that own bus connectors, in two passes. ValidateChildren runs
 * BusConnectorValidator on each connector and nests every result under one ObjectValidationResult.
 * ValidateProperties checks the object itself. The property pass always reports whether the
 * connectors are linked to a channel; only in the semantic phase, and only for objects that are
 * not read-only, does it add checks for unique connector names, the file system identifier and
 * unique handle id/protocol pairs. Both passes label their result with the object's UI name and
 * Id.
 */
using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Internal.Validators.CommunicationValidators;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;
using torneTec.Veos.Libraries.VeosCore;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators
{
    internal class BusConnectedObjectValidator<T> : NamedEntityValidator<T>
        where T : IBusConnectedObject
    {
        #region Implementation of INamedSimulationEntityValidator<T>

        /// <summary>
        /// Validates the children of <see cref="INamedSimulationEntity" /> simulation object in its pool object view.
        /// </summary>
        /// <param name="busConnectedObject">The bus connected object.</param>
        /// <param name="phase">The validation phase.</param>
        /// <returns>Result of validation.</returns>
        public override ObjectValidationResult ValidateChildren(T busConnectedObject, ValidationPhasesEnum phase)
        {
            // The UI name and Id label this result so the connector results added below appear
            // grouped under their owning object.
            ObjectValidationResult result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(busConnectedObject, typeof(T)),
                Id = busConnectedObject.Id.ToString()
            };

            // An object with no bus connectors yields a result with no child entries.
            foreach (var busConnector in busConnectedObject.BusConnectors)
            {
                IObjectValidationResult busConnectorValidationResult
                    = BusConnectorValidator.Instance.Validate(busConnector, phase);

                result.AddChildResults(busConnectorValidationResult);
            }

            return result;
        }

        /// <summary>
        /// Validates the properties of <see cref="INamedSimulationEntity" /> simulation object in its pool object view.
        /// </summary>
        /// <param name="busConnectedObject">The bus connected object.</param>
        /// <param name="phase">The validation phase.</param>
        /// <returns>Result of validation.</returns>
        public override ObjectValidationResult ValidateProperties(T busConnectedObject, ValidationPhasesEnum phase)
        {
            ObjectValidationResult result = new ObjectValidationResult
            {
                ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(busConnectedObject, typeof(T)),
                Id = busConnectedObject.Id.ToString()
            };

            // The connection check runs in every phase, including for read-only objects.
            IValidationResult busesConnectionResult = ValidateBussesAreConnected(busConnectedObject);
            result.AddResult(busesConnectionResult);

            // The remaining checks run only in the semantic phase and only for objects that are
            // not read-only.
            if (phase == ValidationPhasesEnum.SemanticValidation && !busConnectedObject.IsReadOnly)
            {
                IValidationResult uniqueBusConnectorNameResult = ValidateBusConnectorUniqueNames(busConnectedObject);
                result.AddResult(uniqueBusConnectorNameResult);

                IValidationResult fileSystemIdentifierValidationResult = ValidateFileSystemIdentifier(busConnectedObject);
                result.AddResult(fileSystemIdentifierValidationResult);

                IValidationResult uniqueHandleIdResult = ValidateBusConnectorsUniqueHandleId(busConnectedObject);
                result.AddResult(uniqueHandleIdResult);
            }

            return result;
        }

        private IValidationResult ValidateBusConnectorUniqueNames(T busConnectedObject)
        {
            // Every connector's Name is compared, and "Name" is the label passed for the compared
            // property.
            return CollectionUniquePropertyValidator<IBusConnector>.Instance.Validate<T>(busConnectedObject.BusConnectors, o => o.Name, "Name");
        }

        private IValidationResult ValidateNewFileSystemIdentifier(T busConnectedObject, string newFileSystemIdentifier)
        {
            // Delegates to the three-argument overload, passing true as its last argument.
            return ValidateNewFileSystemIdentifier(busConnectedObject, newFileSystemIdentifier, true);
        }

        private IValidationResult ValidateFileSystemIdentifier(T busConnectedObject)
        {
            return ValidateNewFileSystemIdentifier(busConnectedObject, busConnectedObject != null ? busConnectedObject.FileSystemIdentifier : null);
        }

        private IValidationResult ValidateBusConnectorsUniqueHandleId(T busConnectedObject)
        {
            // The compared key joins handle id and protocol. Two connectors with handle id 5 and
            // different protocols give keys "5, A" and "5, B" and are distinct, so only a repeated
            // handle id and protocol pair is compared as a duplicate.
            return CollectionUniquePropertyValidator<IBusConnector>.Instance.Validate<T>(busConnectedObject.BusConnectors, o => o.HandleId + ", " + o.Protocol, "Handle Id");
        }

        private IValidationResult ValidateBussesAreConnected(T busConnectedObject)
        {
            var result = new ValidationResult
            {
                ValidationRuleName = "ValidateBussesAreConnected"
            };

            // Only the first connector whose ChannelReference has no value is named in the
            // warning, even when several are unconnected.
            var unconnectedBus = busConnectedObject.BusConnectors.FirstOrDefault(c => !c.ChannelReference.HasValue);
            if (unconnectedBus != null)
            {
                // An unconnected connector is reported at Warning level, not as an error.
                result.Level = ValidationResultLevelsEnum.Warning;
                result.Reason = string.Format(Resources.BusConnectorsAreNotConnected, unconnectedBus.Name);
                return result;
            }
            else
            {
                // This branch is also reached when there are no connectors, because FirstOrDefault
                // then returns null.
                result.Level = ValidationResultLevelsEnum.Success;
                result.Reason = Resources.BusConnectorsAreConnected;
                return result;
            }
        }

        #endregion
        /// <summary>
        /// Static fields of a generic class are separate for each type argument, so every closed T
        /// gets its own shared validator.
        /// </summary>
        internal static BusConnectedObjectValidator<T> Instance = new BusConnectedObjectValidator<T>();
    }
}
