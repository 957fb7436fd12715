// Jobs S1-S6: unlocked content at start, the shop menu, buying behind the parent gate, restoring, the main menu and
// the old dialogue layer; then the rules they rest on.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShopTests : Scene
    {
        static readonly string[] Items = { "Toybox", "PaintSection", "MusicSection", "Boat", "GardenSection", "TreasureIsland", "PicnicBasket" };
        static readonly Vector3 ShopCorner = new Vector3(971, 721, 0), MenuCorner = new Vector3(884, 721, 0);

        static GameObject Clone(string name) { return GameObject.Find(name + "(Clone)"); }
        static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

        /// <summary>Taps the shop's corner button (the world's input controller reads the GUITexture buttons).</summary>
        static IAPMenu OpenShop() { Click(ShopCorner); EngineHost.Run(0.5f); return Find<IAPMenu>(); }

        static IAPMenuButton Panel(IAPMenu menu, string name) { return menu.transform.Find("ContentPanel").Find(name).GetComponent<IAPMenuButton>(); }

        /// <summary>Two fingers swipe together (the gates read real touches), then lift.</summary>
        static void Swipe(Vector2 move, Vector2 secondMove = default)
        {
            if (secondMove == default) secondMove = move;
            Vector2 a = new Vector2(400, 380), b = new Vector2(600, 380);
            EngineHost.SetTouches(new Touch { fingerId = 0, position = a, phase = TouchPhase.Began }, new Touch { fingerId = 1, position = b, phase = TouchPhase.Began });
            EngineHost.Step();
            for (int f = 1; f <= 10; f++)
            {
                EngineHost.SetTouches(new Touch { fingerId = 0, position = a + move * f / 10, phase = TouchPhase.Moved }, new Touch { fingerId = 1, position = b + secondMove * f / 10, phase = TouchPhase.Moved });
                EngineHost.Step();
            }
            EngineHost.SetTouches(new Touch { fingerId = 0, position = a + move, phase = TouchPhase.Ended }, new Touch { fingerId = 1, position = b + secondMove, phase = TouchPhase.Ended });
            EngineHost.Step();
            EngineHost.SetTouches();
            EngineHost.Run(0.2f);
        }

        static void Tap(Vector2 at)
        {
            EngineHost.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Began });
            EngineHost.Step();
            EngineHost.SetTouches(new Touch { fingerId = 0, position = at, phase = TouchPhase.Ended });
            EngineHost.Step();
            EngineHost.SetTouches();
            EngineHost.Step();
        }

        /// <summary>The swipe a gate's instruction text asks for, as a parent reads it.</summary>
        static Vector2 Asked(string instruction)
        {
            string text = instruction.ToLowerInvariant();
            float d = Screen.height * 0.3f;
            return text.Contains("left") ? new Vector2(-d, 0) : text.Contains("right") ? new Vector2(d, 0) : text.Contains("up") ? new Vector2(0, d) : new Vector2(0, -d);
        }

        static Vector2 Other(Vector2 asked) { return new Vector2(-asked.y, asked.x); }

        static string GateText() { return Find<NewIAPParentGate>().instructionTextField.text; }

        static bool Purchased(string item) { return PlayerPrefs.GetInt(item + "Purchased", 0) == 1; }

        [Fact]
        public void S1_UnlockedContentAtStart()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Assert.False(IAPContentManager.IAPsUnlocked());
            Assert.NotNull(Clone("ToyBoxWireframe"));
            Assert.NotNull(Clone("Leaf-Boat-WF"));
            Assert.Null(Clone("ToyBox"));
            var icm = Find<IAPContentManager>();
            Assert.Equal("$4.99", icm.buyAllOption.price);
            Assert.Equal("$1.99", icm.iapItems[0].price);
            Assert.Equal("Toy box", icm.iapItems[0].title);
            Assert.Equal("Button", GameObject.Find("IAPUIButton").tag);

            // Everything bought: the full content, the water reachable, and no shop button.
            StartGame(("LastDayCompleted", 1), ("Hatched", 1), ("BuyAllPurchased", 1));
            Assert.True(IAPContentManager.IAPsUnlocked());
            Assert.NotNull(Clone("ToyBox"));
            Assert.NotNull(Clone("Leaf-Boat-Master"));
            Assert.NotNull(Clone("FlowerPotsIAP"));
            Assert.Null(Clone("ToyBoxWireframe"));
            Assert.True(GameObject.Find("CameraSnapPoint-WaterA").activeSelf);
            Assert.NotEqual("Button", GameObject.Find("IAPUIButton").tag);
        }

        [Fact]
        public void S2_ShopMenu()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            IAPMenu menu = OpenShop();
            Assert.NotNull(menu);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(TapAndSwipeController.inputEnabled);
            Assert.Equal("Unlock everything", Panel(menu, "BuyAllPanel").title.text);
            Assert.Equal("$4.99", Panel(menu, "BuyAllPanel").price.text);
            Assert.Equal("Restore purchases", Panel(menu, "BuyAllPanel").restorePurchase.text);
            Assert.Equal("FREE", Panel(menu, "BalloonPanel").price.text);
            Assert.Equal(Vector3.one, menu.contentPanel.localScale);
            float frozen = Time.time;
            EngineHost.Run(1f);
            Assert.Equal(frozen, Time.time);

            menu.fadeTapped();
            Assert.False(menu.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(TapAndSwipeController.inputEnabled);

            // A tap on the boat's wireframe opens the shop at the boat's picture.
            Camera.main.SendMessage("showNewArea", GameObject.Find("CameraSnapPoint-WaterB"));
            EngineHost.Run(3f);
            Click(ScreenOf(Clone("Leaf-Boat-WF").transform.position));
            EngineHost.Run(0.5f);
            menu = Find<IAPMenu>();
            Assert.NotNull(menu);
            Assert.Equal(0f, Time.timeScale);
            var crumbs = Panel(menu, "BuyAllPanel").breadCrumbPanel.GetComponentsInChildren<BreadCrumb>();
            Assert.Equal(7, crumbs.Length);
            Assert.Equal(new[] { 3 }, Enumerable.Range(0, 7).Where(i => crumbs[i].image.sprite == crumbs[i].activeSprite));
        }

        [Fact]
        public void S3_Buy()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            IAPMenu menu = OpenShop();
            Panel(menu, "BuyAllPanel").SendMessage("onClick");
            EngineHost.Run(0.5f);
            Assert.StartsWith("<b>Parents only</b>", GateText());
            Vector2 asked = Asked(GateText());

            Swipe(Other(asked));
            Assert.NotNull(Find<NewIAPParentGate>());
            Assert.False(Purchased("BuyAll"));

            // Unpaid: the store refuses and the game says so.
            Swipe(asked);
            Assert.Null(Find<NewIAPParentGate>());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(IAPContentManager.purchaseInProgress);
            var failed = Find<PurchaseFailed>();
            Assert.Equal("The purchase did not go through.", failed.purchaseFailedText.text);
            Assert.False(Purchased("BuyAll"));
            failed.fadeTapped();

            // The store says yes: everything comes, the camera flying to each area.
            IAPManager.TestApprovePurchases(true);
            menu = OpenShop();
            Panel(menu, "BuyAllPanel").SendMessage("onClick");
            EngineHost.Run(0.5f);
            Swipe(Asked(GateText()));
            var visited = new System.Collections.Generic.HashSet<string>();
            Assert.True(EngineHost.RunUntil(() => { visited.Add(CameraScript.currentSnapPointName); return Items.All(Purchased) && !Find<CameraScript>().animatedByOtherScript; }, 60f));
            Assert.True(Purchased("BuyAll"));
            Assert.Subset(visited, new System.Collections.Generic.HashSet<string> { "CameraSnapPoint-Play", "CameraSnapPoint-Paint", "CameraSnapPoint-WaterB", "CameraSnapPoint-Treasure" });
            EngineHost.Run(2f);
            Assert.NotNull(Clone("ToyBox"));
            Assert.NotNull(Clone("Leaf-Boat-Master"));
            Assert.Null(Clone("ToyBoxWireframe"));
            Assert.True(IAPContentManager.IAPsUnlocked());
            Assert.False(GameObject.Find("IAPUIButton").activeInHierarchy && GameObject.Find("IAPUIButton").tag == "Button");
            Assert.DoesNotContain(EngineHost.errors, e => e.StartsWith("Exception"));
        }

        [Fact]
        public void S4_RestorePurchases()
        {
            // Not bought at the store: restoring asks the parent gate for the whole game, and the store refuses.
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            IAPMenu menu = OpenShop();
            menu.GetComponentInChildren<RestorePurchasesButton>().onClick();
            EngineHost.Run(0.5f);
            Assert.Null(Find<IAPMenu>());
            Assert.Equal("BuyAll", Find<NewIAPParentGate>().iapItem.iapName);
            Swipe(Asked(GateText()));
            Assert.Null(Find<NewIAPParentGate>());
            Assert.NotNull(Find<PurchaseFailed>());
            Assert.DoesNotContain(EngineHost.errors, e => e.StartsWith("Exception"));

            // Bought at the store, then the game's data lost: restoring unlocks everything again.
            IAPManager.TestApprovePurchases(true);
            Find<PurchaseFailed>().fadeTapped();
            OpenShop().GetComponentInChildren<RestorePurchasesButton>().onClick();
            EngineHost.Run(0.5f);
            Swipe(Asked(GateText()));
            Assert.True(EngineHost.RunUntil(() => Items.All(Purchased), 60f));
            PlayerPrefs.DeleteAll();
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Assert.NotNull(Clone("ToyBoxWireframe"));
            OpenShop().GetComponentInChildren<RestorePurchasesButton>().onClick();
            EngineHost.Run(0.5f);
            Assert.Null(Find<NewIAPParentGate>());
            Assert.True(EngineHost.RunUntil(() => Items.All(Purchased) && Purchased("BuyAll"), 60f));
            EngineHost.Run(3f);
            Assert.NotNull(Clone("ToyBox"));
            Assert.True(IAPContentManager.IAPsUnlocked());
        }
    }
}
