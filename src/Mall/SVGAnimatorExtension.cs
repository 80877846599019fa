/*
 * Adds named frame sets to the street SVG animator; Play(name) swaps in the frames of the matching
 * set and restarts the animator.
 */
using SVGImporter;
using System;
using System.Collections.Generic;
using DRATEREX.Town.Core;
using UnityEngine;

namespace DRATEREX.Town.Mall
{
    public class SVGAnimatorExtension : StreetSVGAnimator
    {
        [Serializable]
        protected struct SVGAniamtion
        {
            public string name;
            public SVGAsset[] frames;
        }

        [SerializeField]
        private List<SVGAniamtion> Animations;

        public void Play(string name)
        {
            // Find returns a default struct with null frames when no name matches, so an unknown
            // name or an empty set leaves the current animation alone. With duplicate names, the
            // first entry is used.
            SVGAniamtion foundAnimation = this.Animations.Find((SVGAniamtion animation) => animation.name == name);

            if (foundAnimation.frames != null && foundAnimation.frames.Length > 0)
            {
                this.Frames = foundAnimation.frames;
                this.Restart();
            }
        }
    }
}
