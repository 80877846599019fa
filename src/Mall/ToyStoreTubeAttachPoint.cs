/*
 * Attach slot type that ToyStoreTubeItem recognizes to turn off its sorting group.
 */
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Mall
{
    public class ToyStoreTubeAttachPoint : ActionAreaAttachSlot
    { }
}
