// Jobs X1-X3: the cross-sell bookshelf's local shelf, its remote update (against the asset server stand-in on this
// machine's loopback) and the shelf screen with its parents' gate.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Example;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests drive the game through the Scene base and check the cross-sell bookshelf. Each test
    /// does this in four steps. It writes shelf lists and PNG art into an assets folder under data.
    /// It optionally serves that folder over HTTP through AssetServer and points
    /// Levels.BookshelfAssetServer at its URL. It then steps engine frames in real time until the
    /// game logs its progress. Finally it checks the laid-out shelf, the files saved under
    /// data/Bookshelf, the ETags kept in PlayerPrefs and the URL the swipe gate opens. Server tests
    /// call ServeRemoteShelf before the game starts, so the URL is in place when the game first
    /// reads it.
    /// </summary>
    public class BookshelfTests : Scene, IDisposable
    {
        /// <summary>
        /// Both paths are relative to the served assets folder, and also to the root of its URLs,
        /// as the request check in the ETag test shows.
        /// </summary>
        const string ItemsPath = "com.example.caterpillar.production/utopia/crosssell/items.xml", ProductsPath = "global.production/utopia/products/";
        AssetServer server;
        string Assets { get { return Path.Combine(data, "assets"); } }
        string Shelf { get { return Path.Combine(data, "Bookshelf"); } }

        public new void Dispose()
        {
            // The server URL and the network reachability are static, so they are reset here
            // before the base teardown; otherwise they would carry over into the next test.
            server?.Dispose();
            Levels.BookshelfAssetServer = null;
            EngineHost.SetInternet(NetworkReachability.ReachableViaLocalAreaNetwork);
            base.Dispose();
        }

        /// <summary>Steps frames while the game's threads and downloads run in real time.</summary>
        static bool RunUntil(Func<bool> done, double seconds = 20)
        {
            // The condition is checked before each frame, so an already true condition returns at
            // once without stepping. The timeout is wall-clock time, not game time, since
            // downloads run on real threads.
            for (var clock = Stopwatch.StartNew(); !done(); Thread.Sleep(1))
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                EngineHost.Step();
            }
            return true;
        }

        /// <summary>The update has moved in and the manager has saved its ETags and let go of the lock.</summary>
        static bool Updated() { return EngineHost.log.Contains("Bookshelf updated!") && !ElmeRoResourcesLock.IsLockOwnedByMonoBehavior(ElmeRoResourceManager.Instance); }

        /// <summary>Taps the main menu's corner button, then its bookshelf button; runs until the shelf has laid out its items.</summary>
        static ElmeRoUI OpenShelf()
        {
            Click(OpenMainMenu().mainPanel.Find("BookshelfButton"));
            ElmeRoUI ui = UnityEngine.Object.FindObjectOfType<ElmeRoUI>();
            // Waits for a positive content width and for the UI to give up the resources lock;
            // after that the items have been laid out.
            Assert.True(RunUntil(() => Content(ui).sizeDelta.x > 0 && !ElmeRoResourcesLock.IsLockOwnedByMonoBehavior(ui)));
            // Runs half a second more, then returns.
            EngineHost.Run(0.5f);
            return ui;
        }

        static RectTransform Content(ElmeRoUI ui) { return (RectTransform)ui.transform.Find("Shelf/ScrollView/Content"); }

        /// <summary>
        /// Maps each child of the scroll content, in sibling order, to its item component.
        /// </summary>
        static ElmeRoUIItem[] Items(ElmeRoUI ui) { return Content(ui).Cast<Transform>().Select(t => t.GetComponent<ElmeRoUIItem>()).ToArray(); }

        static Texture Art(string path) { return Resources.Load<Texture2D>("ElmeRo/Products/" + path); }

        static Vector2 AskedSwipe(SwipeGate gate) { return Asked(gate.instructionText.text); }

        /// <summary>
        /// One frame after the click, the item's swipe gate is read from the UI.
        /// </summary>
        static SwipeGate TapItem(ElmeRoUI ui, int index)
        {
            Click(Items(ui)[index]);
            EngineHost.Step();
            return ui.swipeGate;
        }

        /// <summary>
        /// The art is a blank texture, and its width is the only thing that tells the downloads
        /// apart. The shelf checks use widths such as 82, 40, 44 and 8.
        /// </summary>
        static byte[] Png(int width, int height) { return new Texture2D(width, height).EncodeToPNG(); }

        void Put(string path, byte[] content)
        {
            string file = Path.Combine(Assets, path);
            // Product folders are nested, so parent directories are created before the write.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, content);
        }

        static string Product(string name)
        {
            // Every product built here has a Google Play URL marked live.
            return "<Product Name=\"" + name + "\"><StoreURL><Android.GooglePlay URL=\"market://details?id=" + name + "\" IsLive=\"true\" /></StoreURL></Product>";
        }

        /// <summary>The server's shelf: PondPals (a brick with its art in the default locale only) and LittleFarm.</summary>
        void ServeRemoteShelf(byte[] littleFarmBook)
        {
            Put(ItemsPath, Encoding.UTF8.GetBytes("<Shelf><Item Product=\"PondPals\" Type=\"Brick\" Strap=\"Free\" /><Item Product=\"LittleFarm\" Type=\"Book\" Strap=\"None\" /></Shelf>"));
            Put(ProductsPath + "products.xml", Encoding.UTF8.GetBytes("<Products>" + Product("PondPals") + Product("LittleFarm") + "</Products>"));
            Put(ProductsPath + "PondPals/brick_x2.png", Png(82, 45));
            Put(ProductsPath + "PondPals/icon.png", Png(30, 30));
            // The LittleFarm book bytes are passed in, so tests can serve normal art (40 wide) or
            // a tiny placeholder (8 wide).
            Put(ProductsPath + "LittleFarm/book_en_x2.png", littleFarmBook);
            Put(ProductsPath + "LittleFarm/icon.png", Png(30, 30));
            server = new AssetServer(Assets);
            // The server starts only after all files are written, so the first request already
            // sees the whole shelf.
            Levels.BookshelfAssetServer = server.Url;
        }

        [Fact]
        public void X1_TheShelfShowsTheShippedItemsLiveOnTheStore()
        {
            StartGame(("Hatched", 1));
            ElmeRoUI ui = OpenShelf();
            ElmeRoUIItem[] items = Items(ui);
            // NightSky is not live on Google Play; the art is found at a lower size in the default locale.
            Assert.Equal(new[] { Art("LittleFarm/book_x1"), Art("OceanFriends/brick_x1"), Art("ColourGarden/book_x1") }, items.Select(i => i.productImage.texture));
            // Widths follow the item type: the two books are 160 and the brick is 328.
            Assert.Equal(new[] { 160f, 328f, 160f }, items.Select(i => Mathf.Round(((RectTransform)i.transform).sizeDelta.x)));
            // Worked example: the item widths 160 + 328 + 160 = 648, plus 20 * 2 + 60, give a
            // content width of 748.
            Assert.Equal(20 * 2 + 60 + 648, Content(ui).sizeDelta.x, 2);
            // Each item is named by its strap texture, or null where the strap object is hidden.
            Assert.Equal(new[] { "strapfree_en_x2", null, "sale_en_x2" }, items.Select(i => i.strapImage.gameObject.activeSelf ? i.strapImage.texture.name : null));
            Assert.Equal(Vector2.zero, ((RectTransform)ui.transform.Find("Shelf")).anchoredPosition);
            // On first run the shipped lists are copied byte for byte into the saved shelf folder.
            Assert.Equal(Resources.Load<TextAsset>("ElmeRo/items").bytes, File.ReadAllBytes(Path.Combine(Shelf, "items.xml")));
            Assert.Equal(Resources.Load<TextAsset>("ElmeRo/products").bytes, File.ReadAllBytes(Path.Combine(Shelf, "products.xml")));
        }

        [Fact]
        public void X2_TheShelfUpdatesFromTheAssetServer()
        {
            ServeRemoteShelf(Png(40, 45));
            StartGame(("Hatched", 1));
            Assert.True(RunUntil(Updated));
            // The items list's ETag is kept under its own key, while each product's art gets a
            // per-product, per-type key.
            Assert.Equal(AssetServer.ETagOf(File.ReadAllBytes(Path.Combine(Assets, ItemsPath))), PlayerPrefs.GetString("bookshelf.items_xml"));
            Assert.Equal(AssetServer.ETagOf(Png(82, 45)), PlayerPrefs.GetString("bookshelf.PondPals.Brick.etag"));
            Assert.True(File.Exists(Path.Combine(Shelf, "PondPals", "brick_x2.png")));
            Assert.True(File.Exists(Path.Combine(Shelf, "LittleFarm", "book_en_x2.png")));
            Assert.True(File.Exists(Path.Combine(Shelf, "LittleFarm", "icon.png")));
            // After the move, the staging folder no longer holds the product's files.
            Assert.False(Directory.Exists(Path.Combine(data, "Bookshelf_TEMP", "PondPals")));

            ElmeRoUI ui = OpenShelf();
            ElmeRoUIItem[] items = Items(ui);
            // Two items with widths 82 and 40 show that the downloaded art has replaced the
            // shipped shelf of three.
            Assert.Equal(new[] { 82, 40 }, items.Select(i => i.productImage.texture.width));
            // PondPals is served with Strap Free and LittleFarm with Strap None, so only the first
            // strap shows.
            Assert.Equal(new[] { true, false }, items.Select(i => i.strapImage.gameObject.activeSelf));
        }

        [Fact]
        public void X2_AShelfOpenedWhileTheUpdateMovesInShowsTheUpdate()
        {
            ServeRemoteShelf(Png(40, 45));
            StartGame(("Hatched", 1));
            // The shelf is opened once the download has finished but before the update has been
            // confirmed, so it opens while the files are moving in.
            Assert.True(RunUntil(() => EngineHost.log.Contains("New bookshelf items finished downloading.")));
            ElmeRoUI ui = OpenShelf();
            Assert.Equal(new[] { 82, 40 }, Items(ui).Select(i => i.productImage.texture.width));
        }

        [Fact]
        public void X2_OnlyFilesWithANewETagAreFetchedAgain()
        {
            ServeRemoteShelf(Png(40, 45));
            StartGame();
            Assert.True(RunUntil(Updated));
            // Requests already counted belong to the first run, so only those made after this
            // point are checked.
            int before = server.Requests.Length;
            Put(ProductsPath + "LittleFarm/book_en_x2.png", Png(44, 45));

            StartGame();
            Assert.True(RunUntil(Updated));
            // Only GET lines are compared. After the second start, the one changed file is the
            // only GET.
            Assert.Equal(new[] { "GET /" + ProductsPath + "LittleFarm/book_en_x2.png" }, server.Requests.Skip(before).Where(r => r.StartsWith("GET")));
            var texture = new Texture2D(2, 2);
            texture.LoadImage(File.ReadAllBytes(Path.Combine(Shelf, "LittleFarm", "book_en_x2.png")));
            // A width of 44 proves that the new file, not the old 40-wide one, was saved.
            Assert.Equal(44, texture.width);
        }

        [Fact]
        public void X2_OfflineTheUpdateWaitsForTheNetwork()
        {
            ServeRemoteShelf(Png(40, 45));
            Example.Levels.Register(data);
            EngineHost.SetInternet(NetworkReachability.NotReachable);
            EngineHost.LoadLevel("_LoadingScene");
            // Twenty seconds of game time with no network must produce no requests at all.
            EngineHost.Run(20f);
            Assert.Empty(server.Requests);
            EngineHost.SetInternet(NetworkReachability.ReachableViaLocalAreaNetwork);
            Assert.True(RunUntil(Updated));
            Assert.True(File.Exists(Path.Combine(Shelf, "PondPals", "brick_x2.png")));
        }

        [Fact]
        public void X1_BrokenSavedListsAreReplacedByTheShippedOnes()
        {
            Directory.CreateDirectory(Shelf);
            // A cut-off XML document stands in for a corrupt saved list.
            File.WriteAllText(Path.Combine(Shelf, "items.xml"), "<Shelf><Item Product=");
            StartGame(("Hatched", 1));
            ElmeRoUI ui = OpenShelf();
            Assert.Equal(3, Items(ui).Length);
            Assert.Equal(Resources.Load<TextAsset>("ElmeRo/items").bytes, File.ReadAllBytes(Path.Combine(Shelf, "items.xml")));
        }

        [Fact]
        public void X1_TheActiveStoreChoosesTheProductsAndTheirPages()
        {
            Levels.Register(data);
            // The config asset is registered where the game loads its settings from, and it sets
            // Amazon as the active store.
            EngineHost.Prefab(new TextAsset(Encoding.UTF8.GetBytes("<ElmeRo BundleID=\"com.example.caterpillar\" ActiveStore=\"Amazon\" />")), "ElmeRo/config");
            PlayerPrefs.SetInt("Hatched", 1);
            EngineHost.LoadLevel("_LoadingScene");
            EngineHost.Run(3f);
            ElmeRoUI ui = OpenShelf();
            // Under this store NightSky appears, unlike in the Google Play run of the first test.
            Assert.Equal(new[] { Art("LittleFarm/book_x1"), Art("NightSky/book_x1"), Art("ColourGarden/book_x1") }, Items(ui).Select(i => i.productImage.texture));
            SwipeGate gate = TapItem(ui, 1);
            Swipe(AskedSwipe(gate));
            Assert.Equal("amzn://apps/android?p=com.example.nightsky", Application.openedURL);
        }

        [Fact]
        public void X3_TapABookPassTheGateAndOpenItsStorePage()
        {
            StartGame(("Hatched", 1));
            ElmeRoUI ui = OpenShelf();
            SwipeGate gate = TapItem(ui, 0);
            Assert.True(gate.gameObject.activeInHierarchy);
            // The gate shows the tapped product's icon.
            Assert.Equal(Art("LittleFarm/icon"), ((RawImage)gate.image).texture);
            Swipe(AskedSwipe(gate));
            Assert.Equal("market://details?id=com.example.littlefarm", Application.openedURL);
            Assert.False(gate.gameObject.activeSelf);

            // Without a connection the passed gate shows the no-connection dialogue instead.
            EngineHost.SetInternet(NetworkReachability.NotReachable);
            gate = TapItem(ui, 2);
            Swipe(AskedSwipe(gate));
            // The opened URL still holds the earlier product's page, so no new store page was
            // opened.
            Assert.Equal("market://details?id=com.example.littlefarm", Application.openedURL);
            // The dialogue is spawned beside the shelf UI, under its parent.
            Transform dialogue = ui.transform.parent.Find("NoConnectionDialogue(Clone)");
            Assert.Equal(Localization.GetLocalizedString("NoInternet"), dialogue.GetComponent<NoInternet>().noInternetMessageText.text);
        }

        [Fact]
        public void X3_TheGateOpensTheStoreOnlyForTheAskedSwipe()
        {
            StartGame(("Hatched", 1));
            ElmeRoUI ui = OpenShelf();
            SwipeGate gate = TapItem(ui, 1);
            Vector2 asked = AskedSwipe(gate);
            // Three wrong swipes are tried: the opposite direction, 40% of the length, and the
            // asked swipe plus itself with x and y swapped, which turns it off its direction.
            Swipe(-asked);
            Swipe(asked * 0.4f);
            Swipe(asked + new Vector2(asked.y, asked.x));
            Assert.Null(Application.openedURL);
            Assert.True(gate.gameObject.activeSelf);

            // A tap inside the gate's panel keeps the gate open. A tap 20 pixels in from the
            // top-right corner, outside the panel, closes it without opening a store.
            Tap(ScreenOf(gate.panelRectTransform));
            Assert.True(gate.gameObject.activeSelf);
            Tap(new Vector2(Screen.width - 20, Screen.height - 20));
            Assert.False(gate.gameObject.activeSelf);
            Assert.Null(Application.openedURL);
        }

        [Fact]
        public void X3_ADownloadedPlaceholderIsDroppedAndTheShippedArtShownNextTime()
        {
            ServeRemoteShelf(Png(8, 8));
            StartGame(("Hatched", 1));
            Assert.True(RunUntil(Updated));
            ElmeRoUI ui = OpenShelf();
            // The 8x8 placeholder is dropped, leaving only PondPals; the content width becomes 328
            // + 60 = 388.
            Assert.Equal(new[] { 82 }, Items(ui).Select(i => i.productImage.texture.width));
            Assert.Equal(328 + 60, Content(ui).sizeDelta.x, 2);
            Assert.False(File.Exists(Path.Combine(Shelf, "LittleFarm", "book_en_x2.png")));

            Click(ui.CloseButton);
            // The check uses Unity's overloaded null, which turns true once the closed UI has been
            // destroyed.
            Assert.True(RunUntil(() => ui == null));
            Click(Beside);
            ui = OpenShelf();
            // On reopening, the second item is LittleFarm again, now showing its shipped art.
            Assert.Equal(Art("LittleFarm/book_x1"), Items(ui)[1].productImage.texture);
        }
    }
}
