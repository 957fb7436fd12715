// The paint and music areas, the hints and the analytics relay in "Main". The paint area is paid content:
// IAPContentManager loads the wireframes or the full prefabs from Resources "IAPObjects/<name>"; the music area
// lays itself out locked or unlocked (MusicArea). In winter the Christmas lights hang along the world.
// Missing art: plain objects, blob textures, named clips.
using UnityEngine;

namespace Example
{
    public static partial class Levels
    {
        /// <summary>
        /// GameObject.Find returns null for any name it cannot find, so "Main Camera", "UICamera",
        /// "GameData" and "IAPContentManager" must already exist, or the GetComponent calls below
        /// throw.
        /// </summary>
        static partial void PaintAndMusicArea()
        {
            GameObject cam = GameObject.Find("Main Camera");
            GameObject uiCam = GameObject.Find("UICamera");
            var gd = GameObject.Find("GameData").GetComponent<GameData>();
            var icm = GameObject.Find("IAPContentManager").GetComponent<IAPContentManager>();

            // The hints: HintsEngine draws on the interface camera, Hints runs the onboarding hints.
            var engine = uiCam.AddComponent<HintsEngine>();
            engine.dotPrefab = Prefab("HintDot", null, typeof(MeshRenderer));
            // There are 24 empty pool slots here, against 16 in the metamorphosis level.
            engine.dotPool = new GameObject[24];
            engine.dotDensity = 3f;
            // At local z 70 the hand is in front of the interface camera, so it starts in view.
            GameObject hand = Obj("HintHand", new Vector3(0, 0, 70), uiCam.transform, null, typeof(MeshRenderer));   // parked at z -30
            engine.handIconTransform = hand.transform;
            engine.handIconRenderer = hand.GetComponent<MeshRenderer>();
            engine.hintTapCircleAnimation = Obj("HintTapCircle", Vector3.zero, hand.transform, null, typeof(Animation)).GetComponent<Animation>();
            // The tap controller and Hints both get this one engine, so they share the same dot
            // pool and hand.
            cam.GetComponent<TapAndSwipeController>().hintEngineScript = engine;
            var hints = Obj("Hints", Vector3.zero, null, null, typeof(Hints)).GetComponent<Hints>();
            hints.hintEngineScript = engine;
            hints.gameDataScript = gd;

            // Paint area (around CameraSnapPoint-Paint; Hints.paintHint points at the chair, (-129, 0, -4.19), and the canvas):
            // the easel with the canvas, the picture and the brushes, a bucket, the chair.
            var splats = new[] { Blob(96, 88, 3f), Blob(128, 112, 2f), Blob(112, 112, 4f), Blob(80, 72, 2.5f) };
            var prints = new[] { Blob(24, 32, 2f), Blob(28, 28, 1.5f) };
            // The base of the paint area; the bucket's position below is an offset from it.
            Vector3 paint = new Vector3(-128, 0, 1);
            GameObject easel = Obj("PaintSection-Easel", paint);
            // The easel's canvas is tappable, so it gets a MeshCollider for raycasts.
            PaintingCanvas canvas = Canvas(easel.transform, splats, prints, true);
            GameObject picture = Obj("EaselPicture", new Vector3(4.2f, 2.5f, 0), easel.transform, null, typeof(MeshRenderer), typeof(BoxCollider), typeof(Easel));
            picture.GetComponent<BoxCollider>().size = new Vector3(2.4f, 1.2f, 0.1f);
            canvas.easelPicture = picture.transform;
            // Only PaintBrush1 is referenced, as the smudging brush; PaintBrush2 is placed but
            // held by no field.
            canvas.fingerSmudgingBrush = Obj("PaintBrush1", new Vector3(-3.6f, 1.2f, -1), easel.transform, null, typeof(MeshRenderer));
            Obj("PaintBrush2", new Vector3(-3.2f, 1.2f, -1), easel.transform, null, typeof(MeshRenderer));
            EngineHost.Prefab(easel, "IAPObjects/PaintSection-Easel");
            // The bucket is at (-128, 0, 1) + (-3.5, 0.4, -5) = (-131.5, 0.4, -4); the chair is
            // placed absolutely at (-129, 0, -4.19).
            Vector3 bucket = paint + new Vector3(-3.5f, 0.4f, -5), chair = new Vector3(-129, 0, -4.19f);
            GameObject redBucket = Prefab("PaintSection-PaintBucket1-Red", "IAPObjects/PaintSection-PaintBucket1-Red", typeof(MeshRenderer), typeof(BoxCollider), typeof(PaintBucket));
            redBucket.transform.position = bucket;
            redBucket.GetComponent<PaintBucket>().paintColor = Color.red;
            GameObject seat = Obj("PaintSection-Chair", chair, null, null, typeof(MeshRenderer));
            // The snap point is 0.6 above the seat and gets no animation name, so
            // snapAnimationName is null, unlike the bed's "Sit".
            SnapToPoint(seat, new Vector3(0, 0.6f, 0), "caterpillarDraggedOnChair");
            EngineHost.Prefab(seat, "IAPObjects/PaintSection-Chair");
            // Locked: the same pieces as wireframes that open the shop; the canvas shows its teaser splat.
            GameObject easelWF = Wireframe("PaintSection-Easel-WF", paint, new Vector3(6, 4, 0.5f), 1);
            // The wireframe's canvas is not tappable, so it has no MeshCollider and rays pass
            // through it; the returned component is dropped.
            Canvas(easelWF.transform, splats, prints, false);
            EngineHost.Prefab(easelWF, "IAPObjects/PaintSection-Easel-WF");
            EngineHost.Prefab(Wireframe("PaintSection-PaintBucket1-Red-WF", bucket, Vector3.one, 1), "IAPObjects/PaintSection-PaintBucket1-Red-WF");
            EngineHost.Prefab(Wireframe("PaintSection-Chair-WF", chair, Vector3.one, 1), "IAPObjects/PaintSection-Chair-WF");
            // Both arrays list the same three pieces in the same order, so index i of the
            // wireframe names matches index i of the prefab names.
            icm.paintAreaWireframeNames = new[] { "PaintSection-Easel-WF", "PaintSection-PaintBucket1-Red-WF", "PaintSection-Chair-WF" };
            icm.paintAreaPrefabNames = new[] { "PaintSection-Easel", "PaintSection-PaintBucket1-Red", "PaintSection-Chair" };

            // Music area: MusicShape finds its controller by the name "MusicShapes".
            GameObject area = icm.musicArea;
            // The area is renamed because MusicShape looks its controller up by this exact name.
            area.name = "MusicShapes";
            area.AddComponent<AudioSource>().playOnAwake = false;
            var music = area.AddComponent<MusicArea>();
            music.dotParticles = icm.dotParticles;
            music.plattform = Obj("Plattform", new Vector3(0, 1f, 2), area.transform).transform;
            AudioSource clock = Obj("ClockWork", Vector3.zero, area.transform, null, typeof(AudioSource)).GetComponent<AudioSource>();
            // The clockwork loop starts silent: it is set to loop at volume 0.
            clock.loop = true; clock.volume = 0; clock.clip = new AudioClip { name = "ClockWork", length = 8 };
            music.clockWorkAudioSource = clock;
            music.musicLoopsInstrument = new AudioClip[12];
            // There are twelve instrument loops and four harp loops, all with the same length of
            // 8.
            for (int i = 0; i < 12; i++) music.musicLoopsInstrument[i] = new AudioClip { name = "Instrument" + i, length = 8 };
            music.musicLoopsHarp = new AudioClip[4];
            for (int i = 0; i < 4; i++) music.musicLoopsHarp[i] = new AudioClip { name = "Harp" + i, length = 8 };
            string[] types = { "Cube", "Cylinder", "Prism" };
            music.shapePrefabs = new ShapeType[types.Length];
            music.holePrefabs = new GameObject[types.Length];
            for (int t = 0; t < types.Length; t++)
            {
                // Each type gets two variants, A bobbing up and down and B rotating, so three
                // types make six shape prefabs; each type also gets one hole prefab.
                music.shapePrefabs[t] = new ShapeType { shapePrefabs = new[] { Shape("MusicShape-" + types[t] + "A", AnimType.UpAndDown), Shape("MusicShape-" + types[t] + "B", AnimType.Rotate) } };
                music.holePrefabs[t] = Prefab("MusicShapeHole-" + types[t], null, typeof(MeshRenderer));
            }
            music.shapeInitPositions = new Vector3[6];
            // The shapes are spaced 2.5 apart from x = -6.25 to 6.25 around 0; the two outer ones
            // (i = 0 and 5) sit at z -2, the rest at -3.5.
            for (int i = 0; i < 6; i++) music.shapeInitPositions[i] = new Vector3(-6.25f + i * 2.5f, 0.5f, -3.5f + (i == 0 || i == 5 ? 1.5f : 0));
            // The array of hole positions is left empty.
            music.holeInitPositions = new Vector3[0];
            music.wireframeShapesNames = new string[6];
            for (int i = 0; i < 6; i++)
            {
                music.wireframeShapesNames[i] = "MusicShape-WF" + i;
                // The six wireframes are MusicShape-WF0 to WF5, each saved under "IAPObjects/"
                // with menu image 2.
                EngineHost.Prefab(Wireframe(music.wireframeShapesNames[i], Vector3.zero, Vector3.one, 2), "IAPObjects/" + music.wireframeShapesNames[i]);
            }

            // Winter: a string of Christmas lights along the back of the world; their halos flicker on the music's beat.
            if (SeasonSwitcher.selectedSeason == SeasonSwitcher.Season.Winter)
            {
                var lights = Obj("ChristmasLights", new Vector3(0, 5, 9), null, null, typeof(ChristmasLights)).GetComponent<ChristmasLights>();
                lights.christmasMusic = Clip("ChristmasMusic", 60);
                lights.redColor = Color.red; lights.greenColor = Color.green; lights.yellowColor = Color.yellow; lights.turqColor = new Color(0.25f, 0.88f, 0.82f);
                string[] colours = { "Red", "Green", "Yellow", "Turq" };
                lights.halos = new GameObject[24];
                for (int i = 0; i < lights.halos.Length; i++)
                    lights.halos[i] = Obj(colours[i % 4], new Vector3(-130 + i * 10, (i % 2) * 0.4f, 0), lights.transform, null, typeof(Light), typeof(Halo));
            }
        }

