using System;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Components.ValidationController.Interfaces.Validators;
using torneTec.Veos.Components.ValidationController.Internal.ValidationResults;
using torneTec.Veos.Components.ValidationController.Properties;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Internal.Validators.ApplicationProcessValidators
{
  /// <summary>
  /// Validates output signals. Unlike inputs, there is no element-count cap; only the 2 GiB memory
  /// limit applies.
  /// </summary>
  internal class OutSignalValidator : SignalValidator<IOutSignal>
  {
    private OutSignalValidator()
    {
    }

    public override ObjectValidationResult ValidateProperties(IOutSignal outSignal, ValidationPhasesEnum phase)
    {
      var signalResult = base.ValidateProperties(outSignal, phase);
      signalResult.AddResult(ValidateNumberOfElements(outSignal, phase));
      return signalResult;
    }

    private IValidationResult ValidateNumberOfElements(IOutSignal outSignal, ValidationPhasesEnum phase)
    {
      // The ulong cast keeps the product from overflowing. The limit is inclusive: 536,870,912
      // four-byte elements exactly fill it.
      var memorySize = (ulong)GetMemorySize(outSignal) * outSignal.NumberOfElements;
      if (memorySize > 2147483648ul)
      {
        return new ValidationResult()
        {
          ValidationRuleName = nameof(ValidateNumberOfElements),
          Level = ValidationResultLevelsEnum.Error,
          Reason = string.Format(Resources.InitialValueDataSizeMaximumExceeded, 2147483648ul, outSignal.NumberOfElements)
        };
      }

      return new ValidationResult()
      {
        ValidationRuleName = nameof(ValidateNumberOfElements),
        Level = ValidationResultLevelsEnum.Passed,
        Reason = Resources.InitialValueLengthValid
      };
    }

    /// <summary>
    /// Byte size per element, checked in case order. An element type not listed throws instead of
    /// failing validation.
    /// </summary>
    private int GetMemorySize(IOutSignal outSignal)
    {
      switch (outSignal)
      {
        case IBinaryOutSignal _:
          return 1; // true or false
        case IOutSignal<bool> _:
          return 1; // true or false
        case IOutSignal<byte> _:
          return 1;
        case IOutSignal<sbyte> _:
          return 1; // less than -128 would be wrong, but allow the compiler to do so.
        case IOutSignal<ushort> _:
          return 2;
        case IOutSignal<short> _:
          return 2; // less than -32768 or more than 32767 would be wrong, but allow the compiler to do so.
        case IOutSignal<uint> _:
          return 4;
        case IOutSignal<int> _:
          return 4; // less than -2147483648 or more than 2147483647 would be wrong, but allow the compiler to do so.
        case IOutSignal<ulong> _:
          return 8;
        case IOutSignal<long> _:
          return 8; // less than -9,223,372,036,854,775,808 or more than 9,223,372,036,854,775,807 would be wrong, but allow the compiler to do so.
        case IOutSignal<float> _:
          return 4;
        case IOutSignal<double> _:
          return 8;
      }

      throw new ArgumentOutOfRangeException(outSignal.GetType().FullName);
    }

    /// <summary>
    /// The only instance, since the constructor is private.
    /// </summary>
    internal static OutSignalValidator Instance = new OutSignalValidator();
  }
}
