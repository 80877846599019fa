/*
 * Runs xUnit scenarios for the pet resort items. Each scenario builds objects with the static
 * helpers imported from TestScene and MallTests, and passes each component its references through
 * Set, using the field name as a string. It then calls Start, drives simulated input (Drag, Hover,
 * Move, Tap), advances time with Run and Frames, and asserts on renderer, collider and area state.
 * Hold, Let and Hover split a drag into three steps: a carry, a wait while the finger stays down,
 * and a release. This lets the tests time behaviour that depends on how long an item is held in
 * place.
 */
using System;
using System.Collections.Generic;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Holiday;
using DRATEREX.Town.Mall;
using DRATEREX.Town.Pets;
using SVGImporter;
using UnityEngine;
using Xunit;
using static DRATEREX.Town.Tests.TestScene;
using static DRATEREX.Town.Tests.MallTests;

namespace DRATEREX.Town.Tests
{
    /// <summary>
    /// Pets jobs: cakes and their tools, eggs, hotel rooms, pet box, poop bag, fish eyes.
    /// </summary>
    public class PetsTests
    {
        public PetsTests()
        {
            // xUnit makes a new instance for every test, so calling Reset here starts each test
            // from TestScene's reset state instead of whatever the previous test left behind.
            TestScene.Reset();
        }

        /// <summary>Carries an item from one point to another and holds it there a while.</summary>
        private static void Hold(float x0, float y0, float x1, float y1, float seconds)
        {
            // Drag is called with false, and the finger is released only later by Let, so the item
            // is still held at (x1, y1) while Run advances the given number of seconds.
            Drag(new Vector3(x0, y0), new Vector3(x1, y1), 10, false);
            Run(seconds);
        }

        private static void Let(float x, float y)
        {
            // The world point is converted to screen space for the input singleton. Frames then
            // gives components a chance to react to the release before the caller asserts.
            DPInput.Instance.Release(ToScreen(new Vector3(x, y)));
            Frames();
        }

        /// <summary>
        /// The hold time decides the outcome in several tests. For example, 0.2 s lets a bag
        /// decorate the cake, while 1.2 s lets the candy show three candies.
        /// </summary>
        private static void Hover(float x0, float y0, float x1, float y1, float hold)
        {
            Hold(x0, y0, x1, y1, hold);
            Let(x1, y1);
        }

        /// <summary>
        /// Every renderer starts disabled, so any renderer that is later enabled was switched on by
        /// the component under test. The returned array keeps the order Art0, Art1, and so on,
        /// which the assertions index into.
        /// </summary>
        private static SVGRenderer[] Off(Component parent, int count)
        {
            var renderers = new SVGRenderer[count];
            for (int i = 0; i < count; i++)
            {
                renderers[i] = Child<SVGRenderer>(parent, "Art" + i);
                renderers[i].enabled = false;
            }
            return renderers;
        }

        private static int Shown(SVGRenderer[] renderers)
        {
            // Counts the enabled renderers. Combined with Off, this gives the number the code
            // under test turned on.
            return Array.FindAll(renderers, r => r.enabled).Length;
        }

        private static T Tool<T>(string name, float x, float y, CakeToolTypeEnum type) where T : PetsResortCakeTools
        {
            // The tool type is set separately from T, so a tool's type and its class need not
            // agree. The Spoon, for example, is a plain PetsResortCakeTools typed as PastryBag.
            return Item<T>(name, x, y).Set("cakeToolType", type);
        }

