/*
 * Flying dinosaur that moves to random points inside its move area and treats idling as another
 * flight, so it never rests.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRATEREX.Town.Mall
{
    public class MallPlayGroundSmallFlyerDinosaurItem : MallPlayGroundSmallDinosaurItem
    {
        protected override void GetNewPosition(ref Vector2 targetPosition)
        {
            targetPosition = GetRandomPosition();
            base.GetNewPosition(ref targetPosition);
        }

        protected override void IdleOnStage()
        {
            base.IdleOnStage();
            WalkOnStage();
        }

        Vector2 GetRandomPosition()
        {
            // x spans leftTop to rightBottom and y spans leftBottom to leftTop, covering the
            // rectangle between the corners.
            float xValue = Random.Range(leftTopVector.x, rightBottomVector.x);
            float yValue = Random.Range(leftBottomVector.y, leftTopVector.y);
            return new Vector2(xValue, yValue);
        }
    }
}
