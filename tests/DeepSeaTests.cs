/*
 * Tests the deep sea props: bubbles from the coral, free-swimming and grouped fish, the cannon and
 * the rebuildable statue, the big shell, the ship stand and the cannon slot. Small static helpers
 * build the scene pieces (positions, item and animal factories, fish, and the whole sea with its
 * bubble prototype), and MountainPoolSpaTests uses them too. Every test resets the shared
 * TestScene first, builds its objects, runs frames and input, then checks parents, positions,
 * states and collider flags. Types reached only through reflection are looked up by name with
 * Hidden.
 */
using System;
using DG.Tweening;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Core.AI;
using DRATEREX.Town.Holiday;
using SVGImporter;
using UnityEngine;
using Xunit;
using static DRATEREX.Town.Holiday.DeepSeaFish;
using static DRATEREX.Town.Tests.TestScene;
using UObj = UnityEngine.Object;

namespace DRATEREX.Town.Tests
{
    /// <summary>
    /// Deep sea jobs and the scene builders MountainPoolSpaTests shares.
    /// </summary>
    public class DeepSeaTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the scene is reset before every one.
        /// </summary>
        public DeepSeaTests()
        {
            TestScene.Reset();
        }

        internal static Vector3 P(Component c)
        {
            return c.transform.position;
        }

        /// <summary>
        /// Reports whether the object's Collider2D is enabled; the object must have one, or reading
        /// enabled fails.
        /// </summary>
        internal static bool Hit(Component c)
        {
            return c.GetComponent<Collider2D>().enabled;
        }

        /// <summary>
        /// Places the component at the root of the scene, with no parent.
        /// </summary>
        internal static T Put<T>(string name, Vector3 p, float size) where T : Component
        {
            return Make<T>(name, p, null, size);
        }

        /// <summary>An animal with 3 faces, hat point, face mask, mud, 2 costumes, limbs, hat, hands and clothes.</summary>
        internal static Animal MakeAnimal(Vector3 p)
        {
            // The hat, hand and clothes areas are children of the animal, offset from p: the hat
            // 0.6 above, the hands 0.6 to the left and right, and the clothes 0.5 below.
            var a = Put<Animal>("Animal", p, 1.5f);
            var t = a.transform;
            // The third face renderer is the one ShellStandCoralAndPortal checks; the costume list
            // pairs a default costume with Costume66.
            var vis = a.gameObject.AddComponent<AnimalVisual>().Set("faceRenderers", new[] { Comp<SVGRenderer>("F0", t), Comp<SVGRenderer>("F1", t), Comp<SVGRenderer>("F2", t) })
                .Set("hatPoint", Go("HatPoint", p + Vector3.up, t).transform).Set("faceMaskRenderer", Comp<SVGRenderer>("Mask", t)).Set("mudEffect", Effect<EffectController>("Mud", t))
                .Set("costumeRenderers", new[] { new AnimalVisual.CostumeRenderer { Renderer = Comp<SVGRenderer>("Suit", t) }, new AnimalVisual.CostumeRenderer { Costume = AnimalCostumeType.Costume66, Renderer = Comp<SVGRenderer>("Suit66", t) } });
            var limp = a.gameObject.AddComponent<AnimalLimpManager>().Set("animator", a.gameObject.AddComponent<Animator>()).Set("body", Go("Body", p, t).transform);
            return a.Set("animalVisual", vis).Set("animalLimpManager", limp)
                .Set("hatArea", Make<ActionAreaAttachSlot>("Hat", p + V(0, 0.6f), t, 0.3f))
                .Set("leftHandArea", Make<ActionAreaAnimalHandSlot>("LeftHand", p + V(-0.6f, 0), t, 0.3f))
                .Set("rightHandArea", Make<ActionAreaAnimalHandSlot>("RightHand", p + V(0.6f, 0), t, 0.3f))
                .Set("clothesArea", Make<ActionArea>("Clothes", p + V(0, -0.5f), t, 0.3f));
        }

        /// <summary>
        /// Items are built at size 0.5 and marked as small unless the caller asks for another size.
        /// </summary>
        internal static ItemDraggable Item(string name, Vector3 p, Transform parent = null, ItemDraggableSize size = ItemDraggableSize.ItemSmall)
        {
            return Make<ItemDraggable>(name, p, parent, 0.5f).Set("size", size);
        }

