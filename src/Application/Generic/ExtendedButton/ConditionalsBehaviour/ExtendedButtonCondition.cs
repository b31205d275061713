/*
 * Bit flags that combine with OR to describe button states for conditional behaviour; for example,
 * MouseHover | Interactable is 0b0101.
 */
using System;

namespace Kingdom.Application.Generic.ExtendedButton.ConditionalsBehaviour
{
    #region Definitions

    [Flags]
    public enum ExtendedButtonCondition
    {
        None = 0b_0000,
        MouseHover = 0b_0001,
        MouseExit = 0b_0010,
        Interactable = 0b_0100,
        NotInteractable = 0b_1000
    }

    #endregion
}
