// Jobs M1-M5: paint on the canvas, save the painting, music shapes, background music, hints.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Most tests call BuyAll first. Before it, the canvas holds only a teaser splat and the music
    /// area a single real shape.
    /// </summary>
    public class PaintAndMusicTests : Scene
    {
        /// <summary>A one-finger swipe across the top of the screen moves the camera one area along.</summary>
        static void Swipe(float from, float to)
        {
            // Unity's screen y grows upward, so 90% of the height is near the top.
            Example.Program.Drag(from, Screen.height * 0.9f, to, Screen.height * 0.9f, 20);
            // 4 s lets the camera settle on the next snap point.
            EngineHost.Run(4f);
        }

        static void ToPaint() { SwipeTo("CameraSnapPoint-Paint"); EngineHost.Run(1f); }


        /// <summary>The first day's needs, from the feeding area: two fruit pulled off the tree and eaten; in the garden the
        /// strawberry watered (fun), plucked and eaten, and watered again (fun).</summary>
        static void Ready()
        {
            // RunUntil runs inside each pass, so the lambda waits for the i-th fruit to be eaten
            // before the next one is pulled.
            for (int i = 1; i <= 2; i++)
            {
                PullFruit();
                Assert.True(EngineHost.RunUntil(() => Data.foodsEatenToday == i, 60f));
            }
            Swipe(700, 300);
            Vector3 pot = ScreenOf(GameObject.Find("StrawberryPot").transform.position + Vector3.up * 0.5f);
            Click(pot);
            EngineHost.Run(4f);
            Vector3 berry = ScreenOf(GameObject.Find("StrawberryOnPlant").transform.position);
            Example.Program.Drag(berry.x, berry.y, berry.x - 100, berry.y + 250, 30);
            Click(pot);
            // Up to 60 s for the caterpillar to become ready to sleep once these needs are met.
            Assert.True(EngineHost.RunUntil(() => GameData.caterpillarIsReadyToSleep, 60f));
        }

        static GameObject CanvasGO { get { return GameObject.FindWithTag("Canvas"); } }
        static Texture2D CanvasTexture { get { return (Texture2D)CanvasGO.GetComponent<Renderer>().material.mainTexture; } }

        /// <summary>The screen point of the canvas near a texture coordinate (the quad is 5 x 2.5 units) and the one a touch there hits.</summary>
        static Vector3 CanvasScreen(Vector2 uv, out Vector2 hitUV)
        {
            // The quad's local centre is uv (0.5, 0.5). uv (0, 0) maps to (-2.5, -1.25, 0) and uv
            // (1, 1) to (2.5, 1.25, 0).
            Vector3 screen = ScreenOf(CanvasGO.transform.TransformPoint(new Vector3((uv.x - 0.5f) * 5f, (uv.y - 0.5f) * 2.5f, 0)));
            CanvasGO.GetComponent<Collider>().Raycast(Camera.main.ScreenPointToRay(screen), out RaycastHit hit, 100f);
            // Callers compare against this hit coordinate, not uv, because the projected screen
            // point may land a little off.
            hitUV = hit.textureCoord;
            return screen;
        }

        /// <summary>Taps the canvas near a texture coordinate; returns the one the tap hits.</summary>
        static Vector2 TapCanvas(Vector2 uv)
        {
            Click(CanvasScreen(uv, out Vector2 hit));
            return hit;
        }

        static GameObject Bucket { get { return GameObject.Find("PaintSection-PaintBucket1-Red(Clone)"); } }

        /// <summary>Drags from the red paint bucket onto the canvas near a texture coordinate; returns the one the drop hits.</summary>
        static Vector2 DragBucketTo(Vector2 uv)
        {
            Vector3 from = ScreenOf(Bucket.transform.position), to = CanvasScreen(uv, out Vector2 hit);
            Example.Program.Drag(from.x, from.y, to.x, to.y, 20);
            return hit;
        }

        /// <summary>The canvas pixels a splat texture paints at uv once dry: those under its pixels with any paint left.</summary>
        static HashSet<int> Under(Texture2D splat, Vector2 uv, float wetness)
        {
            var set = new HashSet<int>();
            // The splat is centred on uv in the 1024 x 512 canvas. At uv.x 0.5, a 128-wide splat
            // starts at x0 = 512 - 64 = 448. Pixels with alpha at or below the wetness, or off the
            // canvas, are left out. The index y * 1024 + x matches the row order of GetPixels.
            int x0 = Mathf.FloorToInt(uv.x * 1024 - splat.width * 0.5f), y0 = Mathf.FloorToInt(uv.y * 512 - splat.height * 0.5f);
            for (int y = 0; y < splat.height; y++)
                for (int x = 0; x < splat.width; x++)
                    if (splat.GetPixel(x, y).a > wetness && x0 + x >= 0 && x0 + x < 1024 && y0 + y >= 0 && y0 + y < 512) set.Add((y0 + y) * 1024 + x0 + x);
            return set;
        }

        /// <summary>The wetness of a splat's (maxWetIndex 120, 90 frames) or a first fingerprint's (40 frames) last frame.</summary>
        static float LastWetness(int frames, int max, float scale, float dryness)
        {
            // The result is (1 - (frames - 1) / max)^4 * scale + dryness. For a splat's 90th frame
            // of 120: 1 - 89/120 = 0.258, to the fourth 0.0045. For a fingerprint's 40th of 40:
            // 0.025 to the fourth, times 0.2, is under 1e-6, so the dryness decides.
            float wetness = 1 - ((frames - 1) * 1f) / (max * 1f);
            wetness *= wetness;
            wetness *= wetness;
            return wetness * scale + dryness;
        }

        static HashSet<int> Painted(Texture2D tex, Color paint)
        {
            Color[] px = tex.GetPixels(0);
            // Exact equality: only pixels fully in the paint colour count.
            return new HashSet<int>(Enumerable.Range(0, px.Length).Where(i => px[i] == paint));
        }

        [Fact]
        public void M1_TapsPaintSplatsAndFadingFingerprints()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            // splatCount is static, so it is read both before and after the buy.
            Assert.Equal(1, PaintingCanvas.splatCount);   // the locked canvas's teaser splat
            BuyAll();
            ToPaint();
            // The bought canvas starts with no splats.
            Assert.Equal(0, PaintingCanvas.splatCount);
            Assert.Equal("CameraSnapPoint-Paint", CameraScript.currentSnapPointName);
            var canvas = CanvasGO.GetComponent<PaintingCanvas>();

            Vector2 splat = TapCanvas(new Vector2(0.5f, 0.5f));
            EngineHost.Run(2f);
            // Which splat texture was picked is not known, so the red pixels must equal the
            // footprint of one of them.
            Assert.Contains(canvas.splatTextures, s => Under(s, splat, LastWetness(90, 120, 1, 0)).SetEquals(Painted(CanvasTexture, Color.red)));
            Assert.True(PaintingCanvas.newSplatMade);

            // No paint left on the finger's load: taps on dry canvas leave fingerprints in the same colour, each fainter.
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
            // The first splat and both prints count, making 3.
            Assert.Equal(3, PaintingCanvas.splatCount);
            // A tap on the wet splat takes up its paint instead of printing: the next print is a full one again.
            var before2 = Painted(CanvasTexture, Color.red);
            TapCanvas(splat);
            EngineHost.Run(1f);
            Assert.True(before2.SetEquals(Painted(CanvasTexture, Color.red)));
            Assert.True(print(new Vector2(0.9f, 0.8f), 1));
        }

        [Fact]
        public void M1_DragsFromTheBucketPaintSplatsInItsColour()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            BuyAll();
            ToPaint();
            var splats = CanvasGO.GetComponent<PaintingCanvas>().splatTextures;
            // Each drag from the bucket loads the paint again: two splats, where the drags let go.
            Vector2 left = DragBucketTo(new Vector2(0.25f, 0.5f));
            EngineHost.Run(2f);
            Vector2 right = DragBucketTo(new Vector2(0.75f, 0.5f));
            EngineHost.Run(2f);
            // The easel tap writes the painting to a PNG under the data folder, which is read back
            // below.
            Click(ScreenOf(GameObject.Find("EaselPicture").transform.position));
            EngineHost.Run(2f);
            var png = new Texture2D(1, 1);
            Assert.True(png.LoadImage(File.ReadAllBytes(Path.Combine(data, "PaintingSection", "MyVeryHungryMasterpiece.png"))));
            HashSet<int> red = Painted(png, Color.red);
            Assert.Contains(splats, s => Under(s, left, LastWetness(90, 120, 1, 0)).SetEquals(red.Where(i => i % 1024 < 512)));
            Assert.Contains(splats, s => Under(s, right, LastWetness(90, 120, 1, 0)).SetEquals(red.Where(i => i % 1024 >= 512)));
        }

        [Fact]
        public void M1_SlowDevicesPaintTheSameSplatClippedAtTheEdge()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            var teaser = CanvasGO.GetComponent<PaintingCanvas>().splatTextures[3];
            // splatTextures[3] is the locked canvas's teaser at uv (0.9, 0.5), counted above alpha
            // 0.04.
            Assert.True(Under(teaser, new Vector2(0.9f, 0.5f), 0.04f).SetEquals(Painted(CanvasTexture, Color.red)));
            BuyAll();
            ToPaint();
            // At 30 frames a second the canvas groups the splat's pixels by wetness (OptimizePainting).
            EngineHost.Run(1f, 1f / 30f);
            // uv (0.985, 0.02) is near the bottom-right corner, so the splat is clipped and must
            // reach column 1023 and row 0.
            Vector2 uv = TapCanvas(new Vector2(0.985f, 0.02f));
            EngineHost.Run(4f, 1f / 30f);
            Assert.Contains(EngineHost.log, l => l.Contains("Making optimized splat"));
            HashSet<int> red = Painted(CanvasTexture, Color.red);
            // At 30 frames a second the splat's last frame is the 89th, not the 90th.
            Assert.Contains(CanvasGO.GetComponent<PaintingCanvas>().splatTextures, s => Under(s, uv, LastWetness(89, 120, 1, 0)).SetEquals(red));
            Assert.Contains(1023, red.Select(i => i % 1024));
            Assert.Contains(0, red.Select(i => i / 1024));
        }

        [Fact]
        public void TimeInThePaintAreaStopsWhenAFlyInTakesTheCameraAway()
        {
            StartGame(("LastDayCompleted", 3), ("Hatched", 1), ("PaintAreaIntroduced", 1));
            SwipeTo("CameraSnapPoint-Paint");
            float painting = CameraScript.timeSpentInPaintArea;
            EngineHost.Run(1f);
            Assert.True(CameraScript.timeSpentInPaintArea > painting);
            // The toy box bought from the main menu flies the camera to the play area: the time there is not painting time.
            Buy("Toybox");
            Assert.True(EngineHost.RunUntil(() => CameraScript.currentSnapPointName == "CameraSnapPoint-Play", 20f));
            // Read again once the camera is at the play area, so the 2 s spent there must add
            // nothing.
            painting = CameraScript.timeSpentInPaintArea;
            EngineHost.Run(2f);
            Assert.Equal(painting, CameraScript.timeSpentInPaintArea);
        }

        [Fact]
        public void M2_SaveThePaintingOnTheEasel()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            BuyAll();
            ToPaint();
            // Nothing painted: a tap on the easel saves nothing.
            string file = Path.Combine(data, "PaintingSection", "MyVeryHungryMasterpiece.png");
            // With nothing painted, no file is written.
            Click(ScreenOf(GameObject.Find("EaselPicture").transform.position));
            EngineHost.Run(2f);
            Assert.False(File.Exists(file));
            TapCanvas(new Vector2(0.5f, 0.5f));
            EngineHost.Run(2f);
            HashSet<int> red = Painted(CanvasTexture, Color.red);
            Assert.NotEmpty(red);

            GameObject picture = GameObject.Find("EaselPicture");
            Click(ScreenOf(picture.transform.position));
            EngineHost.Run(2f);
            var png = new Texture2D(1, 1);
            Assert.True(png.LoadImage(File.ReadAllBytes(file)));
            Assert.Equal(1024, png.width);
            Assert.True(red.SetEquals(Painted(png, Color.red)));
            // The PNG is the full 1024 x 512 canvas: every pixel that is not red is white.
            Assert.Equal(1024 * 512 - red.Count, png.GetPixels(0).Count(c => c == Color.white));
            // The easel picture shows the saved painting too.
            Assert.True(red.SetEquals(Painted((Texture2D)picture.GetComponent<Renderer>().material.mainTexture, Color.red)));
            // The canvas is wiped for the next picture.
            Assert.Empty(Painted(CanvasTexture, Color.red));
            Assert.Equal(0, PaintingCanvas.splatCount);
            Assert.True(PaintingCanvas.pictureSaved);

            // The next start on the same day (from this run's saved PlayerPrefs) reaches the bought paint area by swipes, the
            // saved picture on the easel.
            StartGame();
            ToPaint();
            picture = GameObject.Find("EaselPicture");
            Assert.True(Seen(picture, picture.transform.position));
            Assert.True(red.SetEquals(Painted((Texture2D)picture.GetComponent<Renderer>().material.mainTexture, Color.red)));
        }

        [Fact]
        public void M2_TheDaysEndSavesThePictureBeforeTheNextLevel()
        {
            StartGame(("Hatched", 1), ("GardenAreaIntroduced", 1), ("SleepAreaIntroduced", 1));
            BuyAll();
            ToPaint();
            string file = Path.Combine(data, "PaintingSection", "MyVeryHungryMasterpiece.png");
            TapCanvas(new Vector2(0.5f, 0.5f));
            EngineHost.Run(2f);
            HashSet<int> red = Painted(CanvasTexture, Color.red);
            // The caterpillar fed and happy, put to bed and covered by the leaf: GameData taps the easel and loads the
            // next level in the same frame; the end-of-frame save still runs.
            SwipeTo("CameraSnapPoint-Feeding");
            Ready();
            Assert.True(EngineHost.RunUntil(() => CameraScript.currentSnapPointName == "CameraSnapPoint-Sleeping" && TapAndSwipeController.inputEnabled, 15f));
            PutToBed();
            // The file is read only once _LoadingScene is loaded, so the save must have finished
            // before the level change.
            Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "_LoadingScene", 12f));
            var png = new Texture2D(1, 1);
            Assert.True(png.LoadImage(File.ReadAllBytes(file)));
            Assert.True(red.SetEquals(Painted(png, Color.red)));
        }

        /// <summary>
        /// The music props are clones, named with Unity's "(Clone)" suffix.
        /// </summary>
        static GameObject Find(string name) { return GameObject.Find(name + "(Clone)"); }

        /// <summary>Drags a music shape by the finger to a world point and lets go.</summary>
        static void DragShape(string shape, Vector3 to)
        {
            Vector3 a = ScreenOf(Find(shape).transform.position), b = ScreenOf(to);
            Example.Program.Drag(a.x, a.y, b.x, b.y, 20);
            EngineHost.Run(1.5f);
        }

        static void PutInHole(string type, string variant) { DragShape("MusicShape-" + type + variant, Find("MusicShapeHole-" + type).transform.position); }

        /// <summary>
        /// Each shape's loop is its own GameObject whose name starts "AudioSourceGO(". Only those
        /// still playing count.
        /// </summary>
        static int PlayingLoops() { return EngineHost.Objects.Count(g => g.name.StartsWith("AudioSourceGO(") && g.GetComponent<AudioSource>().isPlaying); }

        [Fact]
        public void M3_MusicShapesPlayTheirLoopsAndTheHarpJoins()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            // Locked: one real shape among wireframes, three holes.
            Assert.Single(EngineHost.Objects, g => g.GetComponent<MusicShape>() != null);
            Assert.Equal(3, GameObject.FindGameObjectsWithTag("MusicShapeHole").Length);

            BuyAll();
            Swipe(300, 700);
            Assert.Equal("CameraSnapPoint-Music", CameraScript.currentSnapPointName);
            Assert.Equal(6, EngineHost.Objects.Count(g => g.GetComponent<MusicShape>() != null));
            var gameData = Data;
            var harp = GameObject.Find("MusicShapes").GetComponent<AudioSource>();

            PutInHole("Cube", "A");
            Assert.Equal(1, PlayingLoops());
            // The placed shape becomes a child of its hole, the hole loses its tag, and nothing is
            // left tagged as dragged.
            Assert.Equal(Find("MusicShapeHole-Cube").transform, Find("MusicShape-CubeA").transform.parent);
            Assert.Equal("Untagged", Find("MusicShapeHole-Cube").tag);
            Assert.Null(GameObject.FindGameObjectWithTag("DraggedObject"));
            PutInHole("Cylinder", "A");
            // The harp starts only when the third hole is filled, which gives the first unit of
            // fun.
            Assert.False(harp.isPlaying);
            PutInHole("Prism", "A");
            Assert.True(harp.isPlaying);
            Assert.True(MusicArea.fullMusicPlaying);
            Assert.Equal(1f, gameData.funHadToday);
            NoExceptions();
        }

        [Fact]
        public void M3_AFloorTapByTheFullMusicEndsInADance()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            BuyAll();
            // Out of bed, then brought along to the music area.
            GetOutOfBed();
            Swipe(300, 700);
            Assert.Equal("CameraSnapPoint-Music", CameraScript.currentSnapPointName);
            PutInHole("Cube", "A"); PutInHole("Cylinder", "A"); PutInHole("Prism", "A");
            Assert.Equal("Dancing", Activity);
            // A floor tap walks it a little way; the music still plays there, so it dances again.
            Click(ScreenOf(Caterpillar.transform.position + new Vector3(-3, 0, -3)));
            Assert.True(EngineHost.RunUntil(() => Activity == "NavigatingOnFloor", 5f), Activity);
            // Up to 20 s for the walk to end. The music still plays there, so it must end in
            // dancing.
            Assert.True(EngineHost.RunUntil(() => Activity != "NavigatingOnFloor", 20f), Activity);
            Assert.Equal("Dancing", Activity);
        }

        [Fact]
        public void M3_ANewSetOfShapesIsNewMusic()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            BuyAll();
            Swipe(300, 700);
            var gameData = Data;
            var harp = GameObject.Find("MusicShapes").GetComponent<AudioSource>();
            // 8 units in -z from the shapes, a spot with no hole.
            Vector3 away = GameObject.Find("MusicShapes").transform.position + new Vector3(0, 0, -8);
            PutInHole("Cube", "B"); PutInHole("Cylinder", "A"); PutInHole("Prism", "A");
            Assert.Equal(1f, gameData.funHadToday);
            AudioClip firstHarp = harp.clip;

            // Taking a shape out stops its loop and the harp; it goes back to its place.
            Vector3 home = Find("MusicShape-CubeB").transform.parent.position;
            DragShape("MusicShape-CubeB", away);
            Assert.False(harp.isPlaying);
            Assert.False(MusicArea.fullMusicPlaying);
            // Taking the cube out leaves two loops, and the harp and the full music stop.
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
            // Filling the holes again with the set already played adds no fun.
            Assert.Equal(2f, gameData.funHadToday);
            Assert.True(harp.isPlaying);
            // A shape put on its partner in a hole plays with it.
            DragShape("MusicShape-CubeB", Find("MusicShape-CubeA").transform.Find("TopSnap").position);
            // Four loops: the three in holes, plus CubeB stacked on CubeA.
            Assert.Equal(4, PlayingLoops());
            // A turning shape sways no further than its music: to a quiet loop it rests unturned in its hole.
            Transform cylinderB = Find("MusicShape-CylinderB").transform;
            // RunUntil returning false means the angle never passed 1° in 2 s. localEulerAngles
            // wraps into 0..360, so a slight turn the other way would read near 360 and fail too.
            Assert.False(EngineHost.RunUntil(() => cylinderB.localEulerAngles.y > 1f, 2f), cylinderB.localEulerAngles.ToString());
        }

        /// <summary>
        /// Transform.Find takes the child named exactly "AudioSourceGO". A source that is fading
        /// out is renamed, so it no longer matches.
        /// </summary>
        static AudioSource Music { get { return Camera.main.transform.Find("AudioSourceGO").GetComponent<AudioSource>(); } }

        [Fact]
        public void M4_BackgroundMusicFollowsTheArea()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1), ("MusicAreaIntroduced", 1));
            EngineHost.Run(1f);
            Assert.Equal("Sleep_musicLoop", Music.clip.name);
            Assert.True(Music.isPlaying);
            // 0.3 is the background music's full volume throughout these tests.
            Assert.Equal(0.3f, Music.volume, 3);

            // The music area has its own music: the background fades out and pauses there, and comes back outside it.
            Swipe(300, 700);
            Assert.Equal("CameraSnapPoint-Music", CameraScript.currentSnapPointName);
            EngineHost.Run(3f);
            // After 3 s in the music area, the background is paused at volume 0.
            Assert.False(Music.isPlaying);
            Assert.Equal(0f, Music.volume);
            Swipe(700, 300);
            Assert.Equal("CameraSnapPoint-Sleeping", CameraScript.currentSnapPointName);
            Assert.True(Music.isPlaying);
            Assert.Equal(0.3f, Music.volume, 3);

            // The leaf dragged off the caterpillar brings the day's music: it fades in while the sleep music fades out and goes.
            AudioSource sleep = Music;
            Vector3 leaf = ScreenOf(GameObject.Find("TreeTrunkBed-Leaf").transform.position);
            Example.Program.Drag(leaf.x, leaf.y, 900, 200, 20);
            Assert.Equal("BGMusic", Music.clip.name);
            // The old source is renamed at once, so Music already returns the new one.
            Assert.Equal("AudioSourceGO(FadingOut)", sleep.gameObject.name);
            EngineHost.Run(1.5f);
            // 1.5 s finishes the crossfade: the old source is destroyed and one source remains.
            Assert.True(sleep == null);
            Assert.Equal(0.3f, Music.volume, 3);
            Assert.Single(Camera.main.transform.Cast<Transform>(), t => t.name.StartsWith("AudioSourceGO"));
            // Climbing out of bed (a tap on the floor) asks for the same track: it goes on.
            AudioSource day = Music;
            Click(ScreenOf(new Vector3(-16, 0, -2)));
            EngineHost.Run(3f);
            // The same source and still playing, so the track was not restarted.
            Assert.Same(day, Music);
            Assert.True(day.isPlaying);
        }

        [Fact]
        public void M4_TheMusicComesBackAfterAFlyInOutOfTheMusicArea()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1), ("MusicAreaIntroduced", 1));
            Swipe(300, 700);
            EngineHost.Run(3f);
            Assert.False(Music.isPlaying);
            // Buying everything flies the camera to the play area first.
            Buy("BuyAll");
            Assert.True(EngineHost.RunUntil(() => CameraScript.currentSnapPointName == "CameraSnapPoint-Play", 5f));
            // Once the camera has left the music area, the background resumes at full volume
            // within 3 s.
            EngineHost.Run(3f);
            Assert.True(Music.isPlaying);
            Assert.Equal(0.3f, Music.volume, 3);
        }

        [Fact]
        public void M4_MutedMusicStaysSilentUntilUnmuted()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1), ("MuteMusic", 1));
            Assert.Equal("Sleep_musicLoop", Music.clip.name);
            // With MuteMusic set, the clip is loaded but not played.
            Assert.False(Music.isPlaying);
            // Unmuted by the main menu's mute button, it plays at its volume.
            Click(OpenMainMenu().mainPanel.Find("MuteButton"));
            Assert.True(Music.isPlaying);
            Assert.Equal(0.3f, Music.volume, 3);
        }

        [Fact]
        public void M4_TheCrossfadedMusicSwitchedBackWithinAFadePlaysOn()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            // The two-source crossfader (nothing in the scenes has it): the music switches to the other source and back within
            // one 2 s fade; the source switched back to plays on at its volume.
            var dj = Camera.main.gameObject.AddComponent<AmbientMusicController>();
            dj.audioSource1 = Camera.main.gameObject.AddComponent<AudioSource>();
            dj.audioSource2 = Camera.main.gameObject.AddComponent<AudioSource>();
            dj.sleepMusic = new AudioClip { name = "Sleep_musicLoop", length = 60 };
            // One frame first, so the added components start before the calls below.
            EngineHost.Step();
            // Two switches 1 s apart, inside one 2 s fade.
            dj.sleepyMusic();
            EngineHost.Run(1f);
            dj.sleepyMusic();
            EngineHost.Run(3f);
            // After 3 s only the first source plays, at 0.3.
            Assert.True(dj.audioSource1.isPlaying);
            Assert.Equal(0.3f, dj.audioSource1.volume, 3);
            Assert.False(dj.audioSource2.isPlaying);
        }

        /// <summary>A hint's hand is parked at z -30 when no hint is drawn.</summary>
        static bool HintShown { get { return Mathf.Abs(GameObject.Find("HintHand").transform.position.z + 30f) > 0.01f; } }

        /// <summary>A drag hint's dots too (tap hints have none).</summary>
        static bool DragHintShown { get { return EngineHost.Objects.Any(g => g.name == "HintDot(Clone)" && Mathf.Abs(g.transform.position.z + 30f) > 0.01f); } }

        [Fact]
        public void M5_SleepHintShowsTheWayToBed()
        {
            StartGame(("Hatched", 1), ("GardenAreaIntroduced", 1), ("SleepAreaIntroduced", 1));
            Ready();
            // The sleeping area is shown with input held off, then the hint draws the way from the caterpillar to the bed.
            Assert.True(EngineHost.RunUntil(() => CameraScript.currentSnapPointName == "CameraSnapPoint-Sleeping", 8f));
            // Input stays off while the camera shows the sleeping area, for up to 5 s.
            Assert.False(TapAndSwipeController.inputEnabled);
            Assert.True(EngineHost.RunUntil(() => TapAndSwipeController.inputEnabled, 5f));
            Assert.True(EngineHost.RunUntil(() => HintShown, 10f));
            // Called over by a tap on the floor by the bed and touched there while the hint draws: that ends the drawing at once.
            Click(ScreenOf(new Vector3(-16, 0, -2)));
            Assert.True(EngineHost.RunUntil(() => CaterpillarAI.currentActivity == "Sitting" && HintShown, 60f));
            // 0.3 units above the caterpillar's origin, so the press lands on it. Two frames let
            // the press register.
            EngineHost.SetMouse(ScreenOf(Caterpillar.transform.position + Vector3.up * 0.3f), true);
            EngineHost.Step(); EngineHost.Step();
            Assert.False(HintShown);
            // Released away from anything, so no touch is left pending for the next frame.
            EngineHost.SetMouse(Vector3.zero, false);
            EngineHost.Step();
        }

        [Fact]
        public void M5_PaintHintShowsTheBucketInThePaintAreaUntilTheChildHasPainted()
        {
            // These flags are static and outlive earlier tests in the same process.
            PaintingCanvas.newSplatMade = false; PaintingCanvas.colorPicked = false;   // as at a fresh launch
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            // Woken (the leaf off) and set down on the floor, the caterpillar follows the camera to the new area.
            Vector3 leaf = ScreenOf(GameObject.Find("TreeTrunkBed-Leaf").transform.position);
            Example.Program.Drag(leaf.x, leaf.y, 900, 200, 20);
            EngineHost.Run(2f);
            // Lifted just above the caterpillar and dropped on the floor at (-14, 1, 0).
            Vector3 lifted = ScreenOf(Caterpillar.transform.position + Vector3.up * 0.3f), floor = ScreenOf(new Vector3(-14, 1, 0));
            Example.Program.Drag(lifted.x, lifted.y, floor.x, floor.y, 40);
            EngineHost.Run(4f);
            BuyAll();
            // Outside the paint area no hint comes; there, it draws the way from the bucket to the canvas and the bucket wiggles.
            Assert.False(EngineHost.RunUntil(() => HintShown, 8f));
            ToPaint();
            Assert.True(EngineHost.RunUntil(() => DragHintShown, 8f));
            // The bucket's rotation leaving zero shows the wiggle.
            Assert.True(EngineHost.RunUntil(() => Bucket.transform.localEulerAngles != Vector3.zero, 8f));
            NoExceptions();
            // Pressing the bucket ends the drawing at once; once the child has painted with it no more drag hints come.
            Vector3 bucket = ScreenOf(Bucket.transform.position);
            EngineHost.SetMouse(bucket, true);
            // Two frames let the press end the hint.
            EngineHost.Step(); EngineHost.Step();
            Assert.False(HintShown);
            EngineHost.SetMouse(bucket, false);
            EngineHost.Step();
            DragBucketTo(new Vector2(0.5f, 0.5f));
            // After one drag from the bucket, 10 s must pass with no drag hint.
            Assert.False(EngineHost.RunUntil(() => DragHintShown, 10f));
        }
    }
}