        /// <summary>A finger carries the item to the point; then the placing tween runs.</summary>
        internal static void Drop(Component item, Vector3 to, float settle = 1f)
        {
            // The default settle time of 1 s gives the placing tween time to finish before the
            // caller asserts.
            Drag(P(item), to);
            Run(settle);
        }

        internal static T Comp<T>(string name, Transform parent = null) where T : Component
        {
            return Make<T>(name, default, parent);
        }

        /// <summary>
        /// The fish is named after its type and gets an Anchor child at its own position, plus a
        /// DPDrag2D so a finger can move it.
        /// </summary>
        private static T Fish<T>(DPPlane plane, Vector3 p, FishTypeEnum type, bool swim) where T : DeepSeaFish
        {
            var f = Put<T>(type + "Fish", p, 1);
            Go("Anchor", p, f.transform);
            f.gameObject.AddComponent<DPDrag2D>();
            return f.Set("boundaries", plane).Set("fishType", type).Set("canFreeSwim", swim);
        }

        /// <summary>A coral, its bubble prefab (under an inactive holder: out of the scene), a small and a group fish.</summary>
        private static DeepSeaBubbleCoral Sea(out Transform pool, out DeepSeaFish small, out DeepSeaFish group)
        {
            // The plane is 20 by 10; the small fish starts at (6, 0), the group fish at (-6, 0),
            // and neither swims freely.
            SceneManager();
            var plane = Make<DPPlane>("Plane");
            plane.width = 20;
            plane.height = 10;
            small = Fish<DeepSeaFish>(plane, V(6, 0), FishTypeEnum.Small, false);
            group = Fish<DeepSeaFish>(plane, V(-6, 0), FishTypeEnum.Group, false);
            var holder = Go("Prefabs");
            holder.SetActive(false);
            var proto = Make<DeepSeaBubble>("Bubble", default, holder.transform, 0.8f);
            proto.Set("currentReceiver", proto.gameObject.AddComponent<DPTapChecker>()).Set("currentCollider", proto.GetComponent<Collider2D>())
                .Set("currentSVG", proto.gameObject.AddComponent<SVGRenderer>());
            var coral = Put<DeepSeaBubbleCoral>("Coral", V(0, -4), 1f);
            pool = Go("Pool", V(-8, -4)).transform;
            // Bubbles start at the create point (0, -3), one unit above the coral, and the pool
            // sits at (-8, -4); fishesObj lists both fish for the coral.
            return coral.Set("createBubblePoint", Go("Create", V(0, -3)).transform).Set("bubblePoolPoint", pool).Set("seaBubble", proto)
                .Set("currentReceiver", coral.gameObject.AddComponent<DPRaycastReceiver>()).Set("boundaries", plane)
                .Set("fishesObj", new[] { small.gameObject, group.gameObject });
        }

        [Fact]
        public void BubblesRisePopToPoolAndStickToFish()
        {
            var coral = Sea(out var pool, out var small, out var group);
            Frames();
            // A tap on the coral makes a bubble parented to the create point, and after a second
            // it has risen above y = -2.9.
            Tap(P(coral));
            var bubble = UObj.FindObjectOfType<DeepSeaBubble>();
            Assert.Equal("Create", bubble.transform.parent.name);
            Run(1f);
            Assert.True(P(bubble).y > -2.9f);

            // A tap on the bubble plays the pop sound, and 1.1 s later the bubble is back under
            // the pool.
            Tap(P(bubble));
            Assert.True(Playing("DeepSea_Bubbles_Pop"));
            Run(1.1f);
            Assert.Equal(pool, bubble.transform.parent);

            // Tapped on its way to a small fish, it pops and leaves the fish free for the next one.
            Tap(P(coral));
            // The small fish is placed one unit to the right of the bubble, so the bubble heads
            // for it; the pop happens before it arrives.
            small.transform.position = P(bubble) + Vector3.right;
            Frames();
            Tap(P(bubble));
            Run(1.1f);
            Assert.False(small.HaveBubble);

            // Only one bubble exists, which shows the pooled bubble was reused rather than a new
            // one made.
            Tap(P(coral));
            Assert.Single(UObj.FindObjectsOfType<DeepSeaBubble>());
            // With the fish beside the bubble, 0.3 s is enough for the fish to catch it, and the
            // bubble becomes the fish's child.
            small.transform.position = P(bubble) + Vector3.right;
            Run(0.3f);
            Assert.True(small.HaveBubble);
            Assert.Equal(small.transform, bubble.transform.parent);

            // The pool is empty: a new bubble is made; the group fish pops it.
            Tap(P(coral));
            var second = Array.Find(UObj.FindObjectsOfType<DeepSeaBubble>(), b => b != bubble);
            // Putting the group fish on the new bubble pops it, and after 1.2 s it is in the pool.
            group.transform.position = P(second);
            Run(1.2f);
            Assert.Equal(pool, second.transform.parent);
        }

