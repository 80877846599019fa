using System;
using DRATEREX.Town.Core;
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town.Mall
{
    public enum ItemPetFaceType
    {
        Normal,
        Happy,
        Sleeping
    }

    public enum PetColor
    {
        None,
        Red,
        Green,
        Blue
    }

    public enum PetPattern
    {
        None,
        Stripes,
        Stars
    }

    /// <summary>
    /// A pet's look: its main colour, the pattern and the pattern's colour.
    /// </summary>
    [Serializable]
    public class PetVisualSettings
    {
        public PetColor Color1;
        public PetColor Color2;
        public PetPattern Pattern;
    }

    /// <summary>
    /// The paint of each pet colour; None leaves the art untinted.
    /// </summary>
    public static class PetVisualManager
    {
        public static Color GetPetColor(PetColor color)
        {
            switch (color)
            {
                case PetColor.Red: return new Color(0.9f, 0.25f, 0.22f);
                case PetColor.Green: return new Color(0.45f, 0.78f, 0.33f);
                case PetColor.Blue: return new Color(0.3f, 0.6f, 0.92f);
                default: return Color.white;
            }
        }
    }

    /// <summary>
    /// A pet that can be carried around and wears a hat.
    /// </summary>
    public class ItemPet : ItemDraggable
    {
        [SerializeField]
        private PetVisual petVisual;
        [SerializeField]
        private ActionAreaAttachSlot hatArea;

        public PetVisual PetVisual { get { return petVisual; } }
        public ActionAreaAttachSlot HatArea { get { return hatArea; } }

        public void SetVisualSettings(PetVisualSettings settings)
        {
            petVisual.ApplySettings(settings);
        }

        /// <summary>
        /// Showing the pet again puts its current look back on (see CharacterVisual).
        /// </summary>
        public override void ToggleObject(ObjectState state, bool withChildren = true)
        {
            base.ToggleObject(state, withChildren);
            petVisual.Refresh();
        }
    }

    /// <summary>
    /// The pet's look: face, body colour and the pattern (patternRenderers for the patterns after
    /// None, in PetPattern order).
    /// </summary>
    public class PetVisual : CharacterVisual
    {
        [SerializeField]
        private SVGRenderer[] bodyRenderers;
        [SerializeField]
        private SVGRenderer[] patternRenderers;

        private PetPattern pattern;

        public void SetFace(ItemPetFaceType face, float duration)
        {
            ShowFace((int)face, duration);
        }

        public void ApplySettings(PetVisualSettings settings)
        {
            pattern = settings.Pattern;
            for (int i = 0; i < bodyRenderers.Length; i++)
            {
                bodyRenderers[i].color = PetVisualManager.GetPetColor(settings.Color1);
            }
            for (int i = 0; i < patternRenderers.Length; i++)
            {
                patternRenderers[i].color = PetVisualManager.GetPetColor(settings.Color2);
            }
            Refresh();
        }

        internal override void Refresh()
        {
            base.Refresh();
            bool shown = IsShown;
            for (int i = 0; i < patternRenderers.Length; i++)
            {
                patternRenderers[i].enabled = shown && i == (int)pattern - 1;
            }
        }
    }

    /// <summary>
    /// A toy for pets, such as the thermometer a pet holds in its mouth.
    /// </summary>
    public class ItemPetToy : ItemDraggable
    {
    }
}
