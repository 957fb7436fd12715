// Jobs A1-A4: input, camera, the start of a day, walking to a tapped point.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A test's own receiver, put on a scene object to see what TapAndSwipeController sends it.</summary>
    public class MessageRecorder : MonoBehaviour
    {
        /// <summary>
        /// The handlers are reached by message name, so they stay private and must keep these exact
        /// names and signatures.
        /// </summary>
        public readonly List<string> received = new List<string>();
        public ArgumentTouch lastTouch;
        void OnFingerDown(ArgumentTouch t) { received.Add("OnFingerDown"); lastTouch = t; }
        void OnFingerDrag(ArgumentTouch t) { received.Add("OnFingerDrag"); }
        void OnFingerUp(ArgumentTouch t) { received.Add("OnFingerUp"); lastTouch = t; }
        void OnFingerUpAsButton() { received.Add("OnFingerUpAsButton"); }
        void TouchGestureStart(ArgumentTouch t) { received.Add("TouchGestureStart"); }
        void TouchGestureEnd(ArgumentTouch t) { received.Add("TouchGestureEnd"); }
    }

    public class CoreTests : Scene
    {
        /// <summary>A collider in sight of the first day's camera that records the input messages it gets.</summary>
        static MessageRecorder Probe()
        {
            // The BoxCollider is what lets touches hit the probe; the position is within the first
            // day's camera view.
            var box = new GameObject("Probe", typeof(BoxCollider), typeof(MessageRecorder));
            box.transform.position = new Vector3(-20, 1, -4);
            return box.GetComponent<MessageRecorder>();
        }

        [Fact]
        public void A1_TouchAndMouseReachTheWorld()
        {
            StartGame(("LastDayCompleted", 1));
            var probe = Probe();
            Vector3 screen = ScreenOf(probe.transform.position);

            Click(screen);
            // A click gives a down, at least one drag, then an up followed by an up-as-button.
            Assert.Equal("OnFingerDown", probe.received[0]);
            Assert.Contains("OnFingerDrag", probe.received);
            Assert.Equal(new[] { "OnFingerUp", "OnFingerUpAsButton" }, probe.received.GetRange(probe.received.Count - 2, 2));
            // The touch keeps the clicked screen x. Its world point falls within 0.9 of the
            // probe's centre.
            Assert.Equal(screen.x, probe.lastTouch.touch.position.x, 2);
            Assert.True((probe.lastTouch.touch.worldPosition - probe.transform.position).magnitude < 0.9f);

            var camera = Camera.main.gameObject.AddComponent<MessageRecorder>();
            // A click near the top-left corner hits nothing in the world, so the gesture messages
            // go to the camera instead.
            Click(new Vector3(5, Screen.height - 5, 0));
            Assert.Contains("TouchGestureStart", camera.received);
            Assert.Contains("TouchGestureEnd", camera.received);

            // The main menu open stops the world's input.
            probe.received.Clear();
            OpenMainMenu();
            Click(screen);
            Assert.Empty(probe.received);
        }

        [Fact]
        public void A1_TouchEndedReachesTheObjectOfItsOwnFinger()
        {
            StartGame(("LastDayCompleted", 1));
            var probe = Probe();
            Vector2 on = ScreenOf(probe.transform.position), off = new Vector2(5, Screen.height - 5);
            // Finger 1 goes down on the probe while finger 0 touches the sky; finger 0 lifts first.
            EngineHost.SetTouches(new Touch { fingerId = 0, position = off, phase = TouchPhase.Began }, new Touch { fingerId = 1, position = on, phase = TouchPhase.Began });
            EngineHost.Step();
            // Finger 0 ending here must not end finger 1's touch on the probe.
            EngineHost.SetTouches(new Touch { fingerId = 0, position = off, phase = TouchPhase.Ended }, new Touch { fingerId = 1, position = on, phase = TouchPhase.Stationary });
            EngineHost.Step();
            EngineHost.SetTouches(new Touch { fingerId = 1, position = on, phase = TouchPhase.Ended });
            EngineHost.Step();
            EngineHost.SetTouches();
            // Count - 2, because the up-as-button message follows the up.
            Assert.Equal("OnFingerUp", probe.received[probe.received.Count - 2]);
            // The last up the probe got belongs to finger 1, in its Ended phase.
            Assert.Equal(1, probe.lastTouch.touch.fingerId);
            Assert.Equal(TouchPhase.Ended, probe.lastTouch.touch.phase);
        }

        [Fact]
        public void A1_ADragEndsWhileAnotherFingerHoldsAButton()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            var probe = Probe();
            Vector2 on = ScreenOf(probe.transform.position), corner = ShopCorner, off = new Vector2(5, Screen.height - 5);
            // Finger 0 drags the probe; finger 1 holds the shop's corner button while finger 0 lifts, then slides off it and lifts.
            EngineHost.SetTouches(new Touch { fingerId = 0, position = on, phase = TouchPhase.Began });
            EngineHost.Step();
            EngineHost.SetTouches(new Touch { fingerId = 0, position = on, phase = TouchPhase.Stationary }, new Touch { fingerId = 1, position = corner, phase = TouchPhase.Began });
            EngineHost.Step();
            EngineHost.SetTouches(new Touch { fingerId = 0, position = on, phase = TouchPhase.Ended }, new Touch { fingerId = 1, position = corner, phase = TouchPhase.Stationary });
            EngineHost.Step();
            EngineHost.SetTouches(new Touch { fingerId = 1, position = off, phase = TouchPhase.Ended });
            EngineHost.Step();
            EngineHost.SetTouches();
            EngineHost.Step();
            // Finger 0's lift ends the drag and sends the button message even though finger 1 is
            // still down on the shop button.
            Assert.Equal(new[] { "OnFingerUp", "OnFingerUpAsButton" }, probe.received.GetRange(probe.received.Count - 2, 2));
            // A later tap on the sky reaches the probe no more.
            int count = probe.received.Count;
            Tap(off);
            // An unchanged count shows the probe no longer holds a drag.
            Assert.Equal(count, probe.received.Count);
        }

        [Fact]
        public void A1_ACanceledTouchEndsItsDrag()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            var probe = Probe();
            Vector2 on = ScreenOf(probe.transform.position);
            EngineHost.SetTouches(new Touch { fingerId = 0, position = on, phase = TouchPhase.Began });
            EngineHost.Step();
            // The system takes the touch away: the probe is let go, and a later tap on the sky reaches it no more.
            EngineHost.SetTouches(new Touch { fingerId = 0, position = on, phase = TouchPhase.Canceled });
            EngineHost.Step();
            EngineHost.SetTouches();
            EngineHost.Step();
            Assert.Equal("OnFingerUp", probe.received[probe.received.Count - 1]);
            int count = probe.received.Count;
            Tap(new Vector2(5, Screen.height - 5));
            Assert.Equal(count, probe.received.Count);
        }

        [Fact]
        public void A2_SwipeTheCameraBetweenAreas()
        {
            // The egg state does not apply here.
            StartGame(("Hatched", 1)); // the egg holds the camera until it hatches
            Assert.Equal("CameraSnapPoint-Feeding", CameraScript.currentSnapPointName);
            // The first day's third food shows the garden: the camera flies there.
            Eat(3);
            Assert.True(EngineHost.RunUntil(() => TapAndSwipeController.inputEnabled && CameraScript.currentSnapPointName == "CameraSnapPoint-Garden", 10f));
            // Snap points sit at x 0 (Feeding), 20 (Garden) and 40 (Play).
            Assert.Equal(20f, Camera.main.transform.position.x, 1);

            // A swipe goes to the next area; a short slow drag settles back to where it was.
            Pan(400, 700);
            Assert.Equal("CameraSnapPoint-Feeding", CameraScript.currentSnapPointName);
            Assert.Equal(0f, Camera.main.transform.position.x, 1);
            Pan(500, 540, 60);
            Assert.Equal("CameraSnapPoint-Feeding", CameraScript.currentSnapPointName);
        }

        [Fact]
        public void CameraResetAtOnceGivesTheCameraBackToTheSwipes()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            var cameraScript = Camera.main.GetComponent<CameraScript>();
            // No input asks for a reset with no time: called directly, it ends at once and frees the camera.
            cameraScript.resetToDefault(0f);
            Assert.False(cameraScript.animatedByOtherScript);
            // The zoom after it keeps the camera until a reset frees it.
            cameraScript.zoomToEgg(0.5f);
            EngineHost.Run(1f);
            Assert.True(cameraScript.animatedByOtherScript);
        }

        [Fact]
        public void A3_StartADay()
        {
            StartGame();
            Assert.Equal("Main", Application.loadedLevelName);
            Assert.Equal(0, GameData.day);
            Assert.NotNull(GameObject.Find("HatchScene"));
            // Day 0 before hatching has no hatched flag, so the hatch scene is present.
            Assert.Equal("DND", CaterpillarAI.currentActivity);

            StartGame(("LastDayCompleted", 3), ("Hatched", 1));
            Assert.Equal("Main", Application.loadedLevelName);
            Assert.Equal(3, GameData.day);
            Assert.True(GameData.hatched);
            Assert.Null(GameObject.Find("HatchScene"));
            var gameData = Data;
            // A day's start sets the weight from dailyStartingWeight indexed by that day, here 3.
            Assert.Equal(gameData.dailyStartingWeight[3], Caterpillar.GetComponent<CaterpillarBody>().weight);
            Assert.Equal("Sleeping", CaterpillarAI.currentActivity);
        }

        [Fact]
        public void A4_WalkToATappedPoint()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            WakeUp();
            // The tap takes it off the bed, then it walks over the floor until it is within endWalkZone of the point.
            Vector3 target = new Vector3(-12, 0, -3);
            Click(ScreenOf(target));
            Assert.True(EngineHost.RunUntil(() => CaterpillarAI.currentActivity == "NavigatingOnFloor", 5f), CaterpillarAI.currentActivity);
            Vector3 start = Caterpillar.transform.position;
            Assert.True(EngineHost.RunUntil(() => CaterpillarAI.currentActivity == "Sitting", 20f), CaterpillarAI.currentActivity);
            Vector3 at = Caterpillar.transform.position;
            Assert.True(Vector3.Distance(start, at) > 2f, "walked from " + start + " to " + at);
            // The distance is measured in the floor plane (x, z); stopping within endWalkZone
            // leaves it 2.5 to 3.1 away from the point.
            Assert.InRange(new Vector2(at.x - target.x, at.z - target.z).magnitude, 2.5f, 3.1f);
            EngineHost.Run(1f);
            // Once sitting it must not drift.
            Assert.Equal(at, Caterpillar.transform.position);

            // Sitting there, another tap walks it on; it turns from where it faced, without a jump.
            Vector3 next = new Vector3(-20, 0, -4);
            float facing = Caterpillar.transform.eulerAngles.y;
            Click(ScreenOf(next));
            // DeltaAngle folds the wrap at 360 degrees, so headings of 359 and 1 differ by 2, not
            // 358.
            Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(facing, Caterpillar.transform.eulerAngles.y)), 0f, 5f);
            Assert.True(EngineHost.RunUntil(() => CaterpillarAI.currentActivity == "NavigatingOnFloor", 5f), CaterpillarAI.currentActivity);
            Assert.True(EngineHost.RunUntil(() => CaterpillarAI.currentActivity == "Sitting", 20f), CaterpillarAI.currentActivity);
            Assert.InRange(new Vector2(Caterpillar.transform.position.x - next.x, Caterpillar.transform.position.z - next.z).magnitude, 2.5f, 3.1f);
        }

        [Fact]
        public void NewArea_OpensOnItsDayOnceHalfTheFoodIsEaten_AndStaysOpenFromItsFlag()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Assert.Null(GameObject.Find("CameraSnapPoint-Play"));
            GetUp();
            Eat(1);   // a quarter of day 1's food: nothing opens yet
            Assert.Null(GameObject.Find("CameraSnapPoint-Play"));
            Eat(1);   // half of it: the play area opens, the camera flies there and the toy box hint starts
            // Input is cut while the camera flies to the new area and comes back when it arrives.
            Assert.True(EngineHost.RunUntil(() => !TapAndSwipeController.inputEnabled, 1f));
            Assert.True(EngineHost.RunUntil(() => TapAndSwipeController.inputEnabled, 10f));
            Assert.Equal("CameraSnapPoint-Play", CameraScript.currentSnapPointName);
            Assert.Equal(40f, Camera.main.transform.position.x, 1);
            // The hint hand starting means it has left z = -30.
            Assert.True(EngineHost.RunUntil(() => Mathf.Abs(GameObject.Find("HintHand").transform.position.z + 30f) > 0.01f, 3f));

            // The next day the play area is open from its flag, and the water area is the one introduced.
            StartGame(("LastDayCompleted", 2));
            Assert.NotNull(GameObject.Find("CameraSnapPoint-Play"));
            Assert.Null(GameObject.Find("CameraSnapPoint-Water-a"));
            GetUp();
            Eat(3);
            Assert.True(EngineHost.RunUntil(() => TapAndSwipeController.inputEnabled && CameraScript.currentSnapPointName == "CameraSnapPoint-Water-a", 12f));
            Assert.NotNull(GameObject.Find("CameraSnapPoint-Water-b"));
            Assert.Equal(1, PlayerPrefs.GetInt("WaterAreaIntroduced"));

            // Day 3 the paint area, not bought: shown, the caterpillar brought over, input back, and no paint hints (no bucket yet).
            StartGame(("LastDayCompleted", 3));
            GetUp();
            Eat(3);
            Assert.True(EngineHost.RunUntil(() => TapAndSwipeController.inputEnabled && CameraScript.currentSnapPointName == "CameraSnapPoint-Paint", 30f));
            EngineHost.Run(1f);
            NoExceptions();
        }

        [Fact]
        public void OSVersion_ReadsTheWholeVersionNumber()
        {
            // Nothing in the scenes asks it yet: the version number is read whole, not by its first digit.
            Assert.Equal(10.3f, OSVersion.GetIOSVersion("iPhone OS 10.3.1"));
            Assert.Equal(9f, OSVersion.GetIOSVersion("iOS 9"));
        }

        /// <summary>Pulls ripe fruits off the tree by drags downwards; the caterpillar eats them and sits down.</summary>
        static void Eat(int fruits)
        {
            var gameData = Data;
            // The target count is taken before pulling, from the food eaten so far today.
            int eaten = gameData.foodsEatenToday + fruits;
            for (int i = 0; i < fruits; i++) PullFruit();
            // Up to 60 s lets the caterpillar walk to each fruit and eat it.
            Assert.True(EngineHost.RunUntil(() => gameData.foodsEatenToday == eaten && CaterpillarAI.currentActivity == "Sitting", 60f), CaterpillarAI.currentActivity);
        }

        /// <summary>The morning: out of bed, and a swipe goes to the fruit tree.</summary>
        void GetUp()
        {
            GetOutOfBed();
            Pan(700, 400);
        }
    }
}
