/*
 * Contract for pooled data entries that are marked as used with Use and freed with Release.
 */
namespace Kingdom.Application.Generic.Pool
{
    public interface IPooledData
    {
        #region Fields & Properties

        public bool CurrentlyUsed { get; }

        #endregion
        #region Methods

        public void Use();

        public void Release();

        #endregion
    }
}
