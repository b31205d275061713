// Replacement for the studio's Framework library (Framework.Steam.Achievements.IAchievement): an achievement as the platforms know it.
namespace Framework.Steam.Achievements
{
    public interface IAchievement
    {
        /// <summary>The game's own id.</summary>
        string Id { get; }

        /// <summary>The id of the achievement on Steam.</summary>
        string SteamId { get; }

        int SonyId { get; }
    }
}