        [Fact]
        public void CakeTakesOneDecorationAndCandiesOneByOne()
        {
            // This bag is created before the cake and starts away from it. The last steps of the
            // test lay it on the cake to see which of the two items a finger picks up.
            var old = Tool<PetsResortCakePastryBag>("OldBag", -6f, -3f, CakeToolTypeEnum.PastryBag);
            old.Set("pastryBagSVG", Child<SVGRenderer>(old, "Art")).Set("pastryBagAsset", Art(4));
            var cake = Item<PetResortBigCakeItem>("Cake", 0f, -3f, null, 8f);
            var decorations = Off(cake, 4);
            var candies = Off(cake, 5);
            cake.Set("cakeDecoration", decorations).Set("candySVG", candies);
            // The hover area at the origin, linked to the cake through bigCakeItem, is the spot
            // where the bags and the candy are released.
            Item<PetResortBigCakeHoverArea>("CakeHover", 0f, 0f, cake, 2f).Set("bigCakeItem", cake);
            var bags = new PetsResortCakePastryBag[2];
            for (int i = 0; i < 2; i++)
            {
                // The bags sit at x = -4 and x = 4 (i * 8 - 4) and get pastry bag types 1 and 2
                // from the cast of i + 1.
                bags[i] = Tool<PetsResortCakePastryBag>("Bag" + i, i * 8f - 4f, 3f, CakeToolTypeEnum.PastryBag).Set("pastryBagType", (PastryBagTypeEnum)(i + 1));
                bags[i].Set("pastryBagSVG", Child<SVGRenderer>(bags[i], "Art")).Set("pastryBagAsset", Art(4));
            }
            Item<PetResortCakeCandyItem>("Candy", 6f, -3f);
            Start();
            Hover(-4f, 3f, -0.6f, 0f, 0.2f);
            Hover(4f, 3f, 0.6f, 0f, 0.2f);
            // The first bag, of type 1, lights decorations[1]. The second bag, released on a cake
            // that is already decorated, adds nothing, so only one decoration shows.
            Assert.True(decorations[1].enabled && Shown(decorations) == 1);
            // Holding the candy 1.2 s over the cake shows three candies. A further 2 s hold near
            // the same point raises the count to four, so candies appear gradually while the candy
            // stays held.
            Hover(6f, -3f, 0f, 0.6f, 1.2f);
            Assert.Equal(3, Shown(candies));
            Hover(0f, 0.6f, 0f, 0.5f, 2f);
            Assert.Equal(4, Shown(candies));
            // Reset clears the decoration. The second bag, still lying where it was released at
            // (0.6, 0), can then decorate again, and its type 2 lights decorations[2].
            cake.Reset();
            Assert.True(cake.HaveNotDecoration && Shown(decorations) == 0);
            Hover(0.6f, 0f, 0.6f, -0.5f, 0.2f);
            Assert.True(decorations[2].enabled && Shown(decorations) == 1);
            // A bag made before the cake, lying on it: the finger carries the bag.
            Hover(-6f, -3f, -0.6f, -0.6f, 0.2f);
            Hover(-0.6f, -0.8f, -6f, -3f, 0.2f);
            // The cake must still be at (0, -3), while the old bag is back beyond x = -5.
            Assert.True(cake.transform.position == new Vector3(0f, -3f) && old.transform.position.x < -5f);
        }

