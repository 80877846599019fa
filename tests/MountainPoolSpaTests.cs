/*
 * Checks mountain, zipline, pool and spa pieces by building them from bare GameObjects, wiring
 * private fields with Set, then dropping, dragging and tapping while stepping time. Animators come
 * from Anim and plain objects from G; both record the object in gos by name so that On can later
 * tell whether it is active. gos belongs to the instance, and xUnit makes one instance per fact,
 * so names never carry over between tests. Put, Comp, Drop, Hit and the other helpers come in
 * through the static imports.
 */
using System.Collections.Generic;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Holiday;
using DRATEREX.Town.Mall;
using SVGImporter;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using static DRATEREX.Town.Tests.DeepSeaTests;
using static DRATEREX.Town.Tests.TestScene;

namespace DRATEREX.Town.Tests
{
    /// <summary>
    /// Mountain, zipline, pool and spa jobs.
    /// </summary>
    public class MountainPoolSpaTests
    {
        /// <summary>
        /// TestScene.Reset runs before each test body, as xUnit builds a new instance per fact.
        /// </summary>
        public MountainPoolSpaTests()
        {
            TestScene.Reset();
        }

        /// <summary>2 frames at 24 fps: a run takes 1/12 s.</summary>
        private StreetSVGAnimator Anim(string name, Transform parent = null, bool loop = false)
        {
            // The animator is recorded in gos under its name so that On can read it later; a null
            // parent is passed on as given.
            var a = Make<StreetSVGAnimator>(name, default, parent);
            gos[name] = a.gameObject;
            a.gameObject.AddComponent<SVGRenderer>();
            // Both frames are empty asset slots; with loop false a run ends after its two frames
            // and raises OnComplete.
            return a.Set("Frames", new SVGAsset[2]).Set("loop", loop);
        }

        /// <summary>
        /// Indexer assignment means a name used twice keeps only the latest object.
        /// </summary>
        private readonly Dictionary<string, GameObject> gos = new Dictionary<string, GameObject>();

        /// <summary>
        /// The object is returned as well as recorded, so it can be set into a field within the
        /// same expression.
        /// </summary>
        private GameObject G(string name)
        {
            return gos[name] = Go(name);
        }

        /// <summary>
        /// A name never made through G or Anim throws KeyNotFoundException from the dictionary
        /// indexer.
        /// </summary>
        private bool On(string name)
        {
            return gos[name].activeSelf;
        }

        [Fact]
        public void SkiLiftCarriesAnimalAcross()
        {
            SceneManager();
            // start is where the seat sits and the animal begins three units below it; end is the
            // point checked after the ride.
            var start = V(24.03357f, 10.06084f);
            var seat = Put<HolidayMountainSkiLiftSeatSlot>("Seat", start, 1.5f);
            var towers = new HolidayMountainSkiLiftTower[2];
            for (int i = 0; i < 2; i++)
            {
                // Each tower gets On, Off and Wheel objects made through G, so On0, Off1 and
                // Wheel0 can be checked later.
                towers[i] = Comp<HolidayMountainSkiLiftTower>("Tower").Set("switchOn", G("On" + i)).Set("switchOff", G("Off" + i)).Set("wheel", G("Wheel" + i).transform);
            }
            seat.Set("leftTower", towers[0]).Set("rightTower", towers[1]).Set("cameraTweenerController", Comp<CameraTweenerController>("CamTween"));
            var animal = MakeAnimal(start + Vector3.down * 3);
            Frames();
            // On the seat the animal can no longer be dragged, tower 0 shows on, tower 1 shows
            // off, and wheel 0 has turned.
            Drop(animal, start, 1f);
            Assert.False(animal.Drag.enabled);
            Assert.True(On("On0") && On("Off1") && !On("On1"));
            Assert.NotEqual(0f, gos["Wheel0"].transform.localEulerAngles.z);
            // After 3.2 s the animal is near end, the camera x matches end.x to two places, and
            // dragging is back.
            Run(3.2f);
            var end = V(60.11179f, 8.703561f);
            Assert.True(Near(end, P(animal)));
            Assert.Equal(end.x, P(Camera.main).x, 2);
            Assert.True(animal.Drag.enabled);

            // A toy rides back and is taken off the seat.
            var ground = Put<ActionAreaAttach>("Ground", end + V(0, -4), 2);
            // Lifting the animal to the ground first leaves the seat empty for the toy.
            Drag(P(animal), P(ground));
            var toy = Item("Toy", end + V(2, -4));
            Drop(toy, end, 4.5f);
            // The toy is dragged from wherever the seat left it, and ends parented to the ground.
            Drag(P(toy), P(ground));
            Assert.Same(ground.transform, toy.transform.parent);
        }

