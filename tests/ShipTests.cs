/*
 * Drives the holiday ship scene and nearby holiday scenes through simulated input. BuildShip
 * assembles a navigation object with a three-stop route, the wheel and window as controllers, and
 * the map, dashboard, sea, islands and doors as displays. The tests read the shared progress and
 * the navigation lock from the object's resolver. Progress runs round the route, so island i
 * settles at i / 3 (Beach 0, Forest 1/3, Mountain 2/3), and moving backwards from 0 wraps towards
 * 1. Only one controller holds the lock at a time. Scene tests register builder callbacks with
 * EngineLoop and then load scenes by name or id.
 */
using System.Collections.Generic;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Holiday;
using SVGImporter;
using UnityEngine;
using Loader = UnityEngine.SceneManagement.SceneManager;
using Xunit;
using static DRATEREX.Town.Tests.TestScene;

namespace DRATEREX.Town.Tests
{
    public class ShipTests
    {
        /// <summary>
        /// ViewL and ViewR lie the same distance to the left and right of ViewAt on the window's
        /// receiver, so a drag between them is a horizontal swipe across the window.
        /// </summary>
        private static readonly Vector3 WheelAt = new Vector3(-5, -2), ViewAt = new Vector3(3, 2), ViewL = new Vector3(1.1f, 2), ViewR = new Vector3(4.9f, 2);
        /// <summary>
        /// The order of the route sets each stop's settled progress at index / 3.
        /// </summary>
        private static readonly HolidayScenes[] Route = { HolidayScenes.Beach, HolidayScenes.Forest, HolidayScenes.Mountain };
        private HolidayShipNavigation nav;
        private HolidayShipWheel wheel;
        private HolidayShipWindow window;
        /// <summary>
        /// These fields are filled by BuildShip and read in the assertions of the test that built
        /// them.
        /// </summary>
        private Transform art, dial, marker, flag, cloud;
        private Transform[] points = new Transform[3], isles = new Transform[3];
        private HolidayScenePortal[] doors = new HolidayScenePortal[3];

        public ShipTests()
        {
            Reset();
        }

        /// <summary>
        /// The island tap targets lie at x = -2, 0 and 2 on y = -4, one for each route stop.
        /// </summary>
        private static Vector3 IslandTap(int i) { return V(2 * i - 2, -4); }
        /// <summary>
        /// The resolver is fetched by its field name from the nav built for the current test, so P
        /// and Holder always reflect that ship.
        /// </summary>
        private HolidayShipDestinationResolver R { get { return nav.Get<HolidayShipDestinationResolver>("resolver"); } }
        private float P { get { return R.CurrentProgress; } }
        /// <summary>
        /// This is the controller that currently holds the navigation lock, or null when the lock
        /// is free.
        /// </summary>
        private INavationLockUser Holder { get { return R.ControllerLock.CurrentUser; } }
        private static string Active { get { return Loader.GetActiveScene().name; } }

