/*
 * Validates an object that directly holds in and out signals, such as a port. ValidateChildren
 * adds the base results, then the results of InSignalValidator for each in signal and
 * OutSignalValidator for each out signal. ValidateProperties, in the Config, Consistency, Streams
 * and Export phases, checks that names are unique across in and out signals taken together. When
 * the object is a port, it also checks that the port's connected in signals all lead into one
 * communication package. The Ignore phase adds nothing beyond the base results.
 */
using System;
using System.Linq;

using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Internal.Validators.BaseValidators;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators
{
    internal class SignalContainerValidator<T> : NamedEntityValidator<T> where T : ISignalContainer
    {
        #region Fields
        /// <summary>
        /// One shared instance per closed type. PortContainerValidator uses the IPort one for each
        /// port it visits.
        /// </summary>
        internal static SignalContainerValidator<T> Instance = new SignalContainerValidator<T>();
        #endregion

        #region Methods

        public override ObjectValidationResult ValidateChildren(T signalContainer, ValidationPhasesEnum phase)
        {
            var objectValidationResult = base.ValidateChildren(signalContainer, phase);

            foreach (var inSignal in signalContainer.InSignals)
            {
                objectValidationResult.AddChildResults(InSignalValidator.Instance.Validate(inSignal, phase));
            }

            foreach (var outSignal in signalContainer.OutSignals)
            {
                objectValidationResult.AddChildResults(OutSignalValidator.Instance.Validate(outSignal, phase));
            }

            return objectValidationResult;
        }

        public override ObjectValidationResult ValidateProperties(T namedEntity, ValidationPhasesEnum phase)
        {
            var objectValidationResult = base.ValidateProperties(namedEntity, phase);

            switch (phase)
            {
                case ValidationPhasesEnum.Config:
                case ValidationPhasesEnum.Consistency:
                case ValidationPhasesEnum.Streams:
                case ValidationPhasesEnum.Export:

                    var result = ValidateSignalUniqueNames(namedEntity);
                    objectValidationResult.AddResult(result);

                    // A runtime type check, so the package rule applies to ports whatever T is.
                    if (namedEntity is IPort port)
                    {
                        result = ValidateUniqueComminicationPackagePerPort(port, phase);
                        objectValidationResult.AddResult(result);
                    }

                    break;
                case ValidationPhasesEnum.Ignore:
                    break;
                default:
                    // Any phase value not listed above throws after the base properties have
                    // already been validated.
                    throw new ArgumentOutOfRangeException(nameof(phase), phase, null);
            }

            return objectValidationResult;
        }

        private IValidationResult ValidateSignalUniqueNames(T signalContainer)
        {
            // Cast lets the in signals be concatenated with the out signals, so an in signal and
            // an out signal sharing a name are reported as duplicates.
            var allSignals = signalContainer.InSignals.Cast<ISignal>().Concat(signalContainer.OutSignals);
            return CollectionUniquePropertyValidator<ISignal>.Instance.Validate<T>(allSignals, (o) => o.Name, "Name");
        }

        /// <summary>
        /// Gathers the Parent of the connection reference of every connected in signal, searched
        /// recursively; unconnected in signals and all out signals are ignored. With fewer than two
        /// parents nothing is compared. Otherwise each Id is compared with the first. For example,
        /// Ids A, A, B differ, so the result becomes Error in the Config phase and Warning in any
        /// other phase. Otherwise it stays Info.
        /// </summary>
        private ValidationResult ValidateUniqueComminicationPackagePerPort(IPort port, ValidationPhasesEnum phase)
        {
            var result = new ValidationResult()
                         {
                             Level = ValidationResultLevelsEnum.Info,
                             ValidationRuleName = "ValidateUniqueComminicationPackagePerPort",
                             Reason = Resources.SamePortSameCommunicationPackage
                         };

            var communicationPackages = port.GetInSignalsRecursively()
                                            .Where(i => i.SignalConnectionReference.HasValue)
                                            .Select(inSignal => inSignal.SignalConnectionReference.Value.Parent).ToList();
            if (communicationPackages.Count > 1)
            {
                if (communicationPackages.Any(
                    c => c.Id != communicationPackages[0].Id))
                {
                    if (phase == ValidationPhasesEnum.Config)
                    {
                        result.Level = ValidationResultLevelsEnum.Error;
                    }
                    else
                    {
                        result.Level = ValidationResultLevelsEnum.Warning;
                    }

                    result.Reason = string.Format(Resources.SamePortDifferentCommunicationPackageString, port.Name);
                }
            }

            return result;
        }
        #endregion
    }
}