        [Fact]
        public void FishRoamFleeAndFollowTheirGroup()
        {
            var coral = Sea(out var pool, out var small, out var _);
            var plane = UObj.FindObjectOfType<DPPlane>();
            var fish = Fish<DeepSeaFish>(plane, V(0, 0), FishTypeEnum.Small, true);
            var member = Fish<DeepSeaSmallFish>(plane, V(3, 3), FishTypeEnum.Small, true);
            var target = Go("Target").transform;
            var grp = Make<DeepSeaSmallFishGroup>("Group").Set("fishGroup", new[] { member }).Set("boundaries", plane).Set("TargetTransform", target);
            Frames();
            // Over 600 frames, whenever the fish moves by more than 1e-4 in x, its x scale must be
            // 1 while moving left and -1 while moving right.
            for (int i = 0; i < 600; i++)
            {
                float x = P(fish).x;
                Frames();
                if (Mathf.Abs(P(fish).x - x) > 1e-4f)
                {
                    Assert.Equal(P(fish).x < x ? 1f : -1f, fish.transform.localScale.x);
                }
            }
            Assert.True(Vector3.Distance(V(0, 0), P(fish)) > 1);
            // Each group member is sent to the group's target plus one diagonal offset.
            Assert.NotEqual(V(0, 0), target.position);
            var offset = member.Get<Vector2>("currentTargetPosition") - grp.Get<Vector2>("targetPos");
            // The offset must be diagonal (x equal to y within 1e-3) and between 0.5 and 3.
            Assert.True(Mathf.Abs(offset.x - offset.y) < 1e-3f && offset.x >= 0.5f && offset.x <= 3f);

            // After the drag, the fish heads for its target point, and the loop waits up to 10 s
            // for it to get within 0.01.
            Drag(P(fish), P(fish) + Vector3.up, 5);
            var from = P(fish);
            var goal = fish.Get<Vector2>("targetPos");
            float t = Time.time;
            while (Vector2.Distance(P(fish), goal) > 0.01f && Time.time < t + 10)
            {
                Frames();
            }
            // The fish must arrive within the distance divided by 2.5 plus 0.35 s; for a distance
            // of 5 that is at most 2.35 s.
            Assert.True(Time.time - t <= Vector2.Distance(from, goal) / 2.5f + 0.35f);

            Tap(P(coral));
            var bubble = UObj.FindObjectOfType<DeepSeaBubble>();
            small.transform.position = P(bubble);
            Run(0.3f);
            Assert.True(small.HaveBubble);
            // Dragging the fish makes it let go of the bubble at once, and the bubble then returns
            // to the pool within 1.1 s.
            Drag(P(small), P(small) + Vector3.right, 2);
            Assert.False(small.HaveBubble);
            Run(1.1f);
            Assert.Equal(pool, bubble.transform.parent);
        }

        /// <summary>
        /// Finds a type by name in the Holiday namespace of the assembly that holds
        /// DeepSeaStoneStatue; returns null when no such type exists.
        /// </summary>
        private static Type Hidden(string name)
        {
            return typeof(DeepSeaStoneStatue).Assembly.GetType("DRATEREX.Town.Holiday." + name);
        }

