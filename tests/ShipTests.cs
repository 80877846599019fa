using System.Collections.Generic;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Holiday;
using SVGImporter;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace DRATEREX.Town.Tests
{
    public class ShipTests
    {
        private static readonly Vector3 WheelAt = new Vector3(-5, -2), ViewAt = new Vector3(3, 2);
        private HolidayShipNavigation nav;
        private HolidayShipWheel wheel;
        private HolidayShipWindow window;
        private Transform art, dial, marker, flag, cloud;
        private Transform[] points = new Transform[3], isles = new Transform[3];
        private HolidayScenePortal[] doors = new HolidayScenePortal[3];

        public ShipTests()
        {
            TestScene.Reset();
        }

        private HolidayShipDestinationResolver R { get { return nav.Get<HolidayShipDestinationResolver>("resolver"); } }
        private float P { get { return R.CurrnetProgress; } }
        private static Vector3 IslandTap(int i) { return new Vector3(2 * i - 2, -4); }

        /// <summary>The ship bridge: route Beach, Forest, Mountain, a wheel, a window with island taps and the displays.</summary>
        private void BuildShip()
        {
            TestScene.SceneManager();
            art = TestScene.Go("WheelArt").transform;
            wheel = TestScene.Make<DPTapChecker>("Wheel", WheelAt, null, 2).gameObject.AddComponent<HolidayShipWheel>();
            wheel.gameObject.AddComponent<DPDrag2D>();
            wheel.Set("wheelVisuals", new[] { art }).Set("turningFactor", 1f);
            var view = TestScene.Make<DPRaycastReceiver>("View", ViewAt, null, 4);
            var islands = new HolidayShipIslandCollider[3];
            var marks = new HolidayShipMapMark[3];
            var refs = new[] { new IslaneReference { Progress = 0 }, new IslaneReference { Progress = 0.5f }, new IslaneReference { Progress = 1 } };
            var map = TestScene.Make<HolidayShipMap>("Map");
            var sea = TestScene.Make<HolidayShipSea>("Sea");
            var adv = TestScene.Make<HolidayShipSeaAdvanced>("Islands");
            for (int i = 0; i < 3; i++)
            {
                var scene = new[] { HolidayScenes.Beach, HolidayScenes.Forest, HolidayScenes.Mountain }[i];
                islands[i] = new HolidayShipIslandCollider().Set("Scene", scene).Set("TapChecker", TestScene.Make<DPTapChecker>("Tap" + i, IslandTap(i), null, 1));
                marks[i] = new HolidayShipMapMark { Scene = scene, WayPoint = points[i] = TestScene.Go("Way" + i, new Vector3(i, i * i)).transform };
                isles[i] = TestScene.Go("Isle" + i, default, adv.transform).transform;
                refs[i].Point = TestScene.Go("Ref" + i, new Vector3(6 * i, 0), adv.transform).transform;
                refs[i].Point.localScale = Vector3.one * (i == 1 ? 3 : 1);
                doors[i] = TestScene.Make<DPTapChecker>("Door" + i, new Vector3(-6 + 2 * i, 3), null, 1).gameObject.AddComponent<HolidayScenePortal>();
                doors[i].Set("tapChecker", doors[i].GetComponent<DPTapChecker>()).Set("targetSceneID", 30000 + (int)scene).Set("soundName", "Portal")
                    .Set("animators", new StreetSVGAnimator[0]).Set("effects", new EffectController[0]).Set("animations", new Animation[0]);
            }
            window = view.gameObject.AddComponent<HolidayShipWindow>().Set("touchReceivers", new[] { view }).Set("islands", islands);
            map.Set("marks", marks).Set("ship", marker = TestScene.Go("Marker").transform);
            flag = TestScene.Go("Flag", default, sea.transform).transform;
            cloud = TestScene.Go("Cloud", new Vector3(6, 0), sea.transform).transform;
            sea.Set("flagPoint", flag).Set("children", new[] { cloud }).Set("leftLimitPoint", TestScene.Go("L", default, sea.transform).transform)
                .Set("rightLimitPoint", TestScene.Go("R", new Vector3(9, 0), sea.transform).transform);
            adv.Set("flagPoint", TestScene.Go("AdvFlag", default, adv.transform).transform).Set("references", refs).Set("children", isles);
            var dash = TestScene.Make<HolidayShipDashboard>("Dash").Set("rotateTransform", dial = TestScene.Go("Dial").transform);
            var doorManager = TestScene.Make<HolidayShipDoorManager>("Doors").Set("islands", doors);
            nav = TestScene.Make<HolidayShipNavigation>("Nav").Set("uniqueId", "ship")
                .Set("destinationArray", new[] { HolidayScenes.Beach, HolidayScenes.Forest, HolidayScenes.Mountain })
                .Set("shipNavigationDisplayerReferences", new[] { wheel.gameObject, dash.gameObject, map.gameObject, sea.gameObject, adv.gameObject, doorManager.gameObject })
                .Set("shipNavigationControllerReferences", new[] { wheel.gameObject, view.gameObject });
            TestScene.Frames(1);
        }

        private static bool Playing(string sound)
        {
            return LocalSceneManager.Instance.SoundPlayer.IsSoundPlaying(sound);
        }

        [Fact]
        public void J31_WheelTapAdvancesAndDragSnapsToNearestDestination()
        {
            BuildShip();
            TestScene.Tap(WheelAt);
            Assert.Same(wheel, R.ControllerLock.CurrentUser);
            TestScene.Run(1.2f);
            Assert.Equal(1 / 3f, P, 3);
            Assert.False(R.ControllerLock.IsLocked);

            // A quarter turn anticlockwise: the wheel turns, progress goes the other way.
            TestScene.Drag(WheelAt + new Vector3(0.8f, 0), WheelAt + new Vector3(0, 0.8f), 10, false);
            Assert.InRange(wheel.transform.localEulerAngles.z, 80f, 100f);
            Assert.True(R.Get<float>("targetProgress") < P - 0.2f);
            Assert.True(Playing("Ship_Wheel"));
            DPInput.Instance.Release(TestScene.ToScreen(WheelAt + new Vector3(0, 0.8f)));
            TestScene.Run(0.1f);
            Assert.Equal(0f, wheel.transform.localEulerAngles.z);
            Assert.Same(wheel, R.ControllerLock.CurrentUser);
            TestScene.Run(2);
            Assert.Equal(0f, P, 3);
            Assert.False(R.ControllerLock.IsLocked);
            Assert.False(Playing("Ship_Wheel"));

            // Idle for 10 s: the hint swings the wheel.
            TestScene.Run(10.5f);
            float angle = art.localEulerAngles.z;
            TestScene.Run(0.5f);
            Assert.NotEqual(angle, art.localEulerAngles.z);
        }
    }
}
