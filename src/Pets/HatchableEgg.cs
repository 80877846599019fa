/*
 * Egg item that shows colors and a pattern set through SetColor and SetPattern, and holds a pet in
 * a child attach area until it hatches. ToggleObject keeps that pet hidden while HatchCountdown is
 * positive and hides the egg outright when it holds no pet. ChangeToPet releases the pet,
 * activates it with the egg's visual settings and hides the egg. The countdown and visual settings
 * are saved through HatchableEggSaveData, and on load the visibility pass is repeated once the
 * scene reports it is initialized.
 */
using DRATEREX.Town.Core;
using DRATEREX.Town.Mall;
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town.Pets
{
    public class HatchableEgg : ItemDraggable
    {
        [Header("Egg visual settings")]
        [SerializeField] private SVGRenderer baseRender;
        [SerializeField] private SVGRenderer patternRender;
        [SerializeField] private HatchableEggPatternAsset[] assets;
        [SerializeField] private EffectController hatchEffect;

        [Header("Egg hatch settings")]
        [SerializeField] private float hatchTime;

        [HideInInspector]
        public float? HatchCountdown;

        private ActionAreaAttach petHideArea;
        /// <summary>
        /// Tracks which color slot SetColor fills next; it is not saved, so after loading the next
        /// color goes to Color1.
        /// </summary>
        private bool firstColorChanged;
        private PetVisualSettings visualSettings = new PetVisualSettings();

        public override void Initialize()
        {
            base.Initialize();
            petHideArea = GetComponentInChildren<ActionAreaAttach>();
        }

        public override void ApplySaveData(SaveData data)
        {
            base.ApplySaveData(data);
            HatchableEggSaveData eggSaveData = data as HatchableEggSaveData;
            HatchCountdown = eggSaveData.RemainingHatchTime;
            visualSettings = eggSaveData.VisualSettings;
            // The handler is added only in play mode and removes itself, so it runs once.
            if (Application.isPlaying)
            {
                LocalSceneManager.Instance.OnSceneInitialized += OnSceneInitialized;
            }
            UpdateVisual();
        }

        public override SaveData GetSaveData()
        {
            HatchableEggSaveData eggSaveData = new HatchableEggSaveData((ItemSaveData)base.GetSaveData());
            eggSaveData.RemainingHatchTime = HatchCountdown;
            if (visualSettings == null)
            {
                visualSettings = new PetVisualSettings();
            }
            eggSaveData.VisualSettings = visualSettings;
            return eggSaveData;
        }

        private void OnSceneInitialized()
        {
            LocalSceneManager.Instance.OnSceneInitialized -= OnSceneInitialized;
            ToggleObject(currentState);
        }

        public override void ToggleObject(ObjectState state, bool withChildren = true)
        {
            ItemPet pet;
            if (TryGetPet(out pet))
            {
                base.ToggleObject(state, withChildren);
                // The hide area is shrunk to zero scale so the pet inside is not seen while the
                // egg is shown.
                petHideArea.transform.localScale = Vector3.zero;
                pet.SetVisualSettings(visualSettings);
                if (CanHatch())
                {
                    pet.ToggleObject(ObjectState.InActiveAndHiding, true);
                }
            }
            else
            {
                // With no pet inside, the requested state is ignored and the egg hides itself with
                // its children.
                base.ToggleObject(ObjectState.InActiveAndHiding, true);
            }
        }

        public void SetColor(PetColor color)
        {
            // Colors alternate between the two slots, and Color1 is always taken while it is None:
            // red, blue, green gives Color1 red, Color2 blue, then Color1 green.
            if (visualSettings.Color1 == PetColor.None || !firstColorChanged)
            {
                visualSettings.Color1 = color;
                firstColorChanged = true;
            }
            else
            {
                visualSettings.Color2 = color;
                firstColorChanged = false;
            }

            UpdateVisual();
        }

        public void SetPattern(PetPattern pattern)
        {
            visualSettings.Pattern = pattern;
            UpdateVisual();
        }

        public void ChangeToPet()
        {
            ShowPet();
        }

        private bool CanHatch()
        {
            return (HatchCountdown.HasValue && HatchCountdown > 0f);
        }

        private void ShowPet()
        {
            UpdatePetVisual();
            PlayHatchEffect();
            // Restores the hide area's scale that ToggleObject set to zero.
            petHideArea.transform.localScale = Vector3.one;
            ActionAreaAttach petLocation;
            ItemPet pet;
            if (TryGetPet(out petLocation, out pet))
            {
                // The pet is interrupted in the hide area and activated before the egg is hidden;
                // the egg is also interrupted from its parent's first saveable area, which
                // requires a parent with at least one such area.
                petLocation.InterruptAction(pet);
                pet.ToggleObject(ObjectState.Active);
                parent.GetSaveableAreas()[0].InterruptAction(this);
                LocalSceneManager.Instance.NotifyOrphanItem(this, false);
                ToggleObject(ObjectState.InActiveAndHiding);
                pet.TryToAttach(null, null, true);
            }
        }

        private void UpdateVisual()
        {
            baseRender.color = PetVisualManager.GetPetColor(visualSettings.Color1);
            patternRender.vectorGraphics = GetAsset(visualSettings.Pattern);
            patternRender.color = PetVisualManager.GetPetColor(visualSettings.Color2);
        }

        private SVGAsset GetAsset(PetPattern pattern)
        {
            // Returns the first entry whose pattern matches; with no match the pattern renderer
            // gets null graphics.
            for (int i = 0; i < assets.Length; i++)
            {
                if (assets[i].Pattern == pattern)
                    return assets[i].Asset;
            }
            return null;
        }

        private void UpdatePetVisual()
        {
            ItemPet pet;
            if (TryGetPet(out pet))
            {
                pet.SetVisualSettings(visualSettings);
            }
        }

        private void PlayHatchEffect()
        {
            if (hatchEffect != null)
            {
                hatchEffect.Play();
            }
        }

        private bool TryGetPet(out ItemPet pet)
        {
            // This local shadows the cached field; the lookup below finds the area again on each
            // call.
            ActionAreaAttach petHideArea;
            pet = null;
            return TryGetPet(out petHideArea, out pet);
        }

        private bool TryGetPet(out ActionAreaAttach petHideArea, out ItemPet pet)
        {
            pet = null;
            petHideArea = GetComponentInChildren<ActionAreaAttach>();
            // Only the first possessed object counts, and only if it is an ItemPet.
            if (petHideArea != null && petHideArea.PossessedObjects.Count > 0)
                pet = petHideArea.PossessedObjects[0] as ItemPet;

            // Uses Unity's object truth test, so a destroyed pet also yields false.
            return pet ? true : false;
        }
    }
}
