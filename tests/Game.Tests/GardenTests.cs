// Jobs G1-G8: watering, seeds, the water, the leaf boat, the fish, ice skating, the treasure island and pond life;
// then the rules they rest on.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GardenTests : Scene
    {
        static GameObject Clone(string name) { return GameObject.Find(name + "(Clone)"); }

        /// <summary>
        /// Pots are found by name.
        /// </summary>
        static Transform Pot(string name) { return GameObject.Find(name).transform; }
        static Flower2 FlowerIn(string pot) { return Pot(pot).Find("SeedTarget").GetComponentInChildren<Flower2>(); }
        static float[] Sizes(Flower2 flower) { return flower.segments.Select(s => s.localScale.x).ToArray(); }
        /// <summary>
        /// This is the distance on the ground, in x and z only, with height ignored.
        /// </summary>
        static float Flat(Vector3 a, Vector3 b) { return new Vector2(a.x - b.x, a.z - b.z).magnitude; }
        static void Tap(Vector3 world) { Click(ScreenOf(world)); }

        /// <summary>Presses the mouse on one screen point, moves it to the other and holds it there before letting go.</summary>
        static void DragAndHold(Vector3 from, Vector3 to, float hold)
        {
            // There are 31 pressed steps, from t = 0 to t = 1.
            for (int f = 0; f <= 30; f++) { EngineHost.SetMouse(Vector3.Lerp(from, to, f / 30f), true); EngineHost.Step(); }
            EngineHost.Run(hold);
            EngineHost.SetMouse(to, false);
            EngineHost.Step();
        }

        /// <summary>A stroke of the spade: lifted up, then pushed down into the ground.</summary>
        static void Dig(GameObject spade)
        {
            Vector3 at = ScreenOf(spade.transform.position);
            // The spade is lifted 100 pixels over 11 steps.
            for (int f = 0; f <= 10; f++) { EngineHost.SetMouse(at + new Vector3(0, f * 10, 0), true); EngineHost.Step(); }
            // Then it is pushed down from 85 to -50 pixels over 10 steps, ending below where the
            // stroke began.
            for (int f = 1; f <= 10; f++) { EngineHost.SetMouse(at + new Vector3(0, 100 - f * 15, 0), true); EngineHost.Step(); }
            EngineHost.SetMouse(at + new Vector3(0, -50, 0), false);
            EngineHost.Run(0.3f);
        }

        /// <summary>Digs with the spade until the chest pops out of the hole, its lid ready to open.</summary>
        static GameObject DigUpTheChest()
        {
            GameObject spade = GameObject.Find("TreasureIslandSpade"), chest = GameObject.Find("TreasureChest");
            Dig(spade); Dig(spade);
            // Two strokes raise the chest to about y -1.203, checked to 2 decimals.
            Assert.Equal(-1.203f, chest.transform.position.y, 2);
            // At most 4 more strokes, stopping as soon as the chest reaches the ground.
            for (int i = 0; i < 4 && chest.transform.position.y < 0; i++) { Dig(spade); EngineHost.Run(1f); }
            Assert.Equal(new Vector3(70.352f, 0, -2.214f), chest.transform.position);
            Assert.True(chest.transform.Find("Lid").GetComponent<Collider>().enabled);
            return chest;
        }

        [Fact]
        public void G1_WaterPlants()
        {
            // This static outlives a single game, so it is reset to act like a first launch.
            GameData.wateringFiguredOut = false;   // a fresh start of the app
            StartGame(("LastDayCompleted", 1), ("Hatched", 1), ("Flower-0-DayWhenPlanted", 0), ("Flower-0-PotIndex", 0));
            SwipeTo("CameraSnapPoint-Garden");
            Flower2 flower = FlowerIn("FlowerPot");
            // A day after planting, the flower has two full segments and a half-grown third.
            Assert.Equal(new[] { 1f, 1f, 0.5f, 0f, 0f, 0f }, Sizes(flower));
            float fun = Data.funHadToday;
            GameObject can = GameObject.Find("WateringCan");
            Vector3 canHome = can.transform.position;

            DragAndHold(ScreenOf(canHome + Vector3.up * 0.5f), ScreenOf(Pot("FlowerPot").Find("WateringCanTarget").position) + new Vector3(0, 20, 0), 3f);
            // 3 s of watering grows it by two more segments.
            Assert.Equal(new[] { 1f, 1f, 1f, 1f, 0.5f, 0f }, Sizes(flower));
            Assert.Equal(1, PlayerPrefs.GetInt("WateringFiguredOut", 0));
            Assert.True(GameData.wateringFiguredOut);
            Assert.Equal(fun + 1, Data.funHadToday);
            EngineHost.Run(2f);
            // After the pour the can goes back exactly to where it stood.
            Assert.Equal(canHome, can.transform.position);
            NoExceptions();
        }

        [Fact]
        public void G2_PlantSeeds()
        {
            // This static outlives a single game, so it is reset to act like a first launch.
            FlowersAndSeeds.seedPlantingFiguredOut = false;   // a fresh start of the app
            StartGame(("LastDayCompleted", 0), ("Hatched", 1));
            SwipeTo("CameraSnapPoint-Garden");
            EngineHost.Run(1f);
            GameObject seed = Clone("Seed");
            Transform target = Pot("FlowerPot").Find("SeedTarget");
            Vector3 from = ScreenOf(seed.transform.position), to = ScreenOf(target.position);
            Example.Program.Drag(from.x, from.y, to.x, to.y, 30);
            EngineHost.Run(3f);
            // The fallbacks of -1 and "" make a missing key fail the check.
            Assert.Equal(0, PlayerPrefs.GetInt("Flower-0-DayWhenPlanted", -1));
            Assert.Equal("Flower-Sunflower", PlayerPrefs.GetString("Flower-0-Type", ""));
            Assert.Equal(0, PlayerPrefs.GetInt("Flower-0-PotIndex", -1));
            Assert.Equal(1, PlayerPrefs.GetInt("SeedPlantingFiguredOut", 0));
            Assert.Equal("Untagged", target.tag);
            Flower2 flower = FlowerIn("FlowerPot");
            Assert.Equal(new[] { 1f, 0.5f, 0f, 0f, 0f, 0f }, Sizes(flower));
            Assert.Same(flower.gameObject, Pot("FlowerPot").Find("WateringCanTarget").GetComponent<WateringCanTarget>().progressBarPointer);
            Assert.True(seed == null);   // no empty pot left: the seeds fade away

            // The next day (the first one ended by the child) the garden is rebuilt from what was saved, a day older.
            EndTheFirstDay();
            Assert.Equal(new[] { 1f, 1f, 0.5f, 0f, 0f, 0f }, Sizes(FlowerIn("FlowerPot")));
            Assert.Equal("Untagged", Pot("FlowerPot").Find("SeedTarget").tag);
            Assert.Null(Clone("Seed"));
            NoExceptions();
        }

        [Fact]
        public void G3_Water()
        {
            StartGame(("LastDayCompleted", 0), ("Hatched", 1), ("WaterAreaIntroduced", 1));
            SwipeTo("CameraSnapPoint-Water-b");
            Material waterbase = GameObject.Find("WaterbaseAndIsland").GetComponent<Renderer>().material;
            Material waves = GameObject.Find("Waves").GetComponent<Renderer>().material;
            Mesh strip = GameObject.Find("WaterStrip").GetComponent<MeshFilter>().mesh;
            float blend = waterbase.GetFloat("_Blend"), offset = waves.mainTextureOffset.x, height = strip.vertices[0].y;

            var tap = new Vector3(86, 0, 6);   // beside where the fish peeks out
            Tap(tap);
            // Only one Ripple clone has its renderer on, and that is the one made by the tap.
            GameObject ripple = EngineHost.Objects.Single(g => g.name == "Ripple(Clone)" && g.transform.Find("AddRipple").GetComponent<Renderer>().enabled);
            Assert.True(Flat(ripple.transform.position, tap) < 0.3f);
            Assert.Equal(-0.08f, ripple.transform.position.y, 3);
            // The caterpillar walks round the pond to the shore nearest the tap and sits there, not on the water.
            Assert.True(EngineHost.RunUntil(() => CaterpillarAI.currentActivity == "Sitting" && Flat(Caterpillar.transform.position, tap) < 6f, 60f),
                CaterpillarAI.currentActivity + " at " + Caterpillar.transform.position);
            Bounds pond = GameObject.Find("Water").GetComponent<Collider>().bounds;
            // The bounds are shrunk by 0.02, so sitting on the shore's edge still counts as
            // outside the pond.
            pond.Expand(-0.02f);
            // The point is tested at the pond's centre height, so only x and z decide.
            Assert.False(pond.Contains(new Vector3(Caterpillar.transform.position.x, pond.center.y, Caterpillar.transform.position.z)));
            Assert.False(ripple.transform.Find("AddRipple").GetComponent<Renderer>().enabled);

            // The water moves on its own.
            Assert.NotEqual(blend, waterbase.GetFloat("_Blend"));
            Assert.NotEqual(offset, waves.mainTextureOffset.x);
            Assert.NotEqual(height, strip.vertices[0].y);
            NoExceptions();
        }

        [Fact]
        public void G4_LeafBoat()
        {
            StartGame(("LastDayCompleted", 0), ("Hatched", 1));
            BuyAll();
            SwipeTo("CameraSnapPoint-Water-a");
            GameObject boat = Clone("Leaf-Boat-Master");
            Tap(boat.transform.position);
            Assert.True(EngineHost.RunUntil(() => CaterpillarAI.currentActivity == "FloatingOnLeaf", 45f), CaterpillarAI.currentActivity);
            Assert.Equal("SnapPosition", Caterpillar.transform.parent.name);
            Assert.Equal(1, Data.funHadToday);

            // It sails where the water is tapped...
            var water = new Vector3(66, 0, 8);
            EngineHost.Run(3f);   // the boat has pushed off from the dock
            Assert.True(EngineHost.RunUntil(() => Seen(GameObject.Find("Water"), water), 10f));   // open water, not the fish peeking out
            float fun = Data.funHadToday;
            Tap(water);
            // The boat must end within 0.1 units of the tap on the ground.
            Assert.True(EngineHost.RunUntil(() => Flat(boat.transform.position, water) < 0.1f, 10f), boat.transform.position.ToString());
            Assert.True(Flat(Caterpillar.transform.position, water) < 0.5f);
            Assert.Equal(fun + 1, Data.funHadToday);
            Assert.Equal("FloatingOnLeaf", CaterpillarAI.currentActivity);

            // ...and boards off at the shore.
            var shore = new Vector3(65, 0, -5);
            Tap(shore);
            Assert.True(EngineHost.RunUntil(() => CaterpillarAI.currentActivity == "Sitting", 15f), CaterpillarAI.currentActivity);
            Assert.Null(Caterpillar.transform.parent);
            Vector3 ashore = Caterpillar.transform.position;
            Assert.True(ashore.z < -1, ashore.ToString());
            EngineHost.Run(2f);
            // An unchanged position 2 s later shows no earlier walk pulls the caterpillar away
            // again.
            Assert.Equal(ashore, Caterpillar.transform.position);   // its walk to the boat is long over
            Assert.DoesNotContain(EngineHost.errors, e => e.Contains("caterpillarArrived"));
            NoExceptions();
        }

        [Fact]
        public void G5_Fish()
        {
            StartGame(("LastDayCompleted", 0), ("Hatched", 1));
            SwipeTo("CameraSnapPoint-Treasure");
            GameObject fish = GameObject.Find("Fish");
            Renderer body = fish.GetComponent<Fish>().fishRenderer;
            // It peeks out, and is tapped where it is seen (not behind the boat for sale).
            Assert.True(EngineHost.RunUntil(() => fish.transform.position.y > -0.05f && body.material.color.a > 1f && Seen(fish, fish.transform.position), 30f));
            Vector3 peek = fish.transform.position;

            Tap(peek);
            // The highest point is read within 1 s of the tap; if it isn't reached, top stays 0
            // and the next check fails.
            float top = EngineHost.RunUntil(() => fish.transform.position.y > 2.5f, 1f) ? fish.transform.position.y : 0;
            Assert.True(top > 2.5f, fish.transform.position.ToString());
            GameObject splash = GameObject.Find("WaterSplash");
            Assert.True(EngineHost.RunUntil(() => Flat(splash.transform.position, peek) < 0.5f, 2f));
            Assert.True(splash.GetComponent<Renderer>().material.GetColor("_TintColor").a > 0.5f);
            // The splash moves on, more than 20 units in z from where the fish peeked out.
            Assert.True(EngineHost.RunUntil(() => splash.transform.position.z < peek.z - 20, 3f));
            NoExceptions();
        }

        [Fact]
        public void G6_IceSkating()
        {
            // The season is static; the finally block below puts summer back so other tests aren't
            // left in winter.
            SeasonSwitcher.selectedSeason = SeasonSwitcher.Season.Winter;
            try
            {
                StartGame(("LastDayCompleted", 0), ("Hatched", 1));
                Assert.Null(Clone("Leaf-Boat-WF"));
                Assert.Null(GameObject.Find("Water"));
                SwipeTo("CameraSnapPoint-Treasure");
                GameObject agent = GameObject.Find("SkateAgent");
                Tap(new Vector3(66, 0, 5));
                Assert.True(EngineHost.RunUntil(() => CaterpillarAI.currentActivity == "IceSkating", 30f), CaterpillarAI.currentActivity);
                Assert.Same(agent.transform, Caterpillar.transform.parent);
                Assert.Equal(2, Data.funHadToday);   // the ride, and its first glide

                var ice = new Vector3(72, 0, 8);
                Tap(ice);
                Assert.True(EngineHost.RunUntil(() => Flat(agent.transform.position, ice) < 1f, 20f), agent.transform.position.ToString());
                Assert.Equal("IceSkating", CaterpillarAI.currentActivity);
                Assert.True(EngineHost.RunUntil(() => Data.funHadToday >= 3, 5f));   // it glides on where it stops
                // With no stopping distance (an agent's default) it glides on too, though the tapped ice lies a little above its ground.
                agent.GetComponent<UnityEngine.AI.NavMeshAgent>().stoppingDistance = 0;
                Tap(new Vector3(66, 0, 9));
                Assert.True(EngineHost.RunUntil(() => Data.funHadToday >= 4, 20f), agent.transform.position.ToString());
                // And with a wide one it ends where the agent stops, a distance, not a square of one, away.
                agent.GetComponent<UnityEngine.AI.NavMeshAgent>().stoppingDistance = 2;
                Tap(new Vector3(72, 0, 3));
                Assert.True(EngineHost.RunUntil(() => Data.funHadToday >= 5, 20f), agent.transform.position.ToString());

                // A tap on the shore: the agent skates to the ice's edge, where the caterpillar gets off.
                Tap(new Vector3(72, 0, -5));
                Assert.True(EngineHost.RunUntil(() => CaterpillarAI.currentActivity == "Sitting", 15f), CaterpillarAI.currentActivity);
                Assert.Null(Caterpillar.transform.parent);
                Bounds rink = GameObject.Find("Ice").GetComponent<Collider>().bounds;
                // The bounds are widened by 0.02, so an agent stopped exactly on the edge of the
                // ice counts as on the ice.
                rink.Expand(0.02f);
                Assert.True(rink.Contains(new Vector3(agent.transform.position.x, rink.center.y, agent.transform.position.z)), agent.transform.position.ToString());
                NoExceptions();
            }
            finally { SeasonSwitcher.selectedSeason = SeasonSwitcher.Season.Summer; }
        }

        [Fact]
        public void G7_TreasureIsland()
        {
            StartGame(("LastDayCompleted", 0), ("Hatched", 1));
            Assert.NotNull(Clone("TreasureIslandWF"));
            Assert.Null(Clone("TreasureIsland"));
            BuyAll();
            Assert.Null(Clone("TreasureIslandWF"));
            Assert.NotNull(Clone("TreasureIsland"));
            SwipeTo("CameraSnapPoint-Treasure");

            GameObject chest = DigUpTheChest();
            Transform lid = chest.transform.Find("Lid");

            // The first surprise waits in the chest until the lid is opened.
            GameObject fly = Clone("Dragonfly");
            EngineHost.Run(1f);
            Vector3 inBox = fly.transform.position;
            // The fly waits at its own local point turned into world space by the chest.
            Assert.Equal(chest.transform.TransformPoint(fly.GetComponent<DragonFly>().localPosInTreasureChest), inBox);
            // Progress is -1 until the lid is opened, and 0 after.
            Assert.Equal(-1, PlayerPrefs.GetInt("SurpriseSequenceProgress", -1));
            Tap(lid.TransformPoint(lid.GetComponent<BoxCollider>().center));
            EngineHost.Run(0.6f);
            Assert.Equal(0, PlayerPrefs.GetInt("SurpriseSequenceProgress", -1));
            Assert.True(EngineHost.RunUntil(() => fly.transform.position.y > inBox.y + 0.5f, 2f), fly.transform.position.ToString());
            Assert.True(EngineHost.RunUntil(() => fly.GetComponent<Collider>().enabled, 5f));
            // The fly has either climbed above 2.9 or perched somewhere.
            Assert.True(EngineHost.RunUntil(() => fly.transform.position.y > 2.9f || fly.transform.parent != null, 15f), fly.transform.position.ToString());
            NoExceptions();
            Assert.DoesNotContain(EngineHost.errors, e => e.Contains("autoLightOn"));
        }

        [Fact]
        public void ChestFoodLandsOnTheIsland()
        {
            // The second surprise in the chest is food, which lands on the island.
            StartGame(("LastDayCompleted", 1), ("Hatched", 1), ("SurpriseSequenceProgress", 0));
            BuyAll();
            SwipeTo("CameraSnapPoint-Treasure");
            Transform lid = DigUpTheChest().transform.Find("Lid");
            GameObject food = Clone("ChestApple");
            Assert.Equal("Untagged", food.tag);
            Tap(lid.TransformPoint(lid.GetComponent<BoxCollider>().center));
            Assert.True(EngineHost.RunUntil(() => food.tag == "Food", 6f));
            // The apple lands at one fixed place on the island.
            Assert.Equal(new Vector3(66.25f, 0, -3.15f), food.transform.position);
            Assert.True(food.GetComponent<Collider>().enabled);
            Assert.Equal(1, PlayerPrefs.GetInt("SurpriseSequenceProgress", -1));
            NoExceptions();
        }

        [Fact]
        public void G8_PondLife()
        {
            StartGame(("LastDayCompleted", 2), ("Hatched", 1), ("SurpriseSequenceProgress", 4));
            SwipeTo("CameraSnapPoint-Treasure");
            DragonFly[] flies = Object.FindObjectsOfType<DragonFly>();
            // Names are sorted before comparing, since FindObjectsOfType gives no fixed order.
            Assert.Equal(new[] { "Dragonfly(Clone)", "Firefly(Clone)", "Firefly(Clone)", "Firefly(Clone)" }, flies.Select(f => f.name).OrderBy(n => n));
            FireflyLight[] lights = Object.FindObjectsOfType<FireflyLight>();
            Assert.All(lights, l => Assert.True(l.lightTransform.GetComponent<Renderer>().enabled));
            // Each of the three fireflies shows a different butt texture.
            Assert.Equal(3, lights.Select(l => l.buttRenderer.material.mainTexture).Distinct().Count());
            Assert.True(EngineHost.RunUntil(() => flies.Any(f => f.transform.parent != null && f.transform.parent.name == "Reed"), 60f));

            FireflyLight firefly = lights[0];
            Renderer glow = firefly.lightTransform.GetComponent<Renderer>();
            // Tapped in flight where it is seen, on the screen and not behind another fly.
            System.Func<bool> inView = () => firefly.transform.parent == null && ScreenOf(firefly.transform.position).x is > 50 and < 970
                && Seen(firefly.gameObject, firefly.transform.position);
            Assert.True(EngineHost.RunUntil(inView, 30f));
            Tap(firefly.transform.position);
            // The first tap puts the glow out and the second turns it back on.
            Assert.False(glow.enabled);
            Assert.True(EngineHost.RunUntil(inView, 30f));
            Tap(firefly.transform.position);
            Assert.True(glow.enabled);
            NoExceptions();
        }

        [Theory]
        [InlineData(1, 1, new[] { 1f, 0.5f, 0f, 0f, 0f, 0f })]   // planted yesterday's evening: just sprouted
        [InlineData(0, 4, new[] { 1f, 1f, 1f, 1f, 1f, 1f })]   // fully grown
        public void SavedFlowersGrowWithTheirAge(int planted, int today, float[] sizes)
        {
            StartGame(("LastDayCompleted", today), ("Hatched", 1), ("Flower-0-DayWhenPlanted", planted), ("Flower-0-PotIndex", 0));
            Assert.Equal(sizes, Sizes(FlowerIn("FlowerPot")));
        }

        [Fact]
        public void AnOldFlowerGrowsEveryJointItPasses()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            SwipeTo("CameraSnapPoint-Garden");
            // No seed grows the old Flower: a stem of four joints, planted on day 0, is set in the free pot with its growth bar.
            Transform pot = Pot("FlowerPot");
            var flower = new GameObject("OldFlower", typeof(Flower)).GetComponent<Flower>();
            flower.transform.parent = pot;
            flower.transform.localPosition = Vector3.zero;
            flower.jointSequence = Enumerable.Range(0, 4).Select(i => new GameObject("Joint" + i).transform).ToArray();
            foreach (Transform joint in flower.jointSequence) joint.parent = flower.transform;
            // Growth is a share of all the joints; with 4 joints, 0.6 reaches 2.4 joints (1, 1,
            // 0.4, 0) and 0.9 reaches 3.6 (1, 1, 1, 0.6).
            flower.dailyGrow = new[] { 0.6f, 0.9f, 1f };
            // The growth bar is pointed at the flower, since no seed set it.
            pot.Find("ProgressBarPointer").GetComponent<ProgressBarPointer>().plant = flower.gameObject;
            EngineHost.Run(2f);
            // A day old it has grown through two joints and into the third.
            float[] sizes = flower.jointSequence.Select(j => j.localScale.x).ToArray();
            // Values are rounded to 3 decimals so float error in the scales doesn't fail the exact
            // compare.
            Assert.Equal(new[] { 1f, 1f, 0.4f, 0f }, sizes.Select(s => (float)System.Math.Round(s, 3)));

            // Watered, it grows on through the third joint and into the fourth.
            Tap(pot.Find("WateringCanTarget").position);
            EngineHost.Run(3f);
            sizes = flower.jointSequence.Select(j => j.localScale.x).ToArray();
            Assert.Equal(new[] { 1f, 1f, 1f }, sizes.Take(3).Select(s => (float)System.Math.Round(s, 3)));
            Assert.InRange(sizes[3], 0.55f, 0.65f);
            NoExceptions();
        }

        [Fact]
        public void ANewGameClearsTheGarden()
        {
            StartGame(("LastDayCompleted", 0), ("Hatched", 1), ("Flower-0-DayWhenPlanted", 3), ("Flower-0-PotIndex", 0));
            Assert.Null(FlowerIn("FlowerPot"));
            Assert.Equal(-1, PlayerPrefs.GetInt("Flower-0-DayWhenPlanted", -1));
            Assert.Equal("SeedTarget", Pot("FlowerPot").Find("SeedTarget").tag);
            Assert.NotNull(Clone("Seed"));
        }

        [Fact]
        public void BoughtGardenBringsPotsAndSeeds_TappedPotIsWatered_PaidFunIsHalf()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Assert.Equal(2, EngineHost.Objects.Count(g => g.name.StartsWith("Flowerpot WF-")));
            Assert.Null(Clone("FlowerSeedsIAP"));
            BuyAll();
            Assert.Equal(0, EngineHost.Objects.Count(g => g.name.StartsWith("Flowerpot WF-")));
            Assert.NotNull(Clone("FlowerPotsIAP"));
            SwipeTo("CameraSnapPoint-Garden");

            // The seed that came with the pots grows its own flower in a bought pot.
            GameObject seed = GameObject.Find("Seed-ThreePetal");
            Vector3 from = ScreenOf(seed.transform.position), to = ScreenOf(Pot("FlowerPot-2").Find("SeedTarget").position);
            Example.Program.Drag(from.x, from.y, to.x, to.y, 30);
            EngineHost.Run(2f);
            Assert.Equal("Flower-ThreePetal", PlayerPrefs.GetString("Flower-0-Type", ""));
            Assert.Equal(2, PlayerPrefs.GetInt("Flower-0-PotIndex", -1));
            Flower2 flower = FlowerIn("FlowerPot-2");

            // A tap on the pot brings the can to water it; in the bought garden that is half a fun.
            float fun = Data.funHadToday;
            Tap(Pot("FlowerPot-2").Find("WateringCanTarget").position);
            EngineHost.Run(3f);
            Assert.Equal(new[] { 1f, 1f, 0.5f, 0f, 0f, 0f }, Sizes(flower));
            Assert.Equal(fun + 0.5f, Data.funHadToday);
            // After watering on a tap, the can stands back at (20, 0, 2).
            Assert.Equal(new Vector3(20, 0, 2), GameObject.Find("WateringCan").transform.position);

            // An empty pot's growth bar has nothing to grow.
            Tap(Pot("FlowerPot").Find("WateringCanTarget").position);
            EngineHost.Run(3f);
            // Fun is unchanged, since the empty pot's bar has no plant.
            Assert.Equal(fun + 0.5f, Data.funHadToday);
            NoExceptions();
        }

        [Fact]
        public void AFlyTappedOnItsWayToAReedLeavesTheReedFree()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1), ("SurpriseSequenceProgress", 0));
            SwipeTo("CameraSnapPoint-Treasure");
            DragonFly fly = Object.FindObjectOfType<DragonFly>();   // the first surprise alone
            GameObject[] reeds = GameObject.FindGameObjectsWithTag("DragonflySnap");
            // Where the fly heads, from its straight flight: 1 a reed, 0 the air over the water, -1 perched or barely moving.
            Vector3 last = fly.transform.position;
            System.Func<int> course = () =>
            {
                Vector3 at = fly.transform.position, step = at - last;
                last = at;
                // Perched, or moving less than 0.01 per frame, gives no direction to judge.
                if (fly.transform.parent != null || step.magnitude < 0.01f) return -1;
                // A course counts as toward a reed when it is within 0.5 degrees of the line to
                // it.
                return reeds.Any(r => Vector3.Angle(step, r.transform.position - at) < 0.5f) ? 1 : 0;
            };
            Assert.True(EngineHost.RunUntil(() => course() == 1 && ScreenOf(fly.transform.position).x is > 50 and < 970
                && Seen(fly.gameObject, fly.transform.position), 300f));
            Tap(fly.transform.position);
            // Off again; once it flies over the water twice in a row, no reed is kept for it.
            int overWater = 0;
            // The counter is set inside the lambda and goes back to 0 on any other reading, so
            // only two 0 readings in a row pass.
            Assert.True(EngineHost.RunUntil(() => (overWater = course() == 0 ? overWater + 1 : 0) >= 2, 120f));
            var pond = GameObject.Find("WaterbaseAndIsland").GetComponent<PondAreaContentManager>();
            // Twenty picks give exactly two different reeds, so the one the fly left isn't kept
            // for it.
            Assert.Equal(2, Enumerable.Range(0, 20).Select(i => pond.getEmptyFlySnapPoint()).Distinct().Count());
            NoExceptions();
        }

        [Fact]
        public void FliesFindNoPerchWhereThereIsNone()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            foreach (GameObject reed in GameObject.FindGameObjectsWithTag("DragonflySnap")) Object.Destroy(reed);
            // A frame passes so the destroyed reeds are gone before the new manager looks for
            // them.
            EngineHost.Step();
            var pond = new GameObject("Pond").AddComponent<PondAreaContentManager>();
            // With no reed left, the lookup gives null.
            Assert.Null(pond.getEmptyFlySnapPoint());
        }
    }
}
