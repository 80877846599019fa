/*
 * Draggable toy with no behavior beyond ItemDraggable.
 */
using DRATEREX.Town.Core;
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town.Mall
{
    public class ToyStoreMiniToy : ItemDraggable
    {

    }
}
