// Jobs S1-S6: unlocked content at start, the shop menu, buying behind the parent gate, restoring, the main menu and
// the old dialogue layer; then the rules they rest on.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test begins its own day through StartGame with PlayerPrefs pairs, drives input through
    /// the inherited helpers, and checks the result by object names, static flags and PlayerPrefs
    /// keys.
    /// </summary>
    public class ShopTests : Scene
    {
        /// <summary>
        /// These are the seven item names whose "&lt;name&gt;Purchased" keys Purchased reads.
        /// Waiting on Items.All(Purchased) shows that a whole purchase has landed. "BuyAll" is not
        /// among them and is checked on its own.
        /// </summary>
        static readonly string[] Items = { "Toybox", "PaintSection", "MusicSection", "Boat", "GardenSection", "TreasureIsland", "PicnicBasket" };

        /// <summary>
        /// Spawned prefabs carry the "(Clone)" suffix, so Clone("ToyBox") finds the spawned box and
        /// gives null while only its wireframe is spawned. GameObject.Find sees active objects
        /// only.
        /// </summary>
        static GameObject Clone(string name) { return GameObject.Find(name + "(Clone)"); }
        /// <summary>
        /// FindObjectOfType returns an active object of type T or null. A null result is how these
        /// tests see that a gate, menu or message has gone.
        /// </summary>
        static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

        /// <summary>
        /// Transform.Find returns null for a missing child, so a missing "ContentPanel" or panel
        /// ends in an exception rather than a null result.
        /// </summary>
        static IAPMenuButton Panel(IAPMenu menu, string name) { return menu.transform.Find("ContentPanel").Find(name).GetComponent<IAPMenuButton>(); }

        /// <summary>
        /// Turns a vector a quarter turn counterclockwise and keeps its length: (1, 0) becomes (0,
        /// 1) and (0, 1) becomes (-1, 0). S3 uses it to swipe as far as asked but across the asked
        /// direction.
        /// </summary>
        static Vector2 Other(Vector2 asked) { return new Vector2(-asked.y, asked.x); }

        /// <summary>
        /// This is the new gate's instruction string. S3 checks that it starts with
        /// "&lt;b&gt;Parents only&lt;/b&gt;", and Asked turns it into the swipe vector.
        /// </summary>
        static string GateText() { return Find<NewIAPParentGate>().instructionTextField.text; }

        /// <summary>
        /// A missing key reads as 0, so an item counts as bought only when "&lt;item&gt;Purchased"
        /// holds exactly 1; for example, "Toybox" reads "ToyboxPurchased".
        /// </summary>
        static bool Purchased(string item) { return PlayerPrefs.GetInt(item + "Purchased", 0) == 1; }

        [Fact]
        public void S1_UnlockedContentAtStart()
        {
            // Nothing is bought yet, so IAPsUnlocked is false and the wireframes spawn in place of
            // the toy box and the leaf boat.
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Assert.False(IAPContentManager.IAPsUnlocked());
            Assert.NotNull(Clone("ToyBoxWireframe"));
            Assert.NotNull(Clone("Leaf-Boat-WF"));
            Assert.Null(Clone("ToyBox"));
            var icm = Find<IAPContentManager>();
            Assert.Equal("Toy box", icm.iapItems[0].title);
            // While anything is locked, the shop button keeps the "Button" tag; after the full
            // purchase and restart it must not.
            Assert.Equal("Button", GameObject.Find("IAPUIButton").tag);

            // Everything bought in the shop: the next start (from this run's saved PlayerPrefs) has the full content, the bought areas reachable, and no shop button.
            Buy("BuyAll");
            // The purchase finishes over many frames. This waits up to 60 seconds for all seven
            // keys to read 1 and for the camera to be free of other scripts, so the restart does
            // not cut the unlock short.
            Assert.True(EngineHost.RunUntil(() => Items.All(Purchased) && !Find<CameraScript>().animatedByOtherScript, 60f));
            // With no pairs, the day restarts from the prefs this run saved, showing that bought
            // content loads at start and not only right after buying.
            StartGame();
            Assert.True(IAPContentManager.IAPsUnlocked());
            Assert.NotNull(Clone("ToyBox"));
            Assert.NotNull(Clone("Leaf-Boat-Master"));
            Assert.NotNull(Clone("FlowerPotsIAP"));
            Assert.Null(Clone("ToyBoxWireframe"));
            // Each area's snap point is found by name, "CameraSnapPoint-" plus the area. Since
            // GameObject.Find sees only active objects, each must be active.
            Assert.All(new[] { "Play", "Water-a", "Paint", "Music" }, area => Assert.NotNull(GameObject.Find("CameraSnapPoint-" + area)));
            Assert.NotEqual("Button", GameObject.Find("IAPUIButton").tag);
        }

        [Fact]
        public void S2_ShopMenu()
        {
            // Unlike S1, WaterAreaIntroduced is also set before the swipe to the water area
            // further down.
            StartGame(("LastDayCompleted", 1), ("Hatched", 1), ("WaterAreaIntroduced", 1));
            IAPMenu menu = OpenShop();
            Assert.NotNull(menu);
            // An open shop pauses the game with timeScale 0 and turns input off.
            Assert.Equal(0f, Time.timeScale);
            Assert.False(TapAndSwipeController.inputEnabled);
            Assert.Equal("Unlock everything", Panel(menu, "BuyAllPanel").title.text);
            // The price shown must match IAPManager's localized price for "BuyAll" rather than a
            // fixed string.
            Assert.Equal(IAPManager.Instance.GetLocalizedPrice("BuyAll"), Panel(menu, "BuyAllPanel").price.text);
            Assert.Equal("Restore purchases", Panel(menu, "BuyAllPanel").restorePurchase.text);
            Assert.Equal("FREE", Panel(menu, "BalloonPanel").price.text);
            Assert.Equal(Vector3.one, menu.contentPanel.localScale);
            // With timeScale 0, scaled Time.time does not advance, so a second of host time leaves
            // it unchanged.
            float frozen = Time.time;
            EngineHost.Run(1f);
            Assert.Equal(frozen, Time.time);

            // A click away from the panel closes the menu and restores both timeScale 1 and input.
            Click(Beside);
            Assert.False(menu.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(TapAndSwipeController.inputEnabled);

            // A tap on the boat's wireframe opens the shop at the boat's picture.
            SwipeTo("CameraSnapPoint-Water-b");
            // The wireframe's world position is projected to the screen, and the half-second run
            // gives the menu time to open.
            Click(ScreenOf(Clone("Leaf-Boat-WF").transform.position));
            EngineHost.Run(0.5f);
            menu = Find<IAPMenu>();
            Assert.NotNull(menu);
            Assert.Equal(0f, Time.timeScale);
            var crumbs = Panel(menu, "BuyAllPanel").breadCrumbPanel.GetComponentsInChildren<BreadCrumb>();
            // There are seven breadcrumbs, one per item picture.
            Assert.Equal(7, crumbs.Length);
            // Where keeps the indices whose sprite is the active one. Matching {3} means index 3
            // alone is lit, and Items[3] is "Boat".
            Assert.Equal(new[] { 3 }, Enumerable.Range(0, 7).Where(i => crumbs[i].image.sprite == crumbs[i].activeSprite));
        }

        [Fact]
        public void S3_Buy()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            // Clicking the BuyAll panel does not buy anything; it opens the parent gate.
            Click(Panel(OpenShop(), "BuyAllPanel"));
            EngineHost.Run(0.5f);
            Assert.StartsWith("<b>Parents only</b>", GateText());
            // This is the direction the gate asks for; the wrong and right swipes below are both
            // built from it.
            Vector2 asked = Asked(GateText());

            // The perpendicular swipe must leave the gate open with nothing bought.
            Swipe(Other(asked));
            Assert.NotNull(Find<NewIAPParentGate>());
            Assert.False(Purchased("BuyAll"));

            // Unpaid: the store refuses and the game says so.
            Swipe(asked);
            // The store is not approving, so the right swipe closes the gate, unpauses the game
            // and shows PurchaseFailed. purchaseInProgress must also be cleared, or the menu would
            // later warn instead of opening a gate.
            Assert.Null(Find<NewIAPParentGate>());
            Assert.Equal(1f, Time.timeScale);
            Assert.False(IAPContentManager.purchaseInProgress);
            var failed = Find<PurchaseFailed>();
            Assert.Equal("The purchase did not go through.", failed.purchaseFailedText.text);
            Assert.False(Purchased("BuyAll"));
            // The failure dialog closes on a click off it.
            Click(Beside);
            Assert.False(failed.gameObject.activeSelf);

            // The store says yes: everything comes, the camera flying to each area.
            Buy("BuyAll");
            // Collects every snap point name the camera is seen at while the unlock plays.
            var visited = new System.Collections.Generic.HashSet<string>();
            // Names are sampled once per condition check. Assert.Subset only requires the four
            // listed points to be among those seen, so extra or missed intermediate points do not
            // matter.
            Assert.True(EngineHost.RunUntil(() => { visited.Add(CameraScript.currentSnapPointName); return Items.All(Purchased) && !Find<CameraScript>().animatedByOtherScript; }, 60f));
            Assert.True(Purchased("BuyAll"));
            Assert.Subset(visited, new System.Collections.Generic.HashSet<string> { "CameraSnapPoint-Play", "CameraSnapPoint-Paint", "CameraSnapPoint-Water-b", "CameraSnapPoint-Treasure" });
            // The two extra seconds let the unlocked prefabs spawn before the clone checks.
            EngineHost.Run(2f);
            Assert.NotNull(Clone("ToyBox"));
            Assert.NotNull(Clone("Leaf-Boat-Master"));
            Assert.Null(Clone("ToyBoxWireframe"));
            Assert.True(IAPContentManager.IAPsUnlocked());
            // This passes if the shop button is inactive or no longer tagged "Button".
            Assert.False(GameObject.Find("IAPUIButton").activeInHierarchy && GameObject.Find("IAPUIButton").tag == "Button");
            NoExceptions();
        }

        [Fact]
        public void S4_RestorePurchases()
        {
            // Not bought at the store: restoring asks the parent gate for the whole game, and the store refuses.
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            // Restore is pressed from the open shop. The menu closes, and the gate opens for the
            // "BuyAll" item.
            Click(OpenShop().GetComponentInChildren<RestorePurchasesButton>());
            EngineHost.Run(0.5f);
            Assert.Null(Find<IAPMenu>());
            // Restoring goes through the gate as the whole game, "BuyAll", not as one item.
            Assert.Equal("BuyAll", Find<NewIAPParentGate>().iapItem.iapName);
            Swipe(Asked(GateText()));
            Assert.Null(Find<NewIAPParentGate>());
            Assert.NotNull(Find<PurchaseFailed>());
            NoExceptions();

            // Bought at the store, then the game's data lost: restoring unlocks everything again.
            IAPManager.TestApprovePurchases(true);
            // This click closes the failure dialog left from the refused restore. Approval was
            // switched on beforehand, so the next restore succeeds.
            Click(Beside);
            Click(OpenShop().GetComponentInChildren<RestorePurchasesButton>());
            EngineHost.Run(0.5f);
            Swipe(Asked(GateText()));
            // This time every item key reaches 1.
            Assert.True(EngineHost.RunUntil(() => Items.All(Purchased), 60f));
            // DeleteAll clears the purchase keys too, so the next start spawns the wireframes
            // again.
            PlayerPrefs.DeleteAll();
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Assert.NotNull(Clone("ToyBoxWireframe"));
            Click(OpenShop().GetComponentInChildren<RestorePurchasesButton>());
            EngineHost.Run(0.5f);
            // Once the store approves, restoring no longer shows the gate; the keys, including
            // "BuyAll", come back on their own.
            Assert.Null(Find<NewIAPParentGate>());
            Assert.True(EngineHost.RunUntil(() => Items.All(Purchased) && Purchased("BuyAll"), 60f));
            // Three seconds let the content spawn before the toy box is checked.
            EngineHost.Run(3f);
            Assert.NotNull(Clone("ToyBox"));
            Assert.True(IAPContentManager.IAPsUnlocked());
        }
            /// <summary>Clicks a point of the old dialogue layer, seen through its own camera.</summary>
        static void ClickOn(Camera dialogueCamera, Vector3 world) { Click(dialogueCamera.WorldToScreenPoint(world)); EngineHost.Run(0.2f); }

        [Fact]
        public void S5_MainMenu()
        {
            // The main menu pauses the game the same way the shop does.
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            MainMenu menu = OpenMainMenu();
            Assert.NotNull(menu);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(TapAndSwipeController.inputEnabled);
            Assert.Equal("More from us", menu.moreFromText.text);
            // The menu draws through its own camera, so its buttons are hit with ClickOn using
            // that camera's projection rather than Camera.main.
            Camera cam = menu.GetComponent<Camera>();
            Transform strip = menu.transform.Find("Strip");

            // Mute: the music stops and the choice is kept; unmuting asks to check the device's own switch.
            AudioSource music = Camera.main.GetComponent<GameMusic>().activeAudioSourceGO.GetComponent<AudioSource>();
            // The first press mutes: the flag is set, "MuteMusic" is saved as 1, the music stops,
            // and the button shows the "MuteOn" texture.
            ClickOn(cam, strip.Find("MuteButton").position);
            Assert.True(GameData.muteMusic);
            // The default of 0 means this passes only if the key was written as 1.
            Assert.Equal(1, PlayerPrefs.GetInt("MuteMusic", 0));
            Assert.False(music.isPlaying);
            Assert.Equal("MuteOn", strip.Find("MuteButton").GetComponent<Renderer>().material.mainTexture.name);
            // The second press unmutes. The default of 1 on the next read shows the key was
            // written as 0 and not left missing.
            ClickOn(cam, strip.Find("MuteButton").position);
            Assert.False(GameData.muteMusic);
            Assert.Equal(0, PlayerPrefs.GetInt("MuteMusic", 1));
            // While the reminder to check the device's switch is shown, the main panel is hidden.
            Assert.False(menu.mainPanel.gameObject.activeSelf);
            Assert.Equal("Check that your device is not on silent.", menu.GetComponentInChildren<CheckYourMuteSettings>().dialogueText.text);

            ClickOn(cam, strip.Find("VideoButton").position);
            Assert.Equal("VHCTutorialVideoAndroid.mp4", Handheld.playedMovie);

            // A tap on the fade (or the close button) goes back to the game; the bookshelf button opens the shelf on the menu.
            Click(Beside);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(TapAndSwipeController.inputEnabled);
            // The close button ends the menu just as a click off it does.
            Click(OpenMainMenu().mainPanel.Find("CloseButton"));
            Assert.Equal(1f, Time.timeScale);
            menu = OpenMainMenu();
            // The bookshelf panel is reparented under the menu's canvas, and the main panel hides.
            // After it is closed and a second passes, a click off the menu returns to the game.
            Click(menu.mainPanel.Find("BookshelfButton"));
            Assert.Equal(menu.canvas, Clone("BookshelfPanel").transform.parent);
            Assert.False(menu.mainPanel.gameObject.activeSelf);
            Click(Clone("BookshelfPanel").GetComponent<ElmeRoUI>().CloseButton);
            EngineHost.Run(1f);
            Click(Beside);

            // The back key asks before leaving: "no" goes back to the game, "yes" quits.
            EngineHost.SetKey(KeyCode.Escape, true);
            // The key is held for one step and released for the next, a full press, before the
            // dialog is looked up.
            EngineHost.Step();
            EngineHost.SetKey(KeyCode.Escape, false);
            EngineHost.Step();
            var exit = Find<ExitDialogue>();
            Assert.Equal("Do you want to leave the game?", exit.promptText.text);
            // The exit prompt pauses the game too.
            Assert.Equal(0f, Time.timeScale);
            // "No" removes the dialog and gives input back.
            Click(exit.noText);
            Assert.Null(Find<ExitDialogue>());
            Assert.True(TapAndSwipeController.inputEnabled);
            EngineHost.SetKey(KeyCode.Escape, true);
            // A second press opens the dialog again, and "yes" leads to a quit request within 0.2
            // seconds.
            EngineHost.Step();
            EngineHost.SetKey(KeyCode.Escape, false);
            Click(Find<ExitDialogue>().yesText);
            EngineHost.Run(0.2f);
            Assert.True(Application.quitRequested);
        }

        [Fact]
        public void S6_OldDialogueLayer()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            MainMenu menu = OpenMainMenu();
            Camera cam = menu.GetComponent<Camera>();
            Transform strip = menu.transform.Find("Strip");
            // The recorder is attached to the menu's object, and it is later checked for the
            // "TouchGestureEnd" message.
            var probe = menu.gameObject.AddComponent<MessageRecorder>();

            // The strip scrolls as far as its last item and no further, and a tap off it ends the gesture.
            Vector3 from = cam.WorldToScreenPoint(strip.Find("VideoButton").position);
            // This drags 600 pixels left over 20 frames, starting from the video button.
            Example.Program.Drag(from.x, from.y, from.x - 600, from.y, 20);
            EngineHost.Run(2f);
            // This is the visible width of the orthographic camera in world units: 2 ×
            // orthographicSize × width / height. For example, size 5 at 1024 × 768 gives 13.33, so
            // the expected x is -(22 − 13.33) = -8.67.
            float viewWidth = 2f * cam.orthographicSize * Screen.width / Screen.height;
            Assert.Equal(-(22f - viewWidth), strip.localPosition.x, 2);
            // A 900-pixel drag right overshoots the start, and the strip stops at 0.
            Example.Program.Drag(from.x, from.y, from.x + 900, from.y, 20);
            EngineHost.Run(2f);
            Assert.Equal(0f, strip.localPosition.x, 2);
            // The tap lands 3 units above the strip, off it.
            ClickOn(cam, strip.position + new Vector3(0, 3, 0));
            Assert.Contains("TouchGestureEnd", probe.received);

            // A buy button opens the old parent gate, which closes the menu; a tap on the square asks again.
            ClickOn(cam, strip.Find("BuyBuyAll").position);
            // By the time the gate is open, the menu object is inactive and game input is off.
            EngineHost.Run(0.5f);
            Assert.False(menu.gameObject.activeSelf);
            var gate = Find<ParentGateIAP>();
            Assert.StartsWith("To buy all", gate.instructionsTextGO.text);
            Assert.False(TapAndSwipeController.inputEnabled);
            Camera gateCam = gate.transform.parent.GetComponent<Camera>();
            Transform square = gate.transform.Find("RoundedBlueSquare");
            // Vector3.Scale multiplies component by component. Because the z target is itself 0.1
            // × localScale.z, the check holds for any z scale as long as the collider's own z size
            // is 0.1, while x and y must scale to 9 and 5.5.
            Assert.True((new Vector3(9, 5.5f, 0.1f * square.localScale.z) - Vector3.Scale(square.GetComponent<BoxCollider>().size, square.localScale)).magnitude < 1e-3f);
            // A tap on the square, 0.6 seconds after it opens, must change lastRoll, meaning the
            // question was asked again.
            int rolled = ParentGateIAP.lastRoll;
            EngineHost.Run(0.6f);
            ClickOn(gateCam, square.position);
            Assert.NotEqual(rolled, ParentGateIAP.lastRoll);

            // The swipe asked for goes to the store, which refuses; the gate's camera goes, and the game's input comes back.
            Swipe(Asked(gate.instructionsTextGO.text));
            // After the refused purchase, the old gate is gone, PurchaseFailed is shown, and input
            // is back.
            EngineHost.Run(0.2f);
            Assert.Null(Find<ParentGateIAP>());
            Assert.True(Find<PurchaseFailed>() != null);
            Assert.True(TapAndSwipeController.inputEnabled);

            // Without a network the gate shows the old no-internet message, which a tap on its fade closes.
            Click(Beside);
            // With reachability set to carrier data, the old gate shows its no-internet message
            // and no PurchaseFailed.
            EngineHost.SetInternet(NetworkReachability.ReachableViaCarrierDataNetwork);
            menu = OpenMainMenu();
            // The same drag as before moves the strip to its far end before "BuyToybox" is
            // clicked.
            Example.Program.Drag(from.x, from.y, from.x - 600, from.y, 20);
            EngineHost.Run(2f);
            ClickOn(menu.GetComponent<Camera>(), menu.transform.Find("Strip").Find("BuyToybox").position);
            EngineHost.Run(0.6f);
            gate = Find<ParentGateIAP>();
            // The single-item text starts "To buy this feature", whereas the BuyAll text starts
            // "To buy all".
            Assert.StartsWith("To buy this feature", gate.instructionsTextGO.text);
            Swipe(Asked(gate.instructionsTextGO.text));
            var message = Find<NoInternetDialogueIAP>();
            Assert.NotNull(message);
            Assert.Null(Find<PurchaseFailed>());
            EngineHost.Run(0.6f);
            // The tap lands 8 units to the right of the message, through its parent's camera.
            ClickOn(message.transform.parent.GetComponent<Camera>(), message.transform.position + new Vector3(8, 0, 0));
            EngineHost.Run(0.2f);
            Assert.Null(Find<NoInternetDialogueIAP>());
            Assert.True(TapAndSwipeController.inputEnabled);
            NoExceptions();
        }
        [Fact]
        public void AnItemBoughtAloneLoadsFullAtStart()
        {
            // The main menu's strip sells the toy box alone; the next start (from this run's saved PlayerPrefs) has it, its area
            // reached by swipes, and the rest still locked.
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            // Only the toy box is bought. After the restart the game is not fully unlocked, the
            // boat is still a wireframe and the shop button keeps its tag.
            Buy("Toybox");
            Assert.True(EngineHost.RunUntil(() => Purchased("Toybox") && !Find<CameraScript>().animatedByOtherScript, 30f));
            StartGame();
            Assert.False(IAPContentManager.IAPsUnlocked());
            Assert.NotNull(Clone("ToyBox"));
            Assert.Null(Clone("ToyBoxWireframe"));
            Assert.NotNull(Clone("Leaf-Boat-WF"));
            Assert.Equal("Button", GameObject.Find("IAPUIButton").tag);
            // iapItems[0] is the toy box entry, titled "Toy box" in S1, and it is marked
            // purchased.
            Assert.True(Find<IAPContentManager>().iapItems[0].purchased);
            SwipeTo("CameraSnapPoint-Play");
            // The Paint area was not bought, so its snap point is not active.
            Assert.Null(GameObject.Find("CameraSnapPoint-Paint"));
        }

        /// <summary>
        /// Each row gives two vectors in units of screen height, with x along the asked direction
        /// and y across it: 0.1 along for both, 0.3 along and 0.2 across for both, and 0.3 against
        /// −0.3.
        /// </summary>
        [Theory]
        [InlineData(0.1f, 0f, 0.1f, 0f)]   // too short
        [InlineData(0.3f, 0.2f, 0.3f, 0.2f)] // not straight
        [InlineData(0.3f, 0f, -0.3f, 0f)]  // the fingers part
        public void GateRefusesSwipesThatAreNotTheAskedOne(float x1, float y1, float x2, float y2)
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Click(Panel(OpenShop(), "BuyAllPanel"));
            EngineHost.Run(0.5f);
            // Normalizing first makes each row's numbers fractions of screen height, whatever the
            // length of Asked's vector. For example, at height 768 with asked (0, 1), across is
            // (−768, 0).
            Vector2 asked = Asked(GateText()).normalized * Screen.height;
            Vector2 across = new Vector2(-asked.y, asked.x);
            Swipe(asked * x1 + across * y1, asked * x2 + across * y2);
            Assert.NotNull(Find<NewIAPParentGate>());
            Assert.Null(Find<PurchaseFailed>());
            // No log line starts with "Buying Item", so the store was never called.
            Assert.DoesNotContain(EngineHost.log, l => l.StartsWith("Buying Item"));
        }

        [Fact]
        public void GateTapsWobbleOnThePanelAndCloseOffIt()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            Click(Panel(OpenShop(), "BuyAllPanel"));
            EngineHost.Run(0.5f);
            var gate = Find<NewIAPParentGate>();
            // A tap on the panel moves it sideways on the next step, and within a second it is
            // back at 0.
            Tap(new Vector2(560, 384));
            EngineHost.Step();
            Assert.NotEqual(0f, gate.panelRectTransform.anchoredPosition.x);
            EngineHost.Run(1f);
            Assert.Equal(0f, gate.panelRectTransform.anchoredPosition.x);
            // A tap off the panel closes only the gate; the shop stays open.
            Tap(new Vector2(100, 100));
            Assert.Null(Find<NewIAPParentGate>());
            Assert.NotNull(Find<IAPMenu>());
        }

        [Fact]
        public void NoNetworkOrAPurchaseUnderWayStopsTheStore()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            // With no network, the right swipe shows the NoInternet message, and the store is
            // never called.
            EngineHost.SetInternet(NetworkReachability.NotReachable);
            Click(Panel(OpenShop(), "BuyAllPanel"));
            EngineHost.Run(0.5f);
            Swipe(Asked(GateText()));
            Assert.Equal("No internet connection. Please try again later.", Find<NoInternet>().noInternetMessageText.text);
            Assert.Null(Find<PurchaseFailed>());
            Assert.DoesNotContain(EngineHost.log, l => l.StartsWith("Buying Item"));

            // While the store is still answering, the menu warns instead of opening another gate.
            Click(Beside);
            // purchaseInProgress is static and survives between tests in the same process, so
            // finally resets it even if an assertion fails.
            IAPContentManager.purchaseInProgress = true;
            try
            {
                IAPMenu menu = OpenShop();
                Click(Panel(menu, "BuyAllPanel"));
                EngineHost.Run(0.5f);
                Assert.Null(Find<NewIAPParentGate>());
                Assert.Equal("Purchase in progress...", Find<PurchaseInProgressMessage>().text.text);
                // A tap off the warning closes it.
                Tap(new Vector2(100, 100));
                Assert.Null(Find<PurchaseInProgressMessage>());
            }
            finally { IAPContentManager.purchaseInProgress = false; }
        }

        [Fact]
        public void AMenuOpenedByAFingerClosesOnlyAfterItsOwnPress()
        {
            StartGame(("LastDayCompleted", 1), ("Hatched", 1));
            // A finger press and release on the shop corner, one step each, opens the shop by
            // touch. The empty SetTouches call then clears the touches.
            EngineHost.SetTouches(new Touch { fingerId = 0, position = ShopCorner, phase = TouchPhase.Began });
            EngineHost.Step();
            EngineHost.SetTouches(new Touch { fingerId = 0, position = ShopCorner, phase = TouchPhase.Ended });
            EngineHost.Step();
            EngineHost.SetTouches();
            IAPMenu menu = Find<IAPMenu>();
            // The opening press is not counted by the menu, so the first press it counts is the
            // tap off it, which closes the menu and unpauses the game.
            Assert.Equal(0, menu.pointerDowns);
            Tap(Beside);
            Assert.Equal(1, menu.pointerDowns);
            Assert.False(menu.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
