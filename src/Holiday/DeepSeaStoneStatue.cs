/*
 * Tracks a statue rebuilt from draggable parts and broken by the cannon. Each part reports its
 * placement through FinishDelegate, and the statue records the last part finished. Placing the
 * head makes the statue Full again. PlayDestroyAnimation resets progress and marks it Destroyed.
 * The statue starts Full, so the cannon can fire at once.
 */
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    public class DeepSeaStoneStatue : SaveableObjectStatic
    {
        public enum StatueState
        {
            Destroyed,
            Full
        }

        /// <summary>
        /// Values double from part to part. Each part may only be placed when the recorded
        /// FinishPart equals its own value halved.
        /// </summary>
        public enum StatuePartEnum
        {
            None = 0,
            FootPart = 1,
            BodyPart = 2,
            HeadPart = 4
        }

        [SerializeField]
        private DeepSeaStoneStatuePart[] statuePart = null;

        [SerializeField]
        private Animation currentAnimation = null;

        [SerializeField]
        private EffectController effect;

        private const string animationName = "StatueAnimation";
        public StatueState CurrentStatueState {
            get;
            private set;
        }

        public StatuePartEnum FinishPart {
            get;
            private set;
        }

        private StatuePartEnum finalPart;

        public override void Initialize()
        {
            base.Initialize();
            CurrentStatueState = StatueState.Full;
            FinishPart = StatuePartEnum.None;
            // Parts are only wired up in play mode. A part placed with no statue wired would have
            // no progress to check against.
            if (Application.isPlaying)
            {
                for (int i = 0; i < statuePart.Length; i++)
                {
                    statuePart[i].FinishDelegate += FinishMakeStatue;
                    statuePart[i].SetSeaStoneStatue(this);
                }
                finalPart = StatuePartEnum.HeadPart;
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < statuePart.Length; i++)
            {
                statuePart[i].FinishDelegate -= FinishMakeStatue;
            }
        }

        private void FinishMakeStatue(int part)
        {
            // Only the latest part is kept, not a set of flags. With finalPart HeadPart, placing
            // the head is what restores Full.
            FinishPart = (StatuePartEnum)part;
            if(FinishPart == finalPart)
            {
                CurrentStatueState = StatueState.Full;
            }
        }

        /// <summary>
        /// Resets progress to None so the foot has to be placed first again. The state becomes
        /// Destroyed, so the cannon stays idle until the statue is rebuilt.
        /// </summary>
        public void PlayDestroyAnimation()
        {
            currentAnimation.Play(animationName);
            FinishPart = StatuePartEnum.None;
            CurrentStatueState = StatueState.Destroyed;
            if (effect)
            {
                effect.Play();
            }
            LocalSceneManager.Instance.SoundPlayer.Play("DeepSea_Cannon_StatueBreak");
        }
    }
}