        // Route Beach, Forest, Mountain; a wheel, a window with island taps, the displays.
        private HolidayShipNavigation BuildShip()
        {
            SceneManager();
            wheel = Make<DPTapChecker>("Wheel", WheelAt, null, 2).gameObject.AddComponent<HolidayShipWheel>();
            wheel.gameObject.AddComponent<DPDrag2D>();
            // With a turningFactor of 4, the wheel art turns a quarter of the finger's angle,
            // which the wheel test checks.
            wheel.Set("wheelVisuals", new[] { art = Go("WheelArt").transform }).Set("turningFactor", 4f);
            var view = Make<DPRaycastReceiver>("View", ViewAt, null, 4);
            var islands = new HolidayShipIslandCollider[3];
            var marks = new HolidayShipMapMark[3];
            var refs = new IslaneReference[3];
            var adv = Make<HolidayShipSeaAdvanced>("Islands").transform;
            for (int i = 0; i < 3; i++)
            {
                islands[i] = new HolidayShipIslandCollider().Set("Scene", Route[i]).Set("TapChecker", Make<DPTapChecker>("Tap" + i, IslandTap(i), null, 1));
                // The map waypoints lie at (i, i * i), that is (0, 0), (1, 1) and (2, 4), and the
                // map marker moves between them.
                marks[i] = new HolidayShipMapMark { Scene = Route[i], WayPoint = points[i] = Go("Way" + i, V(i, i * i)).transform };
                isles[i] = Go("Isle" + i, default, adv).transform;
                // The island references sit at progress 0, 0.5 and 1 and at x = 0, 6 and 12, with
                // a scale of 3 for the middle one. At progress 2/3, t = (2/3 - 0.5) / 0.5 = 1/3,
                // so x = 6 + 6/3 = 8 and the scale is 3 - 2/3 = 7/3, as asserted at 552.
                refs[i] = new IslaneReference { Progress = i / 2f, Point = Go("Ref" + i, V(6 * i, 0), adv).transform };
                refs[i].Point.localScale = Vector3.one * (i == 1 ? 3 : 1);
                // Each door's target scene id is 30000 plus the value of its route entry, and the
                // door placed at index i belongs to Route[i].
                doors[i] = Portal("Door" + i, V(-6 + 2 * i, 3), 30000 + (int)Route[i]);
            }
            window = view.gameObject.AddComponent<HolidayShipWindow>().Set("touchReceivers", new[] { view }).Set("islands", islands);
            adv.GetComponent<HolidayShipSeaAdvanced>().Set("flagPoint", Go("AdvFlag", default, adv).transform).Set("references", refs).Set("children", isles);
            var sea = Make<HolidayShipSea>("Sea").transform;
            // The sea's limit points are at x = 0 and x = 9, and the cloud starts at x = 6.
            sea.GetComponent<HolidayShipSea>().Set("flagPoint", flag = Go("Flag", default, sea).transform).Set("children", new[] { cloud = Go("Cloud", V(6, 0), sea).transform })
                .Set("leftLimitPoint", Go("L", default, sea).transform).Set("rightLimitPoint", Go("R", V(9, 0), sea).transform);
            var shown = new[] { wheel.gameObject, adv.gameObject, sea.gameObject, Make<HolidayShipMap>("Map").Set("marks", marks).Set("ship", marker = Go("Marker").transform).gameObject,
                Make<HolidayShipDashboard>("Dash").Set("rotateTransform", dial = Go("Dial").transform).gameObject, Make<HolidayShipDoorManager>("Doors").Set("islands", doors).gameObject };
            // Displays only follow the progress, while the wheel and the window are the objects
            // that can change it.
            nav = Make<HolidayShipNavigation>("Nav").Set("destinationArray", Route)
                .Set("shipNavigationDisplayerReferences", shown).Set("shipNavigationControllerReferences", new[] { wheel.gameObject, view.gameObject });
            return nav;
        }

        private void Bridge()
        {
            BuildShip();
            // One frame lets the new objects run their start-up before any input arrives.
            Frames(1);
        }

        private static HolidayScenePortal Portal(string name, Vector3 at, int sceneId)
        {
            var portal = Make<DPTapChecker>(name, at, null, 1).gameObject.AddComponent<HolidayScenePortal>();
            // The portal gets empty animator, effect and animation arrays by default.
            // IslandPortals supplies its own animator, and Door_Open is the sound checked when a
            // portal is enabled.
            return portal.Set("tapChecker", portal.GetComponent<DPTapChecker>()).Set("targetSceneID", sceneId).Set("soundName", "Portal")
                .Set("enableSoundName", "Door_Open").Set("animators", new StreetSVGAnimator[0]).Set("effects", new EffectController[0]).Set("animations", new Animation[0]);
        }

        private static void Scenes(params string[] names)
        {
            foreach (string name in names)
            {
                // Each of these scenes builds only the scene manager, which is enough for a scene
                // to be loaded and become active.
                EngineLoop.RegisterScene(name, () => SceneManager());
            }
        }

        private static void Up(Vector3 at)
        {
            // Unlike Let in the pet tests, this only releases the finger and does not step a
            // frame, so callers advance time themselves.
            DPInput.Instance.Release(ToScreen(at));
        }

