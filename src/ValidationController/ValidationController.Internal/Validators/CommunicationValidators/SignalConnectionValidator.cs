/*
 * Checks connections from output signals to input signals at three points: before a link is
 * created, before one is removed, and when a stored connection object is validated in a given
 * phase. ValidateNewConnection hands straight to ValidateConsistentNewConnection, which runs its
 * checks in a fixed order and returns at the first one that fails, so the caller gets only one
 * result. ValidateProperties runs the sampling-interval check in every phase and adds the
 * data-type check, backed by the DataTypeCompatible table, only for Save and Build. Each result
 * carries a rule name, a level and a reason text from Resources.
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

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.CommunicationValidators
{
    internal class SignalConnectionValidator : BaseValidator<ISignalConnection>,ISignalConnectionValidator
    {
        /// <summary>
        /// Shared instance for all callers; the private constructor below means no other instance
        /// can be created outside this class.
        /// </summary>
        internal static SignalConnectionValidator Instance = new SignalConnectionValidator();

        private SignalConnectionValidator() { }

        /// <summary>
        /// Runs its checks in this order: null, membership in an application process, same parent
        /// of both processes, variable-to-fixed size, element count, generic type pairing, then
        /// existing links. The first failure is returned, so a later problem stays hidden until the
        /// earlier one is resolved. The result is Valid only when every check passes.
        /// </summary>
        public IValidationResult ValidateConsistentNewConnection(IOutSignal source, IInSignal destination)
        {
            var validationResult = new ValidationResult { ValidationRuleName = "ValidateNewConnection" };

            if (source == null || destination == null)
            {
                // A null argument returns the first property result of the base null error, so its
                // rule name comes from there rather than from this method.
                return ReturnIsNullError(typeof(ISignal)).PropertyResults.FirstOrDefault();
            }

            // The null-conditional yields null when a signal has no Parent, and the next check
            // treats that the same as a missing ParentProcess.
            var sourceApplicationProcess = source.Parent?.ParentProcess;
            var destApplicationProcess = destination.Parent?.ParentProcess;

            if (sourceApplicationProcess == null || destApplicationProcess == null)
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(Resources.ElementNotAdded2ExecutableApplicationString,
                    ValidationControllerPart.userInterfaceTypeNames[typeof(IExecutableApplication)]);
                return validationResult;
            }

            // Both processes must hang under the same parent object; the comparison is by
            // reference, since these are interface-typed values.
            if (destApplicationProcess.Parent != sourceApplicationProcess.Parent)
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(Resources.PortConnectionDifferentExecutableApplicationString,
                    ValidationControllerPart.userInterfaceTypeNames[typeof(IApplicationProcess)],
                    ValidationControllerPart.userInterfaceTypeNames[typeof(IExecutableApplication)]);
                return validationResult;
            }

            // A variable-size output may not feed a fixed-size input, while a fixed-size output
            // may feed a variable-size input, subject to the length check below.
            if (source.IsVariableSize && !destination.IsVariableSize)
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(Resources.SignalConnectionVariableSizeToFixedSize,
                    ValidationControllerPart.userInterfaceTypeNames[typeof(IOutSignal)],
                    ValidationControllerPart.userInterfaceTypeNames[typeof(IInSignal)]);
                return validationResult;
            }

            // When either side is variable size, the output may not hold more elements than the
            // input: 10 into 8 is an error, 8 into 10 passes. When both are fixed size, lengths
            // are not compared here.
            if (destination.IsVariableSize || source.IsVariableSize)
            {
                if (source.NumberOfElements > destination.NumberOfElements)
                {
                    validationResult.Level = ValidationResultLevelsEnum.Error;
                    validationResult.Reason = string.Format(Resources.SignalConnectionVariableSizeInvalidLength,
                        ValidationControllerPart.userInterfaceTypeNames[typeof(IOutSignal)],
                        ValidationControllerPart.userInterfaceTypeNames[typeof(IInSignal)]);
                    return validationResult;
                }
            }

            // Because && binds tighter than ||, this reads as two cases: a generic input fed by
            // anything other than generic, uint8 or int8, or a generic output feeding anything
            // other than those three. For example, double into generic is an error, while uint8
            // into generic passes on to the next check.
            if ((destination.DataType == SignalDataType.generic
                &&  (source.DataType != SignalDataType.generic
                     && source.DataType != SignalDataType.uint8
                     && source.DataType != SignalDataType.int8)
                ||  (source.DataType == SignalDataType.generic
                     && destination.DataType != SignalDataType.generic
                     && destination.DataType != SignalDataType.uint8
                     && destination.DataType != SignalDataType.int8)))
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = Resources.SignalConnectionBinaryDataTypeToInvalidType;
                return validationResult;
            }


            // An input keeps a single SignalConnectionReference, so if it is already linked to
            // some other output it cannot take this one.
            if (destination.SignalConnectionReference.HasValue && destination.SignalConnectionReference.Value.OutSignalReference.Value != source)
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(Resources.PortConnectionInPortAlreadyConnectedString,
                    ValidationControllerPart.userInterfaceTypeNames[typeof(IInSignal)],
                    ValidationControllerPart.userInterfaceTypeNames[typeof(IOutSignal)]);

                return validationResult;
            }

            // Linking the same pair again is only a Warning, because the requested link already
            // exists.
            if (destination.SignalConnectionReference.HasValue && destination.SignalConnectionReference.Value.OutSignalReference.Value == source)
            {
                validationResult.Level = ValidationResultLevelsEnum.Warning;
                validationResult.Reason = string.Format(Resources.PortConnectionPortsAlreadyConnectedString,
                    ValidationControllerPart.userInterfaceTypeNames[typeof(IInSignal)],
                    ValidationControllerPart.userInterfaceTypeNames[typeof(IOutSignal)]);

                return validationResult;
            }

            // Reached only after every check above has passed.
            validationResult.Level = ValidationResultLevelsEnum.Valid;
            validationResult.Reason = Resources.PortConnectionValidString;

            return validationResult;
        }

        /// <summary>
        /// Public entry point; it delegates without changes, so both names give identical results.
        /// </summary>
        public IValidationResult ValidateNewConnection(IOutSignal source, IInSignal destination)
        {
            return ValidateConsistentNewConnection(source, destination);
        }

        /// <summary>
        /// Ports may be passed in either order; the method sorts out which is the input and which
        /// is the output before checking the existing link.
        /// </summary>
        public IValidationResult ValidateDisconnectingConnection(ISignal port1, ISignal port2)
        {
            if (port1 == null || port2 == null)
            {
                return ReturnIsNullError(typeof(ISignal)).PropertyResults.FirstOrDefault();
            }

            // The null check comes before this result is built, so a null port returns the base
            // null error rather than this rule name.
            var validationResult = new ValidationResult { ValidationRuleName = "ValidateDisconnectingConnection" };

            // Two ports of the same runtime type cannot form an in/out pair, so they are rejected
            // before any lookup.
            if (port1.GetType() == port2.GetType())
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = string.Format(Resources.PortConnectionSamePortTypeString, port1.GetType());
                return validationResult;
            }

            // Picks whichever argument is the input and whichever is the output, so the caller's
            // argument order does not matter.
            var targetInport = (port1 is IInSignal ? port1 as IInSignal : port2 as IInSignal);
            var sourceOutport = port1 is IOutSignal ? port1 as IOutSignal : port2 as IOutSignal;

            // Valid only if an input was found and its current connection points at exactly this
            // output. For example, if the input is linked to output A and B is passed, the result
            // is an error.
            if (targetInport == null || !(targetInport.SignalConnectionReference.HasValue &&
                targetInport.SignalConnectionReference.Value.OutSignalReference.Value == sourceOutport))
            {
                validationResult.Level = ValidationResultLevelsEnum.Error;
                validationResult.Reason = Resources.InvalidDisconnectingNotConnectedElements;
                return validationResult;
            }

            validationResult.Level = ValidationResultLevelsEnum.Valid;
            validationResult.Reason = string.Format(Resources.Valid2DisconnectString, port1.Name, port2.Name);

            return validationResult;
        }

        /// <summary>
        /// Builds a result holding only the UI name and id; no child checks are added, so it never
        /// reports a problem.
        /// </summary>
        public override ObjectValidationResult ValidateChildren(ISignalConnection signalConnection,
            ValidationPhasesEnum phase)
        {
            var result = new ObjectValidationResult
            {
                ValidatedObjectUiName = "SignalConnection",
                Id = signalConnection.Id.ToString()

            };
            return result;
        }

        /// <summary>
        /// Collects this connection's property checks under one object result identified by the
        /// connection id.
        /// </summary>
        public override ObjectValidationResult ValidateProperties(ISignalConnection simulationObject,
            ValidationPhasesEnum phase)
        {
            var result = new ObjectValidationResult
            {
                ValidatedObjectUiName = "SignalConnection",
                Id = simulationObject.Id.ToString()
            };

            // Runs in every phase.
            result.AddResult(ValidateSamplingIntervalsAreCompatible(simulationObject));

            // The data-type check runs only when saving or building, so a mismatch does not show
            // up in other phases.
            if (phase == ValidationPhasesEnum.Save || phase == ValidationPhasesEnum.Build)
            {
                result.AddResult(ValidateDataTypeCompatibility(simulationObject));
            }

            return result;
        }

        /// <summary>
        /// Starts as Valid and returns a Warning only when all of these hold: both signals are
        /// present, the input is Fixed periodic with an interval, the parent protocol is Pwf, the
        /// output is also Fixed with an interval, and the intervals do not divide evenly. Every
        /// other case returns Valid.
        /// </summary>
        private IValidationResult ValidateSamplingIntervalsAreCompatible(
            ISignalConnection signalConnection)
        {
            var validationResult = new ValidationResult {ValidationRuleName = "ValidateSamplingIntervalsAreIncompatible" };

            validationResult.Level = ValidationResultLevelsEnum.Valid;
            validationResult.Reason = Resources.CompatibleSampleIntervalsString;

            var inSignal = signalConnection.InSignalReference.Value;
            var outSignal = signalConnection.OutSignalReference.Value;

            if (inSignal != null && outSignal != null && inSignal.PeriodicState == PeriodicState.Fixed)
            {
                if (inSignal.SamplingInterval.HasValue && signalConnection.Parent.Protocol == CommunicationProtocol.Pwf)
                {
                    // An output without a fixed interval cannot be compared, so the Valid result
                    // set above is returned.
                    if (!outSignal.SamplingInterval.HasValue || outSignal.PeriodicState != PeriodicState.Fixed)
                    {
                        return validationResult;
                    }

                    // Scales the intervals by 1e9 to whole nanoseconds and adds 0.5 before the
                    // truncating cast, so they are rounded rather than cut down. For example, 0.01
                    // becomes 10,000,000.
                    var inSamplingIntervalInNs = (ulong)(inSignal.SamplingInterval.Value * 1000000000.0 + 0.5);
                    var outSamplingIntervalInNs = (ulong)(outSignal.SamplingInterval.Value * 1000000000.0 + 0.5);

                    // The input interval must be a whole multiple of the output interval. With an
                    // input of 10,000,000 and an output of 4,000,000, the remainder is 2,000,000,
                    // so this gives a Warning; with an output of 5,000,000, the remainder is 0, so
                    // the result stays Valid.
                    if (inSamplingIntervalInNs % outSamplingIntervalInNs != 0)
                    {
                        validationResult.Level = ValidationResultLevelsEnum.Warning;
                        validationResult.Reason = string.Format(Resources.IncompatibleSampleIntervalsString, inSignal.Name, outSignal.Name);
                        return validationResult;
                    }
                }
            }
            return validationResult;
        }

        /// <summary>
        /// Turns the level from DataTypeCompatible into a result. Warning and Error both keep that
        /// level, and the reason names the output type first and the input type second.
        /// </summary>
        private IValidationResult ValidateDataTypeCompatibility(
            ISignalConnection connection)
        {
            var validationResult = new ValidationResult { ValidationRuleName = "ValidateDataTypeCompatibility", Level = ValidationResultLevelsEnum.Valid, Reason = Resources.CompatibleDataTypeString};
            var signalConnectionLevel = DataTypeCompatible(connection);

            if (signalConnectionLevel != ValidationResultLevelsEnum.Valid)
            {
                validationResult.Level = signalConnectionLevel;
                validationResult.Reason = string.Format(Resources.IncompatibleDataTypeString, connection.OutSignalReference.Value.DataType, connection.InSignalReference.Value.DataType);
                return validationResult;
            }
            return validationResult;
        }

        /// <summary>
        /// Switches on the input type. An output of generic type gives Error for each non-generic,
        /// non-byte input, and an output type outside the listed set for that input gives Warning.
        /// Any input type not listed falls to default and throws.
        /// </summary>
        private ValidationResultLevelsEnum DataTypeCompatible(ISignalConnection connection)
        {
            switch (connection.InSignalReference.Value.DataType)
            {
                // A boolean input is Valid only from a boolean output; every other non-generic
                // type gives a Warning.
                case SignalDataType.boolean:
                    if (connection.OutSignalReference.Value.DataType == SignalDataType.generic)
                    {
                        return ValidationResultLevelsEnum.Error;
                    }
                    if (connection.OutSignalReference.Value.DataType != SignalDataType.boolean)
                    {
                        return ValidationResultLevelsEnum.Warning;
                    }
                    break;
                // A generic input accepts only generic, uint8 or int8, matching the pairing rule
                // in ValidateConsistentNewConnection.
                case SignalDataType.generic:
                    if (connection.OutSignalReference.Value.DataType != SignalDataType.generic &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int8)
                    {
                        return ValidationResultLevelsEnum.Error;
                    }
                    break;
                // A uint8 input accepts boolean, uint8 or generic; for example, an int8 output
                // gives a Warning.
                case SignalDataType.uint8:
                    if (connection.OutSignalReference.Value.DataType != SignalDataType.boolean &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.generic)
                    {
                        return ValidationResultLevelsEnum.Warning;
                    }
                    break;
                // Mirrors the uint8 case: boolean, int8 or generic pass, and uint8 gives a
                // Warning.
                case SignalDataType.int8:
                    if (connection.OutSignalReference.Value.DataType != SignalDataType.boolean &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.generic)
                    {
                        return ValidationResultLevelsEnum.Warning;
                    }
                    break;
                // A uint16 input accepts boolean and the 8-bit types plus uint16; an int16 output
                // gives a Warning.
                case SignalDataType.uint16:
                    if (connection.OutSignalReference.Value.DataType == SignalDataType.generic)
                    {
                        return ValidationResultLevelsEnum.Error;
                    }
                    if (connection.OutSignalReference.Value.DataType != SignalDataType.boolean &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint16)
                    {
                        return ValidationResultLevelsEnum.Warning;
                    }
                    break;
                // A signed 16-bit input accepts only boolean, int8 and int16, so a uint8 output
                // gives a Warning here even though uint16 accepts int8.
                case SignalDataType.int16:
                    if (connection.OutSignalReference.Value.DataType == SignalDataType.generic)
                    {
                        return ValidationResultLevelsEnum.Error;
                    }
                    if (connection.OutSignalReference.Value.DataType != SignalDataType.boolean &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int16)
                    {
                        return ValidationResultLevelsEnum.Warning;
                    }
                    break;
                // A uint32 input accepts boolean, every 8- and 16-bit type and uint32; an int32
                // output gives a Warning.
                case SignalDataType.uint32:
                    if (connection.OutSignalReference.Value.DataType == SignalDataType.generic)
                    {
                        return ValidationResultLevelsEnum.Error;
                    }
                    if (connection.OutSignalReference.Value.DataType != SignalDataType.boolean &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint16 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int16 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint32)
                    {
                        return ValidationResultLevelsEnum.Warning;
                    }
                    break;
                // A signed 32-bit input accepts only boolean and the signed types up to int32; any
                // unsigned output gives a Warning.
                case SignalDataType.int32:
                    if (connection.OutSignalReference.Value.DataType == SignalDataType.generic)
                    {
                        return ValidationResultLevelsEnum.Error;
                    }
                    if (connection.OutSignalReference.Value.DataType != SignalDataType.boolean &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int16 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int32)
                    {
                        return ValidationResultLevelsEnum.Warning;
                    }
                    break;
                // A uint64 input accepts boolean and every integer type up to 32 bits plus uint64;
                // int64 gives a Warning.
                case SignalDataType.uint64:
                    if (connection.OutSignalReference.Value.DataType == SignalDataType.generic)
                    {
                        return ValidationResultLevelsEnum.Error;
                    }
                    if (connection.OutSignalReference.Value.DataType != SignalDataType.boolean &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint16 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int16 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint32 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int32 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint64)
                    {
                        return ValidationResultLevelsEnum.Warning;
                    }
                    break;
                // A signed 64-bit input accepts only boolean and the signed integer types; all
                // unsigned outputs give a Warning.
                case SignalDataType.int64:
                    if (connection.OutSignalReference.Value.DataType == SignalDataType.generic)
                    {
                        return ValidationResultLevelsEnum.Error;
                    }
                    if (connection.OutSignalReference.Value.DataType != SignalDataType.boolean &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int16 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int32 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int64)
                    {
                        return ValidationResultLevelsEnum.Warning;
                    }
                    break;
                // A single input accepts boolean, integers up to 32 bits and single; 64-bit
                // integers and double give a Warning.
                case SignalDataType.single:
                    if (connection.OutSignalReference.Value.DataType == SignalDataType.generic)
                    {
                        return ValidationResultLevelsEnum.Error;
                    }
                    if (connection.OutSignalReference.Value.DataType != SignalDataType.boolean &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint16 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int16 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint32 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int32 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.single)
                    {
                        return ValidationResultLevelsEnum.Warning;
                    }
                    break;
                // A double input accepts everything from boolean up to single and double; only the
                // 64-bit integers give a Warning.
                case SignalDataType.@double:
                    if (connection.OutSignalReference.Value.DataType == SignalDataType.generic)
                    {
                        return ValidationResultLevelsEnum.Error;
                    }
                    if (connection.OutSignalReference.Value.DataType != SignalDataType.boolean &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int8 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint16 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int16 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.uint32 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.int32 &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.single &&
                        connection.OutSignalReference.Value.DataType != SignalDataType.@double)
                    {
                        return ValidationResultLevelsEnum.Warning;
                    }
                    break;
                default:
                    // Any input type without a case above throws instead of returning a level.
                    throw new ArgumentOutOfRangeException();
            }
            // Reached when the output type is in the accepted set for the input type.
            return ValidationResultLevelsEnum.Valid;
        }
    }
}
