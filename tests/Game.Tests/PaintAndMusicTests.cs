// Jobs M1-M5: paint on the canvas, save the painting, music shapes, background music, hints.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PaintAndMusicTests : Scene
    {
        /// <summary>Buys an item through the game's flow after the parent gate: the store stand-in approves this one purchase.</summary>
        static void Buy(string item)
        {
            IAPManager.TestApprovePurchases(true);
            GameObject icm = GameObject.Find("IAPContentManager");
            icm.SendMessage("initiatePurchaseProcess", icm.GetComponent<IAPContentManager>().iapItems.First(i => i.iapName == item));
            EngineHost.Run(5f);
        }

        static GameObject CanvasGO { get { return GameObject.FindWithTag("Canvas"); } }
        static Texture2D CanvasTexture { get { return (Texture2D)CanvasGO.GetComponent<Renderer>().material.mainTexture; } }

        /// <summary>Taps the canvas near a texture coordinate (the quad is 5 x 2.5 units); returns the one the tap hits.</summary>
        static Vector2 TapCanvas(Vector2 uv)
        {
            Vector3 screen = ScreenOf(CanvasGO.transform.TransformPoint(new Vector3((uv.x - 0.5f) * 5f, (uv.y - 0.5f) * 2.5f, 0)));
            CanvasGO.GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(screen), out RaycastHit hit, 100f);
            Click(screen);
            return hit.textureCoord;
        }

        /// <summary>The canvas pixels a splat texture paints at uv once dry: those under its pixels with any paint left.</summary>
        static HashSet<int> Under(Texture2D splat, Vector2 uv, float wetness)
        {
            var set = new HashSet<int>();
            int x0 = Mathf.FloorToInt(uv.x * 1024 - splat.width * 0.5f), y0 = Mathf.FloorToInt(uv.y * 512 - splat.height * 0.5f);
            for (int y = 0; y < splat.height; y++)
                for (int x = 0; x < splat.width; x++)
                    if (splat.GetPixel(x, y).a > wetness && x0 + x >= 0 && x0 + x < 1024 && y0 + y >= 0 && y0 + y < 512) set.Add((y0 + y) * 1024 + x0 + x);
            return set;
        }

        /// <summary>The wetness of a splat's (maxWetIndex 120, 90 frames) or a first fingerprint's (40 frames) last frame.</summary>
        static float LastWetness(int frames, int max, float scale, float dryness)
        {
            float wetness = 1 - ((frames - 1) * 1f) / (max * 1f);
            wetness *= wetness;
            wetness *= wetness;
            return wetness * scale + dryness;
        }

        static HashSet<int> Painted(Texture2D tex, Color paint)
        {
            Color[] px = tex.GetPixels(0);
            return new HashSet<int>(Enumerable.Range(0, px.Length).Where(i => px[i] == paint));
        }

        [Fact]
        public void M1_TapsPaintSplatsAndFingerprints()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Assert.Equal(1, PaintingCanvas.splatCount);   // the locked canvas's teaser splat
            Buy("PaintSection");
            Assert.Equal(0, PaintingCanvas.splatCount);
            Assert.Equal("CameraSnapPoint-Paint", CameraScript.currentSnapPointName);
            var splats = CanvasGO.GetComponent<PaintingCanvas>().splatTextures;

            Vector2 uv = TapCanvas(new Vector2(0.3f, 0.5f));
            EngineHost.Run(2f);
            HashSet<int> red = Painted(CanvasTexture, Color.red);
            Assert.Contains(splats, s => Under(s, uv, LastWetness(90, 120, 1, 0)).SetEquals(red));
            Assert.True(PaintingCanvas.newSplatMade);

            // No paint left on the finger's load: a tap on dry canvas leaves a fingerprint in the same colour.
            Vector2 uv2 = TapCanvas(new Vector2(0.8f, 0.4f));
            EngineHost.Run(1f);
            var fresh = Painted(CanvasTexture, Color.red);
            fresh.ExceptWith(red);
            Assert.Contains(CanvasGO.GetComponent<PaintingCanvas>().fingerPrintTextures, f => Under(f, uv2, LastWetness(40, 40, 0.2f, 1 - (1f - 0.2f))).SetEquals(fresh));
            Assert.Equal(2, PaintingCanvas.splatCount);
        }

        [Fact]
        public void M1_SlowDevicesPaintTheSameSplatClippedAtTheEdge()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            var teaser = CanvasGO.GetComponent<PaintingCanvas>().splatTextures[3];
            Assert.True(Under(teaser, new Vector2(0.9f, 0.5f), 0.04f).SetEquals(Painted(CanvasTexture, Color.red)));
            Buy("PaintSection");
            // At 30 frames a second the canvas groups the splat's pixels by wetness (OptimizePainting).
            EngineHost.Run(1f, 1f / 30f);
            Vector2 uv = TapCanvas(new Vector2(0.985f, 0.02f));
            EngineHost.Run(4f, 1f / 30f);
            Assert.Contains(EngineHost.log, l => l.Contains("Making optimized splat"));
            HashSet<int> red = Painted(CanvasTexture, Color.red);
            Assert.Contains(CanvasGO.GetComponent<PaintingCanvas>().splatTextures, s => Under(s, uv, LastWetness(89, 120, 1, 0)).SetEquals(red));
            Assert.Contains(1023, red.Select(i => i % 1024));
            Assert.Contains(0, red.Select(i => i / 1024));
        }

        [Fact]
        public void M1_FingerprintsFadeUntilTheFingerDipsInWetPaint()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Buy("PaintSection");
            var canvas = CanvasGO.GetComponent<PaintingCanvas>();
            Vector2 splat = TapCanvas(new Vector2(0.5f, 0.5f));
            EngineHost.Run(2f);
            System.Func<Vector2, int, bool> print = (at, nth) =>
            {
                var before = Painted(CanvasTexture, Color.red);
                Vector2 uv = TapCanvas(at);
                EngineHost.Run(1f);
                var fresh = Painted(CanvasTexture, Color.red);
                fresh.ExceptWith(before);
                float intensity = 1f;
                for (int i = 0; i < nth; i++) intensity -= 0.2f;
                return canvas.fingerPrintTextures.Any(f => Under(f, uv, LastWetness(40, 40, 0.2f, 1 - intensity)).SetEquals(fresh));
            };
            Assert.True(print(new Vector2(0.1f, 0.2f), 1));
            Assert.True(print(new Vector2(0.1f, 0.8f), 2));
            // A tap on the wet splat takes up its paint instead of printing: the next print is a full one again.
            var before2 = Painted(CanvasTexture, Color.red);
            TapCanvas(splat);
            EngineHost.Run(1f);
            Assert.True(before2.SetEquals(Painted(CanvasTexture, Color.red)));
            Assert.True(print(new Vector2(0.9f, 0.8f), 1));
        }

        [Fact]
        public void M2_SaveThePaintingOnTheEasel()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Buy("PaintSection");
            TapCanvas(new Vector2(0.5f, 0.5f));
            EngineHost.Run(2f);
            HashSet<int> red = Painted(CanvasTexture, Color.red);
            Assert.NotEmpty(red);

            GameObject picture = GameObject.Find("EaselPicture");
            Click(ScreenOf(picture.transform.position));
            EngineHost.Run(2f);
            string file = Path.Combine(data, "PaintingSection", "MyVeryHungryMasterpiece.png");
            var png = new Texture2D(1, 1);
            Assert.True(png.LoadImage(File.ReadAllBytes(file)));
            Assert.Equal(1024, png.width);
            Assert.True(red.SetEquals(Painted(png, Color.red)));
            Assert.Equal(1024 * 512 - red.Count, png.GetPixels(0).Count(c => c == Color.white));
            Assert.True(red.SetEquals(Painted((Texture2D)picture.GetComponent<Renderer>().material.mainTexture, Color.red)));
            // The canvas is wiped for the next picture.
            Assert.Empty(Painted(CanvasTexture, Color.red));
            Assert.Equal(0, PaintingCanvas.splatCount);
            Assert.True(PaintingCanvas.pictureSaved);

            // The next start shows the saved picture on the easel.
            StartGame(("LastDayCompleted", 1), ("Hatched", 1), ("BuyAllPurchased", 1));
            Assert.True(red.SetEquals(Painted((Texture2D)GameObject.Find("EaselPicture").GetComponent<Renderer>().material.mainTexture, Color.red)));
        }

        [Fact]
        public void M2_TheDaysEndSavesThePictureBeforeTheNextLevel()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Buy("PaintSection");
            string file = Path.Combine(data, "PaintingSection", "MyVeryHungryMasterpiece.png");
            // Nothing painted: nothing to save.
            GameObject.Find("GameData").SendMessage("leafPutOnSleepingCaterpillar");
            Assert.True(EngineHost.RunUntil(() => GameData.day == 2 && Application.loadedLevelName == "Main", 12f));
            Assert.False(File.Exists(file));

            StartGame(("LastDayCompleted", 1), ("Hatched", 1), ("BuyAllPurchased", 1));
            TapCanvas(new Vector2(0.5f, 0.5f));
            EngineHost.Run(2f);
            HashSet<int> red = Painted(CanvasTexture, Color.red);
            // GameData taps the easel and loads the next level in the same frame; the end-of-frame save still runs.
            GameObject.Find("GameData").SendMessage("leafPutOnSleepingCaterpillar");
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "_LoadingScene", 12f));
            var png = new Texture2D(1, 1);
            Assert.True(png.LoadImage(File.ReadAllBytes(file)));
            Assert.True(red.SetEquals(Painted(png, Color.red)));
        }

        static GameObject Find(string name) { return GameObject.Find(name + "(Clone)"); }

        /// <summary>Drags a music shape by the finger to a world point and lets go.</summary>
        static void DragShape(string shape, Vector3 to)
        {
            Vector3 a = ScreenOf(Find(shape).transform.position), b = ScreenOf(to);
            Example.Program.Drag(a.x, a.y, b.x, b.y, 20);
            EngineHost.Run(1.5f);
        }

        static void PutInHole(string type, string variant) { DragShape("MusicShape-" + type + variant, Find("MusicShapeHole-" + type).transform.position); }

        static int PlayingLoops() { return EngineHost.Objects.Count(g => g.name.StartsWith("AudioSourceGO(") && g.GetComponent<AudioSource>().isPlaying); }

        [Fact]
        public void M3_MusicShapesPlayTheirLoopsAndTheHarpJoins()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            // Locked: one real shape among wireframes, three holes.
            Assert.Single(EngineHost.Objects, g => g.GetComponent<MusicShape>() != null);
            Assert.Equal(3, GameObject.FindGameObjectsWithTag("MusicShapeHole").Length);

            Buy("MusicSection");
            EngineHost.Run(2f);
            Assert.Equal("CameraSnapPoint-Music", CameraScript.currentSnapPointName);
            Assert.Equal(6, EngineHost.Objects.Count(g => g.GetComponent<MusicShape>() != null));
            var gameData = GameObject.Find("GameData").GetComponent<GameData>();
            var harp = GameObject.Find("MusicShapes").GetComponent<AudioSource>();

            PutInHole("Cube", "A");
            Assert.Equal(1, PlayingLoops());
            Assert.Equal(Find("MusicShapeHole-Cube").transform, Find("MusicShape-CubeA").transform.parent);
            Assert.Equal("Untagged", Find("MusicShapeHole-Cube").tag);
            Assert.Null(GameObject.FindGameObjectWithTag("DraggedObject"));
            PutInHole("Cylinder", "A");
            Assert.False(harp.isPlaying);
            PutInHole("Prism", "A");
            Assert.True(harp.isPlaying);
            Assert.True(MusicArea.fullMusicPlaying);
            Assert.Equal(1f, gameData.funHadToday);
            Assert.Empty(EngineHost.errors.Where(e => e.StartsWith("Exception")));
        }

        [Fact]
        public void M3_ANewSetOfShapesIsNewMusic()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Buy("MusicSection");
            EngineHost.Run(2f);
            var gameData = GameObject.Find("GameData").GetComponent<GameData>();
            var harp = GameObject.Find("MusicShapes").GetComponent<AudioSource>();
            Vector3 away = GameObject.Find("MusicShapes").transform.position + new Vector3(0, 0, -8);
            PutInHole("Cube", "B"); PutInHole("Cylinder", "A"); PutInHole("Prism", "A");
            Assert.Equal(1f, gameData.funHadToday);
            AudioClip firstHarp = harp.clip;

            // Taking a shape out stops its loop and the harp; it goes back to its place.
            Vector3 home = Find("MusicShape-CubeB").transform.parent.position;
            DragShape("MusicShape-CubeB", away);
            Assert.False(harp.isPlaying);
            Assert.False(MusicArea.fullMusicPlaying);
            Assert.Equal(2, PlayingLoops());
            Assert.Null(Find("MusicShape-CubeB").transform.parent);
            DragShape("MusicShape-CylinderA", away);
            // Another set of shapes (the same count of second variants) is new music: the harp moves on, more fun.
            PutInHole("Cube", "A"); PutInHole("Cylinder", "B");
            Assert.Equal(2f, gameData.funHadToday);
            Assert.True(harp.isPlaying);
            Assert.NotEqual(firstHarp, harp.clip);
            // The same set again is not.
            DragShape("MusicShape-CubeA", away);
            PutInHole("Cube", "A");
            Assert.Equal(2f, gameData.funHadToday);
            Assert.True(harp.isPlaying);
            // A shape put on its partner in a hole plays with it.
            DragShape("MusicShape-CubeB", Find("MusicShape-CubeA").transform.Find("TopSnap").position);
            Assert.Equal(4, PlayingLoops());
        }

        static AudioSource Music { get { return Camera.main.transform.Find("AudioSourceGO").GetComponent<AudioSource>(); } }

        static void Swipe(float from, float to)
        {
            Example.Program.Drag(from, Screen.height * 0.9f, to, Screen.height * 0.9f, 20);
            EngineHost.Run(4f);
        }

        [Fact]
        public void M4_BackgroundMusicFollowsTheArea()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            EngineHost.Run(1f);
            Assert.Equal("Sleep_musicLoop", Music.clip.name);
            Assert.True(Music.isPlaying);
            Assert.Equal(0.3f, Music.volume, 3);

            // The music area has its own music: the background fades out and pauses there, and comes back outside it.
            Swipe(300, 700);
            Assert.Equal("CameraSnapPoint-Music", CameraScript.currentSnapPointName);
            EngineHost.Run(3f);
            Assert.False(Music.isPlaying);
            Assert.Equal(0f, Music.volume);
            Swipe(700, 300);
            Assert.Equal("CameraSnapPoint-Sleeping", CameraScript.currentSnapPointName);
            Assert.True(Music.isPlaying);
            Assert.Equal(0.3f, Music.volume, 3);

            // Another track fades in while the old one fades out and goes.
            AudioSource sleep = Music;
            Camera.main.SendMessage("playWaterMusic", 1f);
            EngineHost.Step();
            Assert.Equal("Water", Music.clip.name);
            Assert.Equal("AudioSourceGO(FadingOut)", sleep.gameObject.name);
            EngineHost.Run(1.5f);
            Assert.True(sleep == null);
            Assert.Equal(0.3f, Music.volume, 3);
            Assert.Single(Camera.main.transform.Cast<Transform>(), t => t.name.StartsWith("AudioSourceGO"));
        }

        [Fact]
        public void M4_SameTrackGoesOnAndMutedMusicStaysSilent()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            AudioSource sleep = Music;
            Camera.main.SendMessage("playSleepMusic", 1f);
            EngineHost.Run(1f);
            Assert.Same(sleep, Music);
            Assert.True(sleep.isPlaying);

            StartGame(("LastDayCompleted", 1), ("Hatched", 1), ("MuteMusic", 1));
            Assert.Equal("Sleep_musicLoop", Music.clip.name);
            Assert.False(Music.isPlaying);
            // Unmuted (as the mute button does), it plays at its volume.
            GameData.muteMusic = false;
            Camera.main.SendMessage("musicSettingsChanged");
            Assert.True(Music.isPlaying);
            Assert.Equal(0.3f, Music.volume, 3);
        }

        /// <summary>A hint's hand is parked at z -30 when no hint is drawn.</summary>
        static bool HintShown { get { return Mathf.Abs(GameObject.Find("HintHand").transform.position.z + 30f) > 0.01f; } }

        [Fact]
        public void M5_SleepHintShowsTheWayToBed()
        {
            StartGame(("Hatched", 1));
            var gameData = GameObject.Find("GameData");
            for (int i = 0; i < 3; i++) gameData.SendMessage("foodEaten", Vector3.zero);
            for (int i = 0; i < 2; i++) gameData.SendMessage("caterpillarHadFun");
            Assert.True(GameData.caterpillarIsReadyToSleep);
            // The sleeping area is shown with input held off, then the hint draws the way from the caterpillar to the bed.
            Assert.True(EngineHost.RunUntil(() => CameraScript.currentSnapPointName == "CameraSnapPoint-Sleeping", 6f));
            Assert.False(TapAndSwipeController.inputEnabled);
            Assert.True(EngineHost.RunUntil(() => TapAndSwipeController.inputEnabled, 5f));
            Assert.True(EngineHost.RunUntil(() => HintShown, 10f));
            EngineHost.Run(1f);
            Assert.True(HintShown);
            // Touching the caterpillar ends the drawing at once.
            EngineHost.SetMouse(ScreenOf(Caterpillar.transform.position + Vector3.up * 0.3f), true);
            EngineHost.Step(); EngineHost.Step();
            Assert.False(HintShown);
            EngineHost.SetMouse(Vector3.zero, false);
            EngineHost.Step();
        }

        [Fact]
        public void M5_PaintHintWaitsForThePaintAreaAndShowsTheBucket()
        {
            PaintingCanvas.newSplatMade = false;   // as at a fresh launch
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            // Woken (the leaf off) and set down on the floor, the caterpillar follows the camera to the new area.
            Vector3 leaf = ScreenOf(GameObject.Find("TreeTrunkBed-Leaf").transform.position);
            Example.Program.Drag(leaf.x, leaf.y, 900, 200, 20);
            EngineHost.Run(2f);
            Vector3 lifted = ScreenOf(Caterpillar.transform.position + Vector3.up * 0.3f), floor = ScreenOf(new Vector3(-14, 1, 0));
            Example.Program.Drag(lifted.x, lifted.y, floor.x, floor.y, 40);
            EngineHost.Run(4f);
            Assert.False(HintShown);
            Buy("PaintSection");
            Assert.True(EngineHost.RunUntil(() => HintShown, 5f));
            Assert.Empty(EngineHost.errors.Where(e => e.StartsWith("Exception")));
            // Pressing the bucket ends the drawing; outside the paint area no more hints come.
            GameObject bucket = GameObject.Find("PaintSection-PaintBucket1-Red(Clone)");
            EngineHost.SetMouse(ScreenOf(bucket.transform.position), true);
            EngineHost.Step(); EngineHost.Step();
            Assert.False(HintShown);
            EngineHost.SetMouse(Vector3.zero, false);
            EngineHost.Step();
            Swipe(700, 300);
            Assert.NotEqual("CameraSnapPoint-Paint", CameraScript.currentSnapPointName);
            Assert.False(EngineHost.RunUntil(() => HintShown, 10f));
        }
    }
}