        [Fact]
        public void BowlFillsMoldsAndBakingOpensTheCakeAreas()
        {
            // The mold sits at (-4, 0). Its big cake area sits below it at (-4, -3) and is
            // inactive until the cake is baked.
            var mold = Tool<PetsResortCakeMoldTool>("CakeMold", -4f, 0f, CakeToolTypeEnum.CakeMold);
            var cakeArea = Item<ActionAreaAttach>("BigCakeArea", -4f, -3f, mold, 2f);
            cakeArea.gameObject.SetActive(false);
            var batter = Off(mold, 2);
            mold.Set("noBakeCakeSVG", batter).Set("moldHoverArea", Item<ActionAreaAttachHover>("MoldHoverArea", -4f, 0f, mold, 2f));
            mold.Set("bigCakeArea", new[] { cakeArea });
            var cupMold = Tool<PetsResortCupcakeMoldTool>("CupcakeMold", 4f, 0f, CakeToolTypeEnum.CupcakeMold);
            var cupArea = Item<ActionAreaAttach>("CupcakeArea", 4f, -3f, cupMold, 2f);
            // The cupcake area is turned off at the component level rather than by deactivating
            // its GameObject. Baking is expected to set enabled back on.
            cupArea.enabled = false;
            cupMold.Set("noBakeCakeSVG", Off(cupMold, 1)[0]).Set("cakeArea", cupArea);
            cupMold.Set("moldHoverArea", Item<ActionAreaAttachHover>("MoldHoverArea", 4f, 0f, cupMold, 2f));
            var cake = Item<ItemConsumable>("Cake", -4f, -3f, cakeArea).Set("uniqueId", "cake"); // baked on an earlier visit, in the closed area
            // PetResortCookieItem is found by its full name in the assembly that holds the Pets
            // types, added as a component, and used through its ItemConsumable base.
            var cupcake = (ItemConsumable)Go("Cupcake", new Vector3(1f, -3f)).AddComponent(typeof(PetResortBigCakeItem).Assembly.GetType("DRATEREX.Town.Pets.PetResortCookieItem"));
            Box(cupcake.gameObject, 1f);
            cupcake.Set("foodType", FoodItemTypes.Cupcake);
            // The spoon carries the PastryBag type. Dropping it on the mold at 123 must leave the
            // mold unable to bake.
            Tool<PetsResortCakeTools>("Spoon", 2f, 3f, CakeToolTypeEnum.PastryBag);
            Tool<PetsResortCakeBowlTool>("Bowl", -2f, 3f, CakeToolTypeEnum.CakeBowl);
            Start();
            Hover(2f, 3f, -4f, 0f, 0.2f);
            Assert.False(mold.CanBake);
            Hover(-2f, 3f, -4f, 0f, 0.2f);
            // The bowl released on the mold makes the mold bakeable. The drag that then starts at
            // (-4, 0) and ends on the cupcake mold at (4, 0) leaves both molds bakeable and the
            // second batter renderer shown.
            Hover(-4f, 0f, 4f, 0f, 0.2f);
            Assert.True(mold.CanBake && cupMold.CanBake && batter[1].enabled);
            mold.BakeTheCake();
            cupMold.BakeTheCake();
            // After baking, CanBake is false again, the big cake area's GameObject is active and
            // the cupcake area's component is enabled.
            Assert.True(!mold.CanBake && !cupMold.CanBake && cakeArea.gameObject.activeSelf && cupArea.enabled);
            Move(-4f, -3f, 0f, -4f);
            // Once the cake that lay in it is moved out to (0, -4), the big cake area is inactive
            // again.
            Assert.False(cakeArea.gameObject.activeSelf);
            Move(1f, -3f, 4f, -3f);
            // The cupcake moved into the cupcake area becomes owned by that area and has its
            // collider switched off.
            Assert.True(cupArea.PossessedObjects.Contains(cupcake) && !cupcake.GetComponent<Collider2D>().enabled);
        }

        [Fact]
        public void ToolsTiltWhileUsedAndBowlsStayOutOfItems()
        {
            var tray = Item<ItemDraggable>("Tray", 4f, -3f);
            var trayArea = Item<ActionAreaAttach>("TraySpot", 4f, -3f, tray, 2f);
            var table = Item<ActionAreaAttach>("Table", -4f, -3f, null, 2f);
            // A parentless mold hover area at the origin is the spot where tools tilt. Holding the
            // bowl there for 0.6 s leaves it at 45 degrees.
            Item<ActionAreaAttachHover>("MoldHoverArea", 0f, 0f, null, 2f);
            var bowl = Tool<PetsResortCakeBowlTool>("Bowl", -4f, 3f, CakeToolTypeEnum.CakeBowl);
            var candy = Item<PetResortCakeCandyItem>("Candy", 4f, 3f);
            Start();
            Hold(-4f, 3f, 0f, 0f, 0.6f);
            Assert.Equal(45f, bowl.transform.localEulerAngles.z, 2);
            // After the finger leaves the hover area, the bowl keeps its 45-degree tilt for at
            // least 0.4 s and is level by 0.6 s.
            DPInput.Instance.Move(ToScreen(new Vector3(2f, 3f)));
            Run(0.4f);
            Assert.Equal(45f, bowl.transform.localEulerAngles.z, 2);
            Run(0.2f);
            Assert.Equal(0f, bowl.transform.localEulerAngles.z, 2);
            Let(2f, 3f);
            Move(2f, 3f, 4f, -3f);
            // The tray spot belongs to a draggable tray and does not take the bowl, while the
            // parentless table area does.
            Assert.Empty(trayArea.PossessedObjects);
            Move(4f, -3f, -4f, -3f);
            Assert.Contains(bowl, table.PossessedObjects);
            Hold(4f, 3f, 2f, 3f, 0.6f);
            // DeltaAngle maps eulerAngles into the range -180 to 180, so a candy held 0.6 s at (2,
            // 3) reads -135 and, 0.6 s after release, reads 0.
            Assert.Equal(-135f, Mathf.DeltaAngle(0f, candy.transform.eulerAngles.z), 2);
            Let(2f, 3f);
            Run(0.6f);
            Assert.Equal(0f, Mathf.DeltaAngle(0f, candy.transform.eulerAngles.z), 2);
        }

