/*
 * Shared description text; {0} receives the id of the missing actor.
 */
namespace Kingdom.Run.TownEvent.EventEffect
{
  public class Constants
  {
    public const string MissingVillager = "<color=red>Missing {0}</color>";
  }
}
