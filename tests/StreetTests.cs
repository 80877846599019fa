/*
 * Exercises the town's street and park props through xUnit facts. Each fact builds a small scene
 * with TestScene helpers and wires private fields through Set. It then advances frames or
 * simulated time and asserts on transforms, object states, effect playback and named sounds. The
 * order matters: the scene manager is created first, then objects are made and configured, and a
 * Frames call lets them start before any drag, tap or toggle goes through DPInput. Drags with
 * release: false keep the finger down, so hover-time behaviour can be checked before an explicit
 * DPInput Release.
 */
using System.Collections.Generic;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Street;
using SVGImporter;
using UnityEngine;
using Xunit;

namespace DRATEREX.Town.Tests
{
    public class StreetTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for every fact, so Reset is called once before
        /// each test rather than once for the whole class.
        /// </summary>
        public StreetTests()
        {
            TestScene.Reset();
        }

        /// <summary>
        /// Builds a child object carrying an SVGRenderer and a StreetSVGAnimator whose Frames field
        /// holds the given number of TestScene.Art frames; the trash-bin lid and the frog's three
        /// animations all come from here.
        /// </summary>
        private static StreetSVGAnimator Anim(string name, Transform parent, int frames)
        {
            var go = TestScene.Go(name, default, parent);
            go.AddComponent<SVGRenderer>();
            return go.AddComponent<StreetSVGAnimator>().Set("Frames", TestScene.Art(frames));
        }

        [Fact]
        public void CloudsDriftToTheEndAndRestartFromAStartPoint()
        {
            TestScene.SceneManager();
            var cloud = TestScene.Make<CloudController>("Cloud", new Vector3(-5f, 2f));
            // The cloud starts at x -5, while both start points sit at x -6 and the end point at x
            // 5, so the first leg is 10 units and every later leg is 11.
            cloud.Set("endPoint", TestScene.Go("End", new Vector3(5f, 0f)).transform).Set("minSpeed", 1f).Set("maxSpeed", 2f)
                .Set("startPoints", new[] { TestScene.Go("S1", new Vector3(-6f, 1f)).transform, TestScene.Go("S2", new Vector3(-6f, 3f)).transform });
            var restarts = 0;
            var legs = new List<float>();
            float last = -5f, legStart = 0f;
            // 2400 frames, which is forty seconds of scene time at sixty frames per second.
            for (int i = 0; i < 60 * 40; i++)
            {
                TestScene.Frames();
                var p = cloud.transform.position;
                Assert.True(p.x <= 5.001f);
                // During a leg the cloud only moves right, so any drop in x is read as a restart:
                // the leg's duration is recorded and the new height must equal one of the two
                // start points.
                if (p.x < last)
                {
                    restarts++;
                    legs.Add(Time.time - legStart);
                    legStart = Time.time;
                    Assert.True(p.y == 1f || p.y == 3f);
                }
                last = p.x;
            }
            // Traced: 10 units at 2 units/s gives 5 s, and 11 units at 1 unit/s gives 11 s, so
            // forty seconds holds between about 3.6 and 8 legs.
            Assert.InRange(restarts, 4, 8); // legs of 5-11 s for 10-11 units at 1-2 units/s
            // The range check above guarantees at least four legs, so indexes 1 and 2 exist;
            // legs[0] is skipped because it began from x -5 rather than a start point. The third
            // argument compares to two decimal places.
            Assert.NotEqual(legs[1], legs[2], 2); // a new random speed each leg
        }

        [Fact]
        public void StarsGrowSpinAndShrinkInALoop()
        {
            TestScene.SceneManager();
            var sky = TestScene.Make<StarController>("Sky");
            var stars = new[] { TestScene.Go("A", default, sky.transform).transform, TestScene.Go("B", default, sky.transform).transform };
            var grown = new float[2];
            var cycles = new int[2];
            var firstGrowth = new int[2];
            var spun = false;
            // 1200 frames, twenty seconds at sixty frames per second.
            for (int i = 0; i < 60 * 20; i++)
            {
                TestScene.Frames();
                for (int s = 0; s < 2; s++)
                {
                    var scale = stars[s].localScale.x;
                    // A growth starts when the scale first passes 0.1 while grown is zero; cycles
                    // counts those starts, and the post-increment means firstGrowth records only
                    // the very first one.
                    if (scale > 0.1f && grown[s] == 0f && cycles[s]++ == 0) firstGrowth[s] = i;
                    // grown keeps the peak scale while the star is above 0.1, drops to zero only
                    // when the scale is exactly 0, and holds its value in between, so a new cycle
                    // counts only after a complete shrink.
                    grown[s] = scale > 0.1f ? Mathf.Max(grown[s], scale) : (scale == 0f ? 0f : grown[s]);
                    // An Euler z near 0 and one near 360 both mean no rotation, so both are
                    // excluded before the star counts as spun.
                    spun |= Mathf.Abs(stars[s].eulerAngles.z) > 1f && Mathf.Abs(stars[s].eulerAngles.z - 360f) > 1f;
                }
            }
            Assert.True(firstGrowth[0] > 50 && firstGrowth[1] > 50); // each waits at least minFrequency first
            Assert.NotEqual(firstGrowth[0], firstGrowth[1]); // random delays
            Assert.True(spun);
            // Three or more full grow-and-shrink cycles per star within the twenty seconds.
            Assert.True(cycles[0] >= 3 && cycles[1] >= 3);
        }

