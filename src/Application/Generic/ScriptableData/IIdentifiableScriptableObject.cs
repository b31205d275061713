/*
 * Contract that exposes an identifier string and whether that identifier is shown.
 */
namespace Kingdom.Application.Generic.ScriptableData
{
    public interface IIdentifiableScriptableObject
    {
        string IdentifierId { get; }
        public bool IdentifierIdVisible { get; }
    }
}
