/*
 * Exercises the beach scene's interactive pieces end to end. Each test builds GameObjects in code,
 * fills their serialized fields through the chained Set helper, and then drives them with
 * simulated input (Press, MoveTo, Tap, Drag) and engine time (Frames, Run) from TestScene. It then
 * asserts on activation, positions, played sounds and ownership by action areas. Nothing is shared
 * between tests: each one starts from an engine reset and a fresh scene manager.
 */
using System.Collections.Generic;
using System.Linq;
using DPCommon;
using DRATEREX.Town.Core;
using DRATEREX.Town.Holiday;
using SVGImporter;
using UnityEngine;
using Xunit;
using static DRATEREX.Town.Tests.TestScene;

namespace DRATEREX.Town.Tests
{
    public class BeachTests
    {
        /// <summary>
        /// xUnit builds a new instance for every Fact, so this reset runs before each test. The
        /// scene manager must be created after Reset, or Reset would discard it.
        /// </summary>
        public BeachTests()
        {
            Reset();
            SceneManager();
        }

        /// <summary>
        /// This checks activeSelf, not activeInHierarchy. An object under an inactive parent still
        /// counts as on, and one whose own flag is off counts as off even while its parents are
        /// active.
        /// </summary>
        private static bool On(Component c)
        {
            return c.gameObject.activeSelf;
        }

        private static SVGRenderer Svg(string name, Transform parent)
        {
            return Make<SVGRenderer>(name, default, parent);
        }

        private static T Item<T>(string name, Vector3 at, Transform parent = null) where T : ItemDraggable
        {
            return Make<T>(name, at, parent, 0.6f);
        }

        // Four frames (a sixth of a second) unless still.
        private static StreetSVGAnimator Anim(string name, Transform parent = null, bool still = false)
        {
            // The animator is added to the same GameObject as its SVGRenderer, so the renderer it
            // drives is the one found on that object.
            var a = Make<SVGRenderer>(name, default, parent).gameObject.AddComponent<StreetSVGAnimator>();
            return still ? a : a.Set("Frames", Art(4));
        }

        /// <summary>
        /// A one-element array lets the listener lambda increment a count the caller can still
        /// read. The returned array keeps updating as later completions fire.
        /// </summary>
        private static int[] Completions(StreetSVGAnimator a)
        {
            var count = new int[1];
            a.OnComplete.AddListener(x => count[0]++);
            return count;
        }

        private static void Press(Vector3 at)
        {
            // One frame lets the input system see the press before the next step. MoveTo waits two
            // frames per move instead.
            DPInput.Instance.Press(ToScreen(at));
            Frames(1);
        }

        private static void MoveTo(Vector3 at)
        {
            DPInput.Instance.Move(ToScreen(at));
            Frames(2);
        }

        private static MoveUpAndDown Mover(string name, Vector3 at, bool autoMove = true)
        {
            var mover = Make<MoveUpAndDown>(name, at, null, 0.5f);
            // The up point sits at the start position and the down point one unit lower. With isUp
            // true, the first touch sends the mover from V(x, y) to V(x, y - 1).
            return mover.Set("targetObj", mover.gameObject).Set("isUp", true).Set("canAutoMove", autoMove)
                .Set("upTransform", Go(name + "Up", at).transform).Set("downTransform", Go(name + "Down", at + Vector3.down).transform)
                .Set("upSound", "Up").Set("downSound", "Down");
        }

