// Jobs F1-F5: the fruit tree, the palm, the crates, the picnic basket and the strawberries, each up to the food on
// the floor that the caterpillar walks to and eats; then the rules they rest on.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts its own game through StartGame, so nothing left on the floor carries from
    /// one test to the next, except statics such as PicnicBasket.namesPointer.
    /// </summary>
    public class FoodTests : Scene
    {
        /// <summary>Presses at a screen point, moves the mouse there over some frames and lets go (or keeps holding).</summary>
        static void Drag(Vector3 from, Vector3 to, int frames = 20, bool release = true)
        {
            // There are frames + 1 pressed steps at t = f / frames, so the first step is exactly
            // on `from` and the last exactly on `to`; 20 frames gives t = 0, 0.05, …, 1.
            for (int f = 0; f <= frames; f++) { EngineHost.SetMouse(Vector3.Lerp(from, to, (float)f / frames), true); EngineHost.Step(); }
            // With release false the button stays down, so the next Drag or SetMouse carries on
            // the same press instead of starting a new one.
            if (release) { EngineHost.SetMouse(to, false); EngineHost.Step(); }
        }

        /// <summary>A later day's morning: the leaf off, a tap beside the bed takes the caterpillar out, a swipe to an area.</summary>
        static void GetUp(string snapPoint)
        {
            Vector3 leaf = ScreenOf(GameObject.Find("TreeTrunkBed-Leaf").transform.position);
            Example.Program.Drag(leaf.x, leaf.y, 900, 200, 20);
            EngineHost.RunUntil(() => Activity == "Sitting", 5f);
            Click(ScreenOf(new Vector3(-16, 0, -2)));
            EngineHost.RunUntil(() => Activity == "Sitting", 15f);
            SwipeTo(snapPoint);
        }

        /// <summary>Drags the watering can from its place over the strawberry pot, holds it there pouring, then lets go.</summary>
        static void PourOverStrawberry(float seconds)
        {
            // Pointing 20 pixels above the pot's screen point puts the can over the pot rather
            // than on its rim.
            Vector3 over = ScreenOf(GameObject.Find("StrawberryPot").transform.position) + new Vector3(0, 20, 0);
            // The can is grabbed half a unit above its pivot, and the press is kept, so the can
            // pours for the whole Run that follows.
            Drag(ScreenOf(GameObject.Find("WateringCan").transform.position + Vector3.up * 0.5f), over, 30, false);
            EngineHost.Run(seconds);
            // Letting go ends the pour; the 2 seconds after it let the can go back before anything
            // is checked.
            EngineHost.SetMouse(over, false);
            EngineHost.Run(2f);
        }

        /// <summary>What the watering can sends the pot it pours over, frame by frame (where no player reaches it).</summary>
        static void Water(GameObject pot, float seconds)
        {
            // One message goes out per 1/60 s step, so about seconds × 60 messages are sent; 0.5 s
            // is about 30.
            for (float t = 0; t < seconds; t += 1f / 60) { pot.SendMessage("wateringCanIsWateringMe", 1f); EngineHost.Step(); }
        }

        /// <summary>Food on the floor: the caterpillar walks to it and eats it; GameData counts it.</summary>
        static void AssertEaten(GameObject food)
        {
            Assert.Equal("Food", food.tag);
            // Food counts only on the floor, at y exactly 0.
            Assert.Equal(0f, food.transform.position.y);
            // The count is read before the meal, so the check below is relative to whatever was
            // eaten earlier that day.
            int eaten = Data.foodsEatenToday;
            Vector3 at = food.transform.position;
            Assert.True(EngineHost.RunUntil(() => Activity == "Eating", 30f), Activity);
            // The caterpillar must be eating within 5 units of the food, not somewhere else on the
            // floor.
            Assert.True(Vector3.Distance(at, Caterpillar.transform.position) < 5f, Caterpillar.transform.position + " eats at " + at);
            // A destroyed GameObject compares equal to null in Unity, which is how the eaten food
            // is detected.
            Assert.True(EngineHost.RunUntil(() => food == null, 10f));
            Assert.Equal(eaten + 1, Data.foodsEatenToday);
            NoExceptions();
        }


        static GameObject[] Junk() { return Object.FindObjectsOfType<JunkFood>().Select(j => j.gameObject).ToArray(); }

        /// <summary>
        /// The tap lands 0.6 units above the basket's pivot, and 0.6 s pass so each throw has
        /// started before the next tap.
        /// </summary>
        static void TapBasket(GameObject basket) { Click(ScreenOf(basket.transform.position + Vector3.up * 0.6f)); EngineHost.Run(0.6f); }

        [Fact]
        public void F1_PickFruitFromTree()
        {
            StartGame(("Hatched", 1));
            GameObject[] fruits = Data.fruitsOnTree;
            // The first morning some fruit hangs unripe (GameData's day-0 states): pulled, it doesn't come off.
            Assert.Same(fruits[0].GetComponent<FruitOnTree>().notRipeMesh, fruits[0].GetComponent<MeshFilter>().sharedMesh);
            Vector3 unripe = fruits[0].transform.position, s = ScreenOf(unripe);
            // Two full pulls of 300 pixels, with 2.5 s to spring back after each, must still leave
            // the unripe fruit in place.
            for (int i = 0; i < 2; i++) { Drag(s, s + new Vector3(0, -300, 0)); EngineHost.Run(2.5f); }
            Assert.True(Vector3.Distance(unripe, fruits[0].transform.position) < 0.01f);
            Assert.Equal("Stem", fruits[0].transform.parent.name);

            // A poke swings the fruit on its stem.
            GameObject fruit = fruits[1];
            Transform stem = fruit.transform.parent, branch = stem.parent;
            Click(ScreenOf(fruit.transform.position));
            EngineHost.Run(0.3f);
            // A swinging stem has a non-zero x angle; at rest it is 0.
            Assert.NotEqual(0f, stem.localEulerAngles.x);
            Assert.Equal("FruitOnTree", fruit.tag);
            Assert.Same(stem, fruit.transform.parent);
            // The swing settles before the pull, so the branch's rest position below is read
            // still.
            EngineHost.Run(2f);

            // Pulled, the branch bends after it; pulled further it comes off and, let go, drops in line on the floor.
            Vector3 rest = branch.localPosition;
            s = ScreenOf(fruit.transform.position);
            // A short 25-pixel pull is held so the branch can be seen bending while the fruit is
            // still attached.
            Drag(s, s + new Vector3(0, -25, 0), 10, false);
            Assert.NotEqual(rest, branch.localPosition);
            // This carries on the press started above, from the point where it stopped, out to 300
            // pixels down.
            Drag(s + new Vector3(0, -25, 0), s + new Vector3(40, -300, 0));
            Assert.True(EngineHost.RunUntil(() => fruit.tag == "Food", 3f));
            // The line on the floor runs between z -2.55 and -1.05.
            Assert.InRange(fruit.transform.position.z, -2.55f, -1.05f);
            Assert.True(fruit.GetComponent<NavMeshObstacle>().enabled);
            // One more frame lets the shadow take the fruit's landed position; it is found by
            // exact x and z, at y 0.01.
            EngineHost.Step();
            ShadowGeneric shadow = Object.FindObjectsOfType<ShadowGeneric>().Single(sh => sh.transform.position == new Vector3(fruit.transform.position.x, 0.01f, fruit.transform.position.z));
            Assert.Equal(0.5f, shadow.GetComponent<Renderer>().material.color.a, 3);
            AssertEaten(fruit);
            Assert.Equal(LastFruitOnTreeState.Plucked, GameData.lastFruitOnTreeStates[1]);
            // Destroy only takes effect at the end of a frame, so one step passes before the
            // shadow is checked.
            EngineHost.Step();
            Assert.True(shadow == null);
            // The shaken tree dropped leaves from its pool; they lie on the floor.
            Assert.InRange(Object.FindObjectsOfType<FallingLeaf>().Count(l => l.transform.position.y == 0 && l.transform.position.z > -20), 2, 25);

            // The next day (the first one ended by the child) the eaten fruit hangs unripe; the day-0 unripe one is ripe.
            EndTheFirstDay();
            Assert.Equal(1, GameData.day);
            fruits = Data.fruitsOnTree;
            // Fruit that was eaten the day before comes back untagged and with the not-ripe
            // texture, so it can't be pulled.
            Assert.Equal("Untagged", fruits[1].tag);
            Assert.Same(fruits[1].GetComponent<FruitOnTree>().notRipeTexture, fruits[1].GetComponent<Renderer>().material.mainTexture);
            Assert.Equal("FruitOnTree", fruits[0].tag);
            Assert.Equal(LastFruitOnTreeState.NotRipe, GameData.lastFruitOnTreeStates[1]);
        }

        [Fact]
        public void F2_BendPalm()
        {
            StartGame(("Hatched", 1));
            // Index 8 of the tree's fruits is the palm's coconut.
            GameObject coconut = Data.fruitsOnTree[8];
            var palm = Object.FindObjectOfType<BendingTree>();
            Vector3 s = ScreenOf(coconut.transform.position), aside = s + new Vector3(10, 0, 0);
            // Pulled a little to the side, the palm bends after it and the coconut holds.
            Drag(s, aside, 10, false);
            // A 10-pixel pull to the right bends the palm to a negative angle, between -3 and -25
            // degrees.
            Assert.InRange(palm.bendAngle, -25f, -3f);
            Assert.InRange(Geometry.EulerAngleToHumanAngle(palm.segments[3].localEulerAngles.z), -5f, -0.5f);
            Assert.Equal("Origin", coconut.transform.parent.name);
            // Pulled further it comes off; let go, it falls between the palm's two marks on the floor.
            Drag(aside, s + new Vector3(60, -250, 0));
            Assert.True(EngineHost.RunUntil(() => coconut.tag == "Food", 3f));
            Vector3 p = coconut.transform.position;
            Assert.InRange(p.x, 1f, 7f);
            // The landing z lies on the line from (x 1, z -1.2) to (x 7, z -2.4); for x = 4, t =
            // 0.5 and z = -1.8.
            Assert.Equal(Mathf.Lerp(-1.2f, -2.4f, (p.x - 1) / 6f), p.z, 2);
            AssertEaten(coconut);
        }

        [Fact]
        public void F3_TakeFruitFromCrate()
        {
            StartGame(("LastDayCompleted", 2), ("Hatched", 1));
            GetUp("CameraSnapPoint-Feeding");
            var box = GameObject.Find("PlumFruitBox(Clone)").GetComponent<FruitBox>();
            Assert.Equal(new Vector3(4.67f, 0, 9.36f), box.transform.position);
            GameObject plum = box.fruits[0];
            Vector3 s = ScreenOf(box.transform.position + Vector3.up * 0.6f);
            Drag(s, s + new Vector3(-100, -250, 0), 30);
            // The crate empties the slot as a fruit leaves, so no fruit can be handed out twice.
            Assert.Null(box.fruits[0]);
            Assert.Null(plum.transform.parent);
            Assert.True(EngineHost.RunUntil(() => plum.tag == "Food", 3f));
            AssertEaten(plum);
        }

        [Fact]
        public void F4_PicnicBasket()
        {
            StartGame(("Hatched", 1));
            Assert.Null(GameObject.Find("PicnicBasket(Clone)"));
            // Bought with everything (the store says yes): the camera flies through the areas, last to the bed, where the basket comes.
            Buy("BuyAll");
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("PicnicBasket(Clone)") != null, 60f));
            Assert.Equal(1, PlayerPrefs.GetInt("PicnicBasketPurchased"));
            EngineHost.Run(1f);
            // Taps throw junk food, in the order of its names, onto free places on the floor.
            GameObject basket = GameObject.Find("PicnicBasket(Clone)");
            // namesPointer is static and survives between games, so the expected order starts
            // wherever it stands now.
            int first = PicnicBasket.namesPointer;
            for (int i = 0; i < 3; i++) TapBasket(basket);
            EngineHost.Run(1f);
            GameObject[] junk = Junk();
            string[] names = basket.GetComponent<PicnicBasket>().junkFoodNames;
            // Names come round in turn modulo 3; with first = 2 the throws are names[2], names[0],
            // names[1].
            Assert.Equal(Enumerable.Range(first, 3).Select(i => names[i % 3] + "(Clone)"), junk.Select(j => j.name));
            float[] xs = junk.Select(j => j.transform.position.x).OrderBy(x => x).ToArray();
            // Sorted by x, neighbouring pieces are more than 1.9 units apart, so each lands on a
            // place of its own.
            Assert.All(xs.Skip(1).Zip(xs, (b, a) => b - a), gap => Assert.True(gap > 1.9f));
            // The check waits on the piece nearest the caterpillar.
            AssertEaten(junk.OrderBy(j => Vector3.Distance(j.transform.position, Caterpillar.transform.position)).First());
        }

        [Fact]
        public void F5_GrowAndPluckStrawberry()
        {
            StartGame(("Hatched", 1));
            SwipeTo("CameraSnapPoint-Garden");
            GameObject berry = GameObject.Find("StrawberryOnPlant");
            AnimationState growth = GameObject.Find("StrawberryPlant").GetComponent<Animation>()["StrawberryGrow"];
            // The strawberry can't be grabbed until it has grown.
            Assert.False(berry.GetComponent<Collider>().enabled);
            // Watered from the can, the plant grows to the day's size and the strawberry ripens; the caterpillar had fun.
            PourOverStrawberry(1f);
            // One day's watering plays a fifth of the grow clip; for a 5 s clip, the clip stops at
            // 1 s.
            Assert.Equal(0.2f * growth.length, growth.time, 3);
            Assert.True(berry.GetComponent<Collider>().enabled);
            Assert.Equal(1f, Data.funHadToday);
            // Plucked and pulled up, it comes off the plant and drops in line as food.
            Vector3 s = ScreenOf(berry.transform.position);
            Drag(s, s + new Vector3(-100, 250, 0), 30);
            GameObject strawberry = GameObject.Find("Strawberry(Clone)");
            // Once plucked, the plant's berry can't be grabbed again.
            Assert.False(berry.GetComponent<Collider>().enabled);
            Assert.True(EngineHost.RunUntil(() => strawberry.tag == "Food", 3f));
            AssertEaten(strawberry);
        }

        [Fact]
        public void Fruit_ComesOffOnlyToAHatchedCaterpillar_AndAfterThreePokes()
        {
            // Before the egg hatches a picked fruit goes back to its place on the tree.
            StartGame();
            GameObject fruit = Data.fruitsOnTree[2];
            Vector3 home = fruit.transform.position, s = ScreenOf(home);
            Drag(s, s + new Vector3(40, -300, 0));
            EngineHost.Run(1f);
            Assert.Equal("FruitOnTree", fruit.tag);
            Assert.Equal(home, fruit.transform.position);

            // Three pokes only swing a ripe fruit; the fourth drops it in line.
            StartGame(("Hatched", 1));
            fruit = Data.fruitsOnTree[3];
            // Each poke gets a second to swing out, so the three pokes are counted one by one.
            for (int i = 0; i < 3; i++)
            {
                Click(ScreenOf(fruit.transform.position));
                EngineHost.Run(1f);
                Assert.Equal("FruitOnTree", fruit.tag);
            }
            Click(ScreenOf(fruit.transform.position));
            Assert.True(EngineHost.RunUntil(() => fruit.tag == "Food", 3f));
            Assert.Null(fruit.transform.parent);
            NoExceptions();
        }

        [Fact]
        public void Leaves_FallAtTheirOwnPace_HoweverOftenTheTreeIsShaken()
        {
            // Each poke of the unripe fruit shakes the tree: its pool of leaves falls again and again.
            StartGame(("Hatched", 1));
            GameObject fruit = Data.fruitsOnTree[0];
            FallingLeaf[] leaves = Object.FindObjectsOfType<FallingLeaf>();
            // The start values make the first measured fall set both bounds.
            float slowest = float.MaxValue, fastest = 0;
            for (int poke = 0; poke < 50; poke++)
            {
                Click(ScreenOf(fruit.transform.position));
                float[] last = leaves.Select(l => l.transform.position.y).ToArray();
                for (int f = 0; f < 30; f++)
                {
                    EngineHost.Step();
                    for (int i = 0; i < leaves.Length; i++)
                    {
                        float y = leaves[i].transform.position.y;
                        // Only frames where the leaf is still above 0.5 and going down are
                        // measured, so landing and lying still don't count; the speed is the drop
                        // divided by the frame time.
                        if (y > 0.5f && y < last[i]) { slowest = Mathf.Min(slowest, (last[i] - y) / Time.deltaTime); fastest = Mathf.Max(fastest, (last[i] - y) / Time.deltaTime); }
                        last[i] = y;
                    }
                }
            }
            // In the air a leaf falls at the tree's speed give or take 0.6, fall after fall; then it lies on the floor.
            Assert.InRange(slowest, 1.39f, 2.61f);
            // 2 ± 0.6 gives 1.4 to 2.6, with 0.01 of slack on each side.
            Assert.InRange(fastest, 1.39f, 2.61f);
            // 4 s is enough for every leaf to come down after the last poke.
            EngineHost.Run(4f);
            Assert.All(leaves, l => Assert.Equal(0f, l.transform.position.y));
            NoExceptions();
        }

        [Fact]
        public void Fruit_DroppedPlainly_LandsWithItsCollider()
        {
            // No input drops fruit through the plain drop routine: it is started as a caller would, the fruit off its stem.
            StartGame(("Hatched", 1));
            GameObject fruit = Data.fruitsOnTree[1];
            // The fruit is taken off its stem first, as the routine expects fruit that is already
            // off the tree.
            fruit.transform.parent = null;
            // The coroutine runs on the fruit's own Food component, so it ends if the fruit is
            // destroyed.
            fruit.GetComponent<Food>().StartCoroutine(fruit.GetComponent<Food>().dropFruit(new Vector3(-4, 0, -1.8f)));
            Assert.True(EngineHost.RunUntil(() => fruit.tag == "Food", 3f));
            Assert.Equal(0f, fruit.transform.position.y);
            Assert.True(fruit.GetComponent<Collider>().enabled);
            NoExceptions();
        }

        [Theory]
        [InlineData(1, null)]
        [InlineData(3, "PlumFruitBox")]
        [InlineData(4, "OrangeFruitBox")]
        [InlineData(5, "MixedFruitBox")]
        public void FruitCrate_TheDayDecides(int day, string crate)
        {
            StartGame(("LastDayCompleted", day), ("Hatched", 1));
            FruitBox[] boxes = Object.FindObjectsOfType<FruitBox>();
            // Days without a crate must have no FruitBox at all; otherwise there is exactly one,
            // of the given kind.
            Assert.Equal(crate == null ? new string[0] : new[] { crate + "(Clone)" }, boxes.Select(b => b.name));
            // Trailing digits 0 to 5 are trimmed, so "Orange3" and "Orange0" both count as Orange.
            if (crate == "MixedFruitBox") Assert.Equal(new[] { "Orange", "Plum" }, boxes[0].fruits.Select(f => f.name.TrimEnd("012345".ToCharArray())).Distinct().OrderBy(n => n));
            // The basket stands by the bed from day 5 on.
            Assert.Equal(day >= 5, GameObject.Find("PicnicBasket(Clone)") != null);
            NoExceptions();
        }

        [Fact]
        public void FruitCrate_HandsOutEachFruitOnce_ThenLetsSwipesThrough()
        {
            // Day 2, the caterpillar still asleep: the crate's fruits all end in line on the floor, one place each.
            StartGame(("LastDayCompleted", 2), ("Hatched", 1), ("PlayAreaIntroduced", 1));
            SwipeTo("CameraSnapPoint-Feeding");
            var box = GameObject.Find("PlumFruitBox(Clone)").GetComponent<FruitBox>();
            Vector3 s = ScreenOf(box.transform.position + Vector3.up * 0.6f);
            // Each pull ends 60 pixels further left than the one before, and a second passes
            // before the next one.
            for (int i = 0; i < box.fruits.Length; i++) { Drag(s, s + new Vector3(-60 * i, -250, 0)); EngineHost.Run(1f); }
            GameObject[] food = GameObject.FindGameObjectsWithTag("Food");
            Assert.Equal(6, food.Length);
            Assert.All(box.fruits, Assert.Null);
            float[] xs = food.Select(f => f.transform.position.x).OrderBy(x => x).ToArray();
            Assert.All(xs.Skip(1).Zip(xs, (b, a) => b - a), gap => Assert.True(gap > 1.9f));

            // Empty, it hands the press to the camera: a swipe from it moves to the next area.
            Drag(s, s - new Vector3(300, 0, 0));
            // The first swipe on the empty crate puts it in the camera's exceptions; only the
            // second one is expected to move the camera.
            Assert.Contains(box.gameObject, Camera.main.GetComponent<TapAndSwipeController>().touchGestureExceptions);
            Drag(s, s - new Vector3(300, 0, 0));
            EngineHost.Run(3f);
            Assert.NotEqual("CameraSnapPoint-Feeding", CameraScript.currentSnapPointName);
            NoExceptions();
        }

        [Fact]
        public void PicnicBasket_FullFloorTakesNoMore()
        {
            // Day 5 brings the basket beside the bed; the caterpillar sleeps, so the junk food stays where it lands.
            StartGame(("LastDayCompleted", 5), ("Hatched", 1));
            GameObject basket = GameObject.Find("PicnicBasket(Clone)");
            int taps = 0;
            // The loop stops at the first tap that throws nothing (the count lags the taps), or
            // after 20 taps.
            while (taps < 20 && Junk().Length == taps) { TapBasket(basket); taps++; EngineHost.Run(0.5f); }
            int thrown = Junk().Length;
            Assert.InRange(thrown, 6, 12);
            // The last tap is the one that found no free place.
            Assert.Equal(thrown + 1, taps);
            TapBasket(basket);
            EngineHost.Run(1f);
            Assert.Equal(thrown, Junk().Length);
            Assert.All(Junk(), j => Assert.Equal("Food", j.tag));
            // Every piece lands on the screen horizontally, within viewport x 0 to 1.
            Assert.All(Junk(), j => Assert.InRange(Camera.main.WorldToViewportPoint(j.transform.position).x, 0f, 1f));
            NoExceptions();
        }

        [Fact]
        public void Strawberry_GrowsOncePerDay_AndGoesBackWhenItCannotDrop()
        {
            StartGame();
            GameObject pot = GameObject.Find("StrawberryPot"), berry = GameObject.Find("StrawberryOnPlant");
            AnimationState growth = GameObject.Find("StrawberryPlant").GetComponent<Animation>()["StrawberryGrow"];
            // A splash shorter than 0.1 s doesn't count.
            Water(pot, 0.05f);
            EngineHost.Run(1.5f);
            Assert.Equal(0f, growth.time);
            Assert.Equal(0f, Data.funHadToday);
            Water(pot, 0.5f);
            EngineHost.Run(1.5f);
            Water(pot, 0.5f);
            EngineHost.Run(1.5f);
            // Two waterings on the same day give one fun, not two.
            Assert.Equal(1f, Data.funHadToday);
            // Plucked before the egg hatched (no swipe moves the camera then), the strawberry can't drop: it goes back onto the plant, full grown.
            Camera.main.SendMessage("showNewArea", GameObject.Find("CameraSnapPoint-Garden"));
            EngineHost.Run(6f);
            Vector3 s = ScreenOf(berry.transform.position);
            Drag(s, s + new Vector3(-100, 250, 0), 30);
            EngineHost.Run(0.5f);
            Assert.Null(GameObject.Find("Strawberry(Clone)"));
            Assert.True(berry.GetComponent<Collider>().enabled);
            // A clip time equal to its length means the plant is full grown.
            Assert.Equal(growth.length, growth.time);

            // By day 5 it has grown ripe on its own: pluckable without watering, and watering is no more fun.
            StartGame(("LastDayCompleted", 5), ("Hatched", 1));
            berry = GameObject.Find("StrawberryOnPlant");
            Assert.True(berry.GetComponent<Collider>().enabled);
            SwipeTo("CameraSnapPoint-Garden");
            PourOverStrawberry(1f);
            // On day 5 pouring adds no fun.
            Assert.Equal(0f, Data.funHadToday);
            NoExceptions();
        }
    }
}