        [Fact]
        public void WheelTapAndDragSteer()
        {
            Bridge();
            // A tap on the wheel takes the lock and moves one stop forward. After 1.2 s the
            // progress is 1/3 and the lock is free again.
            Tap(WheelAt);
            Assert.Same(wheel, Holder);
            Run(1.2f);
            Assert.True(Holder == null && Mathf.Abs(P - 1 / 3f) < 1e-3f);

            // 56 degrees anticlockwise: the wheel turns a quarter of it, progress goes back.
            Drag(WheelAt + V(0.95f, -0.5f), WheelAt + V(0.95f, 0.5f), 10, false);
            // A quarter of the roughly 56-degree finger turn is about 14 degrees, hence the range
            // of 12 to 16.
            Assert.InRange(wheel.transform.localEulerAngles.z, 12f, 16f);
            Assert.True(Playing("Ship_Wheel"));
            Run(0.5f);
            Assert.InRange(P, 0.1f, 0.3f);
            Up(WheelAt + V(0.95f, 0.5f));
            Run(0.1f);
            // On release, the wheel is back at 0 within 0.1 s but still holds the lock. The
            // progress then settles back to Beach at 0, after which the lock is freed and the
            // wheel sound stops.
            Assert.True(wheel.transform.localEulerAngles.z == 0 && Holder == wheel);
            Run(2);
            Assert.True(P < 1e-3f && Holder == null && !Playing("Ship_Wheel"));

            // Idle for 10 s: the hint swings the wheel.
            Run(10.5f);
            float angle = art.localEulerAngles.z;
            Run(0.5f);
            Assert.NotEqual(angle, art.localEulerAngles.z);

            // Turned round for 1.5 s: the sound lasts as long as the turning.
            DPInput.Instance.Press(ToScreen(WheelAt + V(1, 0)));
            // Ninety single-frame steps of 0.1 radian take the finger about 9 radians, more than a
            // full circle, around the wheel's centre.
            for (int i = 1; i <= 90; i++)
            {
                DPInput.Instance.Move(ToScreen(WheelAt + V(Mathf.Cos(i * 0.1f), Mathf.Sin(i * 0.1f))));
                Frames(1);
            }
            Assert.True(Playing("Ship_Wheel"));

            // A drag begun while the wheel eases back, or within a second of a tap, keeps the lock.
            Up(WheelAt);
            Run(0.1f);
            Drag(WheelAt + V(0.95f, -0.5f), WheelAt + V(0.95f, 0.5f), 10, false);
            Run(0.5f);
            Assert.Same(wheel, Holder);
            Up(WheelAt);
            Run(1);
            Tap(WheelAt);
            Drag(WheelAt + V(0.95f, -0.5f), WheelAt + V(0.95f, 0.5f), 10, false);
            Run(1);
            Assert.Same(wheel, Holder);
        }

        [Fact]
        public void WindowScrollsAndIslandTap()
        {
            Bridge();
            // Backwards from Beach: wraps past 1 on to Mountain.
            Drag(ViewR, ViewL);
            // The backward swipe takes the progress below 0, where it wraps to between 0.8 and
            // 0.99, and 2 s later it settles on Mountain at 2/3.
            Assert.InRange(P, 0.8f, 0.99f);
            Run(2);
            Assert.Equal(2 / 3f, P, 3);
            Tap(IslandTap(1));
            Run(1.5f);
            Assert.Equal(1 / 3f, P, 3);

            Drag(ViewL, ViewR, 10, false);
            float held = P;
            // While the finger is still down, the window holds the lock and the progress has moved
            // more than 0.04 past Forest.
            Assert.True(Holder == window && held > 1 / 3f + 0.04f);
            Up(ViewR);
            Frames(1);
            // One frame after the release, the progress is still moving forward. It settles on
            // Mountain at 2/3, and the lock is freed.
            Assert.True(P > held);
            Run(2);
            Assert.True(Mathf.Abs(P - 2 / 3f) < 1e-3f && Holder == null);
        }

