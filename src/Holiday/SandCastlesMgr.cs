/*
 * Tracks the sand castle's build stage and hands the finished castle out as an item. Each
 * ChangeSandToNextState call advances the stage through SandCastlesGrowLogic while itemPool holds
 * something. Once the last stage is shown, the item generator is switched on. When the generator
 * produces an item, the stage returns to None and the generator is switched off again.
 */
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class SandCastlesMgr : SaveableObjectStatic
    {
        [SerializeField]
        private SandCastlesGrowLogic mSandCastlesSVG;
        [SerializeField]
        private ItemGenerator mSandItemGenerator;
        [SerializeField]
        private ActionAreaAttach itemPool;

        private ItemDraggable generatedItem;
        public SandStateEnum currentSandState { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            currentSandState = SandStateEnum.None;

            if (mSandItemGenerator) {
                mSandItemGenerator.OnItemGenerated += OnItemGenerated;
                mSandItemGenerator.gameObject.SetActive(false);
            }
        }

        void OnDestroy()
        {
            if (mSandItemGenerator) {
                mSandItemGenerator.OnItemGenerated -= OnItemGenerated;
                mSandItemGenerator = null;
            }
            if (generatedItem) {
                generatedItem = null;
            }
        }

        public bool ChangeSandToNextState()
        {
            // No growth happens without something in itemPool.
            if (itemPool.PossessedObjects.Count <= 0)
                return false;

            // Re-applying the current stage first finds out whether a next one exists. At the last
            // stage the generator is switched on and nothing advances.
            if (!SetSandCastlesState(currentSandState))
            {
                mSandItemGenerator.gameObject.SetActive(true);
                return false;
            }

            // Enum arithmetic: the next stage is the next numeric value.
            SandStateEnum nextState = currentSandState + 1;
            currentSandState = nextState;
            // Reaching the last stage switches the generator on at once but still counts as
            // growth, so MakeSandCastlesArea empties its bucket.
            if (!SetSandCastlesState(nextState))
            {
                mSandItemGenerator.gameObject.SetActive(true);
            }
            return true;
        }

        private bool SetSandCastlesState(SandStateEnum state)
        {
            return mSandCastlesSVG.SetSandState(state);
        }

        private void OnItemGenerated(ItemDraggable item)
        {
            // The generator is switched off through InvokeHelper with 0.1 rather than at once,
            // while the stage is reset right away.
            InvokeHelper.Invoke(DelayDisableGenerator, 0.1f);
            generatedItem = item;
            ResetData();
        }

        private void DelayDisableGenerator()
        {
            if (mSandItemGenerator) {
                mSandItemGenerator.gameObject.SetActive(false);
            }
        }

        private void ResetData()
        {
            currentSandState = SandStateEnum.None;
            SetSandCastlesState(currentSandState);
        }
    }
}
