/*
 * Runs the thermometer's animation while it is attached to a pet's mouth area and stops it on any
 * detach; attaching to any other kind of area leaves the animator as it is.
 */
namespace DRATEREX.Town.Mall
{
    using DRATEREX.Town.Core;
    public class ItemPetThermometer : ItemPetToy
    {
        [UnityEngine.SerializeField]
        StreetSVGAnimator animator = null;

        public override void OnAttachedToArea(ActionArea area)
        {
            base.OnAttachedToArea(area);
            if (area is ActionAreaPetMouth)
            {
                this.animator.Play();
            }
        }

        public override void OnDetachedFromArea(ActionArea area)
        {
            base.OnDetachedFromArea(area);
            this.animator.Stop();
        }
    }
}
