using System;

namespace Kingdom.Application.Generic.ExtendedButton.ConditionalsBehaviour
{
    #region Definitions

    /// <summary>
    /// Flags that can be combined. Each condition uses its own bit, so a mask can hold pointer and
    /// interactable states together.
    /// </summary>
    [Flags]
    public enum ExtendedButtonCondition
    {
        None = 0b_0000,
        PointerOn = 0b_0001,
        PointerOff = 0b_0010,
        Interactable = 0b_0100,
        NonInteractable = 0b_1000
    }

    #endregion
}
