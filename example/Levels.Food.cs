// The food of "Main": the fruit tree (FruitTree, FruitOnTree) with its falling leaves, the palm (BendingTree,
// FoodOnBendingTree) and a reed; the fruit crates GameData brings by day and the picnic basket (paid content) as
// Resources prefabs; the strawberry plant the watering can grows. Food ends on the floor tagged "Food" (Food).
// Missing art: plain objects, named meshes, textures and clips.
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Example
{
    public static partial class Levels
    {
        /// <summary>
        /// Builds the feeding area's food into the current scene and hands the pieces and prefabs
        /// to the scene's GameData. An object tagged "GameData" must already exist when this runs,
        /// because FindWithTag returns null otherwise and the GetComponent call then throws.
        /// </summary>
        static partial void FoodArea()
        {
            var gd = GameObject.FindWithTag("GameData").GetComponent<GameData>();
            var fruitsOnTree = new GameObject[10];   // GameData keeps ten fruit states by index: the tree's seven, the palm's three

            // The fruit tree in the feeding area: its crown's "Koruna" branches bend after a dragged fruit.
            GameObject tree = Obj("FruitTree", new Vector3(-6, 0, 4), null, null, typeof(AudioSource), typeof(FruitTree));
            var treeScript = tree.GetComponent<FruitTree>();
            treeScript.pickSounds = new[] { Clip("FruitPick1", 0.5f), Clip("FruitPick2", 0.5f) };
            treeScript.shakeSound = Clip("TreeShake", 0.5f);
            // The falling leaf is a separate root object, not a child of the tree. The visible
            // leaf sits two levels down, under a Pivot that FallingLeaf is handed as its
            // pivotTransform.
            treeScript.leaf = Obj("FallingLeaf", Vector3.zero, null, null, typeof(FallingLeaf));
            GameObject pivot = Obj("Pivot", Vector3.zero, treeScript.leaf.transform);
            Obj("Leaf", Vector3.zero, pivot.transform, null, typeof(MeshRenderer));
            treeScript.leaf.GetComponent<FallingLeaf>().pivotTransform = pivot.transform;
            Obj("Trunk", Vector3.zero, tree.transform, null, typeof(MeshRenderer));
            // The shadow sits 0.01 above the tree's base, just over the floor, tinted black at
            // alpha 0.3.
            Obj("TreeShadow", new Vector3(0, 0.01f, 0), tree.transform, null, typeof(MeshRenderer), typeof(ShadowStatic)).GetComponent<ShadowStatic>().shadowColor = new Color(0, 0, 0, 0.3f);
            GameObject crown = Obj("Crown", new Vector3(0, 4, 0), tree.transform);
            // Seven branch offsets, local to the crown that stands 4 above the tree's base. Their
            // count sets the length of the branch-weight array and how many of the ten fruit slots
            // the tree fills.
            Vector3[] branches = { new Vector3(-2, 0.2f, -0.5f), new Vector3(-1.2f, -0.6f, -0.8f), new Vector3(-0.3f, 0.5f, -1), new Vector3(0.6f, -0.4f, -0.9f),
                new Vector3(1.5f, 0.3f, -0.6f), new Vector3(2.1f, -0.5f, -0.3f), new Vector3(0.2f, 1.2f, -0.5f) };
            treeScript.branchWeights = new float[branches.Length];   // one weight per branch until a grabbed fruit sets them
            // Branch i, its fruit and fruitsOnTree[i] share the index. The fruit hangs 0.7 below
            // its branch (stem at -0.3, fruit a further -0.4) and is tagged "FruitOnTree". It gets
            // the unripe mesh and texture on top of the ripe mesh that FoodPiece gives it.
            for (int i = 0; i < branches.Length; i++)
            {
                GameObject branch = Obj("Koruna" + i, branches[i], crown.transform, null, typeof(MeshRenderer));
                GameObject stem = Obj("Stem", new Vector3(0, -0.3f, 0), branch.transform);
                GameObject fruit = FoodPiece("Fruit" + i, new Vector3(0, -0.4f, 0), stem.transform, "FruitOnTree", typeof(FruitOnTree));
                fruit.GetComponent<FruitOnTree>().notRipeMesh = new Mesh { name = "Fruit-NotRipe" };
                fruit.GetComponent<FruitOnTree>().notRipeTexture = new Texture2D(1, 1) { name = "Fruit-NotRipe" };
                fruitsOnTree[i] = fruit;
            }

            // The palm: bent by its coconuts, which fall between two marks on the floor.
            GameObject palm = Obj("Palm", new Vector3(4, 0, 5), null, null, typeof(AudioSource), typeof(BendingTree));
            var bending = palm.GetComponent<BendingTree>();
            bending.fruitPickSound = Clip("CoconutPick", 0.5f);
            bending.bendSound = Clip("PalmBend", 0.5f);
            // The four segments form a chain: each new one is a child of the previous, the first
            // at the palm's base and every later one 1.5 above its parent. After the loop, segment
            // holds the top one, 4.5 above the base, and the coconuts hang from it.
            bending.segments = new Transform[4];
            Transform segment = palm.transform;
            for (int i = 0; i < bending.segments.Length; i++)
                segment = bending.segments[i] = Obj("Palm-Segment" + i, new Vector3(0, i == 0 ? 0 : 1.5f, 0), segment, null, typeof(MeshRenderer)).transform;
            // Both marks are root objects placed in world space, and this one array instance is
            // shared by all three coconuts' Food.restrictions.
            var restrictions = new[] { Obj("CoconutRestriction-Left", new Vector3(1, 0, -1.2f)).transform, Obj("CoconutRestriction-Right", new Vector3(7, 0, -2.4f)).transform };
            Vector3[] coconuts = { new Vector3(-0.6f, -0.3f, -0.3f), new Vector3(0.6f, -0.3f, -0.3f), new Vector3(0, -1, -0.6f) };
            // Each coconut is a child of the top segment and is told that segment and the palm's
            // BendingTree. It takes slot branches.Length + i of fruitsOnTree, so slots 7, 8 and 9
            // with the seven branches above.
            for (int i = 0; i < coconuts.Length; i++)
            {
                GameObject coconut = FoodPiece("Coconut" + i, coconuts[i], segment, "FruitOnTree", typeof(FoodOnBendingTree));
                var onPalm = coconut.GetComponent<FoodOnBendingTree>();
                onPalm.parentTreeSegment = segment;
                onPalm.bendingTreeScript = bending;
                onPalm.notRipeMesh = new Mesh { name = "Coconut-NotRipe" };
                coconut.GetComponent<Food>().restrictions = restrictions;
                fruitsOnTree[branches.Length + i] = coconut;
            }
            // Assigned only after both loops, once all ten slots are filled.
            gd.fruitsOnTree = fruitsOnTree;

            // A reed by the pond, swaying with the camera.
            GameObject reed = Obj("Reed", new Vector3(56, 0, 6), null, null, typeof(Reed));
            Obj("WaterPlant_1", new Vector3(0, 1, 0), reed.transform, null, typeof(MeshRenderer));
            Obj("WaterPlant_2", new Vector3(0, 2, 0), reed.transform, null, typeof(MeshRenderer));

            // The fruit crates, one by day (GameData puts it at (4.67, 0, 9.36)); their fruit lies out of the raycasts.
            gd.plumFruitBoxPrefab = FruitBoxPrefab("PlumFruitBox", "Plum", "Plum", "Plum", "Plum", "Plum", "Plum");
            gd.orangeFruitBoxPrefab = FruitBoxPrefab("OrangeFruitBox", "Orange", "Orange", "Orange", "Orange", "Orange", "Orange");
            gd.mixedFruitBoxPrefab = FruitBoxPrefab("MixedFruitBox", "Plum", "Orange", "Plum", "Orange", "Plum", "Orange");

            // The picnic basket by the bed (paid content, IAPContentManager flies there to unlock it) and its junk food.
            GameObject basket = Obj("PicnicBasket", new Vector3(-25, 0, 1), null, null,
                typeof(MeshRenderer), typeof(BoxCollider), typeof(Animation), typeof(AudioSource), typeof(Food), typeof(PicnicBasket));
            // The collider is 1.2 high with its center at 0.6, so it spans from the basket's base
            // up to 1.2, the same height as the junk food spawner set below.
            basket.GetComponent<BoxCollider>().size = new Vector3(2, 1.2f, 1.4f);
            basket.GetComponent<BoxCollider>().center = new Vector3(0, 0.6f, 0);
            var picnic = basket.GetComponent<PicnicBasket>();
            picnic.basketAnimation = basket.GetComponent<Animation>();
            picnic.basketAnimation["Punch"].length = 0.5f;
            picnic.junkFoodSpawner = Obj("JunkFoodSpawner", new Vector3(0, 1.2f, 0), basket.transform).transform;
            // Each junk food name is also its prefab's path under IAPObjects, so the strings in
            // junkFoodNames and the registered prefab names form the same list.
            picnic.junkFoodNames = new[] { "JunkFood-Donut", "JunkFood-Cupcake", "JunkFood-Lollipop" };
            foreach (string name in picnic.junkFoodNames) EngineHost.Prefab(FoodPiece(name, Vector3.zero, null, null, typeof(JunkFood)), "IAPObjects/" + name);
            picnic.noRoomForSpawnSound = Clip("NoRoom", 0.5f);
            picnic.picnicBasketSpawnSounds = new[] { Clip("Spawn1", 0.5f), Clip("Spawn2", 0.5f) };
            // The basket becomes the IAPObjects/PicnicBasket prefab only after all its fields and
            // children are set.
            EngineHost.Prefab(basket, "IAPObjects/PicnicBasket");

            // The strawberry plant in the garden: its pot is a watering can target; the plucked berry is a prefab.
            GameObject pot = Obj("StrawberryPot", new Vector3(15, 0, 5), null, "WateringCanSnapPoints", typeof(MeshRenderer), typeof(BoxCollider), typeof(WateringCanTarget));
            pot.GetComponent<BoxCollider>().size = new Vector3(1.2f, 1, 1.2f);
            pot.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            Obj("WateringCanPosition", new Vector3(-1.5f, 2.5f, -0.5f), pot.transform);
            // One pointer object is both the pot's WateringCanTarget.progressBarPointer and the
            // plant's progressBar, so both refer to the same bar.
            GameObject pointer = Obj("StrawberryProgressBarPointer", Vector3.zero, pot.transform, null, typeof(ProgressBarPointer));
            pot.GetComponent<WateringCanTarget>().progressBarPointer = pointer;
            GameObject plant = Obj("StrawberryPlant", new Vector3(0, 1, 0), pot.transform, null, typeof(Animation), typeof(AudioSource), typeof(StrawberryPlant));
            var strawberryPlant = plant.GetComponent<StrawberryPlant>();
            strawberryPlant.GetComponent<Animation>()["StrawberryGrow"].length = 2;
            strawberryPlant.GetComponent<Animation>()["Pluck"].length = 0.5f;
            strawberryPlant.progressBar = pointer;
            // Six daily growth values, rising by 0.2 from 0.2 to 1, with the last entry holding at
            // 1.
            strawberryPlant.dailyGrow = new[] { 0.2f, 0.4f, 0.6f, 0.8f, 1f, 1f };
            // The berry on the plant starts with its 0.3 sphere collider disabled, and its
            // StrawberryOnPlant links back to the plant object. The loose berry is a separate,
            // untagged FoodPiece prefab.
            strawberryPlant.strawberry = Obj("StrawberryOnPlant", new Vector3(0.3f, 0.4f, -0.5f), plant.transform, null, typeof(MeshRenderer), typeof(SphereCollider), typeof(StrawberryOnPlant));
            strawberryPlant.strawberry.GetComponent<SphereCollider>().radius = 0.3f;
            strawberryPlant.strawberry.GetComponent<SphereCollider>().enabled = false;
            strawberryPlant.strawberry.GetComponent<StrawberryOnPlant>().parentPlant = plant;
            strawberryPlant.strawberryPrefab = EngineHost.Prefab(FoodPiece("Strawberry", Vector3.zero, null, null, typeof(Strawberry)));
            strawberryPlant.pluckSound = Clip("StrawberryPluck", 0.5f);
            strawberryPlant.growSound = Clip("StrawberryGrow", 0.5f);
            strawberryPlant.punchSound = Clip("StrawberryPunch", 0.5f);
        }

        /// <summary>A piece of food: mesh (and the bitten one), collider, the nav obstacle it raises on the floor, a shadow.</summary>
        static GameObject FoodPiece(string name, Vector3 position, Transform parent, string tag, params Type[] more)
        {
            // Every piece gets this base set of components, and the extra script types in more are
            // added after Food, in the order given.
            GameObject food = Obj(name, position, parent, tag, typeof(MeshFilter), typeof(MeshRenderer), typeof(SphereCollider), typeof(NavMeshObstacle), typeof(Food));
            foreach (Type t in more) food.AddComponent(t);
            // The ripe mesh takes the piece's name and the bitten one adds "-Bitten", for example
            // "Coconut0" and "Coconut0-Bitten".
            food.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
            food.GetComponent<Food>().meshWithHole = new Mesh { name = name + "-Bitten" };
            // A 0.4 sphere collider, and the nav obstacle starts disabled.
            food.GetComponent<SphereCollider>().radius = 0.4f;
            food.GetComponent<NavMeshObstacle>().enabled = false;
            // A child shadow with a black tint, strength up to 0.5, kept at height 0.01.
            var shadow = Obj("Shadow", Vector3.zero, food.transform, null, typeof(MeshRenderer), typeof(ShadowGeneric)).GetComponent<ShadowGeneric>();
            shadow.maxStrength = 0.5f;
            shadow.yPos = 0.01f;
            shadow.tintColor = new Color(0, 0, 0, 1);
            return food;
        }

        /// <summary>
        /// Builds one crate prefab with one food piece per entry of kinds. Each piece is named by
        /// its kind plus its index (Plum0, Orange1, ...) and carries FoodInACrate.
        /// </summary>
        static GameObject FruitBoxPrefab(string name, params string[] kinds)
        {
            GameObject box = Obj(name, Vector3.zero, null, null, typeof(MeshRenderer), typeof(BoxCollider), typeof(FruitBox));
            box.GetComponent<BoxCollider>().size = new Vector3(2.4f, 1.2f, 1.6f);
            box.GetComponent<BoxCollider>().center = new Vector3(0, 0.6f, 0);
            var fruits = new GameObject[kinds.Length];
            for (int i = 0; i < kinds.Length; i++)
            {
                // Pieces go in rows of three. i % 3 picks x as -0.8, 0 or 0.8, and the integer row
                // i / 3 raises y by 0.2 and moves z from -0.25 in steps of 0.5. For i = 4 that
                // gives x = 0, y = 1.2, z = 0.25. More than six kinds would add further rows
                // upward.
                fruits[i] = FoodPiece(kinds[i] + i, new Vector3(-0.8f + i % 3 * 0.8f, 1 + i / 3 * 0.2f, i / 3 * 0.5f - 0.25f), box.transform, null, typeof(FoodInACrate));
                fruits[i].GetComponent<SphereCollider>().enabled = false;
            }
            box.GetComponent<FruitBox>().fruits = fruits;
            // The crate's fruits array is filled before the box is registered, and the returned
            // prefab is the value GameData's crate fields hold.
            return EngineHost.Prefab(box);
        }
    }
}
