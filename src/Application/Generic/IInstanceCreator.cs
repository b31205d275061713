/*
 * Generic factory contract in which CreateInstance returns a value of type T.
 */
namespace Kingdom.Application.Generic
{
    public interface IInstanceCreator<T>
    {
        #region Methods

        public T CreateInstance();

        #endregion
    }
}