        [Fact]
        public void DisplaysFollowProgress()
        {
            Bridge();
            // From Beach at 0, the tap on Mountain's island moves the progress downward from 1, so
            // after 0.4 s it lies between 0.75 and 0.95.
            Tap(IslandTap(2));
            Run(0.4f);
            // Mid leg Mountain -> Beach: no door is near.
            float p = P;
            Assert.InRange(p, 0.75f, 0.95f);
            // The dial angle is -p * 180. The map marker lies p * 3 - 2 of the way from the
            // Mountain waypoint to the Beach waypoint; at p = 0.85, that is 0.55.
            Assert.Equal(Mathf.DeltaAngle(0, -p * 180), Mathf.DeltaAngle(0, dial.localEulerAngles.z), 2);
            Assert.True(Near(Vector3.Lerp(points[2].position, points[0].position, p * 3 - 2), marker.position));
            Assert.All(doors, d => Assert.False(d.GetComponent<BoxCollider2D>().enabled));

            Run(1.5f);
            Assert.Equal(2 / 3f, P, 3);
            Assert.True(Near(points[2].position, marker.position));
            // At 2/3, the flag lies two thirds of the way between the sea limits at 0 and 9, that
            // is at 6, and the cloud is at 3.
            Assert.True(Near(V(6, 0), flag.localPosition));
            Assert.True(Near(V(3, 0), cloud.localPosition));
            Assert.True(Near(V(8, 0), isles[0].localPosition));
            Assert.True(Near(Vector3.one * 7 / 3f, isles[0].localScale));
            Assert.True(Near(Vector3.zero, isles[1].localPosition));
            // Only the door of the island reached, Mountain, has its collider enabled.
            Assert.Equal(new[] { false, false, true }, System.Array.ConvertAll(doors, d => d.GetComponent<BoxCollider2D>().enabled));
            // The curve maps a position on or near it back to its progress, in the second segment and in the first.
            var curve = isles[0].parent.GetComponent<HolidayShipSeaAdvanced>().Get<IIslandMoveCurve>("moveCurve");
            Assert.Equal(2 / 3f, curve.GetProgressByPosition(V(8, 0.2f)), 3);
            // The point (3, 0) lies halfway between the references at x = 0 (progress 0) and x = 6
            // (progress 0.5), which maps to progress 0.25. The point (8, 0.2) lies just off the
            // point for 2/3.
            Assert.Equal(0.25f, curve.GetProgressByPosition(V(3, 0)), 3);
        }

        [Fact]
        public void ProgressRestoredFromIsland()
        {
            // The ship gets a uniqueId, so its progress can be stored when the scene is left and
            // restored when it is loaded again.
            EngineLoop.RegisterScene("Ship", () => BuildShip().Set("uniqueId", "ship"));
            Scenes("Beach", "Start");
            Loader.LoadScene("Ship");
            Frames(1);
            // A first visit starts at an island too, with its door open.
            Assert.Contains(doors, d => d.CurrentState == ObjectState.Enabled);
            Tap(IslandTap(1));
            Run(1.5f);
            // After the ship reaches Forest, it is left by one scene id and re-entered by another,
            // and the progress comes back as 1/3.
            TownLoader.LoadSceneWithId(30500);
            Frames(1);
            TownLoader.LoadSceneWithId(30100);
            Frames(1);
            Assert.Equal(1 / 3f, P, 4);

            // From elsewhere: at an island, not always the same.
            var seen = new HashSet<float>();
            for (int i = 0; i < 6; i++)
            {
                Loader.LoadScene("Start");
                TownLoader.LoadSceneWithId(30100);
                Frames(1);
                // On each entry, the progress times 3 is a whole number, so the ship always starts
                // at an island. The set of values seen must hold more than one entry.
                Assert.Equal(Mathf.Round(P * 3), P * 3, 3);
                seen.Add(Mathf.Round(P * 3));
            }
            Assert.True(seen.Count > 1);
        }

