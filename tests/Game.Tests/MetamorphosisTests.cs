// Jobs B1-B3: the cocoon and the butterfly, the bred butterflies in the garden, the splash.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test runs the scenes through StartGame or the level loader, then checks the objects,
    /// PlayerPrefs counts and analytics events they leave.
    /// </summary>
    public class MetamorphosisTests : Scene
    {
        [Fact]
        public void B1_Cocoon()
        {
            // A save with six completed days starts in the Metamorphosis level and not in Main.
            StartGame(("LastDayCompleted", 6));
            Assert.Equal("Metamorphosis", Application.loadedLevelName);
            // Every analytics event sent from here on is collected, so the test can count them
            // later.
            var events = new List<AnalyticsEvent>();
            AnalyticsSender.Instance.analyticsEvent.AddListener(events.Add);
            GameObject cocoon = GameObject.Find("Cocoon"), leaf = GameObject.Find("TreeTrunkBed-Leaf"), butterfly = GameObject.FindWithTag("Butterfly");
            // The cocoon cannot be tapped while the leaf still covers it.
            Assert.False(cocoon.GetComponent<Collider>().enabled);

            // The leaf dragged off: the cocoon wiggles on its pivot and can be tapped.
            Vector3 l = ScreenOf(leaf.transform.position);
            // The leaf is dragged 350 pixels to the right.
            Example.Program.Drag(l.x, l.y, l.x + 350, l.y, 20);
            EngineHost.Run(1f);
            Assert.True(cocoon.GetComponent<Collider>().enabled);
            // The leaf ends at least 4.5 units away from x -0.5, and exactly on y 0.
            Assert.True(Mathf.Abs(leaf.transform.position.x + 0.5f) >= 4.5f && leaf.transform.position.y == 0, leaf.transform.position.ToString());

            // A tap lifts it to the camera; the segments open once both of its tweens are done.
            Click(ScreenOf(cocoon.transform.position));
            EngineHost.Run(0.5f);
            // Half a second after the tap, input is off and the bed still exists.
            Assert.False(TapAndSwipeController.inputEnabled);
            Assert.NotNull(GameObject.FindWithTag("Bed"));
            // By 3 s after the tap, input is back, the bed and leaf are destroyed, and the cocoon
            // is within 0.01 of (0, 1.6, 0).
            EngineHost.Run(2.5f);
            Assert.True(TapAndSwipeController.inputEnabled);
            Assert.Null(GameObject.FindWithTag("Bed"));
            Assert.True(leaf == null);
            Assert.True((cocoon.transform.position - new Vector3(0, 1.6f, 0)).magnitude < 0.01f);

            // The segments dragged away, one after the other, free the butterfly.
            GameObject[] segments = cocoon.GetComponent<Cocoon>().segments;
            // Each segment is dragged straight up, with 0.5 s between drags.
            foreach (GameObject segment in segments) { DragUp(segment); EngineHost.Run(0.5f); }
            // Freeing the butterfly resets the completed days to 0 and raises the bred count to 1.
            // It also sends exactly one "Butterflies" event with "1 or more" as its Amount.
            Assert.Equal(0, PlayerPrefs.GetInt("LastDayCompleted", -1));
            Assert.Equal(1, PlayerPrefs.GetInt("ButterflyiesBred", 0));
            Assert.Equal("Butterflies", events.Single().name);
            Assert.Equal("1 or more", events.Single().parameters["Amount"]);
            // After 3.5 s more, the cocoon and all of its segments are destroyed. The butterfly's
            // Hatch animation is at full weight.
            EngineHost.Run(3.5f);
            Assert.True(cocoon == null);
            Assert.True(segments.All(s => s == null));
            Assert.Equal(1.0f, butterfly.GetComponent<Animation>()["Hatch"].weight);

            // The freed butterfly follows a finger held beside it, then comes back.
            Vector3 home = butterfly.transform.position;
            // A press held 250 pixels right of the butterfly for 2 s pulls it more than 0.5 units
            // right.
            EngineHost.SetMouse(ScreenOf(home) + new Vector3(250, 0, 0), true);
            EngineHost.Run(2f);
            Assert.True(butterfly.transform.position.x > home.x + 0.5f, butterfly.transform.position.ToString());
            // Letting go, then waiting 6 s, brings it back to within 0.3 of where it started.
            EngineHost.SetMouse(ScreenOf(home), false);
            EngineHost.Run(6f);
            Assert.True((butterfly.transform.position - home).magnitude < 0.3f, butterfly.transform.position.ToString());

            // The camera steps back, and the game starts again on day 0 with the bred butterfly.
            float z = Camera.main.transform.position.z;
            EngineHost.Run(3f);
            // The camera's z drops by more than 1 within 3 s.
            Assert.True(Camera.main.transform.position.z < z - 1);
            // Main loads within 25 s. On day 0 and unhatched, it has exactly one flying butterfly,
            // the bred one.
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Main", 25f));
            EngineHost.Run(1f);
            Assert.Equal(0, GameData.day);
            Assert.Equal(0, PlayerPrefs.GetInt("Hatched", -1));
            Assert.Single(Object.FindObjectsOfType<ButterflyFlyAround>());
            NoExceptions();
        }
    

        [Fact]
        public void B1_TheLeafPutsTheCocoonOffItsBedOnce()
        {
            StartGame(("LastDayCompleted", 6));
            GameObject cocoon = GameObject.Find("Cocoon"), leaf = GameObject.Find("TreeTrunkBed-Leaf");
            for (int i = 0; i < 2; i++)
            {
                Vector3 l = ScreenOf(leaf.transform.position);
                // On the first pass (i = 0) the leaf goes 350 pixels right. On the second pass (i
                // = 1) it goes 350 - 700 = 350 pixels left, back across the cocoon.
                Example.Program.Drag(l.x, l.y, l.x + 350 - 700 * i, l.y, 20);
                EngineHost.Run(1.5f);
            }
            // One pivot for one wiggle: a second touch of the leaf neither re-parents nor tilts the cocoon.
            Assert.Single(EngineHost.Objects, go => go.name == "New Game Object");
            Assert.Equal(0, cocoon.transform.localEulerAngles.x, 2);
            // The cocoon keeps an x angle of 0 and a z angle of 80. The second drag adds no tilt.
            Assert.Equal(80, cocoon.transform.localEulerAngles.z, 2);
        }

        [Fact]
        public void B1_ATapOnTheCocoonJumpsTheSegmentToDrag()
        {
            GameObject cocoon = OpenCocoon();
            GameObject[] segments = cocoon.GetComponent<Cocoon>().segments;
            // The top segment's height is recorded so the jump and its return can be measured.
            float y = segments[0].transform.position.y;
            // The lowest segment is not the next: the tap goes to the cocoon, which jumps the top one.
            Click(ScreenOf(segments[2].transform.position));
            // The tap makes the top segment jump more than 0.05. Progress stays at 0, and the
            // tapped lowest segment stays a child of the cocoon.
            Assert.True(segments[0].transform.position.y > y + 0.05f);
            Assert.Equal(0, Cocoon.segmentProgress);
            Assert.Equal(cocoon.transform, segments[2].transform.parent);
            EngineHost.Run(1f);
            // One second later, the top segment is back at its recorded height.
            Assert.Equal(y, segments[0].transform.position.y, 3);
        }

        [Fact]
        public void B1_NothingReadsPastTheLastSegment()
        {
            GameObject cocoon = OpenCocoon();
            GameObject[] segments = cocoon.GetComponent<Cocoon>().segments;
            // Two segments are freed, then 6 s pass before the third, so the pending hint falls
            // due during the fall.
            DragUp(segments[0]);
            DragUp(segments[1]);
            // A slow child: the drag hint of the second segment comes due while the cocoon falls.
            EngineHost.Run(6f);
            DragUp(segments[2]);
            // A tap on the falling cocoon after the last segment must not throw, and the cocoon is
            // gone 3.5 s later.
            Click(ScreenOf(cocoon.transform.position));
            EngineHost.Run(3.5f);
            Assert.True(cocoon == null);
            NoExceptions();
        }

        [Theory]
        [InlineData(5, false)]
        [InlineData(9, true)]
        public void B1_BredButterfliesAreReportedAtMilestones(int bredBefore, bool reported)
        {
            // The bred count before the cocoon is seeded. With 5, the new count is 6 and no event
            // is sent. With 9, the new count is 10 and exactly one event is sent.
            GameObject cocoon = OpenCocoon(bredBefore);
            var events = new List<AnalyticsEvent>();
            AnalyticsSender.Instance.analyticsEvent.AddListener(events.Add);
            foreach (GameObject segment in cocoon.GetComponent<Cocoon>().segments) DragUp(segment);
            Assert.Equal(bredBefore + 1, PlayerPrefs.GetInt("ButterflyiesBred", 0));
            Assert.Equal(reported, events.Count == 1);
        }

        [Fact]
        public void B2_BredButterfliesFlyInTheGarden()
        {
            // Three bred butterflies give three flying ones in the garden. Their starting x values
            // are stored to measure drift.
            StartGame(("ButterflyiesBred", 3));
            ButterflyFlyAround[] butterflies = Object.FindObjectsOfType<ButterflyFlyAround>();
            Assert.Equal(3, butterflies.Length);
            float[] x = butterflies.Select(b => b.transform.position.x).ToArray();
            // For 300 steps, every butterfly stays within y 3.5 to 7.5 and z 32 to 42.
            for (int i = 0; i < 300; i++)
            {
                EngineHost.Step();
                Assert.All(butterflies, b => { Assert.InRange(b.transform.position.y, 3.5f, 7.5f); Assert.InRange(b.transform.position.z, 32f, 42f); });
            }
            // On average they have moved more than 2 units toward +x.
            Assert.True(butterflies.Select((b, i) => b.transform.position.x - x[i]).Average() > 2);

            // Past the right edge of the world a butterfly is gone.
            butterflies[0].transform.position = new Vector3(121, 5, 37);
            EngineHost.Step(); EngineHost.Step();
            Assert.True(butterflies[0] == null);
        }

        [Theory]
        [InlineData(0, 25, 20)]
        [InlineData(1, 3, 0)]
        public void B2_UpToTwentyButterfliesOnDayZeroOnly(int day, int bred, int flying)
        {
            // On day 0, 25 bred butterflies give 20 flying ones. On day 1, 3 bred butterflies give
            // none.
            StartGame(("LastDayCompleted", day), ("Hatched", 1), ("ButterflyiesBred", bred));
            Assert.Equal(flying, Object.FindObjectsOfType<ButterflyFlyAround>().Length);
        }

        [Fact]
        public void B3_Splash()
        {
            Example.Levels.Start(data);
            Assert.Equal("Splash", Application.loadedLevelName);
            GUITexture splash = GameObject.Find("SplashScreen").GetComponent<GUITexture>();
            // One step is needed before the splash picks its texture.
            EngineHost.Step();
            // On the default screen, the low-res square image fills a 1024 x 768 inset.
            Assert.Equal("Splash-Square-LowRes", splash.texture.name);
            Assert.Equal(new Rect(0, 0, 1024, 768), splash.pixelInset);
            // At 4.5 s the splash is still showing, with alpha between 0.01 and 0.49 as it fades.
            EngineHost.Run(4.5f);
            Assert.Equal("Splash", Application.loadedLevelName);
            Assert.InRange(splash.color.a, 0.01f, 0.49f);
            var levels = new List<string>();
            // The level name is recorded on each step for up to 1 s, until Main loads. The
            // distinct names must come in the order Splash, _LoadingScene, Main.
            EngineHost.RunUntil(() => { levels.Add(Application.loadedLevelName); return levels.Last() == "Main"; }, 1f);
            Assert.Equal(new[] { "Splash", "_LoadingScene", "Main" }, levels.Distinct());
        }

        /// <summary>
        /// The expected inset widths equal the screen height times 4/3 for the square image and
        /// 16/9 for the wide ones. For example, 640 * 16 / 9 ≈ 1137.78, which is wider than the
        /// 1136-pixel screen, so x = (1136 - 1137.78) / 2 ≈ -0.89 and the image stays centred.
        /// </summary>
        [Theory]
        [InlineData(2048, 1536, "Splash-Square-HiRes", 2048)]
        [InlineData(1136, 640, "Splash-Wide-LowRes", 1137.78f)]
        [InlineData(1920, 1080, "Splash-Wide-HiRes", 1920)]
        public void B3_SplashFitsTheScreenAndATouchMovesOn(int width, int height, string image, float insetWidth)
        {
            Example.Levels.Register(data);
            EngineHost.SetScreen(width, height);
            // The screen is set before the splash loads, so the first step already sizes the
            // splash for it.
            EngineHost.LoadLevel("Splash");
            EngineHost.Step();
            GUITexture splash = GameObject.Find("SplashScreen").GetComponent<GUITexture>();
            Assert.Equal(image, splash.texture.name);
            Assert.Equal(height, splash.pixelInset.height);
            Assert.Equal(insetWidth, splash.pixelInset.width, 1);
            Assert.Equal((width - insetWidth) / 2, splash.pixelInset.x, 1);
            EngineHost.Run(1f);
            // The touch begins for one step and is then cleared. Main loads within 1.1 s, well
            // before the 4.5 s fade in B3_Splash.
            EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 100), phase = TouchPhase.Began });
            EngineHost.Step();
            EngineHost.SetTouches();
            EngineHost.Run(1.1f);
            Assert.Equal("Main", Application.loadedLevelName);
        }

        /// <summary>From the last day's save into the cocoon scene: the leaf off, a tap, and the cocoon open to the camera.</summary>
        GameObject OpenCocoon(int bred = 0)
        {
            StartGame(("LastDayCompleted", 6), ("ButterflyiesBred", bred));
            GameObject cocoon = GameObject.Find("Cocoon");
            Vector3 l = ScreenOf(GameObject.Find("TreeTrunkBed-Leaf").transform.position);
            Example.Program.Drag(l.x, l.y, l.x + 350, l.y, 20);
            EngineHost.Run(1f);
            Click(ScreenOf(cocoon.transform.position));
            // Three seconds after the tap, input is back and the cocoon is open to the camera, as
            // in B1_Cocoon.
            EngineHost.Run(3f);
            return cocoon;
        }

        static void DragUp(GameObject segment)
        {
            Vector3 s = ScreenOf(segment.transform.position);
            // The drag goes straight up by 120 screen pixels from the segment's own screen point.
            Example.Program.Drag(s.x, s.y, s.x, s.y + 120, 10);
        }
    }
}
