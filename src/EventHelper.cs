/*
 * Declares EventHelper, an empty plain class with no members.
 */
using UnityEngine;
using System.Runtime.CompilerServices;


public class EventHelper
{
}
