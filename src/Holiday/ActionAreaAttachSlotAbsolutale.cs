/*
 * Attach slot that runs the base setup and then turns on sortAbsoluteInside for the items it
 * holds.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
	public class ActionAreaAttachSlotAbsolutale : ActionAreaAttachSlot
	{
		public override void Initialize()
		{
			base.Initialize();
			this.sortAbsoluteInside = true;
		}
	}
}