        [Fact]
        public void CannonBreaksStatuePartsSnapOnlyInOrder()
        {
            SceneManager();
            var statue = Make<DeepSeaStoneStatue>("Statue");
            var anim = statue.gameObject.AddComponent<Animation>();
            var clip = new AnimationClip { length = 1 };
            anim.AddClip(clip, "StatueAnimation");
            // The part array takes the element type found by reflection, so the statue field gets
            // an array of the right type.
            var parts = Array.CreateInstance(Hidden("DeepSeaStoneStatuePart"), 3);
            var drags = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                // Part i starts at (-6 + 2i, -3), has its target at (0, i) and its fallback at (0,
                // -4); its part type flag is 1 << i, giving 1, 2 and 4.
                var go = Make<DPDrag2D>("Part" + i, V(-6 + 2 * i, -3), statue.transform, 1).gameObject;
                // The clip keeps each part's BoxCollider2D enabled for its whole second, so
                // playing it switches the parts' colliders on.
                clip.SetCurve(go.name, typeof(BoxCollider2D), "m_Enabled", AnimationCurve.Linear(0, 1, 1, 1));
                var part = go.AddComponent(parts.GetType().GetElementType()).Set("targetPoint", Go("Target" + i, V(0, i)).transform)
                    .Set("backupFallingPoint", Go("Fall", V(0, -4)).transform).Set("statuePartType", (DeepSeaStoneStatue.StatuePartEnum)(1 << i))
                    .Set("tipsStatue", Go("Tips"));
                parts.SetValue(part, i);
                drags[i] = go.transform;
            }
            statue.Set("statuePart", parts).Set("currentAnimation", anim);
            var seabed = Put<ActionAreaAttach>("Seabed", V(0, -4), 2);
            var ball = Item("Ball", V(0, -4), seabed.transform); // no fallback of its own: fired, it drops back to the seabed
            var slot = Put<DeepSeaCannonButtleAttachSlot>("Slot", V(5, 0), 1);
            var cannon = Put<DeepSeaCannon>("Cannon", V(7, 0), 1);
            var cannonAnim = cannon.gameObject.AddComponent<Animation>();
            var path = cannon.gameObject.AddComponent<DOTweenPath>();
            // The bullet path runs from (3, 1) to (0, 1) with a linear ease.
            path.wps.AddRange(new[] { V(3, 1), V(0, 1) });
            path.easeCurve = AnimationCurve.Linear(0, 0, 1, 1);
            cannon.Set("currentStoneStatue", statue).Set("currentRaycastReceiver", cannon.gameObject.AddComponent<DPRaycastReceiver>())
                .Set("currentCannonAnimation", cannonAnim).Set("bulletMovePath", path).Set("bulletSlot", slot).Set("shotCannonBallSound", "Cannon_Shot");
            Frames();
            Drop(ball, P(slot));
            // With the ball in the slot, firing breaks the statue within 0.5 s, plays the statue
            // clip and leaves the ball back on the seabed.
            Tap(P(cannon));
            Run(0.5f);
            Assert.Equal(DeepSeaStoneStatue.StatueState.Destroyed, statue.CurrentStatueState);
            Assert.True(anim.IsPlaying("StatueAnimation"));
            Assert.Contains(ball, seabed.PossessedObjects);

