// Jobs P1-P7: the toy box and its lid, the ball, the bubbles, the robot, the ladybug, the vine and the balloons; then the
// rules they rest on.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ToysTests : Scene
    {
        static GameObject Find(string name) { return GameObject.Find(name); }
        /// <summary>
        /// A property looked up by tag on every use, so it always finds the lid present at the
        /// time.
        /// </summary>
        static ToyBoxLid Lid { get { return GameObject.FindWithTag("ToyBox").GetComponent<ToyBoxLid>(); } }

        /// <summary>Starts the day awake (hatched, the play area introduced) with the given prefs and swipes the camera over to the play area.</summary>
        void StartAtPlay(params (string, int)[] prefs)
        {
            // The two prefs that put the caterpillar awake at the play area come first, then the
            // caller's own.
            StartGame(new[] { ("Hatched", 1), ("PlayAreaIntroduced", 1) }.Concat(prefs).ToArray());
            SwipeTo("CameraSnapPoint-Play");
        }

        /// <summary>Starts the day awake at the play area and buys the toy box from the main menu's strip: it flies in there.</summary>
        void StartWithToyBox()
        {
            StartAtPlay();
            Buy("Toybox");
            Assert.True(EngineHost.RunUntil(() => Find("ToyBox(Clone)") != null, 30f));
            EngineHost.Run(1f);
            // Brought back to the play area before any screen point is taken, since ScreenOf
            // depends on where the camera is.
            SwipeTo("CameraSnapPoint-Play");
        }

        /// <summary>Presses on a world point and drags to a screen point.</summary>
        static void DragTo(Vector3 from, Vector2 to, int frames = 20)
        {
            Vector3 s = ScreenOf(from);
            Example.Program.Drag(s.x, s.y, to.x, to.y, frames);
        }

        /// <summary>Presses at the first screen point, moves through the others and lets go at the last.</summary>
        static void Wave(params Vector2[] points)
        {
            // The first point gets one pressed frame (f starts at 20); every later point gets 20
            // frames lerped from the one before, f/20 running 0.05 to 1. Passing the same point
            // twice, as P2 does with air, holds the finger still there for 20 frames before the
            // release.
            for (int i = 0; i < points.Length; i++)
                for (int f = i == 0 ? 20 : 1; f <= 20; f++)
                {
                    EngineHost.SetMouse(i == 0 ? points[0] : Vector2.Lerp(points[i - 1], points[i], f / 20f), true);
                    EngineHost.Step();
                }
            EngineHost.SetMouse(points[points.Length - 1], false);
            EngineHost.Step();
        }

        /// <summary>
        /// Pixels in Unity screen space, where y grows upward. Offset(p, 150, -60) is 150 px right
        /// of and 60 px below p's screen point.
        /// </summary>
        static Vector2 Offset(Vector3 world, float dx, float dy) { Vector3 s = ScreenOf(world); return new Vector2(s.x + dx, s.y + dy); }

        /// <summary>A tap on the floor of the play area walks the caterpillar over from the feeding area.</summary>
        static void CallOver()
        {
            Click(ScreenOf(new Vector3(37, 0, -1)));
            // The 30 s cap fails the test instead of waiting forever if the caterpillar never
            // arrives.
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting" && Caterpillar.transform.position.x > 33, 30f));
            SwipeTo("CameraSnapPoint-Play");
        }

        static void OpenLid()
        {
            // Every test presses the lid at this point in its local space, just above and one unit
            // in front of the hinge.
            Click(ScreenOf(Lid.transform.TransformPoint(new Vector3(0, 0.1f, 1))));
            EngineHost.Run(1.5f);
            Assert.Equal(ToyBoxState.Open, Lid.toyBoxState);
        }

        [Fact]
        public void P1_ToyBoxLid()
        {
            // Unpaid, the box stands as a wireframe; a tap on it opens the shop, and the store (told to) sells it.
            StartAtPlay();
            GameObject wireframe = Find("ToyBoxWireframe(Clone)");
            Assert.NotNull(wireframe);
            Assert.Null(Find("ToyBox(Clone)"));
            // Set before the purchase, so the store approves it.
            IAPManager.TestApprovePurchases(true);
            Click(ScreenOf(wireframe.transform.position));
            EngineHost.Run(0.5f);
            Click(Object.FindObjectOfType<IAPMenu>().contentPanel.Find("BuyAllPanel"));
            EngineHost.Run(0.5f);
            // The parent gate asks for a swipe in its instruction text; Asked turns that text into
            // the swipe that passes it.
            Swipe(Asked(Object.FindObjectOfType<NewIAPParentGate>().instructionTextField.text));
            Assert.True(EngineHost.RunUntil(() => PlayerPrefs.GetInt("ToyboxPurchased", 0) == 1 && Find("ToyBox(Clone)") != null, 30f));
            // Not asserted: the wait only lets the camera finish its animation, for up to 60 s,
            // before the wireframe check and the swipe.
            EngineHost.RunUntil(() => PlayerPrefs.GetInt("PicnicBasketPurchased", 0) == 1 && !Object.FindObjectOfType<CameraScript>().animatedByOtherScript, 60f);
            EngineHost.Run(2f);
            Assert.Null(Find("ToyBoxWireframe(Clone)"));
            SwipeTo("CameraSnapPoint-Play");

            // The lid is dragged from its front round to the side: it opens from where it was taken, the toys rise with it.
            Transform maker = Find("BubbleMaker").transform, ball = Find("Ball").transform;
            Vector3 makerPressedIn = maker.position;
            Vector3 hinge = ScreenOf(Lid.transform.position);
            Vector3 front = ScreenOf(Lid.transform.TransformPoint(new Vector3(0, 0.1f, 1)));
            Example.Program.Drag(front.x, front.y, hinge.x + 140, hinge.y + 10, 30);
            EngineHost.Run(1.5f);
            Assert.Equal(ToyBoxState.Open, Lid.toyBoxState);
            Assert.True(Quaternion.Angle(Quaternion.Euler(-110, 0, 0), Lid.transform.localRotation) < 1);
            Assert.True(maker.position.y > makerPressedIn.y + 0.4f);
            Assert.Equal(1, PlayerPrefs.GetInt("ToyBoxOpenFiguredOut", 0));

            // Pushed back down, it shuts and the toys sink into the box.
            Vector3 top = ScreenOf(Lid.transform.TransformPoint(new Vector3(0, 0.1f, 1)));
            Example.Program.Drag(top.x, top.y, hinge.x + 140, hinge.y - 40, 30);
            EngineHost.Run(1.5f);
            Assert.Equal(ToyBoxState.Closed, Lid.toyBoxState);
            // Compared to two decimal places: the toys return to where they were before the lid
            // opened.
            Assert.Equal(makerPressedIn.y, maker.position.y, 2);
            Assert.Equal(Find("BallPressedIn").transform.position.y, ball.position.y, 2);
            NoExceptions();
        }

        [Fact]
        public void P2_Ball()
        {
            StartWithToyBox();
            OpenLid();
            GameObject ball = Find("Ball");
            // Compared with exact equality later: the ball put back must sit at exactly this
            // position.
            Vector3 inBox = ball.transform.position, s = ScreenOf(inBox);

            // Lifted out of the box and let go in the air, it falls to the floor; the caterpillar runs after it.
            Vector2 air = new Vector2(s.x - 150, s.y + 160);
            Wave(s, air, air);
            Assert.Equal("ChasingBall", Activity);
            Assert.True(EngineHost.RunUntil(() => ball.transform.position.y < 0.31f, 3f), ball.transform.position.ToString());

            // It kicks it (that was fun): the ball rolls off, and the caterpillar runs after it and kicks it again.
            Assert.True(EngineHost.RunUntil(() => Data.funHadToday > 0, 30f));
            Vector3 kicked = ball.transform.position;
            EngineHost.Run(1f);
            Assert.True((ball.transform.position - kicked).magnitude > 1, ball.transform.position.ToString());
            Assert.True(EngineHost.RunUntil(() => Data.funHadToday > 1, 10f));

            // Back into the box: the game is over and the caterpillar sits.
            Assert.True(EngineHost.RunUntil(() => Seen(ball, ball.transform.position), 5f));
            DragTo(ball.transform.position, ScreenOf(inBox));
            EngineHost.Run(0.5f);
            Assert.Equal(inBox, ball.transform.position);
            Assert.Equal("Sitting", Activity);
            // Fun must stop rising once the ball is back in the box.
            float fun = Data.funHadToday;
            EngineHost.Run(3f);
            Assert.Equal(fun, Data.funHadToday);
            NoExceptions();
        }

        [Fact]
        public void P3_Bubbles()
        {
            StartWithToyBox();
            OpenLid();
            CallOver();
            GameObject maker = Find("BubbleMaker");
            GameObject[] bubbles = GameObject.FindGameObjectsWithTag("Bubble");
            // The whole pool of 100 exists from the start, blown or not.
            Assert.Equal(100, bubbles.Length);

            // Waved over the caterpillar, it blows bubbles; left in the air, the caterpillar chases and bursts them.
            Vector3 s = ScreenOf(maker.transform.position), c = ScreenOf(Caterpillar.transform.position);
            // A point 72% up the screen over the caterpillar, and 250 px to either side of it, to
            // wave back and forth.
            Vector2 high = new Vector2(c.x, Screen.height * 0.72f), left = high - new Vector2(250, 0), right = high + new Vector2(250, 0);
            Wave(s, high, left, right, left, right, high);
            Assert.Equal("ChasingBubbles", Activity);
            Assert.True(EngineHost.RunUntil(() => Data.funHadToday > 0, 30f));

            // A tap bursts a bubble (the caterpillar, off to its next one, bursts none just now): it goes out of sight, and the
            // burst shows where it was.
            GameObject bubble = bubbles.First(b => b.transform.position.z > -7 && b.transform.position.y > 1 && Seen(b, b.transform.position));
            Vector3 at = bubble.transform.position;
            Click(ScreenOf(at));
            // A burst bubble is moved behind the camera, out of sight.
            Assert.True(bubble.transform.position.z < Camera.main.transform.position.z);
            Assert.True((Find("BubbleBurst").transform.position - at).magnitude < 0.5f);
            NoExceptions();
        }

        [Fact]
        public void P4_Robot()
        {
            StartWithToyBox();
            OpenLid();
            GameObject robot = Find("AndroidRobot");
            Vector3 inBox = robot.transform.position;

            // Taken out and let go over the floor, it falls, walks and turns; the caterpillar runs after it.
            DragTo(inBox, Offset(inBox, 150, -60));
            Assert.Equal("ChasingRobot", Activity);
            EngineHost.Run(1f);
            // Landed on the floor at y 0, to three decimal places.
            Assert.Equal(0f, robot.transform.position.y, 3);
            Assert.True(robot.GetComponent<AndroidRobot>().isWalking);
            Vector3 landed = robot.transform.position;
            float heading = robot.transform.eulerAngles.y;
            EngineHost.Run(0.5f);
            Assert.True((robot.transform.position - landed).magnitude > 0.3f);
            // DeltaAngle wraps at 360, so a turn from 355° to 5° counts as 10°, not 350°.
            Assert.True(EngineHost.RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(heading, robot.transform.eulerAngles.y)) > 10, 6f));
            Assert.True(EngineHost.RunUntil(() => (Caterpillar.transform.position - robot.transform.position).magnitude < 1, 20f));

            // Back into the box (where it can be seen and grabbed): it stops there, and the caterpillar sits.
            Assert.True(EngineHost.RunUntil(() => Seen(robot, robot.transform.position + Vector3.up * 0.7f), 10f));
            // Grabbed 0.7 above its origin, the same point that had to be in view before the drag.
            DragTo(robot.transform.position + Vector3.up * 0.7f, ScreenOf(inBox));
            EngineHost.Run(0.5f);
            Assert.Equal(inBox, robot.transform.position);
            Assert.False(robot.GetComponent<AndroidRobot>().isWalking);
            Assert.Equal("Sitting", Activity);
            NoExceptions();
        }

        [Fact]
        public void P5_LadyBug()
        {
            StartWithToyBox();
            OpenLid();
            CallOver();
            GameObject bug = Find("LadyBug");
            Vector3 inBox = bug.transform.position;
            DragTo(inBox, Offset(inBox, -250, -80));
            EngineHost.Run(1f);
            Assert.Equal(0f, bug.transform.position.y, 3);
            Vector3 landed = bug.transform.position;
            EngineHost.Run(1f);
            Assert.True((bug.transform.position - landed).magnitude > 1);

            // Crawling about, it bumps into the caterpillar (or, having circled it till it ran down, once poked): it jumps away,
            // turns to the bug, and that was fun.
            Assert.True(EngineHost.RunUntil(() => Activity == "BeingHitByLadyBug", 60f), Activity);
            Assert.True(EngineHost.RunUntil(() => Data.funHadToday > 0, 20f));
            Assert.Same(bug.transform, Caterpillar.GetComponent<CaterpillarAI>().objectOfInterest);

            // When the bug has run down, the caterpillar goes to check on it, and its poke sets it off again. (Still running off
            // from a last bump as the bug ran down, it misses that: a tap sets the bug off once more.)
            for (int i = 0; !EngineHost.RunUntil(() => Activity == "CheckingOnLadyBug", 30f); i++)
            {
                Assert.True(i < 2);
                Click(ScreenOf(bug.transform.position));
            }
            Vector3 still = bug.transform.position;
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 20f));
            Assert.True(EngineHost.RunUntil(() => (bug.transform.position - still).magnitude > 0.5f, 2f));
            NoExceptions();
        }

        [Fact]
        public void P6_Vine()
        {
            StartWithToyBox();
            OpenLid();
            Vine vine = Find("Vine").GetComponent<Vine>();
            Transform snap = Find("VineSnapToObject").transform;
            var caterpillar = Caterpillar.GetComponent<CaterpillarAI>();
            Assert.DoesNotContain(caterpillar.snapTransforms, t => t == snap);

            // Pulled up out of the box, it snaps to the ceiling and hangs there: the caterpillar can be put on it.
            Vector3 s = ScreenOf(vine.transform.position);
            Example.Program.Drag(s.x, s.y, s.x, s.y + 250, 20);
            EngineHost.Run(1f);
            Assert.Equal(Find("VineCeiling").transform.position, vine.transform.position);
            Assert.Contains(caterpillar.snapTransforms, t => t == snap);
            Assert.Same(vine.chain[6].transform, caterpillar.objectOfInterest);

            // The chain falls open and comes to hang straight down; the caterpillar is lifted and dropped on its snap point.
            EngineHost.Run(3f);
            // Hanging straight down, the sixth link rests six units below the top, compared to one
            // decimal place.
            Assert.Equal(vine.transform.position.y - 6, vine.chain[6].transform.position.y, 1);
            Vector3 from = ScreenOf(Caterpillar.transform.position + Vector3.up * 0.3f), to = ScreenOf(snap.position);
            // Let go 20 px right of and 10 px above the snap point, close enough to snap.
            Example.Program.Drag(from.x, from.y, to.x + 20, to.y + 10, 40);
            Assert.True(EngineHost.RunUntil(() => Activity == "HangingOnVine", 3f), Activity);
            Assert.Same(snap, Caterpillar.transform.parent);
            Assert.True(Caterpillar.transform.position.y < 5);

            // Swung up to the side by a finger and let go, it swings back down through the bottom: that was fun.
            Vector3 c = ScreenOf(Caterpillar.transform.position + Vector3.up * 0.3f);
            Example.Program.Drag(c.x, c.y, c.x + 200, c.y + 60, 20);
            // Read right after the drag with no frames run, so this is still the swing held by the
            // finger.
            Assert.True(Caterpillar.transform.position.y > 5, Caterpillar.transform.position.ToString());
            // No fun before the release; the swing back down through the bottom is what counts.
            Assert.Equal(0f, Data.funHadToday);
            Assert.True(EngineHost.RunUntil(() => Data.funHadToday == 1f, 3f));
            Assert.True(Caterpillar.transform.position.y < 5);
            NoExceptions();
        }

        [Fact]
        public void P7_Balloons()
        {
            StartAtPlay();
            GameObject stall = GameObject.FindWithTag("BaloonStall");
            Assert.Same(stall, Find("BaloonStall"));

            // Each tap on the stall brings the caterpillar over and offers a free balloon in the shop's menu.
            for (int n = 1; n <= 3; n++)
            {
                Click(ScreenOf(stall.transform.position + Vector3.up * 1.5f));
                Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<IAPMenu>() != null, 30f), Activity);
                EngineHost.Run(0.5f);
                // The game is paused while the shop's menu is open.
                Assert.Equal(0f, Time.timeScale);
                IAPMenuButton free = Object.FindObjectOfType<IAPMenu>().contentPanel.Find("BalloonPanel").GetComponent<IAPMenuButton>();
                Assert.Equal("FREE", free.price.text);
                Click(free);
                // The free balloon closes the menu on the same click.
                Assert.Null(Object.FindObjectOfType<IAPMenu>());
                EngineHost.Run(1.5f);
                Assert.Equal(n, stall.GetComponent<BaloonStall>().baloons.Length);
            }

            // Three lift the caterpillar.
            Assert.Equal("FloatingOnBaloons", Activity);
            EngineHost.Run(4f);
            Assert.True(Caterpillar.transform.position.y > 2);

            // A tap pops one; the caterpillar comes down with the other two and sits.
            GameObject baloon = stall.GetComponent<BaloonStall>().baloons[1];
            Click(ScreenOf(baloon.GetComponent<Baloon>().baloonTransform.position));
            EngineHost.Run(0.5f);
            // Unity's overloaded == reports a destroyed object as null while the C# reference is
            // still set, so Assert.Null would not see the popped balloon as gone.
            Assert.True(baloon == null);
            Assert.Equal(2, stall.GetComponent<BaloonStall>().baloons.Length);
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 20f), Activity);
            Assert.Equal(0f, Caterpillar.transform.position.y, 1);
            NoExceptions();
        }

        [Theory]
        [InlineData(-70f, ToyBoxState.Closed)] // let go twenty degrees open, it falls shut
        [InlineData(-20f, ToyBoxState.Open)]   // seventy degrees open, it swings right open
        public void LidOpensOncePastThirtyDegrees(float fingerAngle, ToyBoxState settles)
        {
            StartWithToyBox();
            Vector3 hinge = ScreenOf(Lid.transform.position), front = ScreenOf(Lid.transform.TransformPoint(new Vector3(0, 0.1f, 1)));
            float a = fingerAngle * Mathf.Deg2Rad;
            // The finger ends 100 px from the hinge at fingerAngle on screen. For -70° that is
            // (+34, -94) px, below and just right of the hinge; for -20° it is (+94, -34) px.
            Example.Program.Drag(front.x, front.y, hinge.x + 100 * Mathf.Cos(a), hinge.y + 100 * Mathf.Sin(a), 30);
            EngineHost.Run(1.5f);
            Assert.Equal(settles, Lid.toyBoxState);
        }

        [Fact]
        public void LockedBoxLidLiftsOnlyTheWireframeToys()
        {
            StartAtPlay();
            // The locked box shows wireframe toys; only these move with its lid.
            Transform maker = Find("BubbleMakerWF").transform, link = Find("VineFW").GetComponent<VineFW>().chain[1].transform;
            float pressedIn = maker.position.y;
            OpenLid();
            Assert.True(maker.position.y > pressedIn + 0.4f);
            // 140° with the lid open and 160° with it shut, each to one decimal place.
            Assert.Equal(140f, link.localEulerAngles.z, 1);
            // A tap on the locked lid opens it without opening the shop.
            Assert.Null(Object.FindObjectOfType<IAPMenu>());
            Click(ScreenOf(Lid.transform.TransformPoint(new Vector3(0, 0.1f, 1))));
            EngineHost.Run(1.5f);
            Assert.Equal(ToyBoxState.Closed, Lid.toyBoxState);
            Assert.Equal(pressedIn, maker.position.y, 2);
            Assert.Equal(160f, link.localEulerAngles.z, 1);
        }

        [Fact]
        public void BallLostOffScreenComesBackAndTheChaseStops()
        {
            StartWithToyBox();
            OpenLid();
            GameObject ball = Find("Ball");
            DragTo(ball.transform.position, Offset(ball.transform.position, -400, -150));
            Assert.Equal("ChasingBall", Activity);
            // Thrown hard to the left, it flies out of sight: it comes back in front of the play area's left side.
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 5f), Activity);
            // Exact position and zero velocity: the ball is placed there, not left rolling.
            Assert.Equal(new Vector3(34, 1, 2.5f), ball.transform.position);
            Assert.Equal(Vector3.zero, ball.GetComponent<Rigidbody>().velocity);
            Assert.Equal("Sitting", Activity);
            EngineHost.Run(0.5f);
            Vector3 sat = Caterpillar.transform.position;
            EngineHost.Run(2f);
            // Unchanged over 2 s, so the chase has really stopped.
            Assert.Equal(sat, Caterpillar.transform.position);
        }

        [Fact]
        public void AFewBubblesAreNotChased()
        {
            // The caterpillar watches every fourth bubble of the pool: the first three blown are not among them.
            StartWithToyBox();
            OpenLid();
            GameObject maker = Find("BubbleMaker");
            DragTo(maker.transform.position, Offset(maker.transform.position, 0, 200));
            // Counts bubbles with z above -20 as blown. A burst one is sent behind the camera, as
            // P3 checks.
            int blown = GameObject.FindGameObjectsWithTag("Bubble").Count(b => b.transform.position.z > -20);
            Assert.InRange(blown, 1, 3);
            Assert.Equal("Sitting", Activity);
        }

        [Fact]
        public void BumpedRobotIsPushedOffTalksAndRunsDown()
        {
            StartWithToyBox();
            OpenLid();
            GameObject robot = Find("AndroidRobot");
            DragTo(robot.transform.position, Offset(robot.transform.position, 150, -60));
            EngineHost.Run(1f);
            var script = robot.GetComponent<AndroidRobot>();
            // The bump goes straight to the handler, not through physics. The contact normal is
            // Vector3.back (0, 0, -1), so the push is expected to lower z, as checked below.
            var hit = new Collision { collider = Caterpillar.GetComponent<Collider>(), contacts = new[] { new ContactPoint { point = robot.transform.position, normal = Vector3.back } } };
            robot.SendMessage("OnCollisionEnter", hit);
            Assert.False(script.isWalking);
            Assert.Equal(RigidbodyConstraints.None, robot.GetComponent<Rigidbody>().constraints);
            Assert.True(script.voicesAS.isPlaying);
            Vector3 bumped = robot.transform.position;
            EngineHost.Run(1.5f);
            Vector3 pushed = robot.transform.position;
            Assert.True(pushed.z < bumped.z - 0.1f, pushed.ToString());   // pushed back along the bump, it slides to a stop
            EngineHost.Run(2f);
            // Still exactly in place 2 s later: it slid to a stop.
            Assert.Equal(pushed, robot.transform.position);
            Assert.True(robot.GetComponent<AudioSource>().volume < 0.1f);
            Assert.False(robot.GetComponent<Animation>()["AndroidRobotWalk-Legs"].enabled);
        }

        [Fact]
        public void OnlyTheCaterpillarMakesTheLadyBugBump()
        {
            StartWithToyBox();
            OpenLid();
            GameObject bug = Find("LadyBug"), body = Find("LadyBugBody");
            var caterpillarHit = new Collision { collider = Caterpillar.GetComponent<Collider>() };
            // The handler is on the body child, not the bug's root.
            body.SendMessage("OnCollisionEnter", caterpillarHit);
            // Still in the box, the bug does not bump even the caterpillar.
            Assert.Equal("Sitting", Activity); // still in the box: it crawls nowhere and bumps nothing

            DragTo(bug.transform.position, Offset(bug.transform.position, -250, -80));
            EngineHost.Run(0.5f);   // on the floor, setting off
            // A floor contact must not count as a bump.
            body.SendMessage("OnCollisionEnter", new Collision { collider = Find("Floor").GetComponent<Collider>() });
            Assert.Equal("Sitting", Activity);
            body.SendMessage("OnCollisionEnter", caterpillarHit);
            Assert.Equal("BeingHitByLadyBug", Activity);
        }

        [Fact]
        public void VineGoesBackIntoTheBoxUnlessPulledUpFarEnough()
        {
            StartWithToyBox();
            OpenLid();
            Vine vine = Find("Vine").GetComponent<Vine>();
            Transform snap = Find("VineSnapToObject").transform;
            var caterpillar = Caterpillar.GetComponent<CaterpillarAI>();
            Vector3 inBox = vine.transform.position, s = ScreenOf(inBox);
            // Only 100 px up, short of the 250 px that snaps it to the ceiling in P6, so it drops
            // back into the box.
            Example.Program.Drag(s.x, s.y, s.x, s.y + 100, 20);
            EngineHost.Run(0.5f);
            Assert.Equal(inBox, vine.transform.position);
            Assert.Null(caterpillar.objectOfInterest);
            Assert.DoesNotContain(caterpillar.snapTransforms, t => t == snap);

            // From the ceiling, pulled down low enough, it goes back too and the caterpillar can no longer hang on it.
            Example.Program.Drag(s.x, s.y, s.x, s.y + 250, 20);
            EngineHost.Run(1f);
            Assert.Contains(caterpillar.snapTransforms, t => t == snap);
            EngineHost.Run(3f);
            // Dragged by a middle link to half the screen height, low enough to send the vine
            // back.
            DragTo(vine.chain[3].transform.position, new Vector2(s.x, Screen.height * 0.5f));
            EngineHost.Run(0.5f);
            Assert.Equal(inBox, vine.transform.position);
            Assert.DoesNotContain(caterpillar.snapTransforms, t => t == snap);
        }

        [Fact]
        public void WithEverythingBoughtTheStallHandsBalloonsOverAtMostThree()
        {
            // Everything bought from the shop, the day starts again from the saved prefs.
            StartAtPlay();
            // Buy-all must be recorded in the prefs before the day restarts, because the restart
            // reads them.
            Buy("BuyAll");
            Assert.True(EngineHost.RunUntil(() => PlayerPrefs.GetInt("BuyAllPurchased", 0) == 1, 5f));
            StartAtPlay();
            var stall = Find("BaloonStall").GetComponent<BaloonStall>();
            for (int n = 1; n <= 4; n++)
            {
                Click(ScreenOf(stall.transform.position + Vector3.up * 1.5f));
                // The result is not asserted: on the fourth tap the count never reaches four, so
                // this waits out the full 30 s and the check below expects Mathf.Min(4, 3) = 3.
                EngineHost.RunUntil(() => stall.baloons.Length == n, 30f);
                // With everything bought, the stall hands over balloons with no menu.
                Assert.Null(Object.FindObjectOfType<IAPMenu>());
                Assert.Equal(Mathf.Min(n, 3), stall.baloons.Length);
            }
            Assert.Equal("FloatingOnBaloons", Activity);
        }
    }
}