        [Fact]
        public void SandCastleGrowsFromBucketfuls()
        {
            var bucket = Item<BeachSandBucketItem>("Bucket", V(-6, -3));
            bucket.Set("sandRenderer", Svg("Sand", bucket.transform));
            Make<BeachGetSandArea>("SandPit", V(-3, -3), null, 2);
            var castle = Make<SandCastlesMgr>("Castle", V(3, 2));
            var art = Svg("CastleArt", castle.transform);
            var kinds = Art(3);
            var grow = art.gameObject.AddComponent<SandCastlesGrowLogic>().Set("sandSVG", art).Set("sandKinds", kinds);
            Make<MakeSandCastlesArea>("Build", V(3, -3), null, 2).Set("mSandCastles", castle);
            var pool = Make<ActionAreaAttach>("Pool", V(8, 4), null, 1);
            Item<BeachSandCastlesItem>("Ready", V(8, 4), pool.transform);
            var prefab = Item<BeachSandCastlesItem>("Prefab", V(0, -9));
            prefab.gameObject.SetActive(false);
            var generator = Make<ItemGenerator>("Generator", V(6, -3), null, 1).Set("itemPrefab", prefab);
            castle.Set("mSandCastlesSVG", grow).Set("mSandItemGenerator", generator).Set("itemPool", pool);
            Frames(1);

            // The flow is to grab the bucket, fill it over the sand pit, then empty it over the
            // build area. Each bucketful raises the castle one state: None, then Small (shown with
            // kinds[1]), then Medium, which turns the generator on.
            Press(V(-6, -3));
            MoveTo(V(-3, -3));
            Assert.True(bucket.IsFull);
            MoveTo(V(3, -3));
            Assert.True(castle.currentSandState == SandStateEnum.Small && art.vectorGraphics == kinds[1] && !bucket.IsFull);
            MoveTo(V(-3, -3));
            MoveTo(V(3, -3));
            Assert.True(castle.currentSandState == SandStateEnum.Medium && On(generator));
            // The drag is released before the tap, so the tap is not read as a continuation of the
            // held press.
            DPInput.Instance.Release(ToScreen(V(3, -3)));

            // Tapping the generator is expected to reset the castle to None, restore kinds[0] and
            // switch the generator off again within 0.2 s.
            Tap(V(6, -3));
            Run(0.2f);
            Assert.True(castle.currentSandState == SandStateEnum.None && art.vectorGraphics == kinds[0] && !On(generator));
        }

        [Fact]
        public void TreasureBoxDugUnlockedOpened()
        {
            var tex = new Texture2D(32, 32);
            // The sand sprite sits at z -1 in front of the chest and must be rubbed away before
            // the chest can be reached.
            var sand = Make<SpriteRenderer>("Sand", V(0, 0, -1), null, 2);
            sand.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
            var cut = sand.gameObject.AddComponent<CutOutImage>().Set("mainTex", tex).Set("stampTex", new Texture2D(8, 8))
                .Set("currentSprite", Sprite.Create(tex, new Rect(0, 0, 32, 32), V(0.5f, 0.5f), 16));
            var chest = Make<HunterTreasureBox>("Chest", default, null, 2);
            var inside = Make<ActionAreaAttach>("Inside", V(0, 0.5f), chest.transform, 1);
            var coin = Item<ItemDraggable>("Coin", V(0, 0.5f), inside.transform);
            var c = chest.transform;
            var front = Svg("Front", c);
            var opened = Go("Opened", default, c);
            chest.Set("hideTreasureBoxSand", cut).Set("hideSandRaycastReceiver", sand.gameObject.AddComponent<DPRaycastReceiver>())
                .Set("hideSandCurrentBoxCollider", sand.GetComponent<BoxCollider2D>()).Set("tapColliderCover", chest.GetComponent<BoxCollider2D>())
                .Set("tapLock", Box(Go("LockTap", V(0, -3)), 0.5f))
                .Set("linkArea", Make<ActionAreaLink>("Link", default, c, 1).Set("linkedArea", inside))
                .Set("unLockArea", Make<ActionAreaAttach>("Lock", V(0, -0.8f), c, 0.6f)).Set("chestArea", inside)
                .Set("coverFrontOpened", opened).Set("coverFrontSvg", front).Set("NeedDigTheBox", true)
                .Set("openEffect", Effect<EffectController>("OpenFx")).Set("keyEffect", Effect<EffectController>("KeyFx"));
            var key = Item<ItemDraggable>("Key", V(-5, -3));
            Frames(1);
            // The coin belongs to the chest's inner area, so it starts hidden until the chest is
            // opened.
            Assert.Equal(ObjectState.InActiveAndHiding, coin.CurrentState); // buried with the box

            // Rubbing the sand row by row digs out the box.
            Press(V(-0.75f, -0.75f));
            // Each i visits one cell of a 4 by 4 grid with 0.5 spacing from -0.75 to 0.75. For
            // example, i = 6 moves to (0.25, -0.25). The loop stops early once the sand object
            // switches off.
            for (int i = 0; i < 16 && On(sand); i++)
            {
                MoveTo(V(i % 4 * 0.5f - 0.75f, i / 4 * 0.5f - 0.75f));
            }
            Assert.True(!On(sand) && cut.GetRemainingPercentage() <= 0.3f);
            DPInput.Instance.Release(Vector2.zero);

            // Dropping the key on the lock area at (0, -0.8) starts the unlock sound. After a
            // second the key is gone and the chest stands open with its coin shown.
            Drag(V(-5, -3), V(0, -0.8f));
            Assert.True(Playing("Beach_Chest_Unlock"));
            Run(1);
            Assert.True(key == null && opened.activeSelf && !front.enabled && On(coin));
            // Once the chest is unlocked, each click toggles it between closed (front art shown,
            // coin hidden) and open, playing the matching sound.
            chest.OnClick();
            Assert.True(!opened.activeSelf && front.enabled && !On(coin) && Playing("Beach_Chest_Close"));
            chest.OnClick();
            Assert.True(opened.activeSelf && On(coin) && Playing("Beach_Chest_Open"));
        }