        [Fact]
        public void CoffeeMachineFillsDrinksWhileOpen()
        {
            TestScene.SceneManager();
            var machine = TestScene.Go("Machine");
            var area = TestScene.Make<CoffeMachineArea>("Slot", new Vector3(0f, 0f), machine.transform, 2);
            var water = TestScene.Effect<SimpleParticlePlayer>("Water", area.transform);
            var steam = TestScene.Effect<SimpleParticlePlayer>("Steam", area.transform);
            area.Set("particleWater", water).Set("particleSteam", steam).Set("fillColor", Color.red);
            // Each cup gets a child SVGRenderer set as contentRender; its colour is later compared
            // with the area's fillColor.
            ItemDrinkable Cup(string name, Vector3 at, Transform parent)
            {
                var cup = TestScene.Make<ItemDrinkable>(name, at, parent, 1);
                return cup.Set("contentRender", TestScene.Go("Coffee", default, cup.transform).AddComponent<SVGRenderer>());
            }
            var inSlot = Cup("InSlot", Vector3.zero, area.transform);
            var other = Cup("Other", new Vector3(-5f, 0f), null);
            TestScene.Frames();

            area.Toggle();
            Assert.True(water.isPlaying() && steam.isPlaying() && TestScene.Playing("CoffeeMachine"));
            // The cup already in the slot is filled as soon as the machine opens, before any frame
            // passes.
            Assert.False(inSlot.IsEmpty);
            TestScene.Frames(3);
            // Three frames after opening, the machine's scale has moved away from one; after the
            // machine closes it must be back at exactly one.
            Assert.NotEqual(Vector3.one, machine.transform.localScale);
            TestScene.Run(1f);
            Assert.Equal(Color.red, inSlot.Get<SVGRenderer>("contentRender").color);

            // The finger is held down over the open machine, so the fill has to happen on hover,
            // not on drop.
            TestScene.Drag(new Vector3(-5f, 0f), new Vector3(0.5f, 0f), release: false);
            Assert.False(other.IsEmpty); // filled while hovering the open machine
            DPInput.Instance.Release(TestScene.ToScreen(new Vector3(0.5f, 0f)));
            TestScene.Frames();

            // A second Toggle closes the machine and stops both particle players and the named
            // sound.
            area.Toggle();
            Assert.False(water.isPlaying() || steam.isPlaying() || TestScene.Playing("CoffeeMachine"));
            Assert.Equal(Vector3.one, machine.transform.localScale);
        }

        [Fact]
        public void ChestHidesItsItemsAndSortsThemOneAboveAnother()
        {
            TestScene.SceneManager();
            var chest = TestScene.Make<StreetHouse1ChestInsideArea>("Chest", Vector3.zero, null, 3);
            TestScene.Make<ActionAreaAttach>("Floor", new Vector3(0f, -4f), null, 2);
            var gem = TestScene.Make<ItemDraggable>("Gem", new Vector3(-1f, 0f), chest.transform, 0.5f);
            var a = TestScene.Make<ItemDraggable>("A", new Vector3(-5f, 3f), null, 0.5f);
            var b = TestScene.Make<ItemDraggable>("B", new Vector3(5f, 3f), null, 0.5f);
            // Closing the chest hides what it holds: the gem is set InActive and its GameObject is
            // deactivated.
            chest.ToggleArea(ObjectState.InActive);
            TestScene.Frames();
            Assert.Equal(ObjectState.InActive, gem.CurrentState);
            Assert.False(gem.gameObject.activeSelf);

            chest.ToggleArea(ObjectState.Active, false);
            TestScene.Drag(new Vector3(-5f, 3f), Vector3.zero);
            TestScene.Drag(new Vector3(5f, 3f), new Vector3(1f, 0f));
            TestScene.Run(1f);
            Assert.True(a.gameObject.activeSelf && b.gameObject.activeSelf && a.CurrentState == ObjectState.Active);
            var order = gem.GetOrderInLayer();
            // Items dropped into the chest stack directly above the gem in arrival order: A gets
            // order+1 and B gets order+2.
            Assert.Equal((order + 1, order + 2), (a.GetOrderInLayer(), b.GetOrderInLayer()));

            // A, which was dropped at the origin, is moved to the floor. Traced: the gem keeps
            // order and B moves down from order+2 to order+1, so the remaining items stay
            // contiguous.
            TestScene.Drag(Vector3.zero, new Vector3(0f, -4f));
            TestScene.Run(1f);
            Assert.Equal((order, order + 1), (gem.GetOrderInLayer(), b.GetOrderInLayer()));
        }

