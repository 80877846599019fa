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
        public CoreTests()
        {
            TestScene.Reset();
        }

        private static SVGRenderer R(Component owner)
        {
            return TestScene.Go("r", default, owner.transform).AddComponent<SVGRenderer>();
        }

        private static SVGRenderer[] Rs(Component owner, int count)
        {
            var list = new SVGRenderer[count];
            for (int i = 0; i < count; i++) list[i] = R(owner);
            return list;
        }

        private static SVGAsset[] Assets(int count)
        {
            var list = new SVGAsset[count];
            for (int i = 0; i < count; i++) list[i] = ScriptableObject.CreateInstance<SVGAsset>();
            return list;
        }

        [Fact]
        public void J01_CutOutImageClearsSandTexels()
        {
            var main = new Texture2D(64, 64);
            for (int u = 0; u < 64; u++) main.SetPixel(u, 0, Color.clear); // a hole already in the sand
            var go = TestScene.Go("Sand");
            var material = new Material(Shader.Find("Mask"));
            go.AddComponent<SpriteRenderer>().sharedMaterial = material;
            var sand = go.AddComponent<CutOutImage>();
            sand.stampTex = new Texture2D(8, 8);
            sand.Set("mainTex", main).Set("currentSprite", Sprite.Create(main, new Rect(0, 0, 400, 400), new Vector2(0.5f, 0.5f)));
            TestScene.Frames();
            Assert.NotNull(material.GetTexture("_MaskTex"));

            Assert.Equal(64, sand.CutOutAt(Vector3.zero));
            Assert.Equal(992f - 64f, sand.GetRemainingPercentage() * 992f, 2);
            Assert.Equal(0, sand.CutOutAt(Vector3.zero));
            Assert.Equal(32, sand.CutOutAt(new Vector3(0.5f, 0f)));
            Assert.Equal(32, sand.CutOutAt(new Vector3(2f, 0f))); // clipped at the right edge
            Assert.Equal(992f - 128f, sand.GetRemainingPercentage() * 992f, 2);
        }

        private class Counted : TSingleton<Counted>
        {
            public static int Inits, Disposes;
            public override void Init() { Inits++; }
            public override void Dispose() { Disposes++; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakDelegate<int> MakeWeak(int[] calls)
        {
            var target = new object();
            return new WeakDelegate<int>(new WeakReference(target), n => calls[0] += n);
        }

        [Fact]
        public void J02_SingletonIsLazyAndDelegatesHoldTargetsWeakly()
        {
            Counted.DestroyInstance();
            Counted.Inits = Counted.Disposes = 0;
            Assert.False(Counted.HasInstance());
            var first = Counted.instance;
            Assert.Same(first, Counted.GetInstance());
            Assert.Equal(1, Counted.Inits);
            Counted.DestroyInstance();
            Assert.False(Counted.HasInstance());
            Assert.Equal(1, Counted.Disposes);
            Assert.NotSame(first, Counted.GetInstance());
            Assert.Equal(2, Counted.Inits);
            Counted.DestroyInstance();

            var calls = new int[1];
            var weak = MakeWeak(calls);
            weak.Method(3);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(weak.Target.IsAlive);
            Assert.Equal(3, calls[0]);
            var kept = new object();
            var plain = new WeakDelegate(new WeakReference(kept), () => calls[0]++);
            plain.Method();
            Assert.Same(kept, plain.Target.Target);
            Assert.Equal(4, calls[0]);
        }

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
        public void J03_ItemsRestoreTheirStateOnAFreshObject()
        {
            TestScene.SceneManager();
            var letters = ScriptableObject.CreateInstance<LetterBoxManager>().Set("boxSVGs", Assets(26));
            EngineLoop.RegisterResource("Managers/LetterBoxManager", letters);

            var pack = RoundTrip(() => { var p = TestScene.Make<ItemPackable>("Pack"); return p.Set("packedRender", R(p)).Set("unpackedRender", R(p)); }, p => p.Call("OnItemTap"));
            Assert.False(pack.Get<bool>("packed"));
            Assert.True(pack.Get<SVGRenderer>("unpackedRender").enabled && !pack.Get<SVGRenderer>("packedRender").enabled);

            var cube = RoundTrip(() => { var c = TestScene.Make<ToyStoreLetterCube>("Cube"); return c.Set("svgRenderer", R(c)); }, c => c.Set("letter", ToyStoreLetterCube.LetterID.K));
            Assert.Equal(ToyStoreLetterCube.LetterID.K, cube.Letter);
            Assert.Same(LetterBoxManager.GetVisual(10), cube.Get<SVGRenderer>("svgRenderer").vectorGraphics);

            var cake = RoundTrip(() => { var c = TestScene.Make<PetResortBigCakeItem>("Cake"); return c.Set("cakeDecoration", Rs(c, 3)).Set("candySVG", Rs(c, 4)); },
                c => { c.SetCakeDecoration(2); c.SetCakeCandyCount(3); });
            var decorations = cake.Get<SVGRenderer[]>("cakeDecoration");
            var candies = cake.Get<SVGRenderer[]>("candySVG");
            Assert.True(decorations[2].enabled && !decorations[0].enabled && candies[2].enabled && !candies[3].enabled);

            var stripes = ScriptableObject.CreateInstance<SVGAsset>();
            var egg = RoundTrip(() =>
            {
                var e = TestScene.Make<HatchableEgg>("Egg");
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

            var pastry = RoundTrip(() => { var p = TestScene.Make<PetsResortCakePastryBag>("Pastry"); return p.Set("pastryBagSVG", R(p)).Set("pastryBagAsset", Assets(4)); },
                p => p.Set("pastryBagType", PastryBagTypeEnum.Strawberry));
            Assert.Equal(PastryBagTypeEnum.Strawberry, pastry.CurrentPastryBagType);
            Assert.Same(pastry.Get<SVGAsset[]>("pastryBagAsset")[2], pastry.Get<SVGRenderer>("pastryBagSVG").vectorGraphics);

            Assert.True(RoundTrip(() => TestScene.Make<BeachRadio>("Radio"), r => r.Set("isOn", true)).Get<bool>("isOn"));

            var board = RoundTrip(() => { var b = TestScene.Make<HolidaySwimmingBoard>("Board"); return b.Set("dragObject", b.gameObject.AddComponent<DPDrag2D>()); },
                b => b.transform.position = new Vector3(3f, 1f, 0f));
            Assert.Equal(new Vector3(3f, 1f, 0f), board.transform.position);
        }

        [Fact]
        public void J03_SaveRecordsCopyTheirBaseFields()
        {
            var item = new ItemSaveData { UniqueId = "u", DefaultLocationId = "home", ItemId = "cake", LocationId = "table", Position = Vector3.one, LocalPosition = Vector3.up, EffectSaveData = true };
            Assert.Equal("u", new ToyStoreStageSaveData(item).UniqueId);
            Assert.True(new ToyStoreStageSaveData(item).CurtainOpen);
            Assert.Equal("u", new ToyStoreTrainSaveData(item).UniqueId);
            var nest = new NestSaveData(item);
            Assert.Equal(("u", "home"), (nest.UniqueId, nest.DefaultLocationId));
            Assert.NotNull(new TownPetsSaveData());
            foreach (ItemSaveData copy in new ItemSaveData[] { new HatchableEggSaveData(item), new CakeDecorationSaveData(new ConsumeableSaveData(item)) })
            {
                Assert.Equal(("u", "home", "cake", "table"), (copy.UniqueId, copy.DefaultLocationId, copy.ItemId, copy.LocationId));
                Assert.Equal((Vector3.one, Vector3.up, true), (copy.Position, copy.LocalPosition, copy.EffectSaveData));
            }
        }
    }
}
