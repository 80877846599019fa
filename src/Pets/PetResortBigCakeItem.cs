/*
 * Consumable cake that shows one decoration out of a set and a growing number of candies, each as
 * SVG renderers switched on or off. The decoration index and candy count are saved through
 * CakeDecorationSaveData and reapplied on load, while PetResortBigCakeHoverArea drives both as
 * items hover over the cake.
 */
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Pets
{
    public class PetResortBigCakeItem : ItemConsumable
    {
        public const int MaxCandyCount = 4;

        [SerializeField] private SVGImporter.SVGRenderer[] cakeDecoration;
        
        [SerializeField]
        private SVGImporter.SVGRenderer[] candySVG;
        private int candyCount = 0;

        /// <summary>
        /// -1 means no decoration, which HaveNotDecoration reports.
        /// </summary>
        private int decorateIndex = -1;

        public bool HaveNotDecoration => this.decorateIndex < 0;

        public override void ApplySaveData(SaveData data)
        {
            base.ApplySaveData(data);

            // The as cast gives null for other save types, so data must be a
            // CakeDecorationSaveData or the field reads below throw.
            CakeDecorationSaveData cakeData = data as CakeDecorationSaveData;

            this.decorateIndex = cakeData.DecorateIndex;
            this.candyCount = cakeData.CandyCount;

            this.SetCakeDecoration(decorateIndex);
            // candyCount is already set, so the grow-only check in SetCakeCandyCount passes on
            // equality and the renderers are refreshed.
            this.SetCakeCandyCount(candyCount);
        }

        public override SaveData GetSaveData()
        {
            CakeDecorationSaveData cakeData = new CakeDecorationSaveData((ConsumeableSaveData) base.GetSaveData());
            cakeData.DecorateIndex = this.decorateIndex;
            cakeData.CandyCount = this.candyCount;
            return cakeData;
        }

        public override void Reset()
        {
            base.Reset();
            this.SetCakeDecoration(-1);
        }

        public void SetCakeDecoration(int index)
        {
            decorateIndex = index;
            // Enables only the renderer at index; -1 or any index outside the array turns every
            // decoration off.
            for (int i = 0; i < cakeDecoration.Length; i++)
            {
                if (i == index)
                {
                    cakeDecoration[i].enabled = true;
                }
                else
                {
                    cakeDecoration[i].enabled = false;
                }
            }
        }

        public void SetCakeCandyCount(int count)
        {
            // Counts only grow; a lower count is ignored.
            if (count < this.candyCount)
            {
                return;
            }
            
            this.candyCount = count;
            
            // The first count renderers are shown and the rest hidden: with four renderers and
            // count 2, indexes 0 and 1 show and 2 and 3 hide. A count above the array length shows
            // them all.
            for (int i = 0; i < this.candySVG.Length; i++)
            {
                if (i < count)
                {
                    if (!candySVG[i].enabled)
                    {
                        this.candySVG[i].enabled = true;
                    }
                }
                else
                {
                    if (candySVG[i].enabled)
                    {
                        this.candySVG[i].enabled = false;
                    }
                }
            }
        }
    }
}