        [Fact]
        public void EggTakesColoursAndHatchesIntoItsPet()
        {
            var nest = Make<SaveableObjectStatic>("Nest", new Vector3(0f, -3f));
            // The nest area owns the egg, and the egg's child area PetHide owns the pet. After
            // hatching, the pet should belong to the nest area instead.
            var nestArea = Item<ActionAreaAttach>("NestArea", 0f, -3f, nest, 4f);
            var egg = Item<HatchableEgg>("Egg", 0f, -3f, nestArea).Set("uniqueId", "egg");
            var looks = new[] { Child<SVGRenderer>(egg, "Base"), Child<SVGRenderer>(egg, "Pattern") };
            var effect = Child<ParticleSystem>(egg, "Hatch");
            var stars = Art(1)[0];
            egg.Set("baseRender", looks[0]).Set("patternRender", looks[1]).Set("hatchEffect", effect.gameObject.AddComponent<EffectController>());
            // Only the Stars pattern has an asset, so SetPattern(Stars) must put exactly that
            // graphic on the pattern renderer.
            egg.Set("assets", new[] { new HatchableEggPatternAsset { Pattern = PetPattern.Stars, Asset = stars } });
            // A second egg with only a base renderer and nothing set on it. Activating it at 191
            // must leave that renderer disabled.
            var emptyLook = Child<SVGRenderer>(Item<HatchableEgg>("EmptyEgg", 5f), "Base");
            var pet = Item<ItemPet>("Pet", 0f, -3f, Item<ActionAreaAttach>("PetHide", 0f, -3f, egg));
            var visual = Child<PetVisual>(pet, "Visual");
            var body = Child<SVGRenderer>(visual, "Body");
            var patterns = Off(visual, 4);
            pet.Set("petVisual", visual.Set("faceRenderers", new SVGRenderer[0]).Set("bodyRenderers", new[] { body }).Set("patternRenderers", patterns));
            Start();
            Assert.True(looks[0].enabled && egg.GetComponent<Collider2D>().enabled); // placed before its pet, the egg still shows
            egg.SetColor(PetColor.Red);
            egg.SetColor(PetColor.Blue);
            egg.SetColor(PetColor.Green);
            egg.SetPattern(PetPattern.Stars);
            Color green = PetVisualManager.GetPetColor(PetColor.Green), blue = PetVisualManager.GetPetColor(PetColor.Blue);
            // The colours were set in the order Red, Blue, Green. The base shows the last one
            // (green) and the pattern the one before it (blue), so the first colour, red, no
            // longer shows.
            Assert.True(looks[0].color == green && looks[1].color == blue && looks[1].vectorGraphics == stars);
            emptyLook.GetComponentInParent<HatchableEgg>().ToggleObject(ObjectState.Active);
            Assert.False(emptyLook.enabled);
            // ChangeToPet, followed by 1 s, gives the pet the egg's colours (green body, blue
            // pattern, one pattern renderer shown). It also plays the hatch effect, hides the egg
            // and hands the pet to the nest area as its only possession.
            egg.ChangeToPet();
            Run(1f);
            Assert.True(body.color == green && patterns[0].color == blue && Shown(patterns) == 1);
            Assert.True(effect.isPlaying && !looks[0].enabled);
            Assert.Equal(new SaveableObject[] { pet }, nestArea.PossessedObjects);
        }

