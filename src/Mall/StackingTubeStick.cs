/*
 * Packable item with no behavior beyond ItemPackable.
 */
using UnityEngine;

namespace DRATEREX.Town.Mall
{
    public class StackingTubeStick : ItemPackable
    {

    }
}
