
/*
 * Contract for objects that expose their student slots as one settable group.
 */
namespace Kingdom.Run.Building.Mentoring
{
    public interface ICanHaveStudents
    {
        StudentSlotGroup StudentSlotGroup { get; set; }
    }
}
