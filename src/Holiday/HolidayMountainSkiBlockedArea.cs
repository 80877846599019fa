/*
 * Attach area that adds nothing to the base ActionAreaAttach.
 */
namespace DRATEREX.Town.Holiday
{
    using Core;

    public class HolidayMountainSkiBlockedArea : ActionAreaAttach
    {
    }
}
