/*
 * Runs xUnit checks on the shared town code: sand cut-outs, singletons and weak delegates, save
 * and restore of items, save-record copies, refused drops, object toggling, scene reloads, sounds,
 * and the frame animator with its delayed invokes. Each test builds its objects through TestScene,
 * then drives time with Frames, Run, Tap and Drag before asserting on the result. The scene state
 * is shared, so every test starts from TestScene.Reset in the constructor. The helpers R, Rs and
 * RoundTrip build renderers and copy an item's save data onto a fresh object, so each item test
 * only states how to make the item and what to change.
 */
using System;
using System.Runtime.CompilerServices;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Holiday;
using DRATEREX.Town.Mall;
using DRATEREX.Town.Pets;
using SVGImporter;
using UnityEngine;
using Xunit;

namespace DRATEREX.Town.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for every test, so Reset runs before each one
        /// and no scene objects carry over between tests.
        /// </summary>
        public CoreTests()
        {
            TestScene.Reset();
        }

        /// <summary>
        /// Adds an SVGRenderer on a new child named "r" under the owner, so items that need
        /// renderer fields get one without extra set-up.
        /// </summary>
        private static SVGRenderer R(Component owner)
        {
            return TestScene.Go("r", default, owner.transform).AddComponent<SVGRenderer>();
        }

        /// <summary>
        /// Each renderer gets its own child object through R; a count of 0 gives an empty array.
        /// </summary>
        private static SVGRenderer[] Rs(Component owner, int count)
        {
            var list = new SVGRenderer[count];
            for (int i = 0; i < count; i++) list[i] = R(owner);
            return list;
        }

        [Fact]
        public void CutOutImageClearsSandTexels()
        {
            var main = new Texture2D(64, 64);
            for (int u = 0; u < 64; u++) main.SetPixel(u, 0, Color.clear); // a hole already in the sand
            var go = TestScene.Go("Sand");
            var material = new Material(Shader.Find("Mask"));
            go.AddComponent<SpriteRenderer>().sharedMaterial = material;
            var sand = go.AddComponent<CutOutImage>();
            sand.stampTex = new Texture2D(8, 8);
            sand.Set("mainTex", main).Set("currentSprite", Sprite.Create(main, new Rect(0, 0, 400, 400), new Vector2(0.5f, 0.5f)));
            // The frames let the sand component start up, and after that the material must carry a
            // _MaskTex texture.
            TestScene.Frames();
            Assert.NotNull(material.GetTexture("_MaskTex"));

            // The first cut at the origin reports 64 texels cleared, and the remaining percentage
            // times 992 then equals 992 - 64 = 928.
            Assert.Equal(64, sand.CutOutAt(Vector3.zero));
            Assert.Equal(992f - 64f, sand.GetRemainingPercentage() * 992f, 2);
            // A second cut at the same point clears nothing new, so the count is 0.
            Assert.Equal(0, sand.CutOutAt(Vector3.zero));
            // A cut half a unit to the right overlaps the first and clears 32 new texels; the cut
            // at x = 2 also clears 32, which leaves 992 - 128 = 864.
            Assert.Equal(32, sand.CutOutAt(new Vector3(0.5f, 0f)));
            Assert.Equal(32, sand.CutOutAt(new Vector3(2f, 0f))); // clipped at the right edge
            Assert.Equal(992f - 128f, sand.GetRemainingPercentage() * 992f, 2);
        }

        /// <summary>
        /// The static counters record how often the singleton base calls Init and Dispose; the test
        /// resets them because statics outlive a single test.
        /// </summary>
        private class Counted : TSingleton<Counted>
        {
            public static int Inits, Disposes;
            public override void Init() { Inits++; }
            public override void Dispose() { Disposes++; }
        }

        /// <summary>
        /// NoInlining keeps the target object local to this call, so after it returns nothing in
        /// the test holds it and the garbage collector can reclaim it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakDelegate<int> MakeWeak(int[] calls)
        {
            var target = new object();
            // The lambda captures only the calls array and not the target, so the delegate does
            // not keep the target alive.
            return new WeakDelegate<int>(new WeakReference(target), n => calls[0] += n);
        }

        [Fact]
        public void SingletonIsLazyAndDelegatesHoldTargetsWeakly()
        {
            // An instance left from an earlier run is destroyed first, so the counts below start
            // from a known state.
            Counted.DestroyInstance();
            Counted.Inits = Counted.Disposes = 0;
            Assert.False(Counted.HasInstance());
            // Reading instance creates the object lazily and runs Init once; GetInstance must then
            // return the same object.
            var first = Counted.instance;
            Assert.Same(first, Counted.GetInstance());
            Assert.Equal(1, Counted.Inits);
            Counted.DestroyInstance();
            Assert.False(Counted.HasInstance());
            Assert.Equal(1, Counted.Disposes);
            // After DestroyInstance, the next GetInstance builds a new object and Init runs a
            // second time.
            Assert.NotSame(first, Counted.GetInstance());
            Assert.Equal(2, Counted.Inits);
            Counted.DestroyInstance();
            TSingleton<object>.GetInstance(); // a plain class as T
            TSingleton<object>.DestroyInstance();
            Assert.False(TSingleton<object>.HasInstance());

            var calls = new int[1];
            var weak = MakeWeak(calls);
            // The call adds 3 while the target is still alive; after collection the target is dead
            // but the count stays 3.
            weak.Method(3);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(weak.Target.IsAlive);
            Assert.Equal(3, calls[0]);
            var kept = new object();
            // The local variable kept holds the target, so the weak reference still returns it
            // after the call adds 1 (total 4).
            var plain = new WeakDelegate(new WeakReference(kept), () => calls[0]++);
            plain.Method();
            Assert.Same(kept, plain.Target.Target);
            Assert.Equal(4, calls[0]);
        }

        /// <summary>
        /// Calls make twice to get a source and a fresh copy, gives the source an id built from the
        /// type name, applies the change, then loads the source's save data into the copy. Callers
        /// check the returned copy, so make must build a new object on each call.
        /// </summary>
        private static T RoundTrip<T>(Func<T> make, Action<T> change) where T : SaveableObject
        {
            var source = make();
            source.Set("uniqueId", "id-" + typeof(T).Name);
            change(source);
            var copy = make();
            copy.ApplySaveData(source.GetSaveData());
            Assert.Equal("id-" + typeof(T).Name, copy.UniqueId);
            return copy;
        }

        [Fact]
        public void ItemsRestoreTheirStateOnAFreshObject()
        {
            TestScene.SceneManager();
            var letters = ScriptableObject.CreateInstance<LetterBoxManager>().Set("boxSVGs", TestScene.Art(26));
            // The letter box manager with 26 art assets is registered under this resource path
            // before any cube is built.
            EngineLoop.RegisterResource("Managers/LetterBoxManager", letters);

            // Tapping the pack at its position unpacks it, so the restored copy must be unpacked,
            // with only the unpacked renderer enabled.
            var pack = RoundTrip(() => { var p = TestScene.Make<ItemPackable>("Pack", default, null, 1); return p.Set("packedRender", R(p)).Set("unpackedRender", R(p)); }, p => TestScene.Tap(p.transform.position));
            Assert.False(pack.Get<bool>("packed"));
            Assert.True(pack.Get<SVGRenderer>("unpackedRender").enabled && !pack.Get<SVGRenderer>("packedRender").enabled);

            // The test expects letter K to show the visual that LetterBoxManager returns for index
            // 10.
            var cube = RoundTrip(() => { var c = TestScene.Make<ToyStoreLetterCube>("Cube"); return c.Set("svgRenderer", R(c)); }, c => c.Set("letter", ToyStoreLetterCube.LetterID.K));
            Assert.Equal(ToyStoreLetterCube.LetterID.K, cube.Letter);
            Assert.Same(LetterBoxManager.GetVisual(10), cube.Get<SVGRenderer>("svgRenderer").vectorGraphics);

            // Decoration 2 and a candy count of 3 must come back with decoration 2 alone enabled
            // and candies 0 to 2 shown, while candy 3 stays hidden.
            var cake = RoundTrip(() => { var c = TestScene.Make<PetResortBigCakeItem>("Cake"); return c.Set("cakeDecoration", Rs(c, 3)).Set("candySVG", Rs(c, 4)); },
                c => { c.SetCakeDecoration(2); c.SetCakeCandyCount(3); });
            var decorations = cake.Get<SVGRenderer[]>("cakeDecoration");
            var candies = cake.Get<SVGRenderer[]>("candySVG");
            Assert.True(decorations[2].enabled && !decorations[0].enabled && candies[2].enabled && !candies[3].enabled);

            var stripes = ScriptableObject.CreateInstance<SVGAsset>();
            var egg = RoundTrip(() =>
            {
                var e = TestScene.Make<HatchableEgg>("Egg");
                // Only the stripes pattern has an asset, so the restored pattern renderer must
                // show exactly that asset.
                return e.Set("baseRender", R(e)).Set("patternRender", R(e)).Set("assets", new[] { new HatchableEggPatternAsset { Pattern = PetPattern.Stripes, Asset = stripes } });
            }, e => { e.SetColor(PetColor.Red); e.SetPattern(PetPattern.Stripes); e.HatchCountdown = 5f; });
            Assert.Equal(5f, egg.HatchCountdown);
            Assert.Equal(PetVisualManager.GetPetColor(PetColor.Red), egg.Get<SVGRenderer>("baseRender").color);
            Assert.Same(stripes, egg.Get<SVGRenderer>("patternRender").vectorGraphics);

            var bag = RoundTrip(() =>
            {
                var b = TestScene.Make<PetResortPoopBagItem>("Bag");
                return b.Set("unpackObject", TestScene.Go("open", default, b.transform)).Set("packObject", TestScene.Go("closed", default, b.transform))
                    .Set("poopArea", TestScene.Make<ActionAreaAttach>("PoopArea", default, b.transform));
            }, b => { b.Initialize(); b.Get<ActionAreaAttach>("poopArea").TriggerAction(TestScene.Make<ItemDraggable>("Poop")); });
            Assert.True(bag.Packed && bag.Get<GameObject>("packObject").activeSelf && !bag.Get<ActionAreaAttach>("poopArea").gameObject.activeSelf);

            // The test expects the strawberry type to select the third entry of the four pastry
            // bag assets.
            var pastry = RoundTrip(() => { var p = TestScene.Make<PetsResortCakePastryBag>("Pastry"); return p.Set("pastryBagSVG", R(p)).Set("pastryBagAsset", TestScene.Art(4)); },
                p => p.Set("pastryBagType", PastryBagTypeEnum.Strawberry));
            Assert.Equal(PastryBagTypeEnum.Strawberry, pastry.CurrentPastryBagType);
            Assert.Same(pastry.Get<SVGAsset[]>("pastryBagAsset")[2], pastry.Get<SVGRenderer>("pastryBagSVG").vectorGraphics);

            Assert.True(RoundTrip(() => TestScene.Make<BeachRadio>("Radio"), r => r.Set("isOn", true)).Get<bool>("isOn"));

            // Only the position changes, so the restored board must report the same world
            // position.
            var board = RoundTrip(() => { var b = TestScene.Make<HolidaySwimmingBoard>("Board"); return b.Set("dragObject", b.gameObject.AddComponent<DPDrag2D>()); },
                b => b.transform.position = new Vector3(3f, 1f, 0f));
            Assert.Equal(new Vector3(3f, 1f, 0f), board.transform.position);
        }

        [Fact]
        public void SaveRecordsCopyTheirBaseFields()
        {
            var item = new ItemSaveData { UniqueId = "u", DefaultLocationId = "home", ItemId = "cake", LocationId = "table", Position = Vector3.one, LocalPosition = Vector3.up, EffectSaveData = true };
            Assert.Equal("u", new ToyStoreStageSaveData(item).UniqueId);
            Assert.True(new ToyStoreStageSaveData(item).CurtainOpen);
            Assert.Equal("u", new ToyStoreTrainSaveData(item).UniqueId);
            var nest = new NestSaveData(item);
            Assert.Equal(("u", "home"), (nest.UniqueId, nest.DefaultLocationId));
            // The cake decoration record wraps a consumable record, so the base fields must pass
            // through two constructors and still match.
            foreach (ItemSaveData copy in new ItemSaveData[] { new HatchableEggSaveData(item), new CakeDecorationSaveData(new ConsumeableSaveData(item)) })
            {
                Assert.Equal(("u", "home", "cake", "table"), (copy.UniqueId, copy.DefaultLocationId, copy.ItemId, copy.LocationId));
                Assert.Equal((Vector3.one, Vector3.up, true), (copy.Position, copy.LocalPosition, copy.EffectSaveData));
            }
        }

        [Fact]
        public void RefusedDropsGoToTheFallbackAfterDetaching()
        {
            TestScene.SceneManager();
            var shelf = TestScene.Make<ActionAreaAttach>("Shelf", new Vector3(-4f, 0f), null, 2);
            var floor = TestScene.Make<ActionAreaAttach>("Floor", new Vector3(0f, -4f), null, 2);
            var slot = TestScene.Make<ActionAreaAttachSlot>("Slot", new Vector3(4f, 0f), null, 2);
            TestScene.Make<ItemDraggable>("Taken", new Vector3(4f, 0f), slot.transform, 1);
            var plate = TestScene.Make<ItemDraggable>("Plate", new Vector3(-4f, 0f), shelf.transform, 1).Set("fallbackArea", floor);
            TestScene.Make<ActionAreaAttach>("PlateTop", new Vector3(-4f, 0f), plate.transform, 1);
            var detached = 0;
            // The count rises only for the plate, so detaches of other items do not affect it.
            shelf.OnItemDetached += (area, item) => detached += item == plate ? 1 : 0;
            TestScene.Frames();
            Assert.Contains(plate, shelf.PossessedObjects);

            // While the finger is still held, the plate has already left the shelf and the detach
            // event has fired exactly once.
            TestScene.Drag(new Vector3(-4f, 0f), new Vector3(4f, 0f), release: false);
            Assert.DoesNotContain(plate, shelf.PossessedObjects);
            Assert.Equal(1, detached);
            // After the release over the slot, a second of play lets the refused plate move to the
            // floor and be attached there.
            DPInput.Instance.Release(TestScene.ToScreen(new Vector3(4f, 0f)));
            TestScene.Run(1f);
            Assert.Single(slot.PossessedObjects); // the full slot refused it
            Assert.Same(floor.transform, plate.transform.parent);
            Assert.Contains(plate, floor.PossessedObjects);
        }

        [Fact]
        public void ToggleObjectSwitchesInputAndVisibilityOfTheObjectItsAreasAndItems()
        {
            var box = TestScene.Make<SaveableObject>("Box", Vector3.zero, null, 2);
            var look = box.gameObject.AddComponent<SpriteRenderer>();
            var off = TestScene.Go("Off", default, box.transform).AddComponent<SpriteRenderer>();
            off.enabled = false;
            var inside = TestScene.Make<ActionAreaAttach>("Inside", Vector3.zero, box.transform, 1);
            var toy = TestScene.Make<ItemDraggable>("Toy", Vector3.zero, inside.transform, 0.5f);
            var toyLook = toy.gameObject.AddComponent<SpriteRenderer>();
            // The colliders are read only after SceneManager and the frames have run.
            TestScene.SceneManager();
            TestScene.Frames();
            Collider2D boxInput = box.GetComponent<Collider2D>(), insideInput = inside.GetComponent<Collider2D>(), toyInput = toy.GetComponent<Collider2D>();

            // InActiveAndHiding turns off input and sprites on the box, the area inside it and the
            // item in that area.
            box.ToggleObject(ObjectState.InActiveAndHiding);
            Assert.False(boxInput.enabled || insideInput.enabled || toyInput.enabled || look.enabled || toyLook.enabled);
            box.ToggleObject(ObjectState.Active);
            Assert.True(boxInput.enabled && insideInput.enabled && toyInput.enabled && look.enabled && toyLook.enabled);
            Assert.False(off.enabled); // switched off on purpose, it stays off
            // InActive turns off input only; the sprites of the box and the toy stay visible.
            box.ToggleObject(ObjectState.InActive);
            Assert.False(boxInput.enabled || toyInput.enabled);
            Assert.True(look.enabled && toyLook.enabled);
            // Disabled followed by Enabled must bring back the box's input, the toy's input and
            // the box's sprite.
            box.ToggleObject(ObjectState.Disabled);
            box.ToggleObject(ObjectState.Enabled);
            Assert.True(boxInput.enabled && toyInput.enabled && look.enabled);
        }

        [Fact]
        public void SceneKeepsSaveDataByUniqueIdAcrossAReload()
        {
            ActionAreaAttach deck = null;
            ItemDraggable ball = null, poop = null;
            PetResortPoopBagItem bag = null;
            // Each registered builder runs when its scene loads; the Ship builder sets the
            // captured locals again, so after a reload they point at the new objects.
            EngineLoop.RegisterScene("Forest", () => TestScene.SceneManager());
            EngineLoop.RegisterScene("Ship", () =>
            {
                TestScene.SceneManager();
                var hold = TestScene.Make<ActionAreaAttach>("Hold", new Vector3(-4f, 0f), null, 2);
                deck = TestScene.Make<ActionAreaAttach>("Deck", new Vector3(4f, 0f), null, 2);
                ball = TestScene.Make<ItemDraggable>("Ball", new Vector3(-4f, 0f), hold.transform, 1).Set("uniqueId", "ball");
                bag = TestScene.Make<PetResortPoopBagItem>("Bag", new Vector3(0f, 3f), null, 1).Set("uniqueId", "bag");
                bag.Set("unpackObject", TestScene.Go("Open", default, bag.transform)).Set("packObject", TestScene.Go("Packed", default, bag.transform))
                    .Set("poopArea", TestScene.Make<ActionAreaAttach>("PoopArea", new Vector3(0f, 3f), bag.transform, 1));
                poop = TestScene.Make<ItemDraggable>("Poop", new Vector3(0f, -3f), null, 1).Set("uniqueId", "poop");
            });
            UnityEngine.SceneManagement.SceneManager.LoadScene("Ship");
            TestScene.Frames();
            // The ball is carried from the hold onto the deck at (4.5, 0.5), and the poop is
            // dragged up onto the bag's poop area.
            TestScene.Drag(new Vector3(-4f, 0f), new Vector3(4.5f, 0.5f));
            TestScene.Drag(new Vector3(0f, -3f), new Vector3(0f, 3f));
            TestScene.Run(1f);
            // The old reference is kept so the test can show later that the reload built a new
            // ball.
            var oldBall = ball;

            // Leaving for the forest scene must record Ship as the previous scene.
            TownLoader.LoadSceneWithId(30000 + (int)HolidayScenes.Forest);
            TestScene.Frames(2);
            Assert.Equal("Ship", TownLoader.PreviousSceneName);
            // The checks below need the Ship builder to have run again, so loading the main scene
            // id brings Ship back in this test.
            TownLoader.LoadSceneWithId(TownGameName.MainSceneID);
            TestScene.Frames(2);

            // The new ball, matched by its unique id "ball", must be back on the deck at the spot
            // where it was dropped, and loading must be over.
            Assert.NotSame(oldBall, ball);
            Assert.Same(deck.transform, ball.transform.parent);
            Assert.True(TestScene.Near(new Vector3(4.5f, 0.5f), ball.transform.position));
            Assert.False(TownLoader.IsLoading());
            Assert.True(bag.Packed && !poop.gameObject.activeInHierarchy); // the packed bag still holds it, out of sight
            Assert.Contains(poop, bag.Get<ActionAreaAttach>("poopArea").PossessedObjects);
        }

        [Fact]
        public void SoundsStopByIdOrNameAndFadeOut()
        {
            var sounds = TestScene.SceneManager();
            TestScene.Frames();
            var player = LocalSceneManager.Instance.SoundPlayer;
            // Each Play returns its own id, so the two Wave sounds get different ids.
            int first = player.Play("Wave");
            int second = player.Play("Wave", sounds.transform);
            int bell = player.Play("Bell");
            Assert.NotEqual(first, second);
            // Stopping by id ends only the first Wave; stopping by name then ends every Wave still
            // playing.
            player.Stop(first);
            Assert.True(player.IsSoundPlaying("Wave"));
            player.Stop("Wave");
            Assert.False(player.IsSoundPlaying("Wave"));
            // The bell fades out over 0.5 s, so it is still playing at 0.25 s and has stopped by
            // 0.65 s.
            player.Stop(bell, 0.5f);
            TestScene.Run(0.25f);
            Assert.True(player.IsSoundPlaying("Bell"));
            TestScene.Run(0.4f);
            Assert.False(player.IsSoundPlaying("Bell"));
        }

        [Fact]
        public void AnimatorRunsBackwardsToItsFirstFrameAndInvokesCanBeCancelled()
        {
            // The animator has four frames at 4 frames per second, so one pass takes about 1 s,
            // and the 1.2 s run is enough to finish it.
            var animator = TestScene.Make<StreetSVGAnimator>("Anim").Set("Frames", TestScene.Art(4)).Set("frameRate", 4f);
            animator.gameObject.AddComponent<SVGRenderer>();
            var frames = new System.Collections.Generic.List<int>();
            int completed = 0;
            animator.OnFrameChange.AddListener((a, frame) => frames.Add(frame));
            animator.OnComplete.AddListener(a => completed++);
            // With direction false, Restart plays backwards: frame events arrive as 3, 2, 1, 0,
            // OnComplete fires once and playback stops.
            animator.direction = false;
            animator.Restart();
            TestScene.Run(1.2f);
            Assert.Equal(new[] { 3, 2, 1, 0 }, frames);
            Assert.Equal(1, completed);
            Assert.False(animator.isPlaying);

            int calls = 0;
            InvokeHelper.Invoke(() => calls++, 0.5f);
            // Both calls are due at 0.5 s, but the second is cancelled, so after 0.6 s only the
            // first has added to the count.
            var cancelled = InvokeHelper.Invoke(() => calls += 10, 0.5f);
            InvokeHelper.CancelInvoke(cancelled);
            TestScene.Run(0.6f);
            Assert.Equal(1, calls);
        }
    }
}
