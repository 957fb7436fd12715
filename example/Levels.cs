// The host's part of the game: the levels' objects with their components and inspector values, as the
// scenes would hold them. Missing art (meshes, textures, sounds) is a blank placeholder.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace Example
{
    public static partial class Levels
    {
        /// <summary>The project's folder (the one with Game.csproj), found from the running program upwards.</summary>
        public static string ProjectRoot()
        {
            // Walks up one parent at a time from the running program's folder, for example from
            // bin/Debug/net8.0 through bin and Debug to the project folder, and returns the first
            // folder that directly contains Game.csproj. The loop ends when Parent gives null at
            // the drive's root.
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Game.csproj"))) return dir.FullName;
            // Reached only when no folder up to the root holds Game.csproj, so a build copied away
            // from the project fails here rather than loading with no Resources folders.
            throw new DirectoryNotFoundException("Game.csproj not found above " + AppContext.BaseDirectory);
        }

        /// <summary>Resets the engine, points it at the data folder and registers the levels in build order.</summary>
        public static void Register(string dataPath)
        {
            EngineHost.Reset();
            EngineHost.SetDataPath(dataPath);
            string root = ProjectRoot();
            // The folder list is emptied here explicitly, so calling Register a second time does
            // not list each Resources folder twice.
            EngineHost.resourceFolders.Clear();
            // Collects every folder named Resources at any depth under the project, skipping the
            // copies inside the bin and obj build output folders.
            foreach (string dir in Directory.GetDirectories(root, "Resources", SearchOption.AllDirectories))
                if (!dir.Contains(Path.DirectorySeparatorChar + "bin") && !dir.Contains(Path.DirectorySeparatorChar + "obj")) EngineHost.resourceFolders.Add(dir);
            // Each level is registered with the method that builds its objects. The order of these
            // calls, and then the area files' own registrations, is the build order, so Splash
            // comes first.
            EngineHost.RegisterLevel("Splash", SplashLevel);
            EngineHost.RegisterLevel("_LoadingScene", LoadingLevel);
            EngineHost.RegisterLevel("Main", MainLevel);
            RegisterMoreLevels();
        }

        // Each area of the game joins its objects in its own file (Levels.<Area>.cs).
        static partial void RegisterMoreLevels();
        /// <summary>
        /// These partial methods have no body in this file. A call to one that no other part of the
        /// class implements is removed by the compiler, so an area file can be left out without
        /// breaking MainLevel.
        /// </summary>
        static partial void LifeArea();
        static partial void FoodArea();
        static partial void GardenArea();
        static partial void ToysArea();
        static partial void PaintAndMusicArea();
        static partial void ShopArea();
        static partial void BookshelfArea();

        /// <summary>Starts the game as the player would: the splash first, then the loading scene.</summary>
        public static void Start(string dataPath)
        {
            // Registration must come first, because LoadLevel looks up the Splash level by the
            // name given to RegisterLevel.
            Register(dataPath);
            EngineHost.LoadLevel("Splash");
        }

        /// <summary>
        /// Builds a named object with the given components, added in the order they are listed. The
        /// parent is attached with worldPositionStays false before the position is set, so the
        /// position is local to the parent. With no parent it is the world position. For example,
        /// Segment0 at (0, 0.3, 0.6) sits relative to the caterpillar. The tag is set only when one
        /// is given.
        /// </summary>
        public static GameObject Obj(string name, Vector3 position, Transform parent = null, string tag = null, params Type[] components)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            if (tag != null) go.tag = tag;
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>A placeholder prefab for missing art, kept out of the scene.</summary>
        public static GameObject Prefab(string name, string resourcesPath = null, params Type[] components)
        {
            // The object is built at the origin with no parent or tag, and then passed to
            // EngineHost.Prefab together with the optional resources path. The shop's objects
            // below use paths under IAPObjects.
            return EngineHost.Prefab(Obj(name, Vector3.zero, null, null, components), resourcesPath);
        }

        /// <summary>A placeholder sound: a name and a length.</summary>
        public static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }

        /// <summary>
        /// A camera tagged MainCamera carrying the LoadingScene script, and an analytics sender,
        /// are the loading scene's only objects.
        /// </summary>
        static void LoadingLevel()
        {
            GameObject cam = Obj("LoadingCamera", Vector3.zero, null, "MainCamera", typeof(Camera), typeof(LoadingScene));
            Obj("AnalyticsSender", Vector3.zero, null, null, typeof(AnalyticsSender));
        }

        /// <summary>
        /// Every snap point sits at height 6 and depth -12, the same as Main Camera's start, so
        /// snap points differ only in x. The child target at local (0, -5, 12) lands at (x, 1, 0).
        /// For x = 0 that equals CameraLookAtTarget's (0, 1, 0).
        /// </summary>
        static GameObject SnapPoint(string name, float x, bool active)
        {
            GameObject p = Obj(name, new Vector3(x, 6, -12), null, "CameraSnapPoint");
            Obj("CameralookAtTargetSnapPoint", new Vector3(0, -5, 12), p.transform, "CameraLookAtTargetSnapPoint");
            // Deactivated only after its child is made, so the look-at child goes inactive with
            // it.
            p.SetActive(active);
            return p;
        }

        /// <summary>
        /// The bar is a child of the interface camera, 5 units in front of it at local height y.
        /// The food bar at y 4 sits above the fun bar at y 3.
        /// </summary>
        static GameObject ProgressBar(string name, Transform uiCamera, float y)
        {
            GameObject bar = Obj(name, new Vector3(0, y, 5), uiCamera, null, typeof(MeshRenderer), typeof(UIProgressBar));
            var script = bar.GetComponent<UIProgressBar>();
            script.progressBarRenderer = bar.GetComponent<MeshRenderer>();
            script.xPos = 1.5f;
            return bar;
        }

        public static void MainLevel()
        {
            // The world camera, its look-at target and the snap points it swipes between.
            GameObject lookAt = Obj("CameraLookAtTarget", new Vector3(0, 1, 0));
            // The camera starts at (0, 6, -12), the feeding snap point's place, so the game opens
            // on the feeding area.
            GameObject cam = Obj("Main Camera", new Vector3(0, 6, -12), null, "MainCamera",
                typeof(Camera), typeof(AudioSource), typeof(TapAndSwipeController), typeof(CameraScript), typeof(GameMusic));
            cam.GetComponent<CameraScript>().lookAtTarget = lookAt.transform;
            var music = cam.GetComponent<GameMusic>();
            // Each music clip is a 60-second placeholder with no sound data.
            music.genericAudioClip = new AudioClip { name = "BGMusic", length = 60 };
            music.sleepAudioClip = new AudioClip { name = "Sleep_musicLoop", length = 60 };
            music.waterAudioClip = new AudioClip { name = "Water", length = 60 };
            Obj("MetaBallCamera", new Vector3(0, 0, -50));
            // This camera is built disabled, so it draws nothing until a script turns it on.
            Obj("TexturePlaneCamera", new Vector3(0, 0, -50), null, null, typeof(Camera)).GetComponent<Camera>().enabled = false;

            // The areas GameData introduces begin off (it turns them on from their saved flags, IAPContentManager the bought
            // ones); nothing turns the bed's or the treasure's on.
            GameObject sleepSnap = SnapPoint("CameraSnapPoint-Sleeping", -20, true);
            // The x positions line up with the areas: sleeping at -20 with the bed at x -20,
            // garden at 20 with the watering can, music at -60 with MusicArea, and treasure at
            // 100.
            GameObject feedingSnap = SnapPoint("CameraSnapPoint-Feeding", 0, true);
            GameObject gardenSnap = SnapPoint("CameraSnapPoint-Garden", 20, true);
            GameObject playSnap = SnapPoint("CameraSnapPoint-Play", 40, false);
            GameObject waterSnapA = SnapPoint("CameraSnapPoint-Water-a", 60, false);
            GameObject waterSnapB = SnapPoint("CameraSnapPoint-Water-b", 80, false);
            GameObject paintSnap = SnapPoint("CameraSnapPoint-Paint", -128, false);
            GameObject musicSnap = SnapPoint("CameraSnapPoint-Music", -60, false);
            GameObject treasureSnap = SnapPoint("CameraSnapPoint-Treasure", 100, true);

            // The interface camera with the food and fun bars and the fade.
            GameObject uiCam = Obj("UICamera", new Vector3(0, 0, -100), null, "UICamera", typeof(Camera));
            // Set to orthographic, so the bars' depth of 5 in front of it does not change their
            // size.
            uiCam.GetComponent<Camera>().orthographic = true;
            GameObject foodBar = ProgressBar("FoodProgressBar", uiCam.transform, 4);
            GameObject funBar = ProgressBar("FunProgressBar", uiCam.transform, 3);
            // A GUITexture's position is read as a fraction of the screen, so (0.5, 0.5) is the
            // screen's centre.
            Obj("FadeGUITexture", new Vector3(0.5f, 0.5f, 0), null, null, typeof(GUITexture));

            // The ground, the plane the lifted caterpillar is dragged on, and the bed.
            GameObject floor = Obj("Floor", Vector3.zero, null, "Floor", typeof(BoxCollider), typeof(Floor));
            // Centre y -0.05 with height 0.1 puts the collider's top face at y 0. Its 300-unit
            // width spans x -150 to 150, which covers every snap point from -128 to 100.
            floor.GetComponent<BoxCollider>().center = new Vector3(0, -0.05f, 0);
            floor.GetComponent<BoxCollider>().size = new Vector3(300, 0.1f, 60);
            // A thin upright plane, 300 by 60 and 0.01 deep, at height 1.5. Its collider starts
            // disabled, so it catches no rays until it is switched on.
            GameObject liftPlane = Obj("LiftProjectionPlane", new Vector3(0, 1.5f, 0), null, "LiftProjectionPlane", typeof(BoxCollider));
            liftPlane.layer = LayerMask.NameToLayer("LiftProjectionPlane");
            liftPlane.GetComponent<BoxCollider>().size = new Vector3(300, 60, 0.01f);
            liftPlane.GetComponent<BoxCollider>().enabled = false;
            // The sleep point is 0.6 above the bed's place at (-20, 0, 3), and the caterpillar
            // boards from the single point (-17, 0, 1).
            GameObject bed = Obj("TreeTrunkBed", new Vector3(-20, 0, 3), null, "Bed", typeof(BoxCollider), typeof(TreeTrunkBed));
            bed.GetComponent<BoxCollider>().size = new Vector3(4, 1, 3);
            GameObject sleepPoint = Obj("CaterpillarSleepPoint", new Vector3(-20, 0.6f, 3));
            bed.GetComponent<TreeTrunkBed>().caterpillarSleepingTransform = sleepPoint.transform;
            bed.GetComponent<TreeTrunkBed>().caterpillarBoardingTransforms = new[] { Obj("BedBoardingPoint", new Vector3(-17, 0, 1)).transform };
            // Three covered positions over the bed differ only in height: 1.1 for skinny, 1.2 for
            // normal and 1.5 for fat. The on-floor position is the leaf's own start (-16, 0, 0).
            GameObject leaf = Obj("TreeTrunkBed-Leaf", new Vector3(-16, 0, 0), null, "BedLeaf", typeof(BoxCollider), typeof(NavMeshObstacle), typeof(BedLeaf));
            leaf.GetComponent<BoxCollider>().size = new Vector3(3, 0.3f, 2);
            var bedLeaf = leaf.GetComponent<BedLeaf>();
            bedLeaf.navMeshObstacle = leaf.GetComponent<NavMeshObstacle>();
            bedLeaf.leafCoveredTransform = Obj("LeafCovered", new Vector3(-20, 1.2f, 3)).transform;
            bedLeaf.leafCoveredTransformWhenSkinny = Obj("LeafCoveredSkinny", new Vector3(-20, 1.1f, 3)).transform;
            bedLeaf.leafCoveredTransformWhenFat = Obj("LeafCoveredFat", new Vector3(-20, 1.5f, 3)).transform;
            bedLeaf.leafOnFloorTransform = Obj("LeafOnFloor", new Vector3(-16, 0, 0)).transform;
            Obj("WateringCan", new Vector3(20, 0, 2));
            // The floor is the only object listed as an exception for the camera's tap and swipe
            // gestures.
            cam.GetComponent<TapAndSwipeController>().touchGestureExceptions = new[] { floor };

            // The caterpillar.
            GameObject caterpillar = Obj("Caterpillar", Vector3.zero, null, "Caterpillar",
                typeof(Animation), typeof(AudioSource), typeof(SphereCollider), typeof(NavMeshAgent), typeof(CaterpillarAI), typeof(CaterpillarBody));
            // Two head objects share the local point (0, 0.5, 0.8). One is under the Root bone and
            // the other is directly under the caterpillar.
            GameObject rootBone = Obj("Root", Vector3.zero, caterpillar.transform);
            Obj("HeadHead", new Vector3(0, 0.5f, 0.8f), rootBone.transform);
            Obj("Floatng-HeadHead", new Vector3(0, 0.5f, 0.8f), caterpillar.transform);
            var segments = new Transform[5];
            // z = 0.6 - i * 0.3 gives 0.6, 0.3, 0, -0.3 and -0.6, so the five segments run front
            // to back, centred on the caterpillar's origin.
            for (int i = 0; i < segments.Length; i++) segments[i] = Obj("Segment" + i, new Vector3(0, 0.3f, 0.6f - i * 0.3f), caterpillar.transform).transform;
            caterpillar.GetComponent<CaterpillarBody>().segments = segments;
            caterpillar.GetComponent<CaterpillarBody>().shadowRenderers = new Renderer[0];
            // Each ear chain has three transforms, all placed at the origin of the front segment
            // (Segment0).
            caterpillar.GetComponent<CaterpillarBody>().earChainL = new[] { "EarL1", "EarL2", "EarL3" }.Select(n => Obj(n, Vector3.zero, segments[0]).transform).ToArray();
            caterpillar.GetComponent<CaterpillarBody>().earChainR = new[] { "EarR1", "EarR2", "EarR3" }.Select(n => Obj(n, Vector3.zero, segments[0]).transform).ToArray();
            caterpillar.GetComponent<NavMeshAgent>().speed = 2;
            caterpillar.GetComponent<CaterpillarAI>().closedEyeMeshRenderer = Obj("ClosedEyes", Vector3.zero, caterpillar.transform, null, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            caterpillar.GetComponent<CaterpillarAI>().floorColliders = new Collider[] { floor.GetComponent<BoxCollider>() };
            // SleepParticles and its Z particle are both prefabs, so neither appears in the scene;
            // the caterpillar's script gets the prefab to copy.
            GameObject sleepParticles = Prefab("SleepParticles", null, typeof(SleepParticles));
            sleepParticles.GetComponent<SleepParticles>().zParticlePrefab = Prefab("Z", null, typeof(MeshRenderer));
            caterpillar.GetComponent<CaterpillarAI>().sleepParticlesPrefab = sleepParticles;
            caterpillar.GetComponent<CaterpillarAI>().munchingSounds = new[] { new AudioClip() };
            Obj("Cursor", Vector3.zero, null, null, typeof(Animation));

            // The game's day, needs and areas.
            GameObject gameData = Obj("GameData", Vector3.zero, null, "GameData", typeof(GameData));
            var gd = gameData.GetComponent<GameData>();
            gd.amountOfFoodToEatDaily = new[] { 3, 4, 5, 5, 6, 6, 6 };
            gd.amountOfFunNeededDaily = new[] { 2, 3, 3, 4, 4, 5, 5 };
            gd.dailyStartingWeight = new[] { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f, 1f };
            gd.dailyMaxWeight = new[] { 0.3f, 0.5f, 0.7f, 0.9f, 1.1f, 1.3f, 1.3f };
            gd.feedingCameraSnapPoint = feedingSnap; gd.gardenCameraSnapPoint = gardenSnap; gd.sleepingCameraSnapPoint = sleepSnap;
            gd.playCameraSnapPoint = playSnap; gd.waterCameraSnapPointA = waterSnapA; gd.waterCameraSnapPointB = waterSnapB;
            gd.paintCameraSnapPoint = paintSnap; gd.musicCameraSnapPoint = musicSnap;
            gd.foodProgressBar = foodBar; gd.funProgressBar = funBar;
            // Empty arrays and 1×1 textures stand in for the scene's fruit and fade images, so the
            // fields are not null.
            gd.fruitsOnTree = new GameObject[0];
            gd.blackFadeTexture = new Texture2D(1, 1); gd.whiteFadeTexture = new Texture2D(1, 1);
            gd.butterflyPrefab = Prefab("Butterfly", null, typeof(Animation), typeof(ButterflyFlyAround));
            // An edge at x 120 lies beyond the farthest snap point at 100.
            gd.butterflyPrefab.GetComponent<ButterflyFlyAround>().rightWorldEdge = 120;
            gd.plumFruitBoxPrefab = Prefab("PlumFruitBox");
            gd.orangeFruitBoxPrefab = Prefab("OrangeFruitBox");
            gd.mixedFruitBoxPrefab = Prefab("MixedFruitBox");
            // Made only under its resources path and assigned to no field here.
            Prefab("PicnicBasket", "IAPObjects/PicnicBasket");

            // The interface's event system; the shop's content beside the store's billing plug-in.
            Obj("EventSystem", Vector3.zero, null, null, typeof(UnityEngine.EventSystems.EventSystem));
            Obj("IAPManager", Vector3.zero, null, null, typeof(IAPManager));
            GameObject iap = Obj("IAPContentManager", Vector3.zero, null, null, typeof(AudioSource), typeof(IAPContentManager));
            var icm = iap.GetComponent<IAPContentManager>();
            // The shop's water snap point is the first of the two water points, and its boat snap
            // point is the second.
            icm.playCameraSnapPoint = playSnap; icm.gardenCameraSnapPoint = gardenSnap; icm.waterCameraSnapPoint = waterSnapA;
            icm.paintCameraSnapPoint = paintSnap; icm.musicCameraSnapPoint = musicSnap; icm.treasureCameraSnapPoint = treasureSnap;
            icm.sleepCameraSnapPoint = sleepSnap; icm.boatCameraSnapPoint = waterSnapB;
            icm.paintAreaWireframeNames = new string[0]; icm.paintAreaPrefabNames = new string[0];
            icm.treasureIslandWireframesNames = new string[0]; icm.treasureIslandFakeNames = new string[0]; icm.treasureIslandPrefabNames = new string[0];
            icm.musicArea = Obj("MusicArea", new Vector3(-60, 0, 0));
            icm.dotParticles = Obj("DotParticles", Vector3.zero, null, null, typeof(ParticleSystem), typeof(DotParticleBurst));
            // Seven purchasable items, each an IAPElement holding only its name; BuyAll and
            // Balloon are kept apart as separate options.
            icm.iapItems = new[] { "Toybox", "PaintSection", "MusicSection", "Boat", "GardenSection", "TreasureIsland", "PicnicBasket" }
                .Select(n => new IAPElement { iapName = n }).ToArray();
            icm.buyAllOption = new IAPElement { iapName = "BuyAll" };
            icm.getBaloonOption = new IAPElement { iapName = "Balloon" };
            // Both panels are made under IAPMenuPanels before it is deactivated, so the whole menu
            // starts hidden.
            GameObject panels = Obj("IAPMenuPanels", Vector3.zero);
            icm.buyAllPanel = Obj("BuyAllPanel", Vector3.zero, panels.transform, null, typeof(IAPMenuButton)).GetComponent<IAPMenuButton>();
            icm.balloonPanel = Obj("BalloonPanel", Vector3.zero, panels.transform, null, typeof(IAPMenuButton)).GetComponent<IAPMenuButton>();
            panels.SetActive(false);
            // The no-internet and purchase-failed notices start hidden.
            icm.noInternetGO = Obj("NoInternet", Vector3.zero); icm.noInternetGO.SetActive(false);
            icm.purchaseFailedGO = Obj("PurchaseFailed", Vector3.zero); icm.purchaseFailedGO.SetActive(false);
            icm.potPlaceHolders = new Transform[0];
            Prefab("ToyBoxWireframe", "IAPObjects/ToyBoxWireframe");
            Prefab("ToyBox", "IAPObjects/ToyBox");
            Prefab("Leaf-Boat-WF", "IAPObjects/Leaf-Boat-WF");
            Prefab("Leaf-Boat-Master", "IAPObjects/Leaf-Boat-Master");

            LifeArea();
            FoodArea();
            GardenArea();
            PaintAndMusicArea();
            ShopArea();
            ToysArea(); // after the shop: the balloon stall keeps a copy of the shop's menu
            BookshelfArea();
            // Both values are checked for null, so this wiring is skipped when either is unset
            // after the area calls above.
            if (mainMenuPrefab != null && BookshelfPanel != null)
            {
                var mainMenu = mainMenuPrefab.GetComponent<MainMenu>();
                mainMenu.bookShelfPanelPrefab = BookshelfPanel;
                // The panel was made on the menu's canvas and is saved where that canvas stands (MainMenu parents it keeping its place).
                Canvas canvas = mainMenu.canvas.GetComponent<Canvas>();
                // Uses the same sum Canvas.Place uses for a camera canvas: camera position plus
                // its forward direction times planeDistance. A camera at (0, 0, -100) facing +z
                // with planeDistance 100 gives (0, 0, 0).
                BookshelfPanel.transform.position = canvas.worldCamera.transform.position + canvas.worldCamera.transform.forward * canvas.planeDistance;
                // The controller is added to the menu prefab's canvas object, so every copy of the
                // menu carries one.
                mainMenu.canvas.gameObject.AddComponent<CanvasController>();
            }
        }
    }
}