        private static PetResortHotelRoomAreaSlot RoomSlot(string name, float x, DirectionTypeEnum side, float y = 2f, Component parent = null)
        {
            // Makes a hotel slot for one side at (x, y), with a child Point as its attach point.
            // Wide rooms pass parent so that they own their own side slots.
            var slot = Item<PetResortHotelRoomAreaSlot>(name, x, y, parent, 2f).Set("directionType", side);
            return slot.Set("slotAttachPoint", Part(slot, "Point").transform);
        }

        private static GameObject Part(Component parent, string name)
        {
            // Creates an empty child at the parent's position, used for art, attach points and
            // on/off parts.
            return Go(name, parent.transform.position, parent.transform);
        }

        [Fact]
        public void HangRoomSwingsWithPetAndDoorRoomTogglesOnTaps()
        {
            RoomSlot("RightSlot", 4f, DirectionTypeEnum.Right);
            // The hang room may attach on either side. Landing on the right slot mirrors its art
            // to localScale.x = -1.
            var hang = Item<PetResortHotelRoomHang>("HangRoom", 0f, -3f).Set("attachDirection", DirectionTypeEnum.Left | DirectionTypeEnum.Right);
            var art = Part(hang, "Art");
            var swing = hang.gameObject.AddComponent<Animation>();
            swing.clip = new AnimationClip { name = "Swing", length = 1f, wrapMode = WrapMode.Loop };
            hang.Set("roomType", SpecialRoomTypeEnum.HangSide).Set("specialSVG", art.transform).Set("roomAnimation", swing);
            hang.Set("petSlotArea", Item<ActionAreaAttachSlot>("PetSlot", 0f, -3f, hang));
            Item<ActionAreaAttach>("Lobby", -2f, 0f, null, 2f);
            var hall = Item<PetResortHotelRoomArea>("Hall", 2f, -3f, null, 2f);
            var pet = Item<ItemDraggable>("Pet", -2f, 0f);
            var door = Item<PetResortHotelRoomHaveAnimation>("DoorRoom", -4f, -3f, null, 4f);
            var open = Item<DPRaycastReceiver>("Open", -4f, -3f, door);
            var close = Item<DPRaycastReceiver>("Close", -4f, -3f, door);
            var doorAnimation = Child<StreetSVGAnimator>(door, "Door").Set("Frames", Art(3));
            var bed = Item<ActionAreaAttach>("Bed", -4f, -1f, door);
            door.Set("doorAnimation", new[] { doorAnimation }).Set("tapOpenDoor", open).Set("tapCloseDoor", close).Set("area", new[] { bed });
            Start();
            Move(0f, -3f, 4f, 2f);
            Assert.True(art.transform.localScale.x == -1f && !swing.isPlaying);
            // Moving the pet onto the hung room starts the swing animation, and taking the pet
            // back out at 235 stops it.
            Move(-2f, 0f, 4f, 2f);
            Assert.True(swing.isPlaying);
            Move(4f, 2f, -2f, 0f);
            Assert.False(swing.isPlaying);
            Move(4f, 2f, 2f, -3f); // a plain room area has no side: the art stays flipped
            Assert.True(hall.PossessedObjects.Contains(hang) && art.transform.localScale.x == -1f);
            foreach (bool opened in new[] { true, false, true })
            {
                Tap(new Vector3(-4f, -3f));
                // The taps alternate open, closed, open. When the door is open, the close target's
                // and the bed's colliders are enabled and the door animation plays forward; when
                // it is closed, all of these are reversed.
                Assert.True(close.GetComponent<Collider2D>().enabled == opened && bed.GetComponent<Collider2D>().enabled == opened);
                Assert.True(doorAnimation.direction == opened && doorAnimation.isPlaying);
            }
            // The pet, made before the room, lies in the open room's bed: the finger carries the pet.
            Move(-2f, 0f, -4f, -1.5f);
            Move(-4f, -1.5f, -2f, 0f);
            Assert.True(door.transform.position == new Vector3(-4f, -3f) && pet.transform.position == new Vector3(-2f, 0f));
        }