        [Fact]
        public void NavigationLock_OtherControllerIgnored()
        {
            Bridge();
            // A finger resting on the window holds the lock: wheel and island taps do nothing.
            DPInput.Instance.Press(ToScreen(ViewAt), 1);
            Tap(WheelAt);
            Run(1.5f);
            // The wheel tap did nothing: the window still holds the lock and the progress is
            // exactly 0.
            Assert.True(Holder == window && P == 0);
            DPInput.Instance.Release(ToScreen(ViewAt), 1);
            Run(0.5f);
            Assert.Null(Holder);

            // The wheel's tap holds it: window swipes and island taps are ignored.
            Tap(WheelAt);
            Drag(ViewL, ViewR);
            Tap(IslandTap(2));
            // The window swipe and the island tap neither took the lock nor changed the target, so
            // the ship ends at Forest, one stop on from the tap.
            Assert.Same(wheel, Holder);
            Run(1.5f);
            Assert.Equal(1 / 3f, P, 3);
        }

        [Fact]
        public void WaterWavesDayAndNight()
        {
            SceneManager();
            // With the night starting and ending at hour 0, the scene is expected to be day.
            // Moving the end to 24 at 626 switches it to night within one frame.
            var time = Make<DayNightController>("DayNight").Set("nightStartHour", 0).Set("nightEndHour", 0);
            SVGRenderer tint = Make<SVGRenderer>("Tint"), day = Make<SVGRenderer>("Day"), night = Make<SVGRenderer>("Night");
            Make<HolidayWaterWaveChangeColor>("Waves").Set("dayNightsystem", time).Set("waterWaveSVG", new[] { tint })
                .Set("waterWaveNightColor", Color.blue).Set("dayWaterWaveSVG", new[] { day }).Set("nightWaterWaveSVG", new[] { night })
                .Set("daySound", "Sea_Day").Set("nightSound", "Sea_Night");
            Run(0.6f);
            // In daytime, the day waves show, the night waves are hidden, the day sound plays and
            // the tint stays white.
            Assert.True(day.enabled && !night.enabled && Playing("Sea_Day") && tint.color == Color.white);

            time.Set("nightEndHour", 24);
            Frames(1);
            // At night, the renderers swap, the night sound replaces the day sound and the tint
            // takes the configured night colour.
            Assert.True(!day.enabled && night.enabled && Playing("Sea_Night") && !Playing("Sea_Day") && tint.color == Color.blue);
        }

        [Fact]
        public void IslandPortals()
        {
            HolidayScenePortal portal = null;
            StreetSVGAnimator door = null;
            Scenes("Forest");
            EngineLoop.RegisterScene("Ship", () =>
            {
                SceneManager();
                portal = Portal("Portal", V(-3, 0), 30400);
                portal.Set("animators", new[] { door = Make<StreetSVGAnimator>("DoorArt", default, portal.transform) });
                // The door area sits at (3, 0) as a child of the portal, and the animal made at
                // (0, -3) is the thing carried onto it.
                Make<ActionAreaDoorPortal>("DoorArea", V(3, 0), portal.transform, 1);
                DeepSeaTests.MakeAnimal(V(0, -3));
            });
            Loader.LoadScene("Ship");
            Frames(1);
            Drag(V(0, -3), V(3, 0));
            Frames(30);
            // Dragging the animal onto the door area goes through the portal. Thirty frames later
            // the active scene is Forest and the door art is playing.
            Assert.True(Active == "Forest" && door.isPlaying);

            Loader.LoadScene("Ship");
            Frames(1);
            portal.ToggleIsland(false);
            // When the island is toggled off, the portal's collider is disabled, so a tap on the
            // portal leaves the ship scene active.
            Assert.False(portal.GetComponent<BoxCollider2D>().enabled);
            Tap(V(-3, 0));
            Assert.Equal("Ship", Active);
            portal.ToggleIsland(true);
            // Toggling the island back on re-enables the collider and plays Door_Open, and the
            // next tap goes through.
            Assert.True(portal.GetComponent<BoxCollider2D>().enabled && Playing("Door_Open"));
            Tap(V(-3, 0));
            Assert.True(Active == "Forest" && door.isPlaying);
        }

