/*
 * Bit flags that combine with OR to describe toggle states; for example, Hover | IsOn is 0b0101.
 */
using System;

namespace Kingdom.Application.Generic.ExtendedToggle.ConditionalsBehaviour
{
    #region Definitions

    [Flags]
    public enum ExtendedToggleConditions
    {
        None = 0b_0000,
        Hover = 0b_0001,
        NotHover = 0b_0010,
        IsOn = 0b_0100,
        NotIsOn = 0b_1000
    }

    #endregion
}