        [Fact]
        public void HotelSlotsTakeOneRoomOfTheirSideAndOccupiedGrassStays()
        {
            var left = RoomSlot("LeftSlot", -4f, DirectionTypeEnum.Left);
            var right = RoomSlot("RightSlot", 4f, DirectionTypeEnum.Right);
            var cart = Item<ActionAreaAttach>("CartShelf", 0f, 2f, Item<ItemDraggable>("Cart", 0f, 2f), 2f);
            var garden = Item<ActionAreaAttach>("Garden", -4f, -3f, null, 2f);
            var room = Item<PetResortHotelRoomNormal>("Room", -1f, -3f).Set("attachDirection", DirectionTypeEnum.Left);
            var grass = Item<PetResortHotelRoomGrass>("Grass", 2f, -3f).Set("attachDirection", DirectionTypeEnum.Left | DirectionTypeEnum.Right);
            grass.Set("petSlotArea", new[] { Item<ActionAreaAttachSlot>("Lawn", 2f, -2f, grass) });
            Item<ItemDraggable>("Pet", 0f, 0f);
            Start();
            // The room may attach only on the left. After it is dropped on the right slot and a
            // second drag starts there, neither the right slot nor the cart shelf owns anything.
            Move(-1f, -3f, 4f, 2f);
            Move(4f, 2f, 0f, 2f);
            Assert.True(right.PossessedObjects.Count + cart.PossessedObjects.Count == 0);
            Move(0f, 2f, -4f, 2f);
            // The grass, dropped on the left slot once the room holds it, is turned away, so each
            // slot keeps a single room.
            Move(2f, -3f, -4f, 2f);
            Assert.Equal(new SaveableObject[] { room }, left.PossessedObjects);
            Move(-4f, 2f, 4f, 2f);
            Assert.Contains(grass, right.PossessedObjects);
            // The lawn sits one unit above the grass, so with the grass on the right slot at (4,
            // 2) the pet is dropped on the lawn at (4, 3).
            Move(0f, 0f, 4f, 3f);
            Move(4f, 2f, -4f, -3f);
            // While the pet lies on its lawn, dragging the grass to the garden fails. Once the pet
            // is taken off at 274, the same drag succeeds.
            Assert.True(garden.PossessedObjects.Count == 0 && right.PossessedObjects.Contains(grass));
            Move(4f, 3f, 0f, 2f);
            Move(4f, 2f, -4f, -3f);
            Assert.Contains(grass, garden.PossessedObjects);
        }

        [Fact]
        public void WideRoomTakesTheSideItLandsOnAndEvictsWhenMoved()
        {
            var slot = RoomSlot("Slot", 0f, DirectionTypeEnum.Left);
            var lobby = Item<ActionAreaAttach>("Lobby", -3f, -3f, null, 4f);
            var wide = Item<PetResortHotelRoomRectangle>("WideRoom", 3f, -3f).Set("attachDirection", DirectionTypeEnum.Left);
            var sides = new[] { RoomSlot("BottomLeft", 2f, DirectionTypeEnum.Left, -4.5f, wide), RoomSlot("BottomRight", 4f, DirectionTypeEnum.Right, -4.5f, wide) };
            var points = new[] { Part(wide, "LeftPoint").transform, Part(wide, "RightPoint").transform };
            // The left and right points sit one unit to either side of the room's origin. The room
            // snaps so that one of these points meets the slot's attach point.
            points[0].localPosition = Vector3.left;
            points[1].localPosition = Vector3.right;
            wide.Set("rectangleAttachLeftPoint", points[0]).Set("rectangleAttachRightPoint", points[1]);
            wide.Set("rectangleAttachLeftArea", sides[0]).Set("rectangleAttachRightArea", sides[1]);
            var toy = Item<ItemDraggable>("Toy", 4f, 4f);
            Start();
            // Dropped near the left slot at (0, 2), the room's left point, one unit to the left of
            // its origin, meets the slot, which puts the room at (1, 2). Only the bottom-right
            // side slot becomes active.
            Move(3f, -3f, 0.5f, 2f);
            Assert.Contains(wide, slot.PossessedObjects);
            Assert.Equal(new Vector3(1f, 2f), wide.transform.position);
            Assert.True(sides[1].gameObject.activeSelf && !sides[0].gameObject.activeSelf);
            // The room moved from (3, -3) to (1, 2), a shift of (-2, 5), so the bottom-right slot
            // created at (4, -4.5) is now at (2, 0.5), where the toy is dropped.
            Move(4f, 4f, 2f, 0.5f);
            Assert.Contains(toy, sides[1].PossessedObjects);
            Move(1f, 2f, -3f, -3f);
            Assert.Contains(wide, lobby.PossessedObjects);
            // Moving the room into the lobby empties its side slot, deactivates it, and leaves the
            // left slot's attach point back at local zero.
            Assert.True(sides[1].PossessedObjects.Count == 0 && !sides[1].gameObject.activeSelf);
            Assert.Equal(Vector3.zero, slot.Get<Transform>("slotAttachPoint").localPosition);
        }

