/*
 * Validates input signals in two ways. ValidateProperties adds an element-count and memory-size
 * check to the base signal checks. ValidateNewInitialValues checks a proposed list of initial
 * value strings against the signal's element count and its DataType. Both paths find memory size
 * by mapping the signal's runtime element type to a byte width and multiplying it by
 * NumberOfElements, and they reject totals above 2147483648 bytes. Each rule returns one
 * ValidationResult, either Passed or Error, which is collected into an ObjectValidationResult.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators
{
  internal class InSignalValidator : SignalValidator<IInSignal>, IInSignalValidator
  {
    /// <summary>
    /// Private, so the static Instance is the only object; the class holds no per-instance state,
    /// so that instance can be shared.
    /// </summary>
    private InSignalValidator()
    {
    }

    public override ObjectValidationResult ValidateProperties(IInSignal inSignal, ValidationPhasesEnum phase)
    {
      // The base class checks run first, and the element-count result is appended to their
      // ObjectValidationResult rather than returned on its own.
      var signalResult = base.ValidateProperties(inSignal, phase);
      signalResult.AddResult(ValidateNumberOfElements(inSignal, phase));
      return signalResult;
    }

    private IValidationResult ValidateNumberOfElements(IInSignal inSignal, ValidationPhasesEnum phase)
    {

      // Variable-size signals may hold up to int.MaxValue elements and fixed-size ones up to
      // ushort.MaxValue (65535). For example, a fixed-size signal with 70000 elements fails here
      // and the size check below is never reached.
      var maximumNumberOfElements = inSignal.IsVariableSize ? int.MaxValue : ushort.MaxValue;

      if (inSignal.NumberOfElements > maximumNumberOfElements)
      {
        return new ValidationResult()
        {
          ValidationRuleName = nameof(ValidateNumberOfElements),
          Level = ValidationResultLevelsEnum.Error,
          Reason = string.Format(Resources.InitialValueLengthMaximumExceeded, maximumNumberOfElements, inSignal.NumberOfElements)
        };
      }

      // Casting to ulong before multiplying keeps the product of the byte width and the uint count
      // from overflowing. For example, a double signal with 300000000 elements gives 8 * 300000000
      // = 2400000000 bytes, which exceeds the limit.
      var memorySize = (ulong)GetMemorySize(inSignal) * inSignal.NumberOfElements;
      // The limit is inclusive: a total of exactly 2147483648 bytes still passes.
      if (memorySize > 2147483648ul)
      {
        return new ValidationResult()
        {
          ValidationRuleName = nameof(ValidateNumberOfElements),
          Level = ValidationResultLevelsEnum.Error,
          Reason = string.Format(Resources.InitialValueDataSizeMaximumExceeded, 2147483648ul, inSignal.NumberOfElements)
        };
      }

      // Reached only when both the count limit and the byte limit hold.
      return new ValidationResult()
      {
        ValidationRuleName = nameof(ValidateNumberOfElements),
        Level = ValidationResultLevelsEnum.Passed,
        Reason = Resources.InitialValueLengthValid
      };
    }

    /// <summary>
    /// Returns bytes per element by pattern matching on the runtime type, and the first matching
    /// case wins. bool and IBinaryInSignal each count as one byte.
    /// </summary>
    private int GetMemorySize(IInSignal inSignal)
    {
      switch (inSignal)
      {
        case IBinaryInSignal _:
          return 1; // true or false
        case IInSignal<bool> _:
          return 1; // true or false
        case IInSignal<byte> _:
          return 1;
        case IInSignal<sbyte> _:
          return 1; // less than -128 would be wrong, but allow the compiler to do so.
        case IInSignal<ushort> _:
          return 2;
        case IInSignal<short> _:
          return 2; // less than -32768 or more than 32767 would be wrong, but allow the compiler to do so.
        case IInSignal<uint> _:
          return 4;
        case IInSignal<int> _:
          return 4; // less than -2147483648 or more than 2147483647 would be wrong, but allow the compiler to do so.
        case IInSignal<ulong> _:
          return 8;
        case IInSignal<long> _:
          return 8; // less than -9,223,372,036,854,775,808 or more than 9,223,372,036,854,775,807 would be wrong, but allow the compiler to do so.
        case IInSignal<float> _:
          return 4;
        case IInSignal<double> _:
          return 8;
      }

      // No case matched. The exception carries the type's full name and is not caught here, so it
      // escapes from both ValidateProperties and the initial-value checks.
      throw new ArgumentOutOfRangeException(inSignal.GetType().FullName);
    }

    /// <summary>
    /// Both rules always run and each adds its own result, so a length error does not suppress the
    /// data-type result.
    /// </summary>
    public IObjectValidationResult ValidateNewInitialValues(IInSignal inSignal, IEnumerable<string> initialValues)
    {
      ObjectValidationResult result = new ObjectValidationResult()
      {
        ValidatedObjectUiName = ValidationControllerPart.GetValidatedObjectUiName(inSignal, typeof(IInSignal)),
        Id = inSignal.Id.ToString(),
      };
      // The length and data-type checks each enumerate initialValues, once through Count() and
      // once through foreach, so a lazy sequence is evaluated twice.
      result.AddResult(ValidateNewInitialValueLength(inSignal, initialValues));
      result.AddResult(ValidateNewInitialValuesDataType(inSignal, initialValues));
      return result;
    }

    private IValidationResult ValidateNewInitialValueLength(IInSignal inSignal, IEnumerable<string> initialValues)
    {

      // Supplying fewer values than elements is allowed; only supplying more values is an error.
      // For example, with 4 elements and 5 values the reason is formatted with 4 and 5.
      uint numberOfElements = inSignal.NumberOfElements;
      int lengthOfInitialValuesArray = initialValues.Count();

      if (lengthOfInitialValuesArray > numberOfElements)
      {
        return new ValidationResult()
        {
          ValidationRuleName = nameof(ValidateNewInitialValues),
          Level = ValidationResultLevelsEnum.Error,
          Reason = string.Format(Resources.InitialValueLengthInvalid, numberOfElements, lengthOfInitialValuesArray)
        };
      }

      // Repeats the byte-size limit but not the int/ushort element-count limit. The rule name
      // reported is ValidateNewInitialValues.
      var memorySize = (ulong)GetMemorySize(inSignal) * inSignal.NumberOfElements;
      if (memorySize > 2147483648ul)
      {
        return new ValidationResult()
        {
          ValidationRuleName = nameof(ValidateNewInitialValues),
          Level = ValidationResultLevelsEnum.Error,
          Reason = string.Format(Resources.InitialValueDataSizeMaximumExceeded, 2147483648ul, inSignal.NumberOfElements)
        };
      }

      return new ValidationResult()
      {
        ValidationRuleName = nameof(ValidateNewInitialValues),
        Level = ValidationResultLevelsEnum.Passed,
        Reason = Resources.InitialValueLengthValid
      };
    }

    private IValidationResult ValidateNewInitialValuesDataType(IInSignal inSignal, IEnumerable<string> initialValues)
    {
      // Starts as Passed and is downgraded at the first value that fails to parse. The method
      // returns at once, so only that first offending value appears in Reason.
      var result = new ValidationResult()
      {
        ValidationRuleName = nameof(ValidateNewInitialValues),
        Level = ValidationResultLevelsEnum.Passed,
        Reason = Resources.InitialValuesValid
      };
      var failText = Resources.InitialValuesInvalid;

      foreach (var initialValue in initialValues)
      {
        // Chooses the parser by the DataType property, not by the runtime type that GetMemorySize
        // matches on.
        switch (inSignal.DataType)
        {
          case SignalDataType.boolean:
            // Accepts "0", "1", and "true" or "false" in any letter case after trimming. For
            // example, " TRUE " passes, while "2" and "yes" fail.
            var valueTrim = initialValue.Trim();
            if (!string.Equals(valueTrim, "0")
              && !string.Equals(valueTrim, "1")
              && !string.Equals(valueTrim, "True", StringComparison.InvariantCultureIgnoreCase)
              && !string.Equals(valueTrim, "False", StringComparison.InvariantCultureIgnoreCase)
               )
            {
              result.Level = ValidationResultLevelsEnum.Error;
              result.Reason = string.Format(failText, inSignal.DataType, initialValue);
              return result;
            }
            break;


          case SignalDataType.@sbyte:
            // NumberStyles.Integer allows surrounding whitespace and a leading sign but no
            // thousands separators, so "1,0" fails. Values outside -128..127 also fail.
            if (!sbyte.TryParse(initialValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
            {
              result.Level = ValidationResultLevelsEnum.Error;
              result.Reason = string.Format(failText, inSignal.DataType, initialValue);
              return result;
            }
            break;

          case SignalDataType.sword:
            // Thousands separators are allowed, and the invariant culture uses a comma for them,
            // so "-1,200" parses as -1200. Values such as "40000", which lie outside the short
            // range, fail.
            if (!short.TryParse(initialValue, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
            {
              result.Level = ValidationResultLevelsEnum.Error;
              result.Reason = string.Format(failText, inSignal.DataType, initialValue);
              return result;
            }
            break;
          case SignalDataType.sdword:
            if (!int.TryParse(initialValue, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
            {
              result.Level = ValidationResultLevelsEnum.Error;
              result.Reason = string.Format(failText, inSignal.DataType, initialValue);
              return result;
            }
            break;
          case SignalDataType.sqword:
            if (!long.TryParse(initialValue, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
            {
              result.Level = ValidationResultLevelsEnum.Error;
              result.Reason = string.Format(failText, inSignal.DataType, initialValue);
              return result;
            }
            break;
          case SignalDataType.@byte:
          // @bool is validated the same way as @byte, so it accepts integers from 0 to 255, and
          // text such as "true" fails here, unlike the boolean case.
          case SignalDataType.@bool:
            if (!byte.TryParse(initialValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out _))
            {
              result.Level = ValidationResultLevelsEnum.Error;
              result.Reason = string.Format(failText, inSignal.DataType, initialValue);
              return result;
            }
            break;
          case SignalDataType.uword:
            // The unsigned types keep AllowLeadingSign, but any value below zero overflows the
            // range, so "-1" fails.
            if (!ushort.TryParse(initialValue, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
            {
              result.Level = ValidationResultLevelsEnum.Error;
              result.Reason = string.Format(failText, inSignal.DataType, initialValue);
              return result;
            }
            break;
          case SignalDataType.udword:
            if (!uint.TryParse(initialValue, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
            {
              result.Level = ValidationResultLevelsEnum.Error;
              result.Reason = string.Format(failText, inSignal.DataType, initialValue);
              return result;
            }
            break;
          case SignalDataType.uqword:
            if (!ulong.TryParse(initialValue, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
            {
              result.Level = ValidationResultLevelsEnum.Error;
              result.Reason = string.Format(failText, inSignal.DataType, initialValue);
              return result;
            }
            break;
          case SignalDataType.float32:
            // Floating-point types additionally accept a decimal point and an exponent in the
            // invariant culture. For example, "1.5e3" passes, while "1.5f" fails.
            if (!float.TryParse(initialValue, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out _))
            {
              result.Level = ValidationResultLevelsEnum.Error;
              result.Reason = string.Format(failText, inSignal.DataType, initialValue);
              return result;
            }
            break;
          case SignalDataType.float64:
            if (!double.TryParse(initialValue, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out _))
            {
              result.Level = ValidationResultLevelsEnum.Error;
              result.Reason = string.Format(failText, inSignal.DataType, initialValue);
              return result;
            }
            break;
          default:
            // Any DataType without a case throws. With an empty initialValues list the loop never
            // runs, so no exception is thrown and the result stays Passed.
            throw new ArgumentOutOfRangeException();
        }
      }

      return result;
    }

    /// <summary>
    /// Created once when the type is initialized and used by callers in place of constructing a
    /// validator.
    /// </summary>
    internal static InSignalValidator Instance = new InSignalValidator();
  }
}
