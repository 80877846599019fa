using System;
using SVGImporter;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    public enum AnimalFaceType
    {
        Normal,
        Happy,
        Sleeping
    }

    /// <summary>
    /// The value is the costume's number (Costume66 is the spa robe).
    /// </summary>
    public enum AnimalCostumeType
    {
        Default = 0,
        Costume66 = 66
    }

    /// <summary>
    /// Animator states of an animal; the name is the state played.
    /// </summary>
    public enum EAnimatorState
    {
        Idle,
        SliderLeft,
        SliderRight,
        Sleep
    }

    /// <summary>
    /// Side an animal lies down to when it sleeps in a slot.
    /// </summary>
    public enum SleepDirection
    {
        Left,
        Right
    }

    /// <summary>
    /// A character that can be carried around, holds items in its hands, wears a hat and clothes.
    /// </summary>
    public class Animal : ItemDraggable
    {
        [SerializeField]
        private AnimalVisual animalVisual;
        [SerializeField]
        private AnimalLimpManager animalLimpManager;
        [SerializeField]
        private ActionAreaAttachSlot hatArea;
        [SerializeField]
        private ActionAreaAnimalHandSlot leftHandArea;
        [SerializeField]
        private ActionAreaAnimalHandSlot rightHandArea;
        [SerializeField]
        private ActionArea clothesArea;

        public AnimalVisual AnimalVisual { get { return animalVisual; } }
        public AnimalLimpManager AnimalLimpManager { get { return animalLimpManager; } }
        public ActionAreaAttachSlot HatArea { get { return hatArea; } }
        public ActionAreaAnimalHandSlot LeftHandArea { get { return leftHandArea; } }
        public ActionAreaAnimalHandSlot RightHandArea { get { return rightHandArea; } }
        public ActionArea ClothesArea { get { return clothesArea; } }

        /// <summary>
        /// Switches the hat, hands and clothes areas on or off; switched-off hands also refuse
        /// items pushed into them.
        /// </summary>
        public void ToggleAttachAreas(bool active)
        {
            ObjectState state = active ? ObjectState.Active : ObjectState.InActive;
            hatArea.ToggleArea(state, true);
            leftHandArea.ToggleArea(state, true);
            rightHandArea.ToggleArea(state, true);
            clothesArea.ToggleArea(state, true);
            leftHandArea.CanBeForceAttachItem = active;
            rightHandArea.CanBeForceAttachItem = active;
        }

        /// <summary>
        /// Showing the animal again puts its current look back on (see CharacterVisual).
        /// </summary>
        public override void ToggleObject(ObjectState state, bool withChildren = true)
        {
            base.ToggleObject(state, withChildren);
            animalVisual.Refresh();
        }

        protected override void HandleOnDragStartSpecificActions()
        {
            base.HandleOnDragStartSpecificActions();
            // Picking up a sleeping animal wakes it: it looks normal and can hold items again.
            if (animalLimpManager.IsSleeping)
            {
                animalVisual.SetFace(AnimalFaceType.Normal);
                ToggleAttachAreas(true);
            }
            animalLimpManager.SetPose(AnimalLimpManager.AnimalPose.Idle, (int)EAnimatorState.Idle);
        }
    }

    /// <summary>
    /// The look of an animal or pet: one face renderer on at a time (faceRenderers in face enum
    /// order). A face set with a duration returns to the lasting face afterwards. While the
    /// character is hidden every renderer stays off; its ToggleObject calls Refresh to show the
    /// current look again.
    /// </summary>
    public abstract class CharacterVisual : MonoBehaviour
    {
        [SerializeField]
        private SVGRenderer[] faceRenderers;

        private int currentFace;
        private int lastingFace;

        protected bool IsShown
        {
            get
            {
                SaveableObject owner = GetComponentInParent<SaveableObject>();
                return owner == null || owner.CurrentState != ObjectState.InActiveAndHiding;
            }
        }

        private void Start()
        {
            Refresh();
        }

        protected void ShowFace(int face, float duration)
        {
            CancelInvoke("RestoreLastingFace");
            if (duration > 0f)
            {
                Invoke("RestoreLastingFace", duration);
            }
            else
            {
                lastingFace = face;
            }
            currentFace = face;
            Refresh();
        }

        protected void RestoreLastingFace()
        {
            currentFace = lastingFace;
            Refresh();
        }

        internal virtual void Refresh()
        {
            bool shown = IsShown;
            for (int i = 0; i < faceRenderers.Length; i++)
            {
                faceRenderers[i].enabled = shown && i == currentFace;
            }
        }
    }

    /// <summary>
    /// The animal's look: face, costume, face mask and mud.
    /// </summary>
    public class AnimalVisual : CharacterVisual
    {
        /// <summary>
        /// The renderer of one costume the animal can wear.
        /// </summary>
        [Serializable]
        public class CostumeRenderer
        {
            public AnimalCostumeType Costume;
            public SVGRenderer Renderer;
        }

        [SerializeField]
        private bool isChild;
        [SerializeField]
        private Transform hatPoint;
        [SerializeField]
        private AnimalCostumeType costumeType;
        [SerializeField]
        private CostumeRenderer[] costumeRenderers;
        [SerializeField]
        private SVGRenderer faceMaskRenderer;
        [SerializeField]
        private EffectController mudEffect;

        private AnimalCostumeType? wornCostume;
        private Color maskColor = new Color(0f, 0f, 0f, 0f);

        public bool IsChild { get { return isChild; } }
        public Vector3 HatPosition { get { return hatPoint.position; } }

        public void SetFace(AnimalFaceType face, float duration = 0)
        {
            ShowFace((int)face, duration);
        }

        /// <summary>
        /// The animal's own costume; a temporary one worn over it does not replace it.
        /// </summary>
        public AnimalCostumeType GetAnimalCostumeType()
        {
            return costumeType;
        }

        public void SetCostumeType(AnimalCostumeType costume, bool temporary)
        {
            if (!temporary)
            {
                costumeType = costume;
            }
            wornCostume = costume;
            Refresh();
        }

        /// <summary>
        /// False when the animal has no mask or already wears this colour. A clear colour
        /// (alpha 0) takes the mask off.
        /// </summary>
        public bool TrySetFaceMaskColor(Color color)
        {
            if (faceMaskRenderer == null || maskColor.Equals(color))
            {
                return false;
            }
            maskColor = color;
            faceMaskRenderer.color = color;
            Refresh();
            return true;
        }

        public void ToggleMudEffect(bool on)
        {
            if (mudEffect == null)
            {
                return;
            }
            if (on)
            {
                mudEffect.Play();
            }
            else
            {
                mudEffect.Stop();
            }
        }

        internal override void Refresh()
        {
            base.Refresh();
            bool shown = IsShown;
            AnimalCostumeType costume = wornCostume.HasValue ? wornCostume.Value : costumeType;
            for (int i = 0; i < costumeRenderers.Length; i++)
            {
                costumeRenderers[i].Renderer.enabled = shown && costumeRenderers[i].Costume == costume;
            }
            if (faceMaskRenderer != null)
            {
                faceMaskRenderer.enabled = shown && maskColor.a > 0f;
            }
        }
    }

    /// <summary>
    /// Poses the animal's limbs through its animator; sleeping also lays the body down and plays
    /// the sleep particles.
    /// </summary>
    public class AnimalLimpManager : MonoBehaviour
    {
        public enum AnimalPose
        {
            Idle,
            SliderLeft,
            SliderRight,
            Sleep
        }

        [SerializeField]
        private Animator animator;
        [SerializeField]
        private Transform body;
        [SerializeField]
        private ParticleSystem sleepParticle;

        private AnimalPose pose;

        public bool IsSleeping { get { return pose == AnimalPose.Sleep; } }

        /// <summary>
        /// animatorState is an EAnimatorState value; its name is the animator state played.
        /// </summary>
        public void SetPose(AnimalPose newPose, int animatorState)
        {
            if (pose == AnimalPose.Sleep && newPose != AnimalPose.Sleep)
            {
                body.localEulerAngles = Vector3.zero;
                StopParticle();
            }
            pose = newPose;
            animator.Play(((EAnimatorState)animatorState).ToString());
        }

        public void RotateToSleep(SleepDirection direction)
        {
            SetPose(AnimalPose.Sleep, (int)EAnimatorState.Sleep);
            // Lies on its side, the head towards the given direction.
            body.localEulerAngles = new Vector3(0f, 0f, direction == SleepDirection.Left ? 90f : -90f);
            if (sleepParticle != null)
            {
                sleepParticle.Play();
            }
        }

        public void StopParticle()
        {
            if (sleepParticle != null)
            {
                sleepParticle.Stop();
            }
        }
    }
}
