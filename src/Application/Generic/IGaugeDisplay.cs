/*
 * Contract for gauges that notify listeners when their completion changes and when they complete.
 */
using System;

namespace Kingdom.Application.Generic
{
    public interface IGaugeDisplay
    {
        #region Fields & Properties

        public event Action OnGaugeCompleted;
        public event Action OnGaugeCompletionChanged;

        #endregion
    }
}