        [Fact]
        public void CoconutFallsWhilePoolHoldsOne()
        {
            var tree = Make<BeachCoconutTree>("Tree", V(0, 2), null, 2);
            var nut = Mover("Nut", V(0, 2));
            var hanging = nut.gameObject.AddComponent<SVGRenderer>();
            var pool = Make<ActionAreaAttach>("Pool", V(8, 4), tree.transform, 1);
            var coconut = Item<ItemDraggable>("Coconut", V(8, 4), pool.transform);
            var ground = Make<ActionAreaAttach>("Ground", V(3, -3), null, 2);
            tree.Set("coconut1", new[] { nut }).Set("itemPool", pool).Set("coconutSVG", new[] { hanging })
                .Set("fallDownPoint", Go("Fall", V(3, -3)).transform);
            Frames(1);
            // CheckCoconutCount is called before the nut is touched, so the tree knows its pool
            // still holds a coconut.
            tree.CheckCoconutCount();
            nut.OnAnimatorMove();
            Run(0.3f);
            // After 0.3 s the pooled coconut has been re-parented to the Ground area under the
            // fall point. The hanging art and the tree's collider are switched off meanwhile.
            Assert.Same(ground.transform, coconut.transform.parent);
            Assert.False(hanging.enabled || tree.GetComponent<BoxCollider2D>().enabled);
            // After 4.5 s more, the hanging coconut shows again and the nut is back at its start.
            Run(4.5f);
            Assert.True(hanging.enabled && nut.transform.position == V(0, 2));

            // The pool's only coconut is now on the ground, so the second round is expected to
            // leave the nut at V(0, 2).
            tree.CheckCoconutCount();
            nut.OnAnimatorMove();
            Run(0.3f);
            Assert.Equal(V(0, 2), nut.transform.position);
        }

        [Fact]
        public void WormsRaiseAndSinkTheBottle()
        {
            var bottle = Make<BeachDriftBottle>("Bottle", V(0, -2));
            var b = bottle.transform;
            var art = Make<SVGRenderer>("BottleArt", V(0, -2), b);
            var slot = Make<BeachDriftBottleAreaSlot>("Slot", V(0, -2), b, 1);
            var shade = Go("Shade", default, b);
            var bubbles = Effect<EffectController>("Bubbles", b);
            bottle.Set("waveShade", shade).Set("bottleTransform", art.transform).Set("driftBottleAreaSlot", slot).Set("driftBottleEffect", bubbles)
                .Set("tranparencySVGRenderer", new[] { art }).Set("bubbleSound", "Bubble").Set("surfaceSound", "Surface").Set("sinkSound", "Sink");
            var worms = new[] { Mover("Worm1", V(-4, 2), false), Mover("Worm2", V(4, 2), false) };
            // BeachSpecialWorms is looked up by its full name in the assembly that holds
            // BeachDriftBottle, then added through AddComponent(Type) and configured with Set.
            Go("Worms").AddComponent(typeof(BeachDriftBottle).Assembly.GetType("DRATEREX.Town.Holiday.BeachSpecialWorms")).Set("wormsMove", worms).Set("driftBottle", bottle);
            var letter = Item<ItemDraggable>("Letter", V(3, -4));
            Frames(1);
            // Before any worm moves, the bottle is sunk: the wave shade is off and the slot
            // accepts no items.
            Assert.False(shade.activeSelf || slot.CanItemTriggerState);

            // Moving the first worm makes the bottle bubble. Moving the second brings it to the
            // surface, and 1.5 s later it floats above y -1.35 with its slot open.
            worms[0].OnAnimatorMove();
            Run(0.3f);
            Assert.True(bubbles.isPlaying() && Playing("Bubble"));
            worms[1].OnAnimatorMove();
            Run(0.3f);
            Assert.True(Playing("Surface"));
            Run(1.5f);
            Assert.True(shade.activeSelf && slot.CanItemTriggerState && art.transform.position.y > -1.35f);
            // The letter is dropped into the bottle's slot while the bottle is up.
            Drag(V(3, -4), V(0, -2));

            // The worms come back up by themselves; once all are up the bottle sinks, and the letter in it stays put.
            Run(5);
            Assert.True(!shade.activeSelf && !slot.CanItemTriggerState && art.transform.position.y < -1.95f);
            // The bottle has sunk and its slot no longer accepts changes, so dragging from the
            // bottle is expected to leave the letter in the slot at V(0, -2).
            Drag(V(0, -2), V(3, -4));
            Assert.True(slot.PossessedObjects.Contains(letter) && letter.transform.position == V(0, -2));
        }

