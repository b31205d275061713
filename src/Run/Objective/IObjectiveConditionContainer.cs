/*
 * Contract for a holder of objective conditions, with an owner, an id and a completion check.
 */
using Framework;

namespace Kingdom.Run.Objective
{
    public interface IObjectiveConditionContainer
    {
        Owner Owner { get; set; }
        string Id { get; }

        void CheckObjectiveCompleted();
    }
}
