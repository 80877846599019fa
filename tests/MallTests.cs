/*
 * Drives mall items through a scene rebuilt for every test: each test builds items and areas with
 * Item and Child, calls Start, then drags, taps and steps time. The checks look at which area
 * possesses an item, which renderers are on and which sounds play. Private fields are reached
 * through Set, Get and Call by their serialized names given as strings, so renaming such a field
 * breaks only at run time. Item places a component at a world point, with optional size and
 * parent; Child puts one at its parent's position, under that parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DRATEREX.Town.Core;
using DRATEREX.Town.Mall;
using SVGImporter;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using Xunit;
using static DRATEREX.Town.Tests.TestScene;
using LetterID = DRATEREX.Town.Mall.ToyStoreLetterCube.LetterID;

namespace DRATEREX.Town.Tests
{
    /// <summary>
    /// Mall jobs: wrapping rules, packed toys, pet toys, letter cubes, dinosaurs, jigsaw, tumbler.
    /// </summary>
    public class MallTests
    {
        /// <summary>
        /// xUnit makes a new instance for every fact, so TestScene.Reset runs before each test
        /// body.
        /// </summary>
        public MallTests()
        {
            TestScene.Reset();
        }

        /// <summary>
        /// The object goes to (x, y, 0), with y defaulting to 0; a null parent is passed on to Make
        /// as null, and size goes to Make unchanged.
        /// </summary>
        internal static T Item<T>(string name, float x, float y = 0f, Component parent = null, float size = 1f) where T : Component
        {
            return Make<T>(name, new Vector3(x, y), parent != null ? parent.transform : null, size);
        }

        /// <summary>
        /// The child starts at the parent's world position, so it shares the parent's place unless
        /// moved afterwards.
        /// </summary>
        internal static T Child<T>(Component parent, string name) where T : Component
        {
            return Make<T>(name, parent.transform.position, parent.transform);
        }

        /// <summary>
        /// Call this only after every object of the test is built and before the first drag or tap:
        /// SceneManager comes first, then Frames steps the loop.
        /// </summary>
        internal static void Start()
        {
            SceneManager();
            Frames();
        }

        /// <summary>A finger drag between two world points, then time for the drop tween.</summary>
        internal static void Move(float x0, float y0, float x1, float y1, float settle = 1f)
        {
            Drag(new Vector3(x0, y0), new Vector3(x1, y1));
            Run(settle);
        }

        [Fact]
        public void RejectWrappedItemAreaRefusesOrLocksWrapping()
        {
            // Both areas are size 2, four units either side of the toy at the origin; only the
            // gift table has canWrap set.
            var giftTable = Item<ActionAreaAttachRejectWrappedItem>("GiftTable", -4f, 0f, null, 2f).Set("canWrap", true);
            var shelf = Item<ActionAreaAttachRejectWrappedItem>("Shelf", 4f, 0f, null, 2f);
            var toy = Item<ToyStoreMiniToy>("Toy", 0f);
            // The toy is wrapped only after Start, so the first drag carries a wrapped toy to the
            // gift table.
            Start();
            toy.EffectManager.SetWrapped(true);
            Move(0f, 0f, -4f, 0f);
            Assert.True(giftTable.PossessedObjects.Count == 0 && toy.IsWrapped()); // refused, and a drag is no tap
            // The tap lands where the toy was dropped and unwraps it.
            Tap(new Vector3(-4f, 0f));
            Assert.False(toy.IsWrapped());
            // On the shelf, which lacks canWrap, SetWrapped(true) returns false, so wrapping is
            // locked there.
            Move(-4f, 0f, 4f, 0f);
            Assert.Contains(toy, shelf.PossessedObjects);
            Assert.False(toy.EffectManager.SetWrapped(true));
            // Back on the gift table the unwrapped toy is accepted, and SetWrapped(true) now
            // returns true.
            Move(4f, 0f, -4f, 0f);
            Assert.Contains(toy, giftTable.PossessedObjects);
            Assert.True(toy.EffectManager.SetWrapped(true));
        }

        [Fact]
        public void PackableUnpacksOnFirstUnwrappedTap()
        {
            var stick = Item<StackingTubeStick>("Stick", 0f);
            var particles = Child<ParticleSystem>(stick, "WrapEffect");
            // The wrap effect is an EffectController on the particle object, set into the
            // EffectManager's private wrapEffect field, so the particle state can be read later.
            stick.EffectManager.Set("wrapEffect", particles.gameObject.AddComponent<EffectController>());
            var packed = Child<SVGRenderer>(stick, "Packed");
            var unpacked = Child<SVGRenderer>(stick, "Unpacked");
            // Only the packed art starts visible, as for a packed stick.
            unpacked.enabled = false;
            stick.Set("packedRender", packed).Set("unpackedRender", unpacked);
            Start();
            stick.EffectManager.SetWrapped(true);
            // The first tap on a wrapped stick only unwraps it; the packed art stays on and the
            // unpacked art stays off.
            Tap(Vector3.zero);
            Assert.False(stick.IsWrapped());
            Assert.True(packed.enabled && !unpacked.enabled);
            // Stopping the particles here means isPlaying at the next check can only come from the
            // second tap, the one that unpacks.
            particles.Stop();
            Tap(Vector3.zero);
            Assert.True(!packed.enabled && unpacked.enabled && particles.isPlaying);
            // Hiding turns both renderers off; going Active again turns on only the unpacked art,
            // so the unpacked state outlives a hide.
            stick.ToggleObject(ObjectState.InActiveAndHiding, true);
            Assert.False(packed.enabled || unpacked.enabled);
            stick.ToggleObject(ObjectState.Active, true);
            Assert.True(!packed.enabled && unpacked.enabled);
        }

        [Fact]
        public void ThermometerAnimatesOnlyInPetMouth()
        {
            // The mouth is a size-2 area at (4, 2) under the pet; the floor is a plain attach area
            // at (-4, 0).
            var pet = Item<ItemPet>("Pet", 4f);
            var mouth = Item<ActionAreaPetMouth>("Mouth", 4f, 2f, pet, 2f);
            var floor = Item<ActionAreaAttach>("Floor", -4f, 0f, null, 2f);
            var thermometer = Item<ItemPetThermometer>("Thermometer", 0f);
            // Four frames with loop set keep the animator running, so progress above 0 after the
            // settle shows it really advanced.
            var animator = Child<StreetSVGAnimator>(thermometer, "Art").Set("Frames", Art(4)).Set("loop", true);
            thermometer.Set("animator", animator);
            Start();
            // On the floor the thermometer is held but its animator does not play.
            Move(0f, 0f, -4f, 0f);
            Assert.Contains(thermometer, floor.PossessedObjects);
            Assert.False(animator.isPlaying);
            Move(-4f, 0f, 4f, 2f);
            Assert.Contains(thermometer, mouth.PossessedObjects);
            Assert.True(animator.isPlaying && animator.progress > 0f);
            // Taking it out of the mouth stops the animator again.
            Move(4f, 2f, -4f, 0f);
            Assert.False(animator.isPlaying);
        }

        [Fact]
        public void LetterCubesSpellingANameCheerTheAnimals()
        {
            // Art(26) gives one asset per letter, indexed by the LetterID value.
            var letters = Art(26);
            // A LetterBoxManager with these assets is registered under the resource path, then its
            // static instance field is cleared by reflection so that a value set earlier in the
            // same process is not reused.
            EngineLoop.RegisterResource("Managers/LetterBoxManager", ScriptableObject.CreateInstance<LetterBoxManager>().Set("boxSVGs", letters));
            typeof(LetterBoxManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            var faces = new List<SVGRenderer[]>();
            // Two animals at x 6 and 8, each with a Normal and a Happy face renderer; Happy starts
            // off and the costume array is empty.
            foreach (float x in new[] { 6f, 8f })
            {
                var animal = Item<Animal>("Animal" + x, x);
                var visual = Child<AnimalVisual>(animal, "Visual");
                var face = new[] { Child<SVGRenderer>(visual, "Normal"), Child<SVGRenderer>(visual, "Happy") };
                animal.Set("animalVisual", visual.Set("faceRenderers", face).Set("costumeRenderers", new AnimalVisual.CostumeRenderer[0]));
                face[1].enabled = false;
                faces.Add(face);
                animal.gameObject.SetActive(x == 6f); // the switched-off animal is left as it is
            }
            var cubes = new List<ToyStoreLetterCube>();
            // Cubes T, A and M go at x -4, -2 and 0 (count * 2 - 4), each with an attach slot one
            // unit above its centre.
            foreach (var letter in new[] { LetterID.T, LetterID.A, LetterID.M })
            {
                var cube = Item<ToyStoreLetterCube>("Cube" + letter, cubes.Count * 2f - 4f).Set("letter", letter);
                cube.Set("svgRenderer", Child<SVGRenderer>(cube, "Face"));
                Item<ActionAreaAttachSlot>("Top", cube.transform.position.x, 1f, cube);
                cubes.Add(cube);
            }
            Start();
            // After Start each cube shows letters[(int)letter]; cube M is checked as the sample.
            Assert.Same(letters[(int)LetterID.M], cubes[2].Get<SVGRenderer>("svgRenderer").vectorGraphics);
            // A is dragged from (-2, 0) onto T's top slot at (-4, 1), so T becomes A's Parent; TA
            // alone gives no Fame sound and no happy face.
            Move(-2f, 0f, -4f, 1f);
            Assert.Equal(cubes[0], cubes[1].Parent);
            Assert.False(Playing("Fame") || faces[0][1].enabled);
            // M is dropped at (-4, 2), the slot on top of A, completing TAM; Fame plays and only
            // the active animal at x 6 switches to Happy.
            Move(0f, 0f, -4f, 2f);
            Assert.Equal(cubes[1], cubes[2].Parent);
            Assert.True(Playing("Fame"));
            Assert.True(faces[0][1].enabled && !faces[0][0].enabled && !faces[1][1].enabled);
        }

        [Fact]
        public void DinosaursPaceOrFlyInTheirAreaUntilLifted()
        {
            // An 8-unit park holds both dinosaurs; the walker starts at y -2 with moveSpeed 1 and
            // a one-asset stand art.
            var park = Item<ActionAreaAttach>("Park", 0f, 0f, null, 8f);
            var walker = Item<MallPlayGroundSmallWalkerDinosaurItem>("Walker", -1f, -2f, park).Set("moveSpeed", 1f);
            walker.Set("bodyRenderer", Child<SVGRenderer>(walker, "Body")).Set("bodyStandAsset", Art(1)[0]);
            var flyer = Item<MallPlayGroundSmallFlyerDinosaurItem>("Flyer", 0f, 1f, park).Set("moveSpeed", 1f);
            Child<SVGRenderer>(flyer, "Body");
            Start();
            var dinosaurs = new MallPlayGroundSmallDinosaurItem[] { walker, flyer };
            // SetMoveArea takes four corners, here the square from -3 to 3 on both axes.
            foreach (var dinosaur in dinosaurs)
            {
                dinosaur.SetMoveArea(new Vector3(3f, 3f), new Vector3(3f, -3f), new Vector3(-3f, 3f), new Vector3(-3f, -3f));
            }
            float minX = 0f, maxX = 0f;
            // For 480 frames the dinosaurs take turns: each must stay inside the square within
            // 0.01, and the walker never leaves y -2.
            for (int f = 0; f < 480; f++)
            {
                // Each step goes the way the dinosaur faced when it set off.
                var d = dinosaurs[f % 2].transform;
                Vector3 last = d.position;
                // facing is the first child's x scale read before the frame; any horizontal step
                // over 0.001 must match its sign, -1 for left and 1 for right.
                float facing = d.GetChild(0).localScale.x;
                Frames();
                Assert.True(Mathf.Abs(d.position.x) <= 3.01f && Mathf.Abs(d.position.y) <= 3.01f);
                Assert.True(Mathf.Abs(d.position.x - last.x) < 0.001f || facing == (d.position.x < last.x ? -1f : 1f));
                Assert.Equal(-2f, walker.transform.position.y, 3);
                minX = Mathf.Min(minX, walker.transform.position.x);
                maxX = Mathf.Max(maxX, walker.transform.position.x);
            }
            // Both walker extremes must come within 0.01 of -3 and 3, so the walker paces the full
            // width.
            Assert.True(minX < -2.99f && maxX > 2.99f);
            Vector3 from = flyer.transform.position;
            // The flyer is dragged from wherever it is to (1, -1); two more seconds leave it
            // exactly where it was dropped, so once lifted it stays still.
            Move(from.x, from.y, 1f, -1f);
            Vector3 dropped = flyer.transform.position;
            Run(2f);
            Assert.Equal(dropped, flyer.transform.position);
        }

        [Fact]
        public void AnimatorExtensionPlaysNamedAnimation()
        {
            var animator = Make<SVGAnimatorExtension>("Animator");
            var svg = animator.gameObject.AddComponent<SVGRenderer>();
            var idle = Art(2);
            var jump = Art(3);
            // The nested animation type is private, so it is found by name with reflection and a
            // List of it is built through Activator before being set into Animations.
            Type type = typeof(SVGAnimatorExtension).GetNestedType("SVGAniamtion", BindingFlags.NonPublic);
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            foreach (var pair in new[] { Tuple.Create("Idle", idle), Tuple.Create("Jump", jump) })
            {
                object animation = Activator.CreateInstance(type);
                type.GetField("name").SetValue(animation, pair.Item1);
                type.GetField("frames").SetValue(animation, pair.Item2);
                list.Add(animation);
            }
            animator.Set("Animations", list);
            // Play switches at once: after half a second of Idle, Jump shows its first frame with
            // no frame stepped in between.
            animator.Play("Idle");
            Run(0.5f);
            animator.Play("Jump");
            Assert.Same(jump[0], svg.vectorGraphics);
            Assert.True(animator.isPlaying);
            // An unknown name leaves the current run going, so after 0.05 s the renderer still
            // shows one of Jump's frames.
            animator.Play("Unknown");
            Run(0.05f);
            Assert.Contains(svg.vectorGraphics, jump);
        }

        [Fact]
        public void TubeSortingGroupIsOffOnlyInDispenser()
        {
            // The tube starts parented to the dispenser, so its SortingGroup is off after Start;
            // moving it to the shelf turns the group on.
            var dispenser = Item<ToyStoreTubeAttachPoint>("Dispenser", -4f, 0f, null, 2f);
            Item<ActionAreaAttach>("Shelf", 4f, 0f, null, 2f);
            var tube = Item<ToyStoreTubeItem>("Tube", -4f, 0f, dispenser);
            var group = tube.gameObject.AddComponent<SortingGroup>();
            Start();
            Assert.False(group.enabled);
            Move(-4f, 0f, 4f, 0f);
            Assert.True(group.enabled);
        }

        [Fact]
        public void JigsawSlotLocksTheRightPieceAndResets()
        {
            // The slot type is not public, so it is fetched by its full name from the item's
            // assembly and added as a component.
            Type slotType = typeof(MallPlayGroundJigsawItem).Assembly.GetType("DRATEREX.Town.Mall.PlayGroundJigsawAreaSlot");
            var slots = new ActionAreaAttachSlot[2];
            for (int i = 0; i < 2; i++)
            {
                // The slots sit at x -4 and 4, both at y 2, with jigsawIndex 1 and 2.
                var go = Go("Slot" + i, new Vector3(i * 8f - 4f, 2f));
                Box(go, 2f);
                slots[i] = ((ActionAreaAttachSlot)go.AddComponent(slotType)).Set("jigsawIndex", i + 1);
            }
            // completed keeps the index that OnCompleteGroup reports; -1 means it was never
            // called.
            int completed = -1;
            slots[0].Set("OnCompleteGroup", new UnityAction<int>(index => completed = index));
            var table = Item<ActionAreaAttach>("Table", 0f, -3f, null, 4f);
            var art = Art(4);
            var pieces = new MallPlayGroundJigsawItem[2];
            for (int i = 0; i < 2; i++)
            {
                // Both pieces carry jigsawIndex 1, so only slot 0 matches either; piece 0 lies at
                // (-1, -6) and piece 1 at (1, -3) on the table.
                pieces[i] = Item<MallPlayGroundJigsawItem>("Piece" + i, i * 2f - 1f, i * 3f - 6f, i == 1 ? table : null).Set("jigsawIndex", 1).Set("jigsawAssets", art);
                pieces[i].Set("jigsawRender", Child<SVGRenderer>(pieces[i], "Art"));
            }
            Start();
            Move(-1f, -6f, -4f, 2f, 0.7f); // the first piece lies free, in no area
            // Placed right / takes input.
            Func<ItemDraggable, string> state = piece => piece.Get<bool>("isRightPosition") + "/" + piece.GetComponent<Collider2D>().enabled;
            // Piece 0 in its matching slot completes group 1 and locks: isRightPosition is true
            // and its collider is off.
            Assert.True(completed == 1 && Playing("Playground_Puzzle_Insert"));
            Assert.Equal("True/False", state(pieces[0]));
            // Piece 1 is held by slot 1, whose index is 2, but it is not locked and can still be
            // dragged.
            Move(1f, -3f, 4f, 2f);
            Assert.Contains(pieces[1], slots[1].PossessedObjects);
            Assert.Equal("False/True", state(pieces[1]));
            // RestJigsawItem with 3 empties slot 0; a second later piece 0 is unparented at its
            // start (-1, -6), unlocked and drawn with art[3].
            slots[0].Call("RestJigsawItem", 3);
            Run(1f);
            Assert.Empty(slots[0].PossessedObjects);
            Assert.True(pieces[0].transform.parent == null && pieces[0].transform.position == new Vector3(-1f, -6f));
            Assert.Equal("False/True", state(pieces[0]));
            Assert.Same(art[3], pieces[0].Get<SVGRenderer>("jigsawRender").vectorGraphics);
        }

        [Fact]
        public void TumblerShakesOnTapAndRestsInHand()
        {
            const string Idle = "PlayGroundTumblerIdle", Shake = "PlayGroundTumblerShake";
            // The tumbler stands on a size-2 table at the origin; both clips loop with a length of
            // one second.
            var tumbler = Item<MallPlayGroundTumblerItem>("Tumbler", 0f, 0f, Item<ActionAreaAttach>("Table", 0f, 0f, null, 2f));
            var animation = tumbler.gameObject.AddComponent<Animation>();
            foreach (string clip in new[] { Idle, Shake })
            {
                animation.AddClip(new AnimationClip { name = clip, length = 1f, wrapMode = WrapMode.Loop }, clip);
            }
            tumbler.Set("currentAnimation", animation);
            var animal = Item<Animal>("Animal", 5f, -3f);
            // The hand slot at (5, 0) belongs to the animal at (5, -3).
            var hand = Item<ActionAreaAnimalHandSlot>("Hand", 5f, 0f, animal, 2f);
            Start();
            Assert.True(animation.IsPlaying(Idle));
            // The taps are three seconds apart; after the second one the tumbler shakes and the
            // Playground_Tumblr sound plays.
            Tap(Vector3.zero);
            Run(3f);
            Tap(Vector3.zero);
            Assert.True(animation.IsPlaying(Shake) && Playing("Playground_Tumblr"));
            // The shake still runs after 4.5 s and has ended by 5.1 s, going back to Idle and
            // stopping the sound.
            Run(4.5f);
            Assert.True(animation.IsPlaying(Shake));
            Run(0.6f);
            Assert.True(animation.IsPlaying(Idle) && !Playing("Playground_Tumblr"));
            Tap(Vector3.zero);
            // Tilted by 20 degrees before the drag, the tumbler is set upright, z 0, once the hand
            // holds it.
            tumbler.transform.localEulerAngles = new Vector3(0f, 0f, 20f);
            Move(0f, 0f, 5f, 0f);
            Assert.Contains(tumbler, hand.PossessedObjects);
            Assert.Equal(0f, tumbler.transform.eulerAngles.z);
            // Six seconds in the hand leave no animation and no sound, even though it was tapped
            // just before the drag.
            Run(6f);
            Assert.False(animation.isPlaying || Playing("Playground_Tumblr"));
        }

        [Fact]
        public void MiniToyAttachesWhereDroppedOrFallsBack()
        {
            var box = Item<ActionAreaAttach>("ToyBox", 4f, 0f, null, 2f);
            var shelf = Item<ActionAreaAttach>("Shelf", -4f, 0f, null, 2f);
            // The toy's fallbackArea is the shelf; a drop on the box both attaches it there and
            // parents it to the box.
            var toy = Item<ToyStoreMiniToy>("MiniToy", 0f).Set("fallbackArea", shelf);
            Start();
            Move(0f, 0f, 4f, 0f);
            Assert.Contains(toy, box.PossessedObjects);
            Assert.Same(box.transform, toy.transform.parent);
            // A drop at (0, 3), over no area, empties the box and puts the toy in the shelf, at a
            // point inside the shelf's collider.
            Move(4f, 0f, 0f, 3f);
            Assert.Empty(box.PossessedObjects);
            Assert.Contains(toy, shelf.PossessedObjects);
            Assert.True(shelf.GetComponent<Collider2D>().OverlapPoint(toy.transform.position));
        }
    }
}
