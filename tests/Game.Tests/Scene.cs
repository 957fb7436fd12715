// Shared helpers: each test starts the game from the loading scene with its own data folder, as the start does; taps on
// the world and on the interface at their screen points, the parents' two-finger swipes, and buying as a player does.
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Every test starts the game afresh in its own temporary data folder and removes that folder
    /// when it is disposed. Tests run one at a time because they share the engine host, PlayerPrefs
    /// and static fields such as IAPContentManager.purchaseInProgress.
    /// </summary>
    public abstract class Scene : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance, written as 32 hex digits with no dashes, so no two tests
        /// share a folder.
        /// </summary>
        protected readonly string data = Path.Combine(Path.GetTempPath(), "caterpillar-tests", Guid.NewGuid().ToString("N"));

        /// <summary>The corner buttons of the shop and of the main menu; a point of the menus' fades beside their panels.</summary>
        protected static readonly Vector3 ShopCorner = new Vector3(971, 721, 0), MenuCorner = new Vector3(884, 721, 0), Beside = new Vector3(150, 700, 0);

        /// <summary>
        /// The folder has to exist before StartGame registers it with Levels.
        /// </summary>
        protected Scene() { Directory.CreateDirectory(data); IAPManager.TestForgetPurchases(); }

        /// <summary>Saves the given PlayerPrefs, then starts the game and lets it settle.</summary>
        protected void StartGame(params (string key, int value)[] prefs)
        {
            // The data folder is registered and the PlayerPrefs are written before the loading
            // scene starts, so the game reads both at start.
            Levels.Register(data);
            foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
            EngineHost.LoadLevel("_LoadingScene");
            EngineHost.Run(3f);
        }

        protected static Vector3 ScreenOf(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

        /// <summary>Where an interface element is seen: through its canvas's camera, or (an overlay canvas) at its own point.</summary>
        protected static Vector3 ScreenOf(Component ui)
        {
            // An overlay canvas has no world camera. Its elements' positions are already in screen
            // pixels.
            Camera cam = ui.GetComponentInParent<Canvas>().worldCamera;
            return cam != null ? cam.WorldToScreenPoint(ui.transform.position) : ui.transform.position;
        }

        /// <summary>
        /// A click is a drag of zero length over 2 frames.
        /// </summary>
        protected static void Click(Vector3 screen) { Program.Drag(screen.x, screen.y, screen.x, screen.y, 2); }

        protected static void Click(Component ui) { Click(ScreenOf(ui)); }

        /// <summary>A finger's tap.</summary>
        protected static void Tap(Vector2 at)
        {
            // Began and Ended come in separate frames, as from a real finger.
            EngineHost.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Began });
            EngineHost.Step();
            EngineHost.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Ended });
            EngineHost.Step();
            // An empty touch list, so the lifted finger is not seen again on the next step.
            EngineHost.SetTouches();
            EngineHost.Step();
        }

        /// <summary>Two fingers swipe together (the gates read real touches), then lift.</summary>
        protected static void Swipe(Vector2 move, Vector2 secondMove = default)
        {
            // A zero second move means "the same as the first", so a second finger that stands
            // still cannot be asked for.
            if (secondMove == default) secondMove = move;
            // The two fingers start 200 px apart on the same row.
            Vector2 a = new Vector2(400, 380), b = new Vector2(600, 380);
            EngineHost.SetTouches(new Touch { fingerId = 0, position = a, phase = TouchPhase.Began }, new Touch { fingerId = 1, position = b, phase = TouchPhase.Began });
            EngineHost.Step();
            // Ten Moved frames, each covering a tenth of the way. For a move of (300, 0), the
            // fifth frame puts finger 0 at (550, 380).
            for (int f = 1; f <= 10; f++)
            {
                EngineHost.SetTouches(new Touch { fingerId = 0, position = a + move * f / 10, phase = TouchPhase.Moved }, new Touch { fingerId = 1, position = b + secondMove * f / 10, phase = TouchPhase.Moved });
                EngineHost.Step();
            }
            EngineHost.SetTouches(new Touch { fingerId = 0, position = a + move, phase = TouchPhase.Ended }, new Touch { fingerId = 1, position = b + secondMove, phase = TouchPhase.Ended });
            EngineHost.Step();
            EngineHost.SetTouches();
            // A fifth of a second for the gate to act on the swipe.
            EngineHost.Run(0.2f);
        }

        /// <summary>The swipe a gate's instruction text asks for, as a parent reads it.</summary>
        protected static Vector2 Asked(string instruction)
        {
            string text = instruction.ToLowerInvariant();
            // Thirty percent of the screen height, e.g. 230.4 px on a 768 px screen.
            float d = Screen.height * 0.3f;
            // Left and right are checked first. Any text naming none of left, right or up is read
            // as down.
            return text.Contains("left") ? new Vector2(-d, 0) : text.Contains("right") ? new Vector2(d, 0) : text.Contains("up") ? new Vector2(0, d) : new Vector2(0, -d);
        }

        /// <summary>
        /// The shop gets half a second to open. The result is null if no IAPMenu is up.
        /// </summary>
        protected static IAPMenu OpenShop() { Click(ShopCorner); EngineHost.Run(0.5f); return UnityEngine.Object.FindObjectOfType<IAPMenu>(); }

        protected static MainMenu OpenMainMenu() { Click(MenuCorner); EngineHost.Run(0.5f); return UnityEngine.Object.FindObjectOfType<MainMenu>(); }

        /// <summary>Buys an item as a player does, the store saying yes: the whole game ("BuyAll") from the shop's panel, an
        /// item alone from the main menu's strip (scrolled to its end); then the swipe the parent gate asks for. The content
        /// then unlocks as the game runs on.</summary>
        protected static void Buy(string item)
        {
            // Approval is set before the gate is passed, so the store says yes.
            IAPManager.TestApprovePurchases(true);
            if (item == "BuyAll")
            {
                Click(OpenShop().contentPanel.Find("BuyAllPanel"));
                EngineHost.Run(0.5f);
                Swipe(Asked(UnityEngine.Object.FindObjectOfType<NewIAPParentGate>().instructionTextField.text));
                return;
            }
            MainMenu menu = OpenMainMenu();
            Camera cam = menu.GetComponent<Camera>();
            Vector3 strip = cam.WorldToScreenPoint(menu.transform.Find("Strip").position);
            // A 600 px leftward drag over 20 frames scrolls the strip to its end, bringing the
            // later Buy buttons into view.
            Program.Drag(strip.x, strip.y, strip.x - 600, strip.y, 20);
            EngineHost.Run(2f);
            // The button's path is "Strip/Buy" plus the item name, e.g. "Strip/BuyToybox".
            Click(cam.WorldToScreenPoint(menu.transform.Find("Strip/Buy" + item).position));
            EngineHost.Run(0.6f);
            // The main menu's strip opens the old gate (ParentGateIAP), not the shop's
            // NewIAPParentGate.
            Swipe(Asked(UnityEngine.Object.FindObjectOfType<ParentGateIAP>().instructionsTextGO.text));
        }

        /// <summary>Buys the whole game in the shop and lets the camera's fly-ins through the bought areas end.</summary>
        protected static void BuyAll()
        {
            Buy("BuyAll");
            var icm = UnityEngine.Object.FindObjectOfType<IAPContentManager>();
            // Waits up to 60 s until every item's "<name>Purchased" pref is 1, no script is moving
            // the camera, and input is back.
            Assert.True(EngineHost.RunUntil(() => icm.iapItems.All(i => PlayerPrefs.GetInt(i.iapName + "Purchased", 0) == 1)
                && !Camera.main.GetComponent<CameraScript>().animatedByOtherScript && TapAndSwipeController.inputEnabled, 60f));
            EngineHost.Run(2f);
        }

        /// <summary>Swipes the camera an area at a time (a short one-finger swipe across the sky) until it settles on the snap point.</summary>
        protected static void SwipeTo(string snapPoint)
        {
            // The swipe runs across the sky at 90% of the screen height.
            float y = Screen.height * 0.9f, x = GameObject.Find(snapPoint).transform.position.x;
            // At most six swipes. The loop stops as soon as the camera reports the snap point.
            for (int i = 0; i < 6 && CameraScript.currentSnapPointName != snapPoint; i++)
            {
                float dir = Mathf.Sign(x - Camera.main.transform.position.x);
                // The drag is 160 px against the direction of travel. For a snap point to the
                // right (dir = 1), it goes from x 592 to 432.
                Program.Drag(512 + 80 * dir, y, 512 - 80 * dir, y, 8);
                EngineHost.Run(3f);
            }
            Assert.Equal(snapPoint, CameraScript.currentSnapPointName);
        }

        /// <summary>Pulls the first ripe fruit of the tree down by a drag and lets go: it drops to the floor as food.</summary>
        protected static GameObject PullFruit()
        {
            // Only the first seven fruits are looked at. First throws if none of them is on the
            // tree and ripe.
            GameObject fruit = Data.fruitsOnTree.Take(7)
                .First(f => f.tag == "FruitOnTree" && f.GetComponent<MeshFilter>().sharedMesh != f.GetComponent<FruitOnTree>().notRipeMesh);
            Vector3 s = ScreenOf(fruit.transform.position);
            // The drag goes 40 px right and 300 px down over 20 frames.
            Example.Program.Drag(s.x, s.y, s.x + 40, s.y - 300, 20);
            Assert.True(EngineHost.RunUntil(() => fruit.tag == "Food", 3f));
            return fruit;
        }

        /// <summary>The first day's food: the tree's three ripe fruits pulled down and eaten.</summary>
        protected static void EatTheFirstDaysFruit()
        {
            for (int i = 0; i < 3; i++) PullFruit();
            // The three fruits may be eaten one after another, hence the long wait.
            Assert.True(EngineHost.RunUntil(() => Data.foodsEatenToday == 3, 60f));
        }

        /// <summary>The first day's play in the garden: the seed dragged into the pot.</summary>
        protected static void PlantTheSeed()
        {
            Vector3 seed = ScreenOf(GameObject.Find("Seed(Clone)").transform.position), pot = ScreenOf(GameObject.Find("FlowerPot").transform.Find("SeedTarget").position);
            Example.Program.Drag(seed.x, seed.y, pot.x, pot.y, 30);
            EngineHost.Run(3f);
        }

        /// <summary>A tap on the strawberry's pot, which the watering can waters by itself before it is put down.</summary>
        protected static void WaterTheStrawberry()
        {
            Click(ScreenOf(GameObject.Find("StrawberryPot").transform.position + Vector3.up * 0.5f));
            EngineHost.Run(2.5f);
        }

        /// <summary>Drags the leaf off the sleeping caterpillar, as the child does in the morning.</summary>
        protected static void WakeUp()
        {
            Vector3 leaf = ScreenOf(GameObject.Find("TreeTrunkBed-Leaf").transform.position);
            Example.Program.Drag(leaf.x, leaf.y, leaf.x + 300, leaf.y - 150, 20);
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 15f), Activity);
        }

        /// <summary>The morning: woken, a tap beside the bed takes the caterpillar out onto the floor.</summary>
        protected static void GetOutOfBed()
        {
            WakeUp();
            // Four units to the right of the caterpillar and one toward the camera.
            Click(ScreenOf(Caterpillar.transform.position + new Vector3(4, 0, -1)));
            // The caterpillar must first walk on the floor and then sit. Sitting alone would also
            // match the state before the tap.
            Assert.True(EngineHost.RunUntil(() => Activity == "NavigatingOnFloor", 5f), Activity);
            Assert.True(EngineHost.RunUntil(() => Activity == "Sitting", 20f), Activity);
        }

        protected static bool InputBackAt(string snapPoint) { return EngineHost.RunUntil(() => TapAndSwipeController.inputEnabled && CameraScript.currentSnapPointName == snapPoint, 10f); }

        /// <summary>The rest of the first day, from the player's input: ripe fruit pulled off the tree until the day's food is
        /// eaten (the camera then flies to the garden), the seed planted (unless it was) and the strawberry watered (the bed
        /// is then shown), the caterpillar put to bed and covered by the leaf; the next day loads.</summary>
        protected static void EndTheFirstDay()
        {
            // Kept in a local so the loop and its lambdas use one GameData.
            var gameData = Data;
            SwipeTo("CameraSnapPoint-Feeding");
            // Uses the first day's target, amountOfFoodToEatDaily[0]. Each pull waits for the
            // eaten count to rise, so no fruit is pulled while the last is still uneaten.
            while (gameData.foodsEatenToday < gameData.amountOfFoodToEatDaily[0]) { int eaten = gameData.foodsEatenToday; PullFruit(); Assert.True(EngineHost.RunUntil(() => gameData.foodsEatenToday > eaten, 60f)); }
            Assert.True(InputBackAt("CameraSnapPoint-Garden"));
            // The seed may already have been planted earlier in the test.
            if (GameObject.Find("Seed(Clone)") != null) PlantTheSeed();
            WaterTheStrawberry();
            Assert.True(InputBackAt("CameraSnapPoint-Sleeping"));
            PutToBed();
            // The loading camera shows that the next day has started to load.
            Assert.True(EngineHost.RunUntil(() => GameObject.Find("LoadingCamera") != null, 10f));
            EngineHost.Run(3f);
        }

        /// <summary>A tap on the bed: the caterpillar goes to lie in it; then the leaf is drawn over it.</summary>
        protected static void PutToBed()
        {
            Click(ScreenOf(GameObject.FindWithTag("Bed").transform.position));
            Assert.True(EngineHost.RunUntil(() => Activity == "LayingInBed", 20f), Activity);
            // Gives the caterpillar time to lie down before the leaf is dragged.
            EngineHost.Run(1.5f);
            Vector3 leaf = ScreenOf(GameObject.Find("TreeTrunkBed-Leaf").transform.position), covered = ScreenOf(GameObject.Find("LeafCovered").transform.position);
            Program.Drag(leaf.x, leaf.y, covered.x, covered.y, 20);
        }

        /// <summary>
        /// These are looked up on every read, so they follow a reloaded scene. Data throws if no
        /// object is tagged GameData.
        /// </summary>
        protected static GameObject Caterpillar { get { return GameObject.FindWithTag("Caterpillar"); } }
        protected static GameData Data { get { return GameObject.FindWithTag("GameData").GetComponent<GameData>(); } }
        protected static string Activity { get { return CaterpillarAI.currentActivity; } }

        /// <summary>
        /// Only logged errors starting with "Exception" count.
        /// </summary>
        protected static void NoExceptions() { Assert.DoesNotContain(EngineHost.errors, e => e.StartsWith("Exception")); }

        /// <summary>Whether a tap on that point reaches the object, nothing else being in front of it.</summary>
        protected static bool Seen(GameObject go, Vector3 point)
        {
            // The point is a world point. The result is true only if the first collider hit along
            // the ray belongs to the object.
            return Physics.Raycast(Camera.main.ScreenPointToRay(ScreenOf(point)), out RaycastHit hit) && hit.collider.gameObject == go;
        }

        /// <summary>A one-finger drag across the middle of the screen, and the camera's settling after it.</summary>
        protected static void Pan(float fromX, float toX, int frames = 20)
        {
            float y = Screen.height * 0.6f;
            Program.Drag(fromX, y, toX, y, frames);
            EngineHost.Run(3f);
        }

        /// <summary>
        /// A folder that is still in use is left behind. Errors other than IOException still
        /// propagate.
        /// </summary>
        public void Dispose() { try { Directory.Delete(data, true); } catch (IOException) { } }
    }
}
