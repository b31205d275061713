// Replacement for the studio's Framework library (Framework.Steam.ApplicationType): which edition of the game the build is.
namespace Framework.Steam
{
    public enum ApplicationType
    {
        Release,
        Demo,
    }
}