        /// <summary>The canvas on the easel: a 2:1 quad whose mesh gives the raycast its texture coordinates.</summary>
        static PaintingCanvas Canvas(Transform easel, Texture2D[] splats, Texture2D[] prints, bool tappable)
        {
            GameObject go = Obj("Canvas", new Vector3(0, 2.8f, 0), easel, "Canvas", typeof(MeshFilter), typeof(MeshRenderer), typeof(AudioSource));
            go.GetComponent<AudioSource>().playOnAwake = false;
            // The quad is 5 × 2.5; its triangles (0, 2, 1) and (2, 3, 1) wind clockwise as seen
            // from -z, so it faces toward -z, and its UVs run from 0 to 1 corner to corner.
            go.GetComponent<MeshFilter>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(-2.5f, -1.25f, 0), new Vector3(2.5f, -1.25f, 0), new Vector3(-2.5f, 1.25f, 0), new Vector3(2.5f, 1.25f, 0) },
                uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
                triangles = new[] { 0, 2, 1, 2, 3, 1 },
            };
            // The MeshCollider is added after sharedMesh is set, so it takes the filter's mesh;
            // RaycastHit.textureCoord is only filled in for hits on a MeshCollider.
            if (tappable) go.AddComponent<MeshCollider>();
            var canvas = go.AddComponent<PaintingCanvas>();
            canvas.splatTextures = splats;
            canvas.fingerPrintTextures = prints;
            canvas.splatAudioClip = new AudioClip { name = "Splat", length = 0.5f };
            canvas.savePictureAudioClip = new AudioClip { name = "SavePicture", length = 1 };
            return canvas;
        }

        /// <summary>A locked piece (made a prefab by the caller): tapping it opens the shop at the item's picture.</summary>
        static GameObject Wireframe(string name, Vector3 position, Vector3 size, int menuImageIndex)
        {
            GameObject wf = Obj(name, position, null, null, typeof(MeshRenderer), typeof(BoxCollider), typeof(WireframeTap));
            wf.GetComponent<BoxCollider>().size = size;
            // menuImageIndex picks the item's picture: the paint pieces pass 1 and the music
            // shapes pass 2.
            wf.GetComponent<WireframeTap>().menuImageIndex = menuImageIndex;
            return wf;
        }

        static GameObject Shape(string name, AnimType anim)
        {
            GameObject shape = Obj(name, Vector3.zero, null, null, typeof(MeshRenderer), typeof(BoxCollider), typeof(MusicShape), typeof(SnapToObject), typeof(SnapToObjectActions));
            shape.GetComponent<MusicShape>().animType = anim;
            // TopSnap sits at local y 0.5, on top of the shape, and becomes the snap target below
            // because addSnapTransformOnAwake is false.
            Transform top = Obj("TopSnap", new Vector3(0, 0.5f, 0), shape.transform).transform;
            // The shadow is at -0.49, just above the shape's base at -0.5.
            Obj("ShadowShaped", new Vector3(0, -0.49f, 0), shape.transform, null, typeof(MeshRenderer));
            shape.GetComponent<SnapToObject>().addSnapTransformOnAwake = false;
            shape.GetComponent<SnapToObject>().snapTransform = top;
            shape.GetComponent<SnapToObjectActions>().messageToSend = "caterpillarDraggedOnMusicShape";
            return EngineHost.Prefab(shape);
        }

        /// <summary>A blob of paint: alpha falls from the middle to the rim (hardness scales it), so it dries from the rim in.</summary>
        static Texture2D Blob(int width, int height, float hardness)
        {
            // The texture is RGBA32 with no mipmaps.
            var tex = new Texture2D(width, height, TextureFormat.RGBA32, false);
            var pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // The pixel centre is mapped to -1…1 on each axis, so the blob fills the whole
                    // rectangle; for Blob(96, 88, 3), x = 0 gives dx = 1/96 - 1 ≈ -0.99.
                    float dx = (x + 0.5f) / width * 2 - 1, dy = (y + 0.5f) / height * 2 - 1;
                    // Alpha is (1 - r) × hardness, clamped to 0…1: with hardness 2, a pixel at r =
                    // 0.25 gives 1.5, clamped to 1, and one at r = 0.75 gives 0.5; from r = 1 out,
                    // including the corners, alpha is 0.
                    pixels[y * width + x] = new Color(1, 1, 1, Mathf.Clamp01((1 - Mathf.Sqrt(dx * dx + dy * dy)) * hardness));
                }
            tex.SetPixels(pixels);
            // SetPixels only changes the CPU copy; Apply uploads it, so without it the texture
            // would not show the new pixels.
            tex.Apply();
            return tex;
        }
    }
}