            // The head before the foot falls; then foot, body and head snap in and make the statue whole.
            Drop(drags[2], V(0, 2.5f), 1.5f);
            Assert.Equal(-4f, drags[2].position.y, 2);
            for (int i = 0; i < 3; i++)
            {
                // Each part is dropped half a unit off its target, in order 0, 1, 2; it must snap
                // to y = i and its collider must turn off.
                Drop(drags[i], V(0.5f, i + 0.5f));
                Assert.Equal(i, drags[i].position.y, 3);
                Assert.False(Hit(drags[i]));
            }
            Assert.Equal(DeepSeaStoneStatue.StatueState.Full, statue.CurrentStatueState);
            // Fire again and rebuild: the break clip switched the parts' colliders back on.
            Drop(ball, P(slot));
            Tap(P(cannon));
            Run(0.5f);
            for (int i = 0; i < 3; i++)
            {
                Drop(drags[i], V(0.5f, i + 0.5f));
            }
            Assert.Equal(DeepSeaStoneStatue.StatueState.Full, statue.CurrentStatueState);
        }

        [Fact]
        public void ShellStandCoralAndPortal()
        {
            SceneManager();
            var floor = Put<ActionAreaAttach>("Floor", V(0, -4), 2);
            var shell = Put<DeepSeaBigShellArea>("Shell", V(0, 0), 2);
            shell.Set("slotAttachPoint", Go("Point", V(0, 0.5f), shell.transform).transform)
                .Set("dropItemsOnAnimal", Comp<DropItemsOnAnimal>("Drop").Set("dropArea", floor));
            var animal = MakeAnimal(V(0, 0));
            // The animal is made a child of the shell, and its right hand holds a star, so the
            // shell's start-up has both to deal with.
            animal.transform.SetParent(shell.transform);
            var star = Item("Star", V(0.6f, 0), animal.RightHandArea.transform);
            var rudder = Go("Rudder").transform;
            var stand = Put<DeepSeaShipStandArea>("Stand", V(6, 0), 1.5f).Set("rudderTransform", rudder);
            var box = Item("Box", V(6, -3));
            var coral = Go("Coral").AddComponent(Hidden("DeepSeaCoralAnimation"));
            var portal = Go("Portal").AddComponent(Hidden("DeepSeaPortalToBeachRadio"));
            Frames();
            // After 0.6 s the shell holds the animal as inactive and hidden, and the star has been
            // moved to the floor, active.
            Run(0.6f);
            Assert.Contains(animal, shell.PossessedObjects);
            Assert.Equal(ObjectState.InActiveAndHiding, animal.CurrentState);
            Assert.True(floor.PossessedObjects.Contains(star) && star.CurrentState == ObjectState.Active); // dropped where it can be picked up
            var face = animal.AnimalVisual.Get<SVGRenderer[]>("faceRenderers")[2];
            Assert.False(Hit(animal) || face.enabled);
            // Neither the coral nor the portal may keep a scale of one, so both must have changed
            // scale by now.
            Assert.NotEqual(Vector3.one, coral.transform.localScale);
            Assert.NotEqual(Vector3.one, portal.transform.localScale);

            // ToggleShellArea(0) puts the animal to sleep and shows face 2; its hat input goes off
            // and the left hand can no longer take items by force.
            shell.ToggleShellArea(0);
            Assert.True(animal.AnimalLimpManager.IsSleeping && face.enabled);
            Assert.False(Hit(animal.HatArea) || animal.LeftHandArea.CanBeForceAttachItem);

            // A box on the stand turns the rudder; once the box moves to the floor, the rudder
            // angle stays fixed over the next 0.5 s.
            Drop(box, P(stand));
            float angle = rudder.eulerAngles.z;
            Run(0.5f);
            Assert.NotEqual(angle, rudder.eulerAngles.z);
            Drop(box, P(floor));
            angle = rudder.eulerAngles.z;
            Run(0.5f);
            Assert.Equal(angle, rudder.eulerAngles.z);
        }

        [Fact]
        public void CannonSlotShrinksBallAbsoluteSlotSorts()
        {
            SceneManager();
            var slot = Put<DeepSeaCannonButtleAttachSlot>("Slot", V(0, 0), 1);
            var ball = Item("Ball", V(3, 0));
            var absolute = Put<ActionAreaAttachSlotAbsolutale>("Absolute", V(-4, 0), 2);
            absolute.Set("slotAttachPoint", Go("Low", V(-4, -0.9f)).transform);
            var toy = Item("Toy", V(-4, 3));
            Frames();
            // A ball dropped slightly off the slot is centered on it and scaled to 0.7;
            // RedirectCurrentItem empties the slot and brings the scale back to 1.
            Drop(ball, V(0.3f, 0.3f));
            Assert.Equal(Vector3.one * 0.7f, ball.transform.localScale);
            Assert.Equal(P(slot), P(ball));
            slot.RedirectCurrentItem();
            Run(0.5f);
            Assert.Empty(slot.PossessedObjects);
            Assert.Equal(Vector3.one, ball.transform.localScale);

            // The absolute slot puts the toy at its attach point, y = -0.9, and sorts it one order
            // above the slot itself.
            Drop(toy, P(absolute));
            Assert.Equal(-0.9f, P(toy).y, 3);
            Assert.Equal(absolute.GetOrderInLayer() + 1, toy.GetOrderInLayer());
        }
    }
}
