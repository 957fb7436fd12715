// The garden and the pond of "Main": the watering can, the flower pots with their seeds and flowers (more pots are paid
// content), the water with its ripples and waves, the fish, the leaf boat (paid) or in winter the ice with its skate
// agent, the treasure island (paid) with its spade, chest and surprises, dragonflies and fireflies.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace Example
{
    public static partial class Levels
    {
        /// <summary>A flat grid mesh of the given size with its triangles (the pond's surface, the water strips).</summary>
        static Mesh GardenGrid(int columns, int rows, float width, float depth)
        {
            // The vertex count is (columns + 1) × (rows + 1), one per grid corner, so a 4 × 2 grid
            // has 15.
            var mesh = new Mesh { vertices = new Vector3[(columns + 1) * (rows + 1)] };
            for (int r = 0; r <= rows; r++)
                for (int c = 0; c <= columns; c++)
                    mesh.vertices[r * (columns + 1) + c] = new Vector3(width * (c / (float)columns - 0.5f), 0, depth * (r / (float)rows - 0.5f));
            // Each cell q gives two triangles from its four corners. i is the cell's corner in row
            // r, and i + columns + 1 is the matching corner in row r + 1. With 4 columns, q = 5 is
            // column 1, row 1, so i = 6, giving (6, 11, 7) and (7, 11, 12). The result holds
            // columns × rows × 6 indices.
            mesh.triangles = Enumerable.Range(0, columns * rows).SelectMany(q =>
            {
                int c = q % columns, r = q / columns, i = r * (columns + 1) + c;
                return new[] { i, i + columns + 1, i + 1, i + 1, i + columns + 1, i + columns + 2 };
            }).ToArray();
            return mesh;
        }

        /// <summary>
        /// These are shifted into bit masks below: 1 &lt;&lt; Ground is 1, 1 &lt;&lt; Water is 8
        /// and 1 &lt;&lt; Ice is 16.
        /// </summary>
        const int Ground = 0, Water = 3, Ice = 4;   // the navmesh's areas: Unity's "Walkable" and two of the project's own

        /// <summary>The areas of the level's baked navmesh: the ground is the floor less the pond, whose surface is the water
        /// (or in winter the ice).</summary>
        static void WalkableAreas(Bounds floor, Bounds pond, int pondArea)
        {
            // Five rectangles in the x–z plane. Two full-depth strips lie left and right of the
            // pond, two lie between them below and above the pond's z range, and the last is the
            // pond itself with pondArea. For the surface built below (x 50 to 90, z -1 to 14), the
            // pond rectangle is exactly that box. The pond must lie inside the floor, or some
            // rectangles get a min past their max.
            EngineHost.AddNavMeshArea(UnityEngine.Rect.MinMaxRect(floor.min.x, floor.min.z, pond.min.x, floor.max.z), Ground);
            EngineHost.AddNavMeshArea(UnityEngine.Rect.MinMaxRect(pond.max.x, floor.min.z, floor.max.x, floor.max.z), Ground);
            EngineHost.AddNavMeshArea(UnityEngine.Rect.MinMaxRect(pond.min.x, floor.min.z, pond.max.x, pond.min.z), Ground);
            EngineHost.AddNavMeshArea(UnityEngine.Rect.MinMaxRect(pond.min.x, pond.max.z, pond.max.x, floor.max.z), Ground);
            EngineHost.AddNavMeshArea(UnityEngine.Rect.MinMaxRect(pond.min.x, pond.min.z, pond.max.x, pond.max.z), pondArea);
        }

        /// <summary>
        /// A plain mesh object; when no mesh is given, the filter's mesh is left unset here.
        /// </summary>
        static GameObject GardenRenderer(string name, Vector3 position, Transform parent, Mesh mesh = null)
        {
            GameObject go = Obj(name, position, parent, null, typeof(MeshFilter), typeof(MeshRenderer));
            if (mesh != null) go.GetComponent<MeshFilter>().sharedMesh = mesh;
            return go;
        }

        /// <summary>A flower pot: the seed's target, the watering can's target (with where the can waters from) and the
        /// growth bar that waters what grows in it.</summary>
        static GameObject GardenPot(string name, Vector3 position, Transform parent)
        {
            // The SeedTarget child must keep that name, because GardenArea finds it with
            // transform.Find to fill the seed target arrays. The watering can target is a separate
            // child, tagged as a snap point, with its 1.2 × 1 × 1.2 collider and the
            // WateringCanPosition mark under it. The progress bar pointer hangs from the pot
            // itself.
            GameObject pot = GardenRenderer(name, position, parent);
            Obj("SeedTarget", new Vector3(0, 0.6f, 0), pot.transform, "SeedTarget");
            GameObject target = Obj("WateringCanTarget", new Vector3(0, 0.5f, 0), pot.transform, "WateringCanSnapPoints", typeof(BoxCollider), typeof(WateringCanTarget));
            target.GetComponent<BoxCollider>().size = new Vector3(1.2f, 1, 1.2f);
            Obj("WateringCanPosition", new Vector3(-1.2f, 2.2f, -0.4f), target.transform);
            target.GetComponent<WateringCanTarget>().progressBarPointer = Obj("ProgressBarPointer", Vector3.zero, pot.transform, null, typeof(ProgressBarPointer));
            return pot;
        }

        static GameObject GardenSeed(string name, Vector3 position, Transform parent, string flowerType)
        {
            // The seed is tagged "Seed", carries the name of the flower prefab it grows into as
            // flowerType, and has a child shadow at its own position.
            GameObject seed = GardenRenderer(name, position, parent);
            seed.tag = "Seed";
            seed.AddComponent<SphereCollider>().radius = 0.6f;
            seed.AddComponent<AudioSource>();
            var script = seed.AddComponent<Seed>();
            script.flowerType = flowerType;
            script.plantSound = Clip("PlantSeed", 1);
            GameObject shadow = GardenRenderer("SeedShadow", Vector3.zero, seed.transform);
            shadow.AddComponent<ShadowGeneric>().maxStrength = 1;
            script.shadow = shadow.transform;
            return seed;
        }

        /// <summary>
        /// Builds a flower prefab tagged "Flower" whose six segments chain upward, each 0.4 above
        /// the previous from the base. Its path, IAPObjects/ plus type, uses the same strings given
        /// to seeds as flowerType, such as "Flower-Sunflower".
        /// </summary>
        static void GardenFlower(string type)
        {
            GameObject flower = Obj(type, Vector3.zero, null, "Flower", typeof(AudioSource), typeof(Flower2));
            var script = flower.GetComponent<Flower2>();
            script.growSound = Clip("FlowerGrow", 1);
            script.segments = new Transform[6];
            Transform parent = flower.transform;
            for (int i = 0; i < script.segments.Length; i++)
                parent = script.segments[i] = GardenRenderer("Segment" + i, new Vector3(0, i == 0 ? 0 : 0.4f, 0), parent).transform;
            EngineHost.Prefab(flower, "IAPObjects/" + type);
        }

        /// <summary>A surprise of the treasure chest that flies: a dragonfly, or a firefly with its light.</summary>
        static GameObject PondFly(string name, bool firefly)
        {
            // Both kinds share a base: a DragonFly script placed 0.2 up and at half scale inside
            // the chest, with its collider off and the wing clip. A dragonfly is registered at
            // once; a firefly first adds FireflyLight with its light and butt renderers, three
            // textures for each and an off texture.
            GameObject fly = Obj(name, Vector3.zero, null, null, typeof(Animation), typeof(AudioSource), typeof(BoxCollider), typeof(DragonFly));
            var script = fly.GetComponent<DragonFly>();
            script.localPosInTreasureChest = new Vector3(0, 0.2f, 0);
            script.scaleInTreasureChest = 0.5f;
            fly.GetComponent<BoxCollider>().enabled = false;
            fly.GetComponent<AudioSource>().clip = Clip("DragonflyWings", 1);
            // Both kinds are registered under IAPObjects by their name, the same strings as the
            // entries of the pond's surpriseSequence.
            if (!firefly) return EngineHost.Prefab(fly, "IAPObjects/" + name);
            var light = fly.AddComponent<FireflyLight>();
            light.lightTransform = GardenRenderer("Light", new Vector3(0, 0, -0.2f), fly.transform).transform;
            light.buttRenderer = GardenRenderer("Butt", new Vector3(0, 0, -0.2f), fly.transform).GetComponent<MeshRenderer>();
            light.lightTextures = Enumerable.Range(1, 3).Select(i => new Texture2D(1, 1) { name = "FireflyLight" + i }).ToArray();
            light.buttTextures = Enumerable.Range(1, 3).Select(i => new Texture2D(1, 1) { name = "FireflyButt" + i }).ToArray();
            light.buttOffTexture = new Texture2D(1, 1) { name = "FireflyButtOff" };
            light.click1 = Clip("Click1", 1); light.click2 = Clip("Click2", 1);
            return EngineHost.Prefab(fly, "IAPObjects/" + name);
        }

        static partial void GardenArea()
        {
            // Both lookups need the content manager object and an object tagged "Caterpillar" to
            // exist already. Find and FindWithTag return null otherwise, and the next member
            // access throws.
            var icm = GameObject.Find("IAPContentManager").GetComponent<IAPContentManager>();
            Transform caterpillar = GameObject.FindWithTag("Caterpillar").transform;

            // The watering can GameData finds by name, with its water jet.
            GameObject can = GameObject.Find("WateringCan");
            // The can is an existing scene object that only gets components here. Its collider is
            // centered 0.5 up, and the jet sits at (0.8, 1, 0) on it.
            can.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            can.AddComponent<AudioSource>().clip = Clip("WateringLoop", 1);
            var wateringCan = can.AddComponent<WateringCan>();
            wateringCan.pickUpSound = Clip("CanPickUp", 1); wateringCan.endSound = Clip("WateringEnd", 1);
            GameObject jet = Obj("WaterJet", new Vector3(0.8f, 1, 0), can.transform, null, typeof(ParticleSystem));
            wateringCan.waterParticleSystem = jet.GetComponent<ParticleSystem>();
            wateringCan.waterParticleSystemTransform = jet.transform;

            // The free pot and its seed; the flowers the seeds grow into.
            GameObject garden = Obj("FlowersAndSeeds", new Vector3(20, 0, 3), null, null, typeof(FlowersAndSeeds));
            var flowersAndSeeds = garden.GetComponent<FlowersAndSeeds>();
            // The free pot is a root object, not a child of the FlowersAndSeeds holder. Only its
            // SeedTarget is kept, as the single entry of seedTargets.
            flowersAndSeeds.seedTargets = new[] { GardenPot("FlowerPot", new Vector3(16.5f, 0, 2.5f), null).transform.Find("SeedTarget").gameObject };
            // The starting seed grows "Flower-Sunflower", the name of the flower prefab built on
            // the next line.
            flowersAndSeeds.initSeedPerfab = EngineHost.Prefab(GardenSeed("Seed", new Vector3(18.5f, 0.2f, -1.5f), null, "Flower-Sunflower"));
            GardenFlower("Flower-Sunflower");
            GardenFlower("Flower-ThreePetal");

            // The paid pots, their wireframes' places and the seeds that come with them.
            GameObject paidPots = Obj("FlowerPotsIAP", Vector3.zero, null, null, typeof(FlowerPotsIAP));
            // The two positions are used twice: for the paid pots inside the FlowerPotsIAP prefab
            // (FlowerPot-1 and FlowerPot-2), and for the scene's PotPlaceHolder-1 and -2 handed to
            // the content manager. The placeholders therefore stand where the prefab's pots are
            // placed.
            var placeHolders = new[] { new Vector3(23, 0, 3.5f), new Vector3(25.5f, 0, 3.5f) };
            paidPots.GetComponent<FlowerPotsIAP>().seedTargets = placeHolders.Select((p, i) => GardenPot("FlowerPot-" + (i + 1), p, paidPots.transform).transform.Find("SeedTarget").gameObject).ToArray();
            EngineHost.Prefab(paidPots, "IAPObjects/FlowerPotsIAP");
            GameObject paidSeeds = Obj("FlowerSeedsIAP", Vector3.zero);
            // The paid seed is a child of the FlowerSeedsIAP holder, so it comes with that prefab;
            // it grows "Flower-ThreePetal".
            GardenSeed("Seed-ThreePetal", new Vector3(21.5f, 0.2f, -1.5f), paidSeeds.transform, "Flower-ThreePetal");
            EngineHost.Prefab(paidSeeds, "IAPObjects/FlowerSeedsIAP");
            Prefab("PotWireFrame", "IAPObjects/PotWireFrame", typeof(MeshRenderer));
            icm.potPlaceHolders = placeHolders.Select((p, i) => Obj("PotPlaceHolder-" + (i + 1), p).transform).ToArray();

            // The pond: its base and surface (the fish's and the flies' area), its reeds, the island's edges and the docks
            // ("Respawn") the boat lands at when a shore is tapped.
            bool winter = SeasonSwitcher.selectedSeason == SeasonSwitcher.Season.Winter;
            GameObject pond = Obj("WaterbaseAndIsland", new Vector3(70, 0, 6.5f), null, null, typeof(MeshRenderer), typeof(Waterbase), typeof(AudioSource), typeof(PondAreaContentManager));
            // The fish spawn grid is 20 × 8 in 4 × 2 cells, one unit past the pond root in z.
            GardenRenderer("FishSpawnMesh", new Vector3(0, 0, 1), pond.transform, GardenGrid(4, 2, 20, 8));
            var pondContent = pond.GetComponent<PondAreaContentManager>();
            // Five surprises in order; the names match the fly prefabs built at the end, and
            // foodNames names the ChestApple prefab.
            pondContent.surpriseSequence = new[] { "Dragonfly", "RandomFood", "Firefly", "Firefly", "Firefly" };
            pondContent.foodNames = new[] { "ChestApple" };
            pondContent.itemAppearSound = Clip("ItemAppear", 1);
            // Two reeds tagged "DragonflySnap" and two docks tagged "Respawn" at x 62 and 78, all
            // root objects placed in world space.
            foreach (float x in new[] { 52.5f, 87.5f }) Obj("Reed", new Vector3(x, 1.5f, 0), null, "DragonflySnap");
            foreach (float x in new[] { 62f, 78f }) Obj("Dock", new Vector3(x, 0, -2f), null, "Respawn");
            Obj("FoodDropRestriction-Island1", new Vector3(64, 0, -2.5f));
            Obj("FoodDropRestriction-Island2", new Vector3(68.5f, 0, -3.8f));
            // Two strips at z -0.5 and 0.5, each a 40 × 1 grid of 56 × 1 cells, handed to
            // WaterWave in that order.
            var waterStrips = new[] { -0.5f, 0.5f }.Select(z => GardenRenderer("WaterStrip", new Vector3(70, 0, z), null, GardenGrid(56, 1, 40, 1))).ToArray();
            Obj("WaterWave", Vector3.zero, null, null, typeof(WaterWave)).GetComponent<WaterWave>().waterStripMeshFilters = waterStrips.Select(s => s.GetComponent<MeshFilter>()).ToArray();
            // Two wave layers, 0.2 apart in z, with yieldTime 0 and 1.
            for (int i = 0; i < 2; i++) GardenRenderer("Waves", new Vector3(70, 0.01f, -0.8f + i * 0.2f), null).AddComponent<Waves>().yieldTime = i;

            // The surface: open water with its finger ripples, or in winter ice and the agent the caterpillar skates on.
            GameObject surface = Obj(winter ? "Ice" : "Water", new Vector3(70, -0.04f, 6.5f), null, null, typeof(BoxCollider));
            surface.GetComponent<BoxCollider>().size = new Vector3(40, 0.12f, 15);
            WalkableAreas(GameObject.Find("Floor").GetComponent<Collider>().bounds, surface.GetComponent<Collider>().bounds, winter ? Ice : Water);
            // The caterpillar walks only the ground (mask 1), leaving the pond to the boat's or
            // the skate agent's mask.
            caterpillar.GetComponent<NavMeshAgent>().areaMask = 1 << Ground;
            GameObject ripple = Obj("Ripple", Vector3.zero, null, null, typeof(Ripple));
            ripple.GetComponent<Ripple>().addRippleTransform = GardenRenderer("AddRipple", Vector3.zero, ripple.transform).transform;
            ripple.GetComponent<Ripple>().multiplyRippleTransform = GardenRenderer("MultiplyRipple", Vector3.zero, ripple.transform).transform;
            // The ripple template becomes a prefab and is then given to both the water's finger
            // ripple generator and the boat's RippleGenerator.
            EngineHost.Prefab(ripple);
            if (winter)
            {
                surface.AddComponent<Ice>();
                // The skate agent is tagged "LeafBoat" like the boat, moves at speed 6, stops
                // within 0.5 and keeps to the ice (mask 16). It is handed the caterpillar and its
                // Animation.
                GameObject skate = Obj("SkateAgent", new Vector3(62, 0, 4), null, "LeafBoat", typeof(SphereCollider), typeof(NavMeshAgent), typeof(SkateAgent));
                skate.GetComponent<NavMeshAgent>().speed = 6; skate.GetComponent<NavMeshAgent>().stoppingDistance = 0.5f; skate.GetComponent<NavMeshAgent>().areaMask = 1 << Ice;
                var agent = skate.GetComponent<SkateAgent>();
                agent.navMeshAgent = skate.GetComponent<NavMeshAgent>(); agent.caterpillarTransform = caterpillar; agent.cAnimation = caterpillar.GetComponent<Animation>();
            }
            else
            {
                var fingerRipples = surface.AddComponent<RippleGenerator>();
                // On open water only finger ripples are switched on; plain ripples and wakes stay
                // off.
                fingerRipples.isGeneratingRipples = false; fingerRipples.isGeneratingeWakes = false; fingerRipples.isGeneratingFingerRipples = true;
                fingerRipples.ripplePrefab = ripple;
                surface.AddComponent<Water>().rippleGeneratorScript = fingerRipples;

                // The fish and the splash it dives into.
                GameObject splash = Obj("WaterSplash", new Vector3(70, 0, -30), null, null, typeof(Animation), typeof(AudioSource), typeof(MeshRenderer), typeof(ParticleSystem), typeof(WaterSplash));
                var splashScript = splash.GetComponent<WaterSplash>();
                splashScript.splashRenderer = splash.GetComponent<MeshRenderer>(); splashScript.splashParticles = splash.GetComponent<ParticleSystem>();
                splashScript.splashSound = Clip("Splash", 1);
                splash.GetComponent<Animation>()["Splash"].length = 0.8f;
                GameObject fish = Obj("Fish", new Vector3(70, -3, 6), null, null, typeof(Animation), typeof(AudioSource), typeof(BoxCollider), typeof(Fish));
                fish.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 1.4f);
                var fishScript = fish.GetComponent<Fish>();
                fishScript.fishRenderer = GardenRenderer("FishBody", Vector3.zero, fish.transform).GetComponent<MeshRenderer>();
                fishScript.splash = splash;
                fishScript.splashOutSound = Clip("FishSplashOut", 1);
                fishScript.juggleSounds = new[] { Clip("FishJuggle1", 1), Clip("FishJuggle2", 1) };
            }

            // The leaf boat the shop loads when it is bought, moored by the shore: it floats, sails the water with its agent and leaves
            // ripples and a wake.
            GameObject boat = Obj("Leaf-Boat-Master", new Vector3(60, 0, 0.5f), null, "LeafBoat", typeof(BoxCollider), typeof(NavMeshAgent), typeof(AudioSource), typeof(RippleGenerator), typeof(FloatOnWater), typeof(LeafBoat));
            // The boat is built in both seasons and keeps to the Water area (mask 8). In winter
            // the pond rectangle is given Ice instead, so no rectangle added here carries that
            // mask.
            boat.GetComponent<NavMeshAgent>().areaMask = 1 << Water;
            boat.GetComponent<BoxCollider>().size = new Vector3(2.5f, 0.6f, 3.5f);
            var floatOnWater = boat.GetComponent<FloatOnWater>();
            floatOnWater.waterLevel = 0;
            // The gimbals nest Y, then Z, then X. The leaf and the snap position sit under the
            // innermost X gimbal, so they follow all three.
            floatOnWater.yGimbal = Obj("YGimbal", Vector3.zero, boat.transform).transform;
            floatOnWater.zGimbal = Obj("ZGimbal", Vector3.zero, floatOnWater.yGimbal).transform;
            floatOnWater.xGimbal = Obj("XGimbal", Vector3.zero, floatOnWater.zGimbal).transform;
            var leafBoat = boat.GetComponent<LeafBoat>();
            leafBoat.sale = GardenRenderer("Leaf", Vector3.zero, floatOnWater.xGimbal).transform;
            leafBoat.snapPosition = Obj("SnapPosition", new Vector3(0, 0.2f, 0), floatOnWater.xGimbal).transform;
            leafBoat.swooshInWaterSounds = new[] { Clip("Swoosh1", 1), Clip("Swoosh2", 1) };
            boat.GetComponent<RippleGenerator>().ripplePrefab = ripple;
            EngineHost.Prefab(boat, "IAPObjects/Leaf-Boat-Master");

            // The treasure island (paid): the spade digs the hole the chest pops out of; its wireframe and the fake.
            GameObject island = Obj("TreasureIsland", Vector3.zero);
            GameObject spade = Obj("TreasureIslandSpade", new Vector3(70.4f, 2, -1), island.transform, null, typeof(BoxCollider), typeof(AudioSource), typeof(TreasureIslandSpade));
            spade.GetComponent<BoxCollider>().size = new Vector3(0.8f, 2.5f, 0.8f);
            var spadeScript = spade.GetComponent<TreasureIslandSpade>();
            GameObject hole = GardenRenderer("Hole", new Vector3(70.4f, 0.01f, -1.75f), island.transform);
            spadeScript.holeMeshFilter = hole.GetComponent<MeshFilter>(); spadeScript.holeRenderer = hole.GetComponent<MeshRenderer>();
            spadeScript.holeMeshes = Enumerable.Range(1, 3).Select(i => new Mesh { name = "Hole" + i }).ToArray();
            spadeScript.holeMaterial = new Material { name = "Hole" };
            spadeScript.shadow = GardenRenderer("SpadeShadow", new Vector3(70.4f, 0.01f, -1), island.transform);
            spadeScript.whiteParticleSystem = Obj("WhiteDust", new Vector3(70.4f, 0, -1.75f), island.transform, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            spadeScript.brownParticleSystem = Obj("BrownDust", new Vector3(70.4f, 0, -1.75f), island.transform, null, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            spadeScript.digSounds = Enumerable.Range(1, 3).Select(i => Clip("Dig" + i, 1)).ToArray();
            spadeScript.chestThudSound = Clip("ChestThud", 1); spadeScript.chestPopSound = Clip("ChestPop", 1);
            GameObject chest = Obj("TreasureChest", new Vector3(70.416f, -1.203f, -1.753f), island.transform, null, typeof(TreasureChest));
            chest.transform.localScale = new Vector3(2.59f, 4, 2.59f);
            GardenRenderer("Shadow", Vector3.zero, chest.transform);
            // The lid's collider starts disabled, and its center is offset -0.25 in z, against the
            // lid's own +0.25 position on the chest.
            GameObject lid = Obj("Lid", new Vector3(0, 0.3f, 0.25f), chest.transform, null, typeof(BoxCollider), typeof(AudioSource), typeof(TreasureChestLid));
            lid.GetComponent<BoxCollider>().center = new Vector3(0, 0.05f, -0.25f);
            lid.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.1f, 0.5f);
            lid.GetComponent<BoxCollider>().enabled = false;
            lid.GetComponent<TreasureChestLid>().openSound = Clip("LidOpen", 1); lid.GetComponent<TreasureChestLid>().closeSound = Clip("LidClose", 1);
            spadeScript.treasureChestTransform = chest.transform;
            EngineHost.Prefab(island, "IAPObjects/TreasureIsland");
            // The wireframe and the fake stand at the same spot over the hole. Their names and the
            // island's are the strings the content manager's three name arrays hold.
            GameObject wireframe = Prefab("TreasureIslandWF", "IAPObjects/TreasureIslandWF", typeof(BoxCollider), typeof(WireframeTap));
            wireframe.transform.position = new Vector3(70.4f, 0.3f, -1.5f);
            wireframe.GetComponent<BoxCollider>().size = new Vector3(3, 0.6f, 2);
            wireframe.GetComponent<WireframeTap>().menuImageIndex = 5;
            Prefab("TreasureIslandFake", "IAPObjects/TreasureIslandFake").transform.position = new Vector3(70.4f, 0.3f, -1.5f);
            icm.treasureIslandWireframesNames = new[] { "TreasureIslandWF" };
            icm.treasureIslandFakeNames = new[] { "TreasureIslandFake" };
            icm.treasureIslandPrefabNames = new[] { "TreasureIsland" };
            // The content manager must already have a treasure camera snap point, which is moved
            // here to (70, 6, -12).
            icm.treasureCameraSnapPoint.transform.position = new Vector3(70, 6, -12);

            // The chest's surprises: flies, and food once the sequence is over.
            PondFly("Dragonfly", false);
            PondFly("Firefly", true);
            // The chest apple's name is the pond's single food name. Its collider and nav obstacle
            // start off, and its TreasureChestFood is linked to its Food and placed 0.2 up inside
            // the chest.
            GameObject food = Prefab("ChestApple", "IAPObjects/ChestApple", typeof(MeshFilter), typeof(MeshRenderer), typeof(SphereCollider), typeof(NavMeshObstacle), typeof(Food), typeof(TreasureChestFood));
            food.GetComponent<SphereCollider>().enabled = false;
            food.GetComponent<NavMeshObstacle>().enabled = false;
            food.GetComponent<TreasureChestFood>().foodScript = food.GetComponent<Food>();
            food.GetComponent<TreasureChestFood>().localPosInTreasureChest = new Vector3(0, 0.2f, 0);
        }
    }
}