        [Fact]
        public void PetBoxOpensAndClosesOnEachTap()
        {
            var box = Item<PetResortPetBoxItem>("PetBox", 0f);
            var parts = new[] { Part(box, "Open"), Part(box, "Closed"), Part(box, "PetArea") };
            box.Set("openObject", parts[0]).Set("closeObject", parts[1]).Set("petAreaObject", parts[2]);
            Start();
            // The first tap closes the box, so the box starts open. Each later tap flips the open
            // art and the pet area together, with the closed art always opposite to them.
            foreach (bool opened in new[] { false, true, false })
            {
                Tap(Vector3.zero);
                Assert.True(parts[0].activeSelf == opened && parts[1].activeSelf != opened && parts[2].activeSelf == opened);
            }
        }

        [Fact]
        public void PoopBagPicksUpTheDroppingAndPacks()
        {
            var floor = Item<ActionAreaAttach>("Floor", 0f, -2f, null, 4f);
            var poop = Item<ItemDraggable>("Poop", 1f, -2f, floor);
            Item<PetResortPoopBagHoverArea>("PoopBagHover", 1f, -2f, poop);
            var bag = Item<PetResortPoopBagItem>("Bag", -4f, 3f);
            var parts = new[] { Part(bag, "Unpacked"), Part(bag, "Packed") };
            var poopArea = Item<ActionAreaAttach>("PoopArea", -4f, 3f, bag);
            bag.Set("unpackObject", parts[0]).Set("packObject", parts[1]).Set("poopArea", poopArea);
            Start();
            // The bag is held 0.5 s over the poop's hover area. It takes the poop into its own
            // area, shows the packed art, and hides both the unpacked art and the area.
            Hover(-4f, 3f, 1f, -2f, 0.5f);
            Assert.Contains(poop, poopArea.PossessedObjects);
            Assert.True(bag.Packed && parts[1].activeSelf);
            Assert.False(parts[0].activeSelf || poopArea.gameObject.activeSelf);
            // ResetData empties the bag's area and restores the unpacked state with the area
            // active again.
            bag.ResetData();
            Assert.Empty(poopArea.PossessedObjects);
            Assert.False(bag.Packed || parts[1].activeSelf);
            Assert.True(parts[0].activeSelf && poopArea.gameObject.activeSelf);
        }

        [Fact]
        public void FishEyesBlinkAfterRandomWaits()
        {
            // Both fish eye types go through the same check, with their animator set after
            // creation.
            var eyes = new Component[] { Make<PetResortFishEye>("PetFish"), Make<DeepSeaFishEye>("SeaFish") };
            foreach (var eye in eyes)
            {
                var blinks = new List<float>();
                var animator = Child<StreetSVGAnimator>(eye, "Eye").Set("Frames", Art(3));
                animator.OnFrameChange.AddListener((a, frame) =>
                {
                    // A change to frame 0 counts as a blink, and its time is recorded.
                    if (frame == 0)
                    {
                        blinks.Add(Time.time);
                    }
                });
                eye.Set("fishEyeAnimator", animator);
                Run(60f);
                // Sixty seconds with gaps of at least 5 s between blinks give the lower bound of
                // six.
                Assert.True(blinks.Count >= 6);
                for (int i = 1; i < blinks.Count; i++)
                {
                    Assert.InRange(blinks[i] - blinks[i - 1], 5f, 10.05f);
                }
                // Two consecutive gaps must differ, which shows that the wait before each blink is
                // not a fixed value.
                Assert.NotEqual(blinks[1] - blinks[0], blinks[2] - blinks[1]);
            }
        }
    }
}
