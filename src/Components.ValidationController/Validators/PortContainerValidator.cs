/*
 * Validates objects that hold port groups and ports. ValidateChildren runs the base child checks,
 * then validates each port group with this same class closed over IPortGroup, so nested groups are
 * walked recursively, and hands each port to SignalContainerValidator. ValidateProperties adds
 * rule results only in the Consistency and Export phases, and adds more of them when the object is
 * a VPU that is not read-only. Every check written here returns one result. A check that scans
 * items stops at the first offending one, so its result names at most one problem.
 */
using System.Linq;

using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators
{
    internal class PortContainerValidator<T> : NamedEntityValidator<T> where T : IPortContainer
    {
        #region Fields
        /// <summary>
        /// Static, so each closed type (for example PortContainerValidator&lt;IPortGroup&gt;) holds
        /// one shared instance, and other validators reach it through this field.
        /// </summary>
        internal static PortContainerValidator<T> Instance = new PortContainerValidator<T>();
        #endregion

        #region Constructor
        /// <summary>
        /// Protected, so code outside this class and its subclasses can only reach the validator
        /// through Instance.
        /// </summary>
        protected PortContainerValidator() { }
        #endregion

        #region Methods
        /// <summary>
        /// Passes if there is at least one port group or, failing that, at least one port. Ports
        /// are only counted when there are no groups. It is an Error only when both counts are
        /// zero. The rule name is looked up by typeof(T), the generic argument, not the object's
        /// runtime type.
        /// </summary>
        private IValidationResult ValidateNotEmpty(T portContainer)
        {
            var result = new ValidationResult()
                             {
                                 ValidationRuleName = ValidationControllerPart.userInterfaceTypeNames[typeof(T)] + ".NotEmpty"
                             };

            var count = portContainer.PortGroups.Count;
            if (count == 0)
            {
                count = portContainer.Ports.Count;
                if (count == 0)
                {
                    result.Level = ValidationResultLevelsEnum.Error;
                    // The message is formatted with the display name registered for ISignal.
                    result.Reason = string.Format(Resources.EmptySubGroupsString, ValidationControllerPart.userInterfaceTypeNames[typeof(ISignal)]);
                    return result;
                }
            }

            result.Level = ValidationResultLevelsEnum.Info;
            // count holds the group count when it is non-zero, otherwise the port count. For
            // example, 2 groups and 5 ports give "Count >= 2", and 0 groups and 3 ports give
            // "Count >= 3".
            result.Reason = "Count >= " + count;
            return result;
        }

        /// <summary>
        /// Starts as Info and turns to Error for the first port, searched recursively, that has
        /// neither an in nor an out signal at any depth. A container with no ports stays Info.
        /// </summary>
        private IValidationResult ValidatePortsNotEmpty(T portContainer)
        {
            var result = new ValidationResult()
            {
                ValidationRuleName = "ValidatePortsNotEmpty",
                Level = ValidationResultLevelsEnum.Info,
                Reason = Resources.PortsHaveSignals
            };

            foreach (var port in portContainer.GetPortsRecursively())
            {
                if (!port.GetInSignalsRecursively().Any() && !port.GetOutSignalsRecursively().Any())
                {
                    result.Level = ValidationResultLevelsEnum.Error;
                    result.Reason = string.Format(Resources.PortHasNoSignal, port.Name);
                    // Stopping here keeps the reason tied to the first bad port, so later empty
                    // ports are not reported.
                    break;
                }
            }

            return result;
        }

        public override ObjectValidationResult ValidateChildren(T portContainer, ValidationPhasesEnum phase)
        {
            var objectValidationResult = base.ValidateChildren(portContainer, phase);

            foreach (var portGroup in portContainer.PortGroups)
            {
                objectValidationResult.AddChildResults(PortContainerValidator<IPortGroup>.Instance.Validate(portGroup, phase));
            }

            foreach (var port in portContainer.Ports)
            {
                objectValidationResult.AddChildResults(SignalContainerValidator<IPort>.Instance.Validate(port, phase));
            }

            return objectValidationResult;
        }

        public override ObjectValidationResult ValidateProperties(T namedEntity, ValidationPhasesEnum phase)
        {
            var objectValidationResult = base.ValidateProperties(namedEntity, phase);

            // The name, signal and emptiness checks apply in Consistency and Export. In any other
            // phase only the base results come back.
            if (phase == ValidationPhasesEnum.Consistency || phase == ValidationPhasesEnum.Export)
            {
                var result = ValidateSubGroupsUniqueNames(namedEntity);
                objectValidationResult.AddResult(result);

                result = ValidatePortsUniqueNames(namedEntity);
                objectValidationResult.AddResult(result);

                result = ValidatePortsNotEmpty(namedEntity);
                objectValidationResult.AddResult(result);

                // These are runtime type checks on the object, not on T. Application processes and
                // simulator extensions may therefore be empty without an error.
                if (!(namedEntity is IApplicationProcess || namedEntity is ISimulatorExtension))
                {
                    result = ValidateNotEmpty(namedEntity);
                    objectValidationResult.AddResult(result);
                }
            }

            if (phase == ValidationPhasesEnum.Consistency || phase == ValidationPhasesEnum.Export)
            {
                if (namedEntity is IVpu vpu)
                {
                    // A read-only VPU skips the index, origin and path uniqueness checks.
                    if (!vpu.IsReadOnly)
                    {
                        var result = ValidateUniqueAccessIndecies(namedEntity);
                        objectValidationResult.AddResult(result);
                    
                        result = ValidateUniquePortOrigins(namedEntity);
                        objectValidationResult.AddResult(result);
                    
                        result = ValidateUniqueShortElementPath(namedEntity);
                        objectValidationResult.AddResult(result);
                    }
                }
            }
            
            // The connection check runs only in Consistency, not in Export, and at worst yields a
            // Warning.
            if (phase == ValidationPhasesEnum.Consistency)
            {
                if (namedEntity is IVpu vpu)
                {
                    if (!vpu.IsReadOnly)
                    {
                        var result = ValidatePortsAreConnected(namedEntity);
                        objectValidationResult.AddResult(result);
                    }
                }
            }

            return objectValidationResult;
        }

        /// <summary>
        /// Only the container's direct port groups are compared, so two groups with the same name
        /// in different subgroups do not clash.
        /// </summary>
        private IValidationResult ValidateSubGroupsUniqueNames(T portContainer)
        {
            return CollectionUniquePropertyValidator<IPortGroup>.Instance.Validate<T>(portContainer.PortGroups, (o) => o.Name, "Name");
        }

        /// <summary>
        /// Only direct ports are compared. Ports inside groups are checked when ValidateChildren
        /// validates those groups.
        /// </summary>
        private IValidationResult ValidatePortsUniqueNames(T portContainer)
        {
            return CollectionUniquePropertyValidator<IPort>.Instance.Validate<T>(portContainer.Ports, (o) => o.Name, "Name");
        }

        private IValidationResult ValidateUniquePortOrigins(T applicationProcess)
        {
            // In and out signals are gathered recursively into one sequence, so an in signal and
            // an out signal with the same Origin count as duplicates.
            var signals = applicationProcess.GetInSignalsRecursively().Cast<ISignal>().Concat(applicationProcess.GetOutSignalsRecursively());
            return CollectionUniquePropertyValidator<ISignal>.Instance.Validate<IApplicationProcess>(signals, (o) => o.Origin, "Origin");
        }

        private IValidationResult ValidateUniqueShortElementPath(T applicationProcess)
        {
            var signals = applicationProcess.GetInSignalsRecursively().Cast<ISignal>().Concat(applicationProcess.GetOutSignalsRecursively());
            return CollectionUniquePropertyValidator<ISignal>.Instance.Validate<IApplicationProcess>(signals, (o) => o.ShortElementPath, "ShortElementPath");
        }

        /// <summary>
        /// In signals are checked first and need SignalConnectionReference to have a value. Out
        /// signals need at least one entry in SignalConnectionReferences. The first unconnected
        /// signal returns a Warning naming it, and only when all are connected is the result Info.
        /// </summary>
        private IValidationResult ValidatePortsAreConnected(T applicationProcess)
        {
            var result = new ValidationResult()
                             {
                                 ValidationRuleName = "ValidatePortsAreConnected"
                             };

            foreach (var inSignal in applicationProcess.GetInSignalsRecursively())
            {
                if (!inSignal.SignalConnectionReference.HasValue)
                {
                    result.Level = ValidationResultLevelsEnum.Warning;
                    result.Reason = string.Format(Resources.PortsAreNotConnectedString, inSignal.Name);
                    return result;
                }
            }

            foreach (var outSignal in applicationProcess.GetOutSignalsRecursively())
            {
                if (!outSignal.SignalConnectionReferences.Any())
                {
                    result.Level = ValidationResultLevelsEnum.Warning;
                    result.Reason = string.Format(Resources.PortsAreNotConnectedString, outSignal.Name);
                    return result;
                }
            }

            result.Level = ValidationResultLevelsEnum.Info;
            result.Reason = Resources.AllPortsAreConnectedString;
            return result;
        }

        /// <summary>
        /// In signals and out signals are checked for duplicate AccessIndex values separately. For
        /// example, in signals with indices 1, 2 and 1 give an Error quoting 1, while an in signal
        /// and an out signal that both use 5 pass.
        /// </summary>
        private IValidationResult ValidateUniqueAccessIndecies(T applicationProcess)
        {
            var result = new ValidationResult()
                             {
                                 ValidationRuleName = "ValidateUniqueAccessIndecies"
                             };

            var accessIndecies = new System.Collections.Generic.HashSet<uint>();

            foreach (var inSignal in applicationProcess.GetInSignalsRecursively())
            {
                // HashSet.Add returns false when the value is already present, which marks the
                // duplicate.
                if (!accessIndecies.Add(inSignal.AccessIndex))
                {
                    result.Level = ValidationResultLevelsEnum.Error;
                    result.Reason = string.Format(Resources.NotUniqueAccessIndeciesString, inSignal.AccessIndex);
                    return result;
                }
            }

            // Clearing here is what keeps in and out indices from being compared with each other.
            accessIndecies.Clear();

            foreach (var outSignal in applicationProcess.GetOutSignalsRecursively())
            {
                if (!accessIndecies.Add(outSignal.AccessIndex))
                {
                    result.Level = ValidationResultLevelsEnum.Error;
                    result.Reason = string.Format(Resources.NotUniqueAccessIndeciesString, outSignal.AccessIndex);
                    return result;
                }
            }

            accessIndecies.Clear();

            result.Level = ValidationResultLevelsEnum.Info;
            result.Reason = Resources.UniqueAccessIndeciesString;
            return result;
        }
        #endregion
    }
}