        [Fact]
        public void HalfWayAnimalRidesRestOfSlope()
        {
            SceneManager();
            var foot = Put<ActionAreaAttach>("Foot", V(20, -6), 2);
            // The area is a 12 by 4 box; its clip moves local x linearly from 0 to 20 over 4 s,
            // which is 5 units per second between Start at the origin and End at (20, 0).
            var area = Make<HolidayMountainSkiHalfWayArea>("HalfWay");
            Box(area.gameObject, 12, 4);
            var clip = new AnimationClip();
            clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, 0, 4, 20));
            area.Set("startPoint", Go("Start").transform).Set("endPoint", Go("End", V(20, 0)).transform).Set("fallbackArea", foot)
                .Set("animationClip", clip).Set("cameraTargetPoint", foot.transform).Set("cameraTweenerController", Comp<CameraTweenerController>("CamTween")).Set("soundName", "Ski");
            var animal = MakeAnimal(V(5, -4));
            Frames();
            // The animal is dropped at x 5 and, after 0.6 s, lies between x 7 and 8 with its
            // collider off; 5 + 0.6 * 5 = 8 fits this range, while starting from Start would give
            // 3.
            Drop(animal, V(5, 0), 0.6f);
            Assert.False(Hit(animal));
            Assert.InRange(P(animal).x, 7, 8);
            Assert.True(P(Camera.main).x > 2 && Playing("Ski"));
            // The remaining 12 units take 2.4 s at 5 per second, so 2.6 s is enough: the animal
            // lands in Foot at x 20, its collider returns, and the camera ends at the foot's x.
            Run(2.6f);
            Assert.True(foot.PossessedObjects.Contains(animal) && Hit(animal));
            Assert.Equal(20f, P(Camera.main).x, 1);
        }

        [Fact]
        public void ZiplineRideWithEmptyHands()
        {
            SceneManager();
            var left = V(-39.74705f, 11.80393f);
            var right = V(38.69081f, 11.6418f);
            // Ground and Far are size-3 areas six units below the two ends; Ground is also the
            // zipline's fallbackArea.
            var ground = Put<ActionAreaAttach>("Ground", left + Vector3.down * 6, 3);
            var far = Put<ActionAreaAttach>("Far", right + Vector3.down * 6, 3);
            var zip = Put<HolidayForestZipperLine>("Zip", left, 1.5f);
            var block = Go("Block");
            var cam = Comp<CameraController>("Cam");
            zip.Set("cameraController", cam).Set("block", block).Set("slotAttachPoint", Go("Hook", left + Vector3.down, zip.transform).transform).Set("fallbackArea", ground);
            var animal = MakeAnimal(left + V(4, -6));
            var hand = animal.RightHandArea;
            var toy = Item("Toy", P(ground), ground.transform);
            Frames();
            // The toy starts on the ground and is dropped into the right hand, so the animal
            // boards with a full hand.
            Drop(toy, P(hand)); // taken into the hand from the ground
            Drop(animal, left, 1f);
            // Boarding sends the toy back to the ground, active; the hand stops taking forced
            // attachments and hits, and the animal can't be dragged.
            Assert.True(ground.PossessedObjects.Contains(toy) && toy.CurrentState == ObjectState.Active);
            Assert.False(hand.CanBeForceAttachItem || Hit(hand) || animal.Drag.enabled);
            Assert.True(block.activeSelf);
            // While the block is shown the camera target is already right of the left end;
            // touching the block hides it, and the target stays at that x for the next 0.5 s.
            float x = cam.GetCameraTarget().position.x;
            Assert.True(x > left.x);
            zip.OnBlockTouch();
            Run(0.5f);
            Assert.Equal(x, cam.GetCameraTarget().position.x, 3);
            Assert.False(block.activeSelf);
            // Four more seconds bring the zipline near the right end and restore dragging;
            // dropping the animal on Far gives the hand back its hits and forced attachments.
            Run(4f);
            Assert.True(Near(P(zip), right) && animal.Drag.enabled);
            Drop(animal, P(far));
            Assert.True(hand.CanBeForceAttachItem && Hit(hand));
        }

        [Fact]
        public void IceRoomsTakeHatsAndBigItems()
        {
            SceneManager();
            // The animal starts with a hat, a big item in the left hand and a small item in the
            // right; the pet has three face renderers and a cap in its hat slot.
            var floor = Put<ActionAreaAttach>("Floor", V(0, -4), 3);
            var room = Put<HolidayMountainBigIceRoomArea>("IceRoom", V(6, 0), 3).Set("fallbackArea", floor);
            var petRoom = Put<HolidayMountainIcePetRoom>("PetRoom", V(-6, 3), 2).Set("fallbackArea", floor);
            var animal = MakeAnimal(V(-5, -1));
            var lh = animal.LeftHandArea;
            var hat = Item("Hat", P(animal.HatArea), animal.HatArea.transform);
            var big = Item("Big", P(lh), lh.transform, ItemDraggableSize.ItemBig);
            var rh = animal.RightHandArea;
            var small = Item("Small", P(rh), rh.transform);
            var pet = Put<ItemPet>("Pet", V(0, 3), 1);
            var pt = pet.transform;
            var faces = new[] { Comp<SVGRenderer>("PF0", pt), Comp<SVGRenderer>("PF1", pt), Comp<SVGRenderer>("PF2", pt) };
            var petHat = Make<ActionAreaAttachSlot>("PetHat", V(0, 3.5f), pet.transform, 0.3f);
            var cap = Item("Cap", P(petHat), petHat.transform);
            pet.Set("petVisual", pet.gameObject.AddComponent<PetVisual>().Set("faceRenderers", faces).Set("bodyRenderers", new SVGRenderer[0]).Set("patternRenderers", new SVGRenderer[0]))
                .Set("hatArea", petHat);
            Frames();
            // In the big ice room the hat and the big item fall to the floor fallback, the small
            // item stays, and the hat area stops taking hits.
            Drop(animal, P(room));
            Assert.Contains(hat, floor.PossessedObjects);
            Assert.Contains(big, floor.PossessedObjects);
            Assert.Contains(small, rh.PossessedObjects);
            Assert.False(Hit(animal.HatArea));
            // The hand now refuses big items, takes small ones.
            Drop(big, P(lh));
            // The big item is refused by the left hand while the hat is accepted there.
            Assert.Empty(lh.PossessedObjects);
            Drop(hat, P(lh));
            Assert.Contains(hat, lh.PossessedObjects);
            // Once the animal is at (1, -4) the hat area takes hits again, and the left hand's
            // AcceptedItemSizes reads ItemHuge.
            Drop(animal, V(1, -4));
            Assert.True(Hit(animal.HatArea));
            Assert.Equal(ItemDraggableSize.ItemHuge, lh.AcceptedItemSizes);

            // In the pet room the pet shows its third face, the cap drops to the floor and the hat
            // slot stops taking hits until the pet is moved out.
            Drop(pet, P(petRoom));
            Assert.True(faces[2].enabled && !faces[0].enabled);
            Assert.Contains(cap, floor.PossessedObjects);
            Assert.False(Hit(petHat));
            Drop(pet, V(-1, -4));
            Assert.True(Hit(petHat));
        }

        [Fact]
        public void BalloonsLightsSnowUfoFishingFish()
        {
            SceneManager();
            var manager = Comp<HolidayMountainBalloonManager>("Balloons");
            var balloons = new List<HolidayMountainBalloon>();
            // Each balloon gets Grow, Idle and Break animators; Grow and Break start hidden, and
            // their OnComplete calls back into the balloon.
            for (int i = 0; i < 2; i++)
            {
                var b = Comp<HolidayMountainBalloon>("Balloon" + i);
                StreetSVGAnimator grow = Anim("Grow" + i, b.transform), idle = Anim("Idle" + i, b.transform), pop = Anim("Break" + i, b.transform);
                grow.gameObject.SetActive(false);
                pop.gameObject.SetActive(false);
                grow.OnComplete.AddListener(_ => b.OnGrowAnimationCompleted());
                pop.OnComplete.AddListener(_ => b.OnBreakAnimationCompleted());
                balloons.Add(b.Set("growAnimation", grow).Set("idleAnimation", idle).Set("breakAniamtion", pop).Set("balloonManager", manager));
            }
            manager.Set("balloons", balloons);
            var lights = Comp<HolidayMountainSlopeLightManager>("Lights").Set("onMask", G("OnMask")).Set("offMask", G("OffMask"));
            var l0 = Comp<HolidayMountainSlopeLight>("L0").Set("lightManager", lights).Set("on", G("Lit0"));
            var l1 = Comp<HolidayMountainSlopeLight>("L1").Set("lightManager", lights).Set("on", G("Lit1"));
            lights.Set("lightList", new List<HolidayMountainSlopeLight> { l0, l1 });
            var snow = Effect<EffectController>("Snow");
            // Interval and duration are pinned at 1 s and 2 s, so the snow timing below is exact.
            Comp<HolidayMountainSnowEffect>("SnowFx").Set("effect", snow).Set("minInterval", 1f).Set("maxInterval", 1f).Set("minDuration", 2f).Set("maxDuration", 2f);
            var ufo = Put<HolidayMountainUFOSlot>("Ufo", V(4, 0), 1).Set("light", G("UfoLight"));
            var floor = Put<ActionAreaAttach>("Floor", V(4, -4), 2);
            var box = Item("Box", V(4, -4));
            var fishAnim = Anim("Fishing");
            // runs counts completions of the fishing animation.
            int runs = 0;
            fishAnim.OnComplete.AddListener(a => runs++);
            fishAnim.OnComplete.AddListener(Comp<HolidayMountainFishingPoolFish>("Fish").OnAnimationCompleted);
            Frames();
            Assert.True(snow.isPlaying());

            // Two touches 0.2 s apart break balloon 0 and hide its Idle and Grow while balloon 1
            // stays whole.
            balloons[0].OnTouch();
            Run(0.2f);
            balloons[0].OnTouch();
            Assert.True(balloons[0].IsBroken && !balloons[1].IsBroken && !On("Idle0") && !On("Grow0"));
            // After balloon 1 is touched and 0.4 s pass, balloon 0 is whole again with Idle shown,
            // Idle1 is on and Grow0 is hidden.
            balloons[1].OnTouch();
            Run(0.4f);
            Assert.True(!balloons[0].IsBroken && On("Idle0") && On("Idle1") && !On("Grow0"));

            // Touching l0 hides Lit0 with OnMask shown; touching l1 switches to OffMask and plays
            // General_Light_Off; touching l1 again restores OnMask.
            l0.OnTouch();
            Assert.True(!On("Lit0") && On("OnMask") && !On("OffMask"));
            l1.OnTouch();
            Assert.True(!On("OnMask") && On("OffMask") && Playing("General_Light_Off"));
            l1.OnTouch();
            Assert.True(On("OnMask") && !On("OffMask"));
            // The current snowfall has ended 1.5 s later, and one second after that a new one is
            // playing.
            Run(1.5f);
            Assert.False(snow.isPlaying());
            Run(1f);
            Assert.True(snow.isPlaying());

            // The UFO light is on only while the box sits in the UFO slot.
            Drop(box, P(ufo));
            Assert.True(On("UfoLight"));
            Drop(box, P(floor));
            Assert.False(On("UfoLight"));

            // After one Restart the animation completes once within a second, and once more within
            // the next 4.2 s without another call from here.
            fishAnim.Restart();
            Run(1f);
            Assert.Equal(1, runs);
            Run(4.2f);
            Assert.Equal(2, runs);
        }

        [Fact]
        public void PoolSlideSprayWaterBoardOctopus()
        {
            SceneManager();
            // The splash effect pools two one-shot particle systems, each lasting one second.
            var fx = Comp<HolidaySplashEffect>("Splash");
            var drop = Comp<ParticleSystem>("Drop");
            var main = drop.main;
            main.loop = false;
            main.duration = 1f;
            fx.Set("effectPrefab", drop.gameObject).Set("poolSize", 2);
            // Four balls at y -4, x 3 to 6, are kept for the splash drops at the end.
            var balls = new[] { Item("B0", V(3, -4)), Item("B1", V(4, -4)), Item("B2", V(5, -4)), Item("B3", V(6, -4)) };
            // The water area at (6, 0) plays splashes at the height object one unit up.
            var water = Put<HolidayPoolWaterArea>("Water", V(6, 0), 3).Set("effect", fx).Set("playSplashHeight", Go("Height", Vector3.up).transform);
            var slide = Put<HolidayPoolPlayAnimationSlot>("Slide", V(0, 0), 1);
            var mover = Comp<Animation>("Mover", slide.transform);
            var clip = new AnimationClip { name = "Slide" };
            // The slide clip moves local x from 0 to 6 over 2 s.
            clip.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0, 0, 2, 6));
            mover.clip = clip;
            slide.Set("moveAnimation", mover).Set("soundName", "Slide");
            var ring = Item("Ring", V(0, -3));
            var spray = Comp<SVGRenderer>("Spray");
            var pool = Put<HolidayPoolSmallPoolArea>("SmallPool", V(-6, 0), 2).Set("sparyTransform", spray.transform).Set("sprayRender", spray).Set("playSound", true);
            var board = Make<HolidaySwimmingBoard>("Board", V(-6, 4));
            var seat = Make<ActionAreaAttach>("Seat", P(board), board.transform, 2);
            var bob = Go("Float", P(board), board.transform).transform;
            board.Set("dragObject", board.gameObject.AddComponent<DPDrag2D>()).Set("floatTransform", bob);
            var animal = MakeAnimal(V(-6, -4));
            var octopus = Put<HolidayPoolOctopus>("Octopus", V(0, 4), 1);
            StreetSVGAnimator idle = Anim("OIdle", octopus.transform, true), tap = Anim("OTap", octopus.transform), loop = Anim("OLoop", octopus.transform, true);
            var jet = Effect<EffectController>("Jet");
            octopus.Set("idleAnimator", idle).Set("tapAnimator", tap).Set("splashAniamtor", Anim("OSplash")).Set("tapLoopAnimator", loop)
                .Set("receiver", octopus.gameObject.AddComponent<DPRaycastReceiver>()).Set("water", jet);
            Frames();
            // After 0.5 s the ring is past x 0.5; 1.7 s later, 2.2 s in all and longer than the 2
            // s clip, it is in the water and the splash sound plays.
            Drop(ring, P(slide), 0.5f);
            Assert.True(P(ring).x > 0.5f);
            Run(1.7f);
            Assert.Contains(ring, water.PossessedObjects);
            Assert.True(Playing("SwimmingPool_WaterSplash"));
            Drop(ring, P(slide), 0.9f);
            Drag(P(ring), V(2, -3), 10, false); // grabbed 0.8 s into a ride, it stays under the finger
            Assert.True(Vector3.Distance(P(ring), V(2, -3)) < 0.1f);
            // The drag above ends with the finger still down, so it is released here.
            DPInput.Instance.Release(ToScreen(V(2, -3)));

            // In the small pool the spray moves to the animal's hat position; seating the animal
            // on the board puts the spray back at the origin.
            Drop(animal, P(pool));
            Assert.Equal(animal.AnimalVisual.HatPosition, P(spray));
            board.transform.position = V(-5, 4); // where a drag or the save put it
            Drag(P(animal), P(seat));
            Assert.Equal(V(0, 0), P(spray));
            // Over 60 frames the board dips below 3.5 while the ring sound plays, then ends near
            // (-5, 4) with the float child moved off 0.
            float low = 9;
            for (int i = 0; i < 60; i++)
            {
                Frames();
                low = Mathf.Min(low, P(board).y);
            }
            Assert.True(low < 3.5f && Playing("SwimmingPool_SwimmingRing"));
            Assert.True(Near(V(-5, 4), P(board)));
            Assert.NotEqual(0f, bob.localPosition.y);

            // The first tap starts the jet and shows the loop art instead of the tap art; the
            // second stops the jet and brings back the idle art.
            Tap(P(octopus));
            Run(0.2f);
            Assert.True(jet.isPlaying() && loop.GetComponent<SVGRenderer>().enabled && !tap.GetComponent<SVGRenderer>().enabled);
            Tap(P(octopus));
            Run(0.2f);
            Assert.True(!jet.isPlaying() && idle.GetComponent<SVGRenderer>().enabled);
            // The balls land at x 5, 5.7, 6.4 and 7.1, four splashes from a pool of two systems.
            for (int i = 0; i < 4; i++)
            {
                Drop(balls[i], V(5 + i * 0.7f, 0), 0.6f);
                Assert.True(Playing("SwimmingPool_WaterSplash")); // each splashes: one-shot systems end and are reused
            }
            // After the four drops the fountain sound is playing.
            Assert.True(Playing("SwimmingPool_Fountain"));
        }

        [Fact]
        public void ShakeMachineFillsDrinks()
        {
            SceneManager();
            var slot = Put<ActionAreaAttachSlot>("Slot", V(0, 0), 1);
            Put<ActionAreaAttach>("Floor", V(0, -4), 3);
            // Strawberry is red at (3, 3) and blueberry is blue at (5, 3).
            var red = new ShakeButton { Category = ShakeCategory.Strawberry, TouchReceiver = Put<DPRaycastReceiver>("Red", V(3, 3), 1), ShakeColor = Color.red };
            var blue = new ShakeButton { Category = ShakeCategory.Blueberry, TouchReceiver = Put<DPRaycastReceiver>("Blue", V(5, 3), 1), ShakeColor = Color.blue };
            var fx = Effect<EffectController>("Fx");
            Comp<HolidayPoolShakeMachine>("Machine").Set("buttons", new[] { red, blue }).Set("drinkSlot", slot).Set("effect", fx);
            var glass = Put<ItemDrinkable>("Glass", V(-1, -4), 0.5f);
            var content = Comp<SVGRenderer>("Content", glass.transform);
            glass.Set("contentRender", content);
            var cup = Put<SwimmingPoolShakeCup>("Cup", V(1, -4), 0.5f);
            var top = Comp<SVGRenderer>("Top", cup.transform);
            cup.Set("contentRender", Comp<SVGRenderer>("CupContent", cup.transform)).Set("shakeRenderers", new[] { top });
            var group = cup.gameObject.AddComponent<SortingGroup>();
            Frames();
            // With the glass in the slot, a red tap plays the effect tinted red with its sound;
            // 0.6 s later the content is red, and a second tap stops both.
            Drop(glass, P(slot));
            Tap(P(red.TouchReceiver));
            Assert.True(fx.isPlaying() && Playing("SwimmingPool_ShakeMachine"));
            Assert.Equal(Color.red, fx.GetComponentInChildren<ParticleSystem>().main.startColor.color);
            Run(0.6f);
            Assert.Equal(Color.red, content.color);
            Tap(P(red.TouchReceiver));
            Assert.False(fx.isPlaying() || Playing("SwimmingPool_ShakeMachine"));

            Drop(glass, V(-1, -4));
            // The cup's SortingGroup is off while it sits in the slot and on again once it is
            // dropped off.
            Drop(cup, P(slot));
            Assert.False(group.enabled);
            // A blue tap followed by 0.6 s fills the cup and shows its top art.
            Tap(P(blue.TouchReceiver));
            Run(0.6f);
            Assert.True(top.enabled && !cup.IsEmpty);
            Drop(cup, V(1, -4));
            Assert.True(group.enabled);
        }

        [Fact]
        public void SpaBathMasksShowerCurtain()
        {
            SceneManager();
            // The tub paints a green mask and adds mud particles.
            var tub = Put<HolidaySpaFacialMaskArea>("Tub", V(0, 0), 3).Set("facialMaskColor", Color.green).Set("addMudParticle", true);
            var water = Go("Water").transform;
            var start = Anim("DrainStart");
            // The tap receiver sits at (5, 3) and the plug at (5, 1); the drain runs the start
            // animation, then the looping one.
            Comp<HolidaySpaBathWater>("Bath").Set("maskArea", tub).Set("tap", Put<DPRaycastReceiver>("Tap", V(5, 3), 1))
                .Set("plug", Put<DPRaycastReceiver>("Plug", V(5, 1), 1)).Set("waterTransform", water).Set("tapWater", Effect<EffectController>("TapWater"))
                .Set("plugRender", Comp<SVGRenderer>("PlugArt")).Set("plugWaterStart", start).Set("plugWaterLoop", Anim("DrainLoop", null, true));
            var shower = Put<HolidaySpaShowerArea>("Shower", V(-6, 0), 3).Set("receiver", Put<DPRaycastReceiver>("Head", V(-6, 4), 1));
            var mask = Put<DPDrag2D>("FaceMask", V(6, -3), 1).gameObject.AddComponent<HolidaySpaFacialMask>();
            Comp<SpriteRenderer>("MaskArt", mask.transform);
            mask.Set("maksColor", Color.blue).Set("raycastTransform", mask.transform);
            var animal = MakeAnimal(V(0, -4));
            var mouth = Make<ActionAreaAnimalMouth>("Mouth", V(0, -4.3f), animal.transform, 0.4f);
            var curtain = Anim("Curtain");
            curtain.gameObject.AddComponent<HolidaySpaCurtain>();
            int runs = 0;
            curtain.OnComplete.AddListener(_ => runs++);
            var vis = animal.AnimalVisual;
            // The costume, face mask and mud renderers are read from the animal's visual by their
            // private names.
            var suits = vis.Get<AnimalVisual.CostumeRenderer[]>("costumeRenderers");
            var face = vis.Get<SVGRenderer>("faceMaskRenderer");
            var mud = vis.Get<EffectController>("mudEffect");
            Frames();
            // In the tub the mask shows green with mud; the blue mask dragged to the mouth
            // recolours it, stops the mud, and goes back to (6, -3).
            Drop(animal, P(tub));
            Assert.True(face.color == Color.green && face.enabled && mud.isPlaying());
            Drop(mask, P(mouth));
            Assert.True(face.color == Color.blue && !mud.isPlaying() && P(mask) == V(6, -3));

            // Tapping the plug starts the drain animation and sound; after 1.5 s the tub is off
            // and the water scale is between 0.2 and 0.3.
            Tap(V(5, 1));
            Assert.True(start.isPlaying && Playing("Spa_HotTub_Drain"));
            Run(1.5f);
            Assert.False(tub.FunctionEnabled);
            Assert.InRange(water.localScale.y, 0.2f, 0.3f);
            // Plug, then tap, then 2.2 s refill the water to scale 1, turn the tub back on and
            // make the mask green again.
            Tap(V(5, 1));
            Tap(V(5, 3));
            Run(2.2f);
            Assert.True(tub.FunctionEnabled && water.localScale.y == 1 && face.color == Color.green);

            // Under the shower the second costume shows and the clothes area stops taking hits;
            // tapping the head turns the mask off.
            Drop(animal, P(shower));
            Assert.True(suits[1].Renderer.enabled && !Hit(animal.ClothesArea));
            Tap(V(-6, 4));
            Assert.False(face.enabled);
            // Back in the tub the first costume shows and the clothes area takes hits again;
            // within 10 s the curtain completes at least twice.
            Drop(animal, P(tub));
            Assert.True(suits[0].Renderer.enabled && Hit(animal.ClothesArea));
            Run(10f);
            Assert.True(runs >= 2);
        }
    }
}
