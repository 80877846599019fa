/*
 * Links a row of worms to the drift bottle. When all the worms are down together the bottle
 * surfaces, and when all are back up it sinks again. Each worm's MoveUpAndDown reports its
 * position by name into a dictionary, and every report is checked against the condition for the
 * next bottle change. Partial progress gives a bubble effect instead.
 */
using DRATEREX.Town.Core;
using DPCommon;
using System.Collections.Generic;
using UnityEngine;

namespace DRATEREX.Town.Holiday
{
    class BeachSpecialWorms : SaveableObjectStatic
    {
        [SerializeField]
        private MoveUpAndDown[] wormsMove;
        [SerializeField]
        private BeachDriftBottle driftBottle;

        private Dictionary<string, bool> WormMoveStateDic;
        private bool IsOpenDriftBottle;

        public override void Initialize()
        {
            base.Initialize();
            IsOpenDriftBottle = false;
            if (Application.isPlaying)
            {
                WormMoveStateDic = new Dictionary<string, bool>();
                for (int i = 0; i < wormsMove.Length; i++)
                {
                    // Assignment replaces any handler already on the worm's delegate rather than
                    // adding to it.
                    wormsMove[i].moveDownDelegate = WormMoveState;
                    // Keyed by GameObject name, so two worms with the same name share one entry.
                    WormMoveStateDic[wormsMove[i].name] = false;
                }
            }
        }

        private void WormMoveState(string name, bool moveState)
        {
            WormMoveStateDic[name] = moveState;
            // Example with two worms and the bottle closed: the first worm down gives PlayEffect.
            // The second makes every entry true, so the bottle rises and every worm is sent back
            // up.
            if (CheckWormsState())
            {
                IsOpenDriftBottle = !IsOpenDriftBottle;
                if (IsOpenDriftBottle)
                {
                    driftBottle.MoveUp();
                    if (!moveState) return;
                    for (int i = 0; i < wormsMove.Length; i++)
                    {
                        wormsMove[i].MoveUp();
                    }
                }
                else
                {
                    driftBottle.MoveDown();
                    for (int i = 0; i < wormsMove.Length; i++)
                    {
                        // Turns each worm's BoxCollider2D back on once the bottle is sinking.
                        wormsMove[i].GetComponent<BoxCollider2D>().enabled = true;
                    }
                }
            }
            else
            {
                if (moveState)
                {
                    driftBottle.PlayEffect();
                }
            }
        }

        bool CheckWormsState()
        {
            foreach (var data in WormMoveStateDic)
            {
                // While the bottle is open, the check waits for every worm to report false; while
                // closed, for every worm to report true.
                if (IsOpenDriftBottle)
                {
                    if (data.Value)
                        return false;
                }
                else
                {
                    if (!data.Value)
                        return false;
                }
            }
            return true;
        }
    }
}