        [Fact]
        public void TrashBinSwallowsDroppedItemsAndAnimates()
        {
            TestScene.SceneManager();
            var bin = TestScene.Make<StreetHouse1TrashBinArea>("Bin", new Vector3(3f, 0f), null, 2);
            var animation = Anim("Lid", bin.transform, 4);
            bin.Set("animation", animation).Set("receiver", bin.gameObject.AddComponent<DPRaycastReceiver>())
                .Set("slotAttachPoint", TestScene.Go("Hole", new Vector3(3f, 0.5f), bin.transform).transform);
            var plays = 0;
            // plays counts completed lid animations; it should reach 1 after the swallowed item
            // and 2 after the tap.
            animation.OnComplete.AddListener(anim => plays++);
            var junk = TestScene.Make<ItemDraggable>("Junk", new Vector3(-3f, 0f), null, 1);
            // canDestroy false makes this item one the bin must refuse.
            var kept = TestScene.Make<ItemDraggable>("Kept", new Vector3(-3f, 3f), null, 1).Set("canDestroy", false);
            TestScene.Frames();

            TestScene.Drag(new Vector3(-3f, 0f), new Vector3(3f, 0f));
            TestScene.Run(1.2f); // in the bin, still shrinking
            // After 1.2 s the item is inside the bin and InActive but not yet destroyed, and its
            // scale is still above 0.3.
            Assert.True(junk.transform.localScale.x > 0.3f && junk.CurrentState == ObjectState.InActive);
            // Waits up to 180 more frames; Unity's overloaded == reports a destroyed object as
            // null, which ends the loop.
            for (int i = 0; i < 180 && junk != null; i++) TestScene.Frames();
            Assert.True(junk == null);
            Assert.True(TestScene.Playing("Trashcan"));
            TestScene.Run(0.5f);
            Assert.Equal(1, plays);

            TestScene.Drag(new Vector3(-3f, 3f), new Vector3(3f, 0.8f)); // cannot be destroyed: refused
            TestScene.Run(2f);
            Assert.True(kept != null && kept.CurrentState == ObjectState.Active);

            // A tap on the bin body, with no item involved, plays the lid animation once more.
            TestScene.Tap(new Vector3(3f, -0.5f));
            TestScene.Run(0.5f);
            Assert.Equal(2, plays);
        }