        [Fact]
        public void MoveUpAndDownAndCrab()
        {
            var mover = Mover("Shell", V(2, 2));
            var events = new List<bool>();
            mover.moveDownDelegate += (name, down) => events.Add(down);
            var crab = Make<BeachCrabMove>("Crab");
            var crabArt = Go("CrabArt", V(-2, -3)).transform;
            crab.Set("farTransform", Go("Far", V(5, -3)).transform).Set("targetTransform", crabArt).Set("moveTime", 1f);
            Frames(1);

            // The first touch sends the shell down one unit, reports true to moveDownDelegate and
            // plays "Up". With auto-move on, it returns by itself within 4.2 s and reports false.
            mover.OnAnimatorMove();
            Run(0.3f);
            Assert.True(mover.transform.position == V(2, 1) && events.SequenceEqual(new[] { true }) && Playing("Up"));
            Run(4.2f);
            Assert.True(mover.transform.position == V(2, 2) && events.SequenceEqual(new[] { true, false }));
            // Touched again on its way back, it goes out again and says so.
            mover.OnAnimatorMove();
            // Two seconds in, the shell is part way through its next cycle. The second touch is
            // expected to send it down again and report true last.
            Run(2);
            mover.OnAnimatorMove();
            Run(0.3f);
            Assert.True(mover.IsDown() && events[events.Count - 1]);

            // The crab's moveTime is 1, so 1.1 s is enough for its art to reach the Far point at
            // (5, -3).
            crab.OnAnimatorMove();
            Run(1.1f);
            Assert.Equal(V(5, -3), crabArt.position);
        }

        [Fact]
        public void PelicanBeakIdleAndMouth()
        {
            var pelican = Make<DPRaycastReceiver>("Pelican", V(-3, 0), null, 2).gameObject.AddComponent<BeachPelican>();
            var p = pelican.transform;
            StreetSVGAnimator idle = Anim("Idle", p), open = Anim("Open", p), close = Anim("Close", p);
            pelican.Set("closeMouthNormalAnimation", idle).Set("closeAnimation", close).Set("openAnimation", open)
                .Set("OpenedMouthNormalAnimation", Anim("OpenIdle", p)).Set("openedMouthState", Go("Opened", default, p)).Set("openedMouthFishAnimation", Anim("Fish", p));
            StreetSVGAnimator water = Anim("Water", null, true), spray = Anim("Spray", null, true);
            var mouth = Make<BeachPelicanMouthArea>("Mouth", V(3, 0), null, 1).Set("waterAnimation", water).Set("waterSprayAnimation", spray);
            var fish = Item<ItemDraggable>("Fish", V(3, -4));
            var idles = Completions(idle);
            // Left alone for 6.5 s, the idle animation is expected to have completed exactly
            // twice.
            Run(6.5f);
            Assert.Equal(2, idles[0]);
            // Taps on the pelican alternate between the open and close animations, each shown and
            // playing.
            Tap(V(-3, 0));
            Assert.True(On(open) && open.isPlaying);
            Tap(V(-3, 0));
            Assert.True(On(close) && close.isPlaying);

            // A fish dropped on the mouth area is kept there and starts both water animations.
            Drag(V(3, -4), V(3, 0));
            Run(1);
            Assert.True(mouth.PossessedObjects.Contains(fish) && water.isPlaying && spray.isPlaying);
        }

        [Fact]
        public void RadioSwapsMusic()
        {
            // An empty scene named Beach is registered and loaded first. SceneManager() is called
            // again after the load, and the music player is then created with Beach as the loaded
            // scene.
            EngineLoop.RegisterScene("Beach", () => { });
            UnityEngine.SceneManagement.SceneManager.LoadScene("Beach");
            Frames(1);
            SceneManager();
            Make<HolidayMusicPlayer>("Music");
            var radio = Make<DPRaycastReceiver>("Radio", default, null, 1).gameObject.AddComponent<BeachRadio>();
            var model = Go("Model", default, radio.transform).transform;
            var notes = Effect<EffectController>("Notes", radio.transform);
            radio.Set("receiver", radio.GetComponent<DPRaycastReceiver>()).Set("model", model);
            Frames(2);
            // The helper wraps SoundPlayer.IsSoundPlaying on the music player's object, so the
            // later checks read which sounds it is playing.
            System.Func<string, bool> on = HolidayMusicPlayer.Instance.GetComponent<Core.Dependency.SoundPlayer>().IsSoundPlaying;
            Assert.True(on("BGM_Beach_Day"));

            // Tap(default) hits the origin, where the radio's receiver sits. The first tap swaps
            // the beach background music for the radio track, starts the notes and changes the
            // model's scale. The second tap undoes all of it.
            Tap(default);
            Run(0.1f);
            Assert.True(on("Beach_Lifeguard_Radio") && !on("BGM_Beach_Day") && notes.isPlaying());
            Assert.NotEqual(Vector3.one, model.localScale);
            Tap(default);
            Assert.True(on("BGM_Beach_Day") && !on("Beach_Lifeguard_Radio") && !notes.isPlaying());
            Assert.Equal(Vector3.one, model.localScale);
        }

