/*
 * Starts the inherited idle animation as soon as it is initialized.
 */
using UnityEngine;
using DRATEREX.Town.Core;

namespace DRATEREX.Town.Holiday
{
    class DeepSeaCoralAnimation : TreeAnimation, IInitializeable
    {
        public void Initialize()
        {
            PlayIdleAnimation();
        }
    }
}