        [Fact]
        public void BoatDragsOnlyWithARiderAndFollowsIt()
        {
            TestScene.SceneManager();
            var cameraController = TestScene.Make<CameraController>("CameraController");
            var root = TestScene.Go("BoatRoot", new Vector3(0f, -2f));
            TestScene.Box(root, 4f, 2f);
            // The root's drag starts in Idle mode, and the boat is given this drag to control.
            var drag = root.AddComponent<DPDrag2D>().Set("mode", DPDragModeType.Idle);
            var boat = TestScene.Make<StreetParkBoat>("Boat", new Vector3(0f, -2f), root.transform);
            var seat = TestScene.Make<ActionAreaAttachSlot>("Seat", new Vector3(1f, -2f), boat.transform, 1);
            var splash = TestScene.Effect<EffectController>("Splash", boat.transform);
            var seat2 = TestScene.Make<ActionAreaAttachSlot>("Seat2", new Vector3(0f, -1.2f), boat.transform, 1);
            boat.Set("seats", new[] { seat, seat2 }).Set("splash", splash).Set("drag", drag);
            var rider = TestScene.Make<ItemDraggable>("Rider", new Vector3(-5f, 3f), null, 1);
            TestScene.Make<ActionAreaAttach>("Bank", new Vector3(5f, 3f), null, 2);
            // The second rider is placed on and parented to seat2 by the scene, not dropped there
            // by a drag.
            var rider2 = TestScene.Make<ItemDraggable>("Rider2", seat2.transform.position, seat2.transform, 1); // seated by the scene
            TestScene.Run(1f);
            // The boat's local y stays between -0.1 and -0.01 while it bobs below its resting
            // point.
            Assert.InRange(boat.transform.localPosition.y, -0.1f, -0.01f); // bobbing

            // The camera controller's private list is read once; it is a List, so later asserts
            // see its live contents.
            var targets = cameraController.Get<List<ItemDraggable>>("dynamicTargets");
            // With a rider aboard, dragging the boat moves the root left, adds the seated rider to
            // the camera targets, and starts the splash and the PedalBoat sound.
            TestScene.Drag(new Vector3(-1f, -2f), new Vector3(-3f, -2f), release: false);
            Assert.True(root.transform.position.x < -1f);
            Assert.Contains(rider2, targets);
            Assert.True(splash.isPlaying() && TestScene.Playing("PedalBoat"));
            DPInput.Instance.Release(TestScene.ToScreen(new Vector3(-3f, -2f)));
            TestScene.Frames();
            // Releasing the boat empties the camera targets.
            Assert.Empty(targets);

            // Rider2 leaves for the bank, leaving both seats empty, so the next drag must not move
            // the root at all.
            TestScene.Drag(rider2.transform.position, new Vector3(5f, 3f));
            var x = root.transform.position.x;
            TestScene.Drag(new Vector3(x - 1f, -2f), new Vector3(x - 3f, -2f));
            Assert.Equal(x, root.transform.position.x); // no rider: no drag

            TestScene.Drag(new Vector3(-5f, 3f), seat.transform.position);
            TestScene.Run(1f);
            Assert.Contains(rider, seat.PossessedObjects);
            // Two riders; the finger slides 3 units left, then trembles a pixel for 1 s: the boat stays 3 units left.
            TestScene.Drag(new Vector3(5f, 3f), seat2.transform.position);
            Vector3 p = root.transform.position;
            // at is one unit left of the boat. left is the screen vector from two units right to
            // one unit left of p, which is three units leftward.
            Vector2 at = TestScene.ToScreen(p + Vector3.left), left = at - TestScene.ToScreen(p + Vector3.right * 2f);
            DPInput.Instance.Press(at);
            for (int i = 1; i <= 70; i++)
            {
                // For i from 1 to 10 the finger eases out to the full offset; for example, i = 5
                // adds half of it plus a one-pixel x offset. After that it only alternates by one
                // pixel, and the boat must settle exactly three units left.
                DPInput.Instance.Move(at + left * Mathf.Min(1f, i / 10f) + new Vector2(i % 2, 0f));
                TestScene.Frames();
            }
            Assert.True(targets.Count == 2 && TestScene.Near(root.transform.position, p + Vector3.left * 3f));
        }

        [Fact]
        public void FrogBlinksLooksAroundAndClicks()
        {
            TestScene.SceneManager();
            var frog = TestScene.Make<StreetParkFrog>("Frog");
            StreetSVGAnimator click = Anim("Click", frog.transform, 12), look = Anim("Look", frog.transform, 12), blink = Anim("Blink", frog.transform, 3);
            frog.Set("click", click).Set("lookAround", look).Set("blink", blink);
            int blinks = 0, looks = 0;
            // A play is counted each time an animation reports frame 0.
            blink.OnFrameChange.AddListener((anim, frame) => blinks += frame == 0 ? 1 : 0);
            look.OnFrameChange.AddListener((anim, frame) => looks += frame == 0 ? 1 : 0);
            for (int i = 0; i < 60 * 30; i++)
            {
                TestScene.Frames();
                // Blinking and looking around are never active at the same time.
                Assert.False(blink.gameObject.activeSelf && look.gameObject.activeSelf);
            }
            // Over thirty seconds the frog looks around 3 to 4 times and blinks 8 to 13 times.
            Assert.InRange(looks, 3, 4);
            Assert.InRange(blinks, 8, 13);

            frog.PlayClickAnimation();
            TestScene.Frames(3);
            var progress = click.progress;
            // A second click while the first is still playing does not restart it, so progress is
            // unchanged.
            frog.PlayClickAnimation();
            Assert.True(click.gameObject.activeSelf && !look.gameObject.activeSelf && TestScene.Playing("Frog"));
            Assert.Equal(progress, click.progress);
            // Repeated clicks leave exactly one AudioSource under the scene manager.
            Assert.Single(LocalSceneManager.Instance.GetComponentsInChildren<AudioSource>());
        }

