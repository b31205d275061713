/*
 * Contract for objects that can be hidden through a single Hide call.
 */
namespace Kingdom.Application.Generic
{
    public interface IHideable
    {
        #region Methods

        public void Hide();

        #endregion
    }
}
