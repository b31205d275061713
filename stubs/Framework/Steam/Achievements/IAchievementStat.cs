// Replacement for the studio's Framework library (Framework.Steam.Achievements.IAchievementStat): a stat counting the progress of achievements on the platforms.
namespace Framework.Steam.Achievements
{
    public interface IAchievementStat
    {
        /// <summary>The game's own id.</summary>
        string Id { get; }

        /// <summary>The id of the stat on Steam.</summary>
        string SteamId { get; }

        int SonyId { get; }
    }
}
