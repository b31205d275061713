/*
 * Subscribes RefreshText to Localizer.onLocalize from Awake until OnDestroy, so each subclass
 * redraws its text whenever that event fires; overrides of Awake or OnDestroy must call the base.
 */
using Sirenix.OdinInspector;
using TPLib.Localization;

namespace Kingdom.Application.Localisation
{
    public abstract class DynamicLocalizedMonoBehaviour : SerializedMonoBehaviour
    {
        #region Event Method
        protected abstract void RefreshText();

        #endregion Event Method

        #region MonoBehaviour
        protected virtual void Awake()
        {
            Localizer.onLocalize += RefreshText;
        }

        protected virtual void OnDestroy()
        {
            Localizer.onLocalize -= RefreshText;
        }

        #endregion MonoBehaviour
    }
}