        [Fact]
        public void VendingMachineHoldsItemsAndDropsTheFirstToTheTray()
        {
            TestScene.SceneManager();
            var machine = TestScene.Make<StreetParkVendingMachineArea>("Machine", Vector3.zero, null, 3);
            var tray = TestScene.Make<ActionAreaAttach>("Tray", new Vector3(0f, -4f), null, 2);
            machine.Set("duration", 0.5f).Set("targetActionArea", tray).Set("exitPoint", TestScene.Go("Exit", new Vector3(0f, -2.5f)).transform)
                .Set("positionPoints", new[] { TestScene.Go("P1", new Vector3(-1f, 1f)).transform, TestScene.Go("P2", new Vector3(1f, 1f)).transform });
            var items = new ItemDraggable[3];
            for (int i = 0; i < 3; i++) items[i] = TestScene.Make<ItemDraggable>("Can" + i, new Vector3(-6f + 3f * i, 3.5f), null, 0.8f);
            TestScene.Frames();
            // Three cans are dropped into the machine in turn, but it has only two position
            // points.
            for (int i = 0; i < 3; i++)
            {
                TestScene.Drag(items[i].transform.position, new Vector3(0f, -0.5f));
                TestScene.Run(1f);
            }
            // Only the first two cans are held, in drop order, each resting at its matching
            // position point; the held cans are made InActive.
            Assert.Equal(new SaveableObject[] { items[0], items[1] }, machine.PossessedObjects);
            Assert.True(TestScene.Near(new Vector3(-1f, 1f), items[0].transform.position) && TestScene.Near(new Vector3(1f, 1f), items[1].transform.position));
            Assert.Equal(ObjectState.InActive, items[1].CurrentState);

            // DropItem sends the first held can to the tray through the exit point, where it is
            // active again, and the remaining can moves to the front of the list.
            machine.DropItem();
            Assert.True(TestScene.Playing("VendingMachine"));
            TestScene.Run(2f);
            Assert.Contains(items[0], tray.PossessedObjects);
            Assert.Equal(ObjectState.Active, items[0].CurrentState);
            Assert.Equal(new SaveableObject[] { items[1] }, machine.PossessedObjects);

            machine.DropItem();
            TestScene.Run(2f);
            // Once the machine is empty, DropItem plays no sound, and the tray ends with both
            // cans.
            machine.DropItem(); // empty now
            Assert.False(TestScene.Playing("VendingMachine"));
            Assert.Equal(2, tray.PossessedObjects.Count);
        }

        [Fact]
        public void CarItemsSnapAndStayOnTheCarPlane()
        {
            TestScene.SceneManager();
            // The car's plane sits at z 2, which is the depth an item must keep while it is
            // carried from the car.
            var plane = TestScene.Make<DPPlane>("Road", new Vector3(0f, 0f, 2f));
            var car = TestScene.Make<StreetStreet1CarArea>("Car", Vector3.zero, null, 2).Set("dpPlane", plane);
            var park = TestScene.Make<ActionAreaAttach>("Park", new Vector3(5f, 3f), null, 2);
            var toy = TestScene.Make<ItemDraggable>("Toy", new Vector3(-5f, 3f), null, 0.5f);
            TestScene.Frames();

            TestScene.Drag(new Vector3(-5f, 3f), new Vector3(0.5f, 0.5f));
            // A toy dropped on the car is parented directly to the car and stays exactly where it
            // was released, with no tween. It is also taken out of the front-plan items list.
            Assert.Same(car.transform, toy.transform.parent);
            Assert.True(TestScene.Near(new Vector3(0.5f, 0.5f), toy.transform.position)); // no tween
            Assert.DoesNotContain(toy, ItemDraggableFrontPlan.GetInstance().Get<List<ItemDraggable>>("items"));

            TestScene.Drag(new Vector3(0.5f, 0.5f), new Vector3(5f, 3f), release: false);
            // While the toy is still held after leaving the car, its z equals the plane's 2.
            Assert.Equal(2f, toy.transform.position.z); // carried on the car's plane
            DPInput.Instance.Release(TestScene.ToScreen(new Vector3(5f, 3f)));
            TestScene.Run(1f);
            Assert.Contains(toy, park.PossessedObjects);
            Assert.Contains(toy, car.PossessedObjects); // still listed after it left
        }
    }
}
