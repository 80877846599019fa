/*
 * Shows an item in either a packed or an unpacked look by switching between two SVG renderers, and
 * unpacks it when tapped while packed and not wrapped. The packed flag is saved through
 * ItemPackableSaveData and restored on load. UpdateVisual leaves both renderers alone while the
 * item is wrapped, so wrap toggling, tapping, activation and loading all end by calling it to
 * resync the look.
 */
using DRATEREX.Town.Core;
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town.Mall
{
    public class ItemPackable : ItemDraggable
    {
        [SerializeField] private SVGRenderer packedRender;
        [SerializeField] private SVGRenderer unpackedRender;
        [SerializeField] private bool packed = true;

        public override void ApplySaveData(SaveData data)
        {
            base.ApplySaveData(data);
            // The cast throws unless data is an ItemPackableSaveData, as produced by GetSaveData
            // below.
            packed = ((ItemPackableSaveData) data).Packed;
            
            UpdateVisual();
        }

        public override SaveData GetSaveData()
        {
            var saveData = new ItemPackableSaveData(base.GetSaveData() as ItemSaveData);
            saveData.Packed = packed;
            return saveData;
        }

        protected override void OnItemTap()
        {
            // Unpacking runs before the base tap handling and only once, since packed never
            // returns to true here.
            if (!IsWrapped() && packed)
            {
                Unpack();
            }
            
            base.OnItemTap();
        }

        protected override void OnWrapEffectToggled(bool wrapped, bool fromSaveData)
        {
            base.OnWrapEffectToggled(wrapped, fromSaveData);
            UpdateVisual();
        }

        public override void ToggleObject(ObjectState state, bool withChildren)
        {
            base.ToggleObject(state, withChildren);
            if (state == ObjectState.Active)
            {
                UpdateVisual();
            }
            else
            {
                // When leaving the active state, an unpacked item hides its packed renderer so it
                // can't reappear; a packed item keeps its renderers as they are.
                if (!packed)
                {
                    packedRender.enabled = false;
                }
            }
        }

        private void Unpack()
        {
            packed = false;
            EffectManager.PlayWrapEffect();
            UpdateVisual();
        }

        private void UpdateVisual()
        {
            if (!IsWrapped())
            {
                packedRender.enabled = packed;
                unpackedRender.enabled = !packed;
            }
        }
    }
}
