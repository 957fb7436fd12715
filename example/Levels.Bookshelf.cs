// The bookshelf's part of the start (jobs X1-X3): the resource manager with its downloader, the placeholder art of the
// shelf and of the shipped products, and the bookshelf panel prefab that the main menu's bookshelf button opens
// (MainMenu.bookShelfPanelPrefab = Levels.BookshelfPanel, also Resources prefab "BookshelfPanel").
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Levels
    {
        /// <summary>The asset server the bookshelf's downloader is pointed at (the stand-in stubs/AssetServer on this
        /// machine); with none, the shelf keeps to its local items.</summary>
        public static string BookshelfAssetServer;

        /// <summary>The bookshelf panel prefab, for MainMenu.bookShelfPanelPrefab.</summary>
        public static GameObject BookshelfPanel;

        static partial void BookshelfArea()
        {
            GameObject manager = Obj("ElmeRoResourceManager", Vector3.zero, null, null, typeof(ElmeRoResourceDownloader), typeof(ElmeRoResourceManager));
            manager.GetComponent<ElmeRoResourceDownloader>().assetServerUrl = BookshelfAssetServer;
            manager.GetComponent<ElmeRoResourceManager>()._useLocalItemsOnly = BookshelfAssetServer == null;

            // Placeholder art: the shelf, its masks and straps at the screen's size, the shipped products at one size.
            foreach (string art in new[] { "shelf", "masks/book", "masks/brick", "masks/icon", "straps/strapfree_en", "straps/sale_en", "straps/strapfree_ru", "straps/sale_ru" })
                Art("ElmeRo/Textures/" + art + "_x2", 64, 64);
            foreach (string product in new[] { "LittleFarm", "NightSky", "ColourGarden" }) Art("ElmeRo/Products/" + product + "/book_x1", 64, 72);
            Art("ElmeRo/Products/OceanFriends/brick_x1", 131, 72);
            foreach (string product in new[] { "LittleFarm", "OceanFriends", "NightSky", "ColourGarden" }) Art("ElmeRo/Products/" + product + "/icon", 64, 64);

            BookshelfPanel = EngineHost.Prefab(ShelfPanel(), "BookshelfPanel");
        }

        static void Art(string path, int width, int height)
        {
            EngineHost.Prefab(new Texture2D(width, height) { name = path.Substring(path.LastIndexOf('/') + 1) }, path);
        }

        static T UI<T>(string name, Transform parent) where T : Component
        {
            return Obj(name, Vector3.zero, parent, null, typeof(RectTransform), typeof(T)).GetComponent<T>();
        }

        /// <summary>Anchors an element to its parent's corners (min and max): it spans that part of its parent.</summary>
        static T Anchor<T>(T element, Vector2 min, Vector2 max) where T : Component
        {
            var rect = (RectTransform)element.transform;
            rect.anchorMin = min;
            rect.anchorMax = max;
            return element;
        }

        static GameObject ShelfPanel()
        {
            // A shelf item: its button, the product's picture and the strap (Free/Sale) over it.
            var item = UI<ElmeRoUIItem>("BookshelfItem", null);
            item.button = item.gameObject.AddComponent<Button>();
            item.productImage = Anchor(UI<RawImage>("ProductImage", item.transform), Vector2.zero, Vector2.one);
            item.strapImage = UI<RawImage>("Strap", item.transform);
            item.strapImage.gameObject.SetActive(false);
            EngineHost.Prefab(item.gameObject);

            // The dialogue shown when the store can't be reached: the game's own NoInternet.
            var noConnection = Anchor(UI<NoInternet>("NoConnectionDialogue", null), Vector2.zero, Vector2.one);
            Fade(noConnection.transform, noConnection.fadeTapped);
            noConnection.panel = UI<Image>("Panel", noConnection.transform).transform;
            ((RectTransform)noConnection.panel).sizeDelta = new Vector2(400, 200);
            noConnection.noInternetMessageText = UI<Text>("Message", noConnection.panel);
            EngineHost.Prefab(noConnection.gameObject);

            var ui = UI<ElmeRoUI>("BookshelfPanel", null);
            ui.BackButtonSupportElement = ui.gameObject.AddComponent<BackButtonSupportElement>();
            ui.itemPrefab = item.gameObject;
            ui.noConnectionDialogue = noConnection.gameObject;
            var rt = (RectTransform)ui.transform;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            // The fader and the shelf span the screen's width, the shelf at its foot; the books stand in the scroll view's height.
            Set(ui, "faderImage", Anchor(UI<Image>("Fader", rt), Vector2.zero, Vector2.one));
            RectTransform shelf = Anchor(Obj("Shelf", Vector3.zero, rt, null, typeof(RectTransform)).GetComponent<RectTransform>(), Vector2.zero, Vector2.right);
            Set(ui, "shelfRect", shelf);
            Set(ui, "shelfBGRawImage", Anchor(UI<RawImage>("ShelfBG", shelf), Vector2.zero, Vector2.one));
            var scroll = Anchor(UI<ScrollRect>("ScrollView", shelf), new Vector2(0, 0.5f), new Vector2(1, 0.5f));
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(0, 180);
            Set(ui, "scrollRect", scroll);
            var content = Anchor(UI<HorizontalLayoutGroup>("Content", scroll.transform), new Vector2(0.5f, 0), new Vector2(0.5f, 1));
            content.spacing = 20;
            content.padding = new RectOffset(30, 30, 0, 0);
            Set(ui, "scrollContentRect", content.transform);
            RectTransform close = Rect("CloseButton", rt, -452, 304, 80, 80);
            ui.CloseButton = OnClick(close, ui.Close).GetComponent<Button>();

            // The parents' gate: two-finger swipe in the direction it asks; the product's icon beside the instruction; a tap on
            // its fade (the whole screen) gives up.
            var gate = ui.swipeGate = Anchor(UI<SwipeGate>("SwipeGate", rt), Vector2.zero, Vector2.one);
            Fade(gate.transform, gate.FadeTapped);
            gate.panelRectTransform = UI<Image>("Panel", gate.transform).rectTransform;
            gate.panelRectTransform.sizeDelta = new Vector2(500, 300);
            gate.headerText = UI<Text>("Header", gate.panelRectTransform);
            gate.instructionText = UI<Text>("Instruction", gate.panelRectTransform);
            gate.image = UI<RawImage>("Icon", Obj("IconFrame", Vector3.zero, gate.panelRectTransform, null, typeof(RectTransform)).transform);
            gate.onFadeTap.AddListener(ui.GateFadeTapped);
            gate.gameObject.SetActive(false);
            return ui.gameObject;
        }

        // The panel's [SerializeField] private fields, set as the scene's inspector does.
        static void Set(ElmeRoUI ui, string field, object value)
        {
            typeof(ElmeRoUI).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(ui, value);
        }
    }
}