        [Fact]
        public void SeaTakesCastlesAndWetsConch()
        {
            var sea = Make<SeaWaterArea>("Sea", V(5, 0), null, 4);
            var conch = Item<BeachConchItem>("Conch", V(-5, 3));
            var splash = Effect<EffectController>("Splash", conch.transform);
            conch.Set("waterEffect", splash).Set("waterSoundName", "Conch_Water");
            var castle = Item<BeachSandCastlesItem>("Castle", V(-5, 0));
            var kept = Item<BeachSandCastlesItem>("Kept", V(-5, -3));
            var top = Make<ActionAreaAttach>("Top", V(-5, -3), kept.transform, 0.3f);
            Item<ItemDraggable>("Shell", V(-5, -3), top.transform).Set("canDestroy", false);
            Frames(1);

            // A conch dropped into the sea plays its splash effect and its water sound.
            Drag(V(-5, 3), V(5, 1));
            Run(1);
            Assert.True(splash.isPlaying() && Playing("Conch_Water"));
            // An ordinary sand castle dropped in the sea is switched off and removed from the
            // scene manager's active items.
            Drag(V(-5, 0), V(5, -1));
            Run(1);
            Assert.False(On(castle) || LocalSceneManager.Instance.ActiveItems.Contains(castle));
            // The Kept castle carries a Shell that cannot be destroyed. After this drop the castle
            // stays active and is not held by the sea.
            Drag(V(-5, -3.2f), V(4, 0));
            Run(1);
            Assert.True(On(kept) && !sea.PossessedObjects.Contains(kept));
        }

        [Fact]
        public void BeachAmbience()
        {
            var gullArt = Anim("GullArt");
            var gulls = Completions(gullArt);
            Make<BeachSeaGull>("Gull").Set("mAnimator", gullArt).Set("delayTime", 2f);
            var fall = Anim("Fall");
            var target = Go("Target").transform;
            var points = new[] { Go("P0", V(3, 3)).transform, Go("P1", V(-3, 3)).transform };
            Make<BeachRandomShow>("Show").Set("randomPoint", points).Set("target", target).Set("fallDownAnimation", fall).Set("changeFrame", 2);
            var floater = Make<ItemFloatLogic>("Float", V(1, 0)).Set("WAVE_HEIGHT", 0.5f);
            var sky = Go("Sky");
            // The sky is inactive while HolidayNightStar is added, so its Awake and OnEnable wait
            // until SetActive(true) activates it with its routes already set.
            sky.SetActive(false);
            var routes = new[] { Svg("Route0", sky.transform).gameObject, Svg("Route1", sky.transform).gameObject };
            sky.AddComponent<HolidayNightStar>().Set("startObject", routes);
            sky.SetActive(true);
            Frames(1);

            // Restarting the fall animation lets BeachRandomShow move the target to one of its two
            // random points.
            fall.Restart();
            Run(5.5f);
            // Over 5.5 s with a 2 s delay, the gull animation is expected to complete three times.
            // Exactly one star route is expected to be shown.
            Assert.Equal(3, gulls[0]);
            Assert.Contains(target.position, new[] { points[0].position, points[1].position });
            Assert.Single(routes, r => r.activeSelf);
            var star = routes.First(r => r.activeSelf).GetComponent<SVGRenderer>();
            float alpha = star.color.a;
            float y = floater.transform.position.y;
            Run(0.3f);
            Assert.NotEqual(alpha, star.color.a);
            Assert.NotEqual(y, floater.transform.position.y);
            // SetFloatState(false) stops the floating motion, so the height no longer changes over
            // the next 0.3 s.
            floater.SetFloatState(false);
            y = floater.transform.position.y;
            Run(0.3f);
            Assert.Equal(y, floater.transform.position.y);
        }
    }
}
