// Jobs C1-C6: the caterpillar hatches, eats, has fun, is lifted and dropped, sleeps into the next day and idles.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test starts the game with StartGame, some with saved key/value pairs such as
    /// ("Hatched", 1). It then drives the game with clicks, drags and simulated time from
    /// EngineHost, and checks scene objects and static game state.
    /// </summary>
    public class LifeTests : Scene
    {
        static UIProgressBar Bar(string name) { return GameObject.Find(name).GetComponent<UIProgressBar>(); }

        /// <summary>Taps the egg as often as it takes to crack it.</summary>
        static void TapEgg(int taps)
        {
            // The egg is looked up once, before the loop, so it has to exist for every tap in the
            // call.
            GameObject egg = GameObject.Find("Egg");
            // Each tap is followed by 0.2 s of simulated time, so the game sees separate taps and
            // not several in one frame.
            for (int i = 0; i < taps; i++) { Click(ScreenOf(egg.transform.position)); EngineHost.Run(0.2f); }
        }

        /// <summary>Presses on the caterpillar, drags it to a screen point and lets go.</summary>
        static void Lift(Vector3 toScreen)
        {
            // The press lands 0.3 units above the caterpillar's origin, which puts it on the body
            // rather than on the floor point beneath it.
            Vector3 from = ScreenOf(Caterpillar.transform.position + Vector3.up * 0.3f);
            Example.Program.Drag(from.x, from.y, toScreen.x, toScreen.y, 40);
        }

        /// <summary>Drags the bed's leaf from where it lies to a screen point.</summary>
        static void DragLeaf(Vector3 toScreen)
        {
            Vector3 leaf = ScreenOf(GameObject.Find("TreeTrunkBed-Leaf").transform.position);
            Example.Program.Drag(leaf.x, leaf.y, toScreen.x, toScreen.y, 20);
        }

        static bool Wobbling(string bar)
        {
            // This is the bar's local x at rest, which depends on the screen's aspect. For
            // example, at 1024 x 768 it is -(1024 / 768) * 5 + 1.5 = -5.167. A bar counts as
            // wobbling when it sits more than 0.05 away from that.
            float rest = -(float)Screen.width / Screen.height * 5 + 1.5f;
            return Mathf.Abs(GameObject.Find(bar).transform.localPosition.x - rest) > 0.05f;
        }

        [Fact]
        public void C1_Hatch()
        {
            StartGame();
            // Before any tap, the activity is "DND" and the caterpillar is at a scale of 0.01.
            Assert.Equal("DND", Activity);
            Assert.Equal(0.01f, Caterpillar.transform.localScale.x, 3);
            TapEgg(3);
            // Three taps move the crack texture to an offset of one third.
            Assert.Equal(0.3333f, GameObject.Find("Crack").GetComponent<Renderer>().material.mainTextureOffset.x, 3);
            // Three more taps, six in all, crack the egg. RunUntil allows up to 5 s and reports
            // the current activity if it fails.
            TapEgg(3);
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 5f), Activity);
            Assert.Equal(Vector3.zero, Caterpillar.transform.position);
            Assert.Equal(Vector3.one, Caterpillar.transform.localScale);
            // The hatch is stored twice: in PlayerPrefs for later starts and in GameData for this
            // run.
            Assert.Equal(1, PlayerPrefs.GetInt("Hatched"));
            Assert.True(GameData.hatched);
            // After 6 s more, the hatch scene is gone, the colliders are on, the food and fun bars
            // have moved to y 4 and 3, and input is back on.
            EngineHost.Run(6f);
            Assert.Null(GameObject.Find("HatchScene"));
            Assert.True(GameObject.Find("Floor").GetComponent<Collider>().enabled && Caterpillar.GetComponent<Collider>().enabled);
            Assert.Equal(4f, Bar("FoodProgressBar").transform.localPosition.y, 2);
            Assert.Equal(3f, Bar("FunProgressBar").transform.localPosition.y, 2);
            Assert.True(TapAndSwipeController.inputEnabled);
        }

        [Fact]
        public void C2_Eat()
        {
            // The save says hatched, so the caterpillar starts without an egg.
            StartGame(("Hatched", 1));
            Transform foodBar = GameObject.Find("FoodProgressBar").transform;
            GameObject food = PullFruit();
            Assert.True(EngineHost.RunUntil(() => Activity == "Eating", 10f), Activity);
            // While eating, the first bone of the left ear chain is turned to 332 degrees about y.
            Assert.Equal(332f, Caterpillar.GetComponent<CaterpillarBody>().earChainL[0].localEulerAngles.y, 0);
            // The eaten fruit is destroyed, so the held reference compares equal to null.
            Assert.True(EngineHost.RunUntil(() => food == null, 10f));
            Assert.Equal(1, Data.foodsEatenToday);
            // One fruit gives a weight of 0.1. The middle segment, index 2, then scales to 1 + 0.1
            // = 1.1.
            Assert.Equal(0.1f, Caterpillar.GetComponent<CaterpillarBody>().weight, 3);
            Assert.Equal(1.1f, Caterpillar.GetComponent<CaterpillarBody>().segments[2].localScale.x, 3);
            Assert.Equal("Sitting", Activity);
            Vector3 sat = Caterpillar.transform.position;
            // The food bar's scale rising past 1.01 shows that the particles reached it. The
            // caterpillar must not move while they fly there.
            Assert.True(EngineHost.RunUntil(() => foodBar.localScale.x > 1.01f, 3f), "the food particles hit the bar");
            Assert.Equal(0f, Vector3.Distance(sat, Caterpillar.transform.position), 2);
            EngineHost.Run(1f);
            // One food fills a third of the food bar. C3 shows that the first day's fruit fills it
            // to 1.
            Assert.Equal(1f / 3, Bar("FoodProgressBar").progress, 3);
        }

        [Fact]
        public void C3_HaveFunAndGetReadyToSleep()
        {
            StartGame(("Hatched", 1));
            EatTheFirstDaysFruit();
            EngineHost.Run(1.5f);
            Assert.Equal(1f, Bar("FoodProgressBar").progress, 3);
            // A full food bar alone is not enough: fun is still at zero, so the caterpillar is not
            // yet ready to sleep.
            Assert.False(GameData.caterpillarIsReadyToSleep);
            // The third food shows the garden; planting the seed there is fun, and so is watering the strawberry.
            Assert.True(InputBackAt("CameraSnapPoint-Garden"));
            PlantTheSeed();
            EngineHost.Run(1.5f);
            // Planting the seed fills half of the fun bar, and watering fills the other half.
            Assert.Equal(0.5f, Bar("FunProgressBar").progress, 3);
            Assert.False(GameData.caterpillarIsReadyToSleep);
            WaterTheStrawberry();
            // Readiness is checked before any time passes: it is set by the watering itself. The
            // bar only reaches 1 after 1.5 s.
            Assert.True(GameData.caterpillarIsReadyToSleep);
            EngineHost.Run(1.5f);
            Assert.Equal(1f, Bar("FunProgressBar").progress, 3);
        }

        [Fact]
        public void C4_LiftAndDrop()
        {
            // With a day already completed, the game starts with the caterpillar asleep under the
            // leaf, as in C5's next morning. Dragging the leaf away wakes it.
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            DragLeaf(new Vector3(900, 200, 0));
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 5f), Activity);
            // Lifted out of bed and let go over the floor, it lands there.
            Vector3 floorPoint = ScreenOf(new Vector3(-14, 1, 0));
            Lift(floorPoint);
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 5f), Activity);
            // It lands on the floor at y 0, and x is -14 to the nearest unit, where the drag let
            // go.
            Assert.Equal(0f, Caterpillar.transform.position.y, 3);
            Assert.Equal(-14f, Caterpillar.transform.position.x, 0);
            // Dropped near the bed's snap point, it snaps there and the bed hears of it; not ready to sleep, it sits up.
            Lift(ScreenOf(GameObject.Find("CaterpillarSleepPoint").transform.position) + new Vector3(30, 20, 0));
            // It is dropped 30 and 20 pixels away from the sleep point, yet it ends within 0.01 of
            // that point.
            Assert.True(Vector3.Distance(GameObject.Find("CaterpillarSleepPoint").transform.position, Caterpillar.transform.position) < 0.01f);
            // The bars start wobbling within 1 s of the drop.
            Assert.True(EngineHost.RunUntil(() => Wobbling("FoodProgressBar"), 1f), "caterpillarDraggedOnBed wobbles the bars");
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 5f), Activity);
        }

        [Fact]
        public void C5_SleepAndNextDay()
        {
            // Fed and played with, the first day: the pot watered by a tap before the seed is planted, the can is put down
            // before the caterpillar is ready; the sleep hint shows the bed.
            StartGame(("Hatched", 1));
            EatTheFirstDaysFruit();
            Assert.True(InputBackAt("CameraSnapPoint-Garden"));
            WaterTheStrawberry();
            // Watering comes before planting here, so the strawberry alone does not make the
            // caterpillar ready.
            Assert.False(GameData.caterpillarIsReadyToSleep);
            PlantTheSeed();
            Assert.True(InputBackAt("CameraSnapPoint-Sleeping"));
            // Tapping the bed calls the caterpillar over. The walk there may take up to 20 s.
            Click(ScreenOf(GameObject.FindWithTag("Bed").transform.position));
            Assert.True(EngineHost.RunUntil(() => Activity == "LayingInBed", 20f), Activity);
            Assert.True(Vector3.Distance(GameObject.Find("CaterpillarSleepPoint").transform.position, Caterpillar.transform.position) < 0.01f);
            EngineHost.Run(1.5f);
            // Sleep particles exist 1.5 s after it lies down.
            Assert.NotNull(Object.FindObjectOfType<SleepParticles>());
            // Only hint dots drawn at z 0 and away from x 0 count as shown.
            Assert.Contains(EngineHost.Objects, o => o.name.StartsWith("HintDot") && o.transform.position.z == 0 && o.transform.position.x != 0); // the leaf hint
            DragLeaf(ScreenOf(GameObject.Find("LeafCovered").transform.position));
            // The activity is checked without running time: covering it with the leaf switches to
            // "Sleeping" at once, and the completed day is stored at once too.
            Assert.Equal("Sleeping", Activity);
            Assert.Equal(1, PlayerPrefs.GetInt("LastDayCompleted"));
            EngineHost.Run(2f);
            // The food bar has moved up to y 11.5, from the 4 it had after hatching.
            Assert.Equal(11.5f, Bar("FoodProgressBar").transform.localPosition.y, 2);
            // A loading camera appears within 10 s. Three more seconds let the next day's scene
            // settle.
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("LoadingCamera") != null, 10f));
            EngineHost.Run(3f);
            // The next morning it sleeps under the leaf; taken off, it wakes up.
            Assert.Equal(1, GameData.day);
            Assert.Equal("Sleeping", Activity);
            Assert.Equal(GameObject.Find("LeafCovered").transform.position, GameObject.Find("TreeTrunkBed-Leaf").transform.position);
            DragLeaf(new Vector3(900, 200, 0));
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 5f), Activity);
        }

        [Fact]
        public void C6_IdleLife()
        {
            StartGame();
            // Six taps in one call hatch it, like C1's three plus three.
            TapEgg(6);
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 5f), Activity);
            var ai = Caterpillar.GetComponent<CaterpillarAI>();
            Transform head = Caterpillar.transform.Find("Root/HeadHead");
            // A blink is the closed-eye renderer turning on within 6 s and off again within 0.2 s.
            Assert.True(EngineHost.RunUntil(() => ai.closedEyeMeshRenderer.enabled, 6f), "blinks");
            Assert.True(EngineHost.RunUntil(() => !ai.closedEyeMeshRenderer.enabled, 0.2f));
            Assert.NotEqual(Vector3.zero, head.localEulerAngles);
            EngineHost.Run(6f);
            // The camera swipes to the garden; the caterpillar, left off screen, crawls back in view.
            float y = Screen.height * 0.6f;
            // The mouse drags from x 700 to x 400 at 60% of the screen height. This swipes the
            // camera away while the caterpillar stays where it was.
            Example.Program.Drag(700, y, 400, y, 20);
            Assert.True(EngineHost.RunUntil(() => Activity == "NavigatingOnFloor", 5f), Activity);
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 10f), Activity);
            float x = Camera.main.WorldToViewportPoint(Caterpillar.transform.position).x;
            Assert.InRange(x, 0f, 1f);
            Assert.True(CaterpillarAI.isOnScreen);
            // Its weight shapes its segments, the middle one most: two fruits eaten make it 0.2 heavier.
            SwipeTo("CameraSnapPoint-Feeding");
            PullFruit();
            PullFruit();
            var body = Caterpillar.GetComponent<CaterpillarBody>();
            // Eating takes time, so the weight is awaited for up to 60 s, to within 1e-4 of 0.2.
            Assert.True(EngineHost.RunUntil(() => Mathf.Abs(body.weight - 0.2f) < 1e-4f, 60f), body.weight.ToString());
            // The middle segment scales to 1 + 0.2 = 1.2.
            Assert.Equal(1.2f, body.segments[2].localScale.x, 3);
            // The first segment grows by only 5/9 of the weight: 1 + 0.2 * 5 / 9 ≈ 1.111.
            Assert.Equal(1 + 0.2f * 5 / 9f, body.segments[0].localScale.y, 3);
        }

        // ---- rules the jobs rest on ----

        [Fact]
        public void Egg_AfterAButterflyBred_TheFirstTapOnlyZoomsIn()
        {
            // After a bred butterfly, the camera starts at a field of view of 60. The first tap
            // only zooms in to 5, and the crack stays hidden.
            StartGame(("ButterflyiesBred", 1));
            Assert.Equal(60f, Camera.main.fieldOfView, 1);
            TapEgg(1);
            EngineHost.Run(1.5f);
            Assert.Equal(5f, Camera.main.fieldOfView, 1);
            Assert.False(GameObject.Find("Crack").GetComponent<Renderer>().enabled);
            // After the zoom, five taps leave it at "DND". The seventh tap in all hatches it, one
            // more than C1's six.
            TapEgg(5);
            Assert.Equal("DND", Activity);
            TapEgg(1);
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 5f), Activity);
        }

        [Fact]
        public void Food_WaitsWhileTheCaterpillarIsHeld_AndIsEatenOnceItIsDown()
        {
            StartGame(("Hatched", 1));
            GameObject food = PullFruit();
            Vector3 from = ScreenOf(Caterpillar.transform.position + Vector3.up * 0.3f);
            // The mouse is held down over the caterpillar for 21 steps. It moves 10 pixels left
            // and 10 up per step, ending 200 pixels off in each direction.
            for (int i = 0; i <= 20; i++) { EngineHost.SetMouse(from + new Vector3(-10 * i, 10 * i, 0), true); EngineHost.Step(); }
            EngineHost.Run(2f);
            // While it is held, the activity is "Lift" and the body is above y 0.5. The pulled
            // fruit waits.
            Assert.Equal("Lift", Activity);
            Assert.True(Caterpillar.transform.position.y > 0.5f);
            // Letting go at the last drag point sets it down, and it then goes to eat.
            EngineHost.SetMouse(from + new Vector3(-200, 200, 0), false);
            Assert.True(EngineHost.RunUntil(() => Activity == "Eating", 10f), Activity);
            // Eating, it can't be lifted.
            Click(ScreenOf(Caterpillar.transform.position + Vector3.up * 0.3f));
            Assert.Equal("Eating", Activity);
            // The fruit is gone within 6 s.
            Assert.True(EngineHost.RunUntil(() => food == null, 6f));
        }

        [Fact]
        public void Weight_GrowsFromTheDaysStart_UpToTheDaysMax()
        {
            StartGame(("Hatched", 1), ("GardenAreaIntroduced", 1));
            var body = Caterpillar.GetComponent<CaterpillarBody>();
            Assert.Equal(0f, body.weight, 3);
            EatTheFirstDaysFruit();
            // The first day's fruit, three foods, gives a weight of 0.3.
            Assert.Equal(0.3f, body.weight, 3);
            // A fourth food, a coconut pulled off the palm, adds no more.
            GameObject coconut = Data.fruitsOnTree[8];
            Vector3 s = ScreenOf(coconut.transform.position);
            // The coconut is pulled 60 pixels right and 250 down.
            Example.Program.Drag(s.x, s.y, s.x + 60, s.y - 250, 20);
            Assert.True(EngineHost.RunUntil(() => coconut == null, 30f));
            Assert.Equal(4, Data.foodsEatenToday);
            // The count goes up to 4 while the weight stays at 0.3.
            Assert.Equal(0.3f, body.weight, 3);
        }

        [Fact]
        public void Bed_TappedBeforeEnoughFun_WobblesTheFunBarAndSitsUp()
        {
            StartGame(("Hatched", 1), ("GardenAreaIntroduced", 1), ("SleepAreaIntroduced", 1));
            EatTheFirstDaysFruit();
            Pan(400, 700);
            Click(ScreenOf(GameObject.FindWithTag("Bed").transform.position));
            // Only the fun bar wobbles, because the food bar is already full.
            Assert.True(EngineHost.RunUntil(() => Wobbling("FunProgressBar"), 20f));
            Assert.False(Wobbling("FoodProgressBar"));
            // It still snaps to the sleep point before it sits up.
            Assert.True(Vector3.Distance(GameObject.Find("CaterpillarSleepPoint").transform.position, Caterpillar.transform.position) < 0.01f);
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 5f), Activity);
            // No sleep particles appear.
            Assert.Null(Object.FindObjectOfType<SleepParticles>());
        }

        [Fact]
        public void Leaf_LetGoAwayFromTheCaterpillar_DoesNotEndTheDay()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1), ("PlayAreaIntroduced", 1), ("WaterAreaIntroduced", 1), ("PaintAreaIntroduced", 1), ("MusicAreaIntroduced", 1));
            DragLeaf(new Vector3(900, 200, 0));
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 5f), Activity);
            // Readiness is set directly here instead of through feeding and play.
            GameData.caterpillarIsReadyToSleep = true;   // fed and played with (C3 gets there by input)
            Lift(ScreenOf(new Vector3(-14, 1, 0)));
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 5f), Activity);
            // It is ready and dropped right on the sleep point, so it lies in bed at once, with no
            // time run.
            Lift(ScreenOf(GameObject.Find("CaterpillarSleepPoint").transform.position));
            Assert.Equal("LayingInBed", Activity);
            // The leaf is let go at (100, 200), away from the caterpillar.
            DragLeaf(new Vector3(100, 200, 0));
            // Eight seconds later it is still lying in bed on day 1, and no other level has
            // loaded.
            EngineHost.Run(8f);
            Assert.Equal("LayingInBed", Activity);
            Assert.Equal(1, GameData.day);
            Assert.Equal("Main", Application.loadedLevelName);
        }

        [Fact]
        public void SleepingArea_IsIntroducedOnce()
        {
            // The first day, ready to sleep: the watering can picked up and put down in the garden shows the bed.
            StartGame(("Hatched", 1), ("GardenAreaIntroduced", 1));
            GameData.caterpillarIsReadyToSleep = true;   // fed and played with (C5 gets there by input)
            Assert.True(InputBackAt("CameraSnapPoint-Sleeping"));   // the sleep hint shows the bed first
            // Two pans bring the camera back to the garden, where the watering can is.
            Pan(700, 400);
            Pan(700, 400);
            // The click lands 0.5 units above the can's origin.
            Vector3 can = ScreenOf(GameObject.Find("WateringCan").transform.position + Vector3.up * 0.5f);
            Click(can);
            // Right after the can is clicked, input is off while the camera moves.
            Assert.False(TapAndSwipeController.inputEnabled);
            Assert.True(InputBackAt("CameraSnapPoint-Sleeping"));
            // The camera has moved to x -20, and the introduction is stored.
            Assert.Equal(-20f, Camera.main.transform.position.x, 1);
            Assert.Equal(1, PlayerPrefs.GetInt("SleepAreaIntroduced"));
            // Once: back in the garden, the can put down again stays there.
            Pan(700, 400);
            Pan(700, 400);
            Click(can);
            EngineHost.Run(7f);
            // The second time, after 7 s, the camera stays in the garden at x 20.
            Assert.Equal(20f, Camera.main.transform.position.x, 1);
            // A new start with only "Hatched" still finds the sleeping area introduced, which
            // comes from the stored flag.
            StartGame(("Hatched", 1));
            Assert.True(Data.sleepAreaIntroduced);
        }
    }
}