        [Fact]
        public void MusicAndRadio()
        {
            EngineLoop.RegisterScene("Beach", () => Make<HolidayMusicPlayer>("Music"));
            Loader.LoadScene("Beach");
            Frames(1);
            var music = HolidayMusicPlayer.Instance;
            System.Func<string, bool> on = music.GetComponent<Core.Dependency.SoundPlayer>().IsSoundPlaying;
            // Loading Beach starts its daytime background music.
            Assert.True(on("BGM_Beach_Day"));

            music.SetPlayBackgroundSoundState(false);
            music.PlayBeachRadioSound();
            music.PlayBackgroundSound("Pool");
            // With background playback turned off, asking for the Pool music starts nothing, the
            // radio sound plays and the Beach music has stopped.
            Assert.True(on("Beach_Lifeguard_Radio") && !on("BGM_Beach_Day"));

            music.SetPlayBackgroundSoundState(true);
            Make<DayNightController>("DayNight").Set("nightStartHour", 0).Set("nightEndHour", 24);
            music.PlayBackgroundSound("Pool");
            // Once playback is turned back on and a controller makes it night all day, asking for
            // Pool plays its night music and the radio stops.
            Assert.True(on("BGM_Pool_Night") && !on("Beach_Lifeguard_Radio"));
        }

        [Fact]
        public void StartScene()
        {
            Camera main = null;
            GameObject logo = null;
            Animator animator = null;
            DPRaycastReceiver play = null;
            EngineLoop.RegisterScene("Start", () =>
            {
                main = Make<Camera>("Main Camera", V(0, 0, -10));
                var end = Make<Camera>("End", V(1, 2, -10));
                end.orthographicSize = 2;
                var start = Make<Camera>("StartView", V(1, 1, -10));
                start.orthographicSize = 6;
                end.enabled = start.enabled = false;
                // The start view has size 6 at (1, 1) and the end view has size 2 at (1, 2). Both
                // reference cameras are disabled, and only the main camera moves between them.
                var cams = Make<StartSceneCameraController>("Cams").Set("mainCamera", main).Set("startCameraReference", start).Set("endCameraReference", end);
                play = Make<DPRaycastReceiver>("Play", V(1, 1), null, 0.5f);
                var flash = Make<SpriteRenderer>("Flash");
                var splash = Make<StartSceneAnimator>("Splash").Set("animator", animator = Make<Animator>("Anim"))
                    .Set("cameraController", cams).Set("flash", flash.gameObject.AddComponent<StartSceneFlash>().Set("flashRenderer", flash))
                    .Set("logo", logo = Go("Logo")).Set("playButton", play.transform);
                Make<HolidayStartSceneManager>("Start").Set("scenesToLoad", new[] { HolidayScenes.Beach, HolidayScenes.Forest })
                    .Set("startSceneAnimator", splash).Set("startSceneGlobalAnimator", splash).Set("playButton", play);
            });
            Scenes("Ship", "Beach", "Forest");
            Loader.LoadScene("Start");
            Frames(1);
            // On the first frame, the splash animation is paused at speed 0, the logo is hidden
            // and the main camera matches the start view.
            Assert.True(animator.speed == 0 && animator.GetCurrentAnimatorStateInfo(0).IsName("Holiday_SplashScreen_Animation") && !logo.activeSelf);
            Assert.True(main.orthographicSize == 6 && main.transform.position == V(1, 1, -10)); // at the start view
            Run(0.6f);
            // After 0.6 s the animation runs. 2.6 s later the camera size lies between the end
            // size of 2 and the start size of 6.
            Assert.Equal(1f, animator.speed);
            Run(2.6f);
            Assert.InRange(main.orthographicSize, 2.1f, 4.9f);
            // A touch skips to the end at once.
            DPInput.Instance.Press(Vector2.zero);
            DPInput.Instance.Release(Vector2.zero);
            // After the skip, the logo and the play button are shown and the camera has jumped to
            // the end size of 2.
            Assert.True(logo.activeSelf && play.gameObject.activeSelf && main.orthographicSize == 2);
            Run(1);
            Tap(V(1, 1));
            // The first press on play loads Ship.
            Assert.Equal("Ship", Active);
            Frames(1);
            Loader.LoadScene("Start");
            Frames(1);
            // On a later load of Start, the logo is already shown, and play loads one of the
            // scenes listed in scenesToLoad.
            Assert.True(logo.activeSelf);
            Tap(V(1, 1));
            Assert.Contains(Active, new[] { "Beach", "Forest" });
        }
    }
}
