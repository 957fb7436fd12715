// The shop and the menus of "Main": the corner buttons, the shop menu (IAPMenu) with its parent gate and messages, the
// main menu (whose old dialogue layer holds the mute, video and buy buttons on a strip), the exit dialogue and the
// wireframes' taps. Menus and dialogues are prefabs the game instantiates; missing art is a blank placeholder.
// The interface's panels stand on screen-space canvases, their buttons wired as the scenes' inspector does (onClick,
// and an EventTrigger's PointerDown where a menu counts presses).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static partial class Levels
    {
        /// <summary>The main menu prefab, for the area that supplies its bookshelf panel (MainMenu.bookShelfPanelPrefab).</summary>
        public static GameObject mainMenuPrefab;

        static RectTransform Rect(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
        {
            GameObject go = Obj(name, Vector3.zero, parent, null, components);
            var rect = go.AddComponent<RectTransform>();
            rect.localPosition = new Vector3(x, y, 0);
            rect.sizeDelta = new Vector2(width, height);
            return rect;
        }

        static Text Label(string name, Transform parent) { return Rect(name, parent, 0, 0, 100, 20, typeof(Text)).GetComponent<Text>(); }

        /// <summary>A screen-space canvas over the whole screen (overlay; with a camera, before that camera).</summary>
        static RectTransform CanvasRect(string name, Transform parent, Camera camera, params Type[] components)
        {
            RectTransform rect = Rect(name, parent, 0, 0, 1024, 768, components);
            rect.gameObject.AddComponent<Canvas>().worldCamera = camera;
            return rect;
        }

        /// <summary>A button's hook-up: its graphic (an Image unless it has one) and the call its onClick makes.</summary>
        static RectTransform OnClick(RectTransform rect, UnityAction call)
        {
            if (rect.GetComponent<Graphic>() == null) rect.gameObject.AddComponent<Image>();
            rect.gameObject.AddComponent<Button>().onClick.AddListener(call);
            return rect;
        }

        /// <summary>A panel's fade over the whole screen behind it: a tap calls tapped; a press calls pointerDown (an EventTrigger).</summary>
        static Image Fade(Transform parent, UnityAction tapped, UnityAction pointerDown = null)
        {
            RectTransform fade = OnClick(Rect("Fade", parent, 0, 0, 1024, 768), tapped);
            if (pointerDown != null) fade.gameObject.AddComponent<EventTrigger>().pointerDown.AddListener(pointerDown);
            return fade.GetComponent<Image>();
        }

        /// <summary>A prefab under a Resources path, unless another area registered a real one there.</summary>
        static GameObject Blank(string name, string path, params Type[] components)
        {
            var found = (GameObject)Resources.Load(path, typeof(GameObject));
            return found != null ? found : Prefab(name, path, components);
        }

        /// <summary>A dialogue camera of the old layer: orthographic, its own input controller, far from the world.</summary>
        static GameObject DialogueCamera(string name, params Type[] components)
        {
            GameObject cam = Obj(name, new Vector3(0, -1000, 0), null, "UIDialogueCamera", typeof(Camera), typeof(UIInputController));
            cam.GetComponent<Camera>().orthographic = true;
            cam.GetComponent<Camera>().orthographicSize = 5;
            foreach (Type t in components) cam.AddComponent(t);
            return cam;
        }

        /// <summary>A flat 3-D button of the old layer: a unit quad, scaled.</summary>
        static GameObject Quad(string name, Transform parent, Vector3 position, Vector3 scale, bool collider, params Type[] components)
        {
            GameObject go = Obj(name, position, parent, null, typeof(MeshFilter), typeof(MeshRenderer));
            go.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) } };
            go.transform.localScale = scale;
            if (collider) go.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0.1f);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>An old-layer dialogue: the camera, the dialogue's script, a fade behind and a rounded blue square.</summary>
        static GameObject OldDialogue(string name, Type script, out GameObject dialogue)
        {
            GameObject cam = DialogueCamera(name);
            dialogue = Obj("Dialogue", new Vector3(0, 0, 5), cam.transform, null, script);
            Quad("Fade", dialogue.transform, new Vector3(0, 0, 1), new Vector3(40, 30, 1), true, typeof(UIFade));
            GameObject square = Quad("RoundedBlueSquare", dialogue.transform, Vector3.zero, Vector3.one, true, typeof(RoundedBlueSquare));
            // Its mesh is a small grid: its Start moves the outer rows and columns out to its size.
            square.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = Enumerable.Range(0, 9).Select(i => new Vector3(i % 3 * 0.5f - 0.5f, i / 3 * 0.5f - 0.5f, 0)).ToArray() };
            return cam;
        }

        static GameObject CornerButton(string name, int posIndex, GameObject menuPrefab)
        {
            GameObject button = Obj(name, new Vector3(1, 1, 0), null, null, typeof(GUITexture), typeof(CornerUIButton));
            button.transform.localScale = Vector3.zero;
            button.GetComponent<CornerUIButton>().posIndex = posIndex;
            button.GetComponent<CornerUIButton>().menuPrefab = menuPrefab;
            return button;
        }

        static IAPMenuButton MenuButton(string name, Transform parent, GameObject menu, float y, GameObject plainText, GameObject bulletPoints, GameObject breadCrumb)
        {
            RectTransform panel = Rect(name, parent, 0, y, 500, 150, typeof(IAPMenuButton));
            var button = panel.GetComponent<IAPMenuButton>();
            OnClick(panel, button.onClick);
            button.iapMenu = menu;
            button.title = Label("Title", panel);
            button.price = Label("Price", panel);
            button.mainImage = Rect("MainImage", panel, -150, 0, 160, 120, typeof(Image), typeof(LayoutElement)).GetComponent<Image>();
            button.textPanel = Rect("TextPanel", panel, 100, 0, 250, 100);
            button.breadCrumbPanel = Rect("BreadCrumbs", panel, -150, -70, 160, 10);
            button.buttonPanel = Rect("ButtonPanel", panel, 100, -60, 250, 30);
            button.plainTextpanel = plainText; button.bulletPointPanel = bulletPoints; button.breadCrumbPrefab = breadCrumb;
            return button;
        }

        static partial void ShopArea()
        {
            if (UnityEngine.Object.FindObjectOfType(typeof(AnalyticsSender)) == null) Obj("AnalyticsSender", Vector3.zero, null, null, typeof(AnalyticsSender));
            var icm = GameObject.Find("IAPContentManager").GetComponent<IAPContentManager>();
            var gd = GameObject.FindWithTag("GameData").GetComponent<GameData>();
            var controller = Camera.main.GetComponent<TapAndSwipeController>();

            // The shop's content loads beside the garden's flowers; a tap on a wireframe opens the shop at its picture.
            if (GameObject.Find("FlowersAndSeeds") == null) Obj("FlowersAndSeeds", new Vector3(20, 0, 3), null, null, typeof(FlowersAndSeeds));
            foreach (var (path, index, position) in new[] { ("IAPObjects/ToyBoxWireframe", 0, new Vector3(40, 0.5f, 3)), ("IAPObjects/Leaf-Boat-WF", 3, new Vector3(80, 0.2f, 3)), ("IAPObjects/PotWireFrame", 4, new Vector3(20, 0.5f, 3)) })
            {
                GameObject wireframe = Blank(path.Substring(11), path);
                wireframe.transform.position = position;
                wireframe.AddComponent<BoxCollider>().size = new Vector3(3, 2, 2);
                wireframe.AddComponent<WireframeTap>().menuImageIndex = index;
            }
            foreach (string name in new[] { "ToyBoxFake", "FlowerPotFake", "FlowerPotsIAP" }) Blank(name, "IAPObjects/" + name);

            // The shop's messages in the scene, each on its own canvas: no internet, purchase failed; a tap on the fade closes them.
            foreach (GameObject message in new[] { icm.noInternetGO, icm.purchaseFailedGO })
            {
                message.AddComponent<RectTransform>().sizeDelta = new Vector2(1024, 768);
                message.AddComponent<Canvas>();
            }
            var offline = icm.noInternetGO.AddComponent<NoInternet>();
            Fade(offline.transform, offline.fadeTapped);
            offline.panel = Rect("Panel", offline.transform, 0, 0, 400, 200, typeof(Image));
            offline.noInternetMessageText = Label("Message", offline.panel);
            var failed = icm.purchaseFailedGO.AddComponent<PurchaseFailed>();
            Fade(failed.transform, failed.fadeTapped);
            failed.panel = Rect("Panel", failed.transform, 0, 0, 400, 200, typeof(Image));
            failed.purchaseFailedText = Label("Message", failed.panel);

            // The parent gate the shop opens: an overlay canvas; a tap on its panel wobbles it, one on its fade closes it.
            GameObject gate = CanvasRect("IAPParentGate", null, null, typeof(NewIAPParentGate)).gameObject;
            var gateScript = gate.GetComponent<NewIAPParentGate>();
            gateScript.fade = Fade(gate.transform, gateScript.fadeTapped);
            gateScript.panelRectTransform = OnClick(Rect("Panel", gate.transform, 0, 0, 600, 400), gateScript.panelTapped);
            gateScript.iconImage = Rect("Icon", gateScript.panelRectTransform, 0, 80, 100, 100, typeof(Image)).GetComponent<Image>();
            gateScript.instructionTextField = Label("Instruction", gateScript.panelRectTransform);
            gateScript.titleAndPriceTextField = Label("TitleAndPrice", gateScript.panelRectTransform);
            EngineHost.Prefab(gate);

            // The shop menu: the buy-all and balloon panels, restore purchases, and the purchase-in-progress warning.
            GameObject plainText = Obj("PlainTextPanel", Vector3.zero); Label("Description", plainText.transform); EngineHost.Prefab(plainText);
            GameObject bulletPoints = Obj("BulletPointPanel", Vector3.zero); Label("Description", bulletPoints.transform); EngineHost.Prefab(bulletPoints);
            GameObject breadCrumb = Prefab("BreadCrumb", null, typeof(Image), typeof(BreadCrumb));
            breadCrumb.GetComponent<BreadCrumb>().image = breadCrumb.GetComponent<Image>();
            breadCrumb.GetComponent<BreadCrumb>().normalSprite = new Sprite { name = "BreadCrumb" };
            breadCrumb.GetComponent<BreadCrumb>().activeSprite = new Sprite { name = "BreadCrumbActive" };
            GameObject shop = CanvasRect("IAPMenu", null, null, typeof(IAPMenu)).gameObject;
            var menu = shop.GetComponent<IAPMenu>();
            menu.fadeImage = Fade(shop.transform, menu.fadeTapped, menu.DetectPointerDown);
            menu.contentPanel = Rect("ContentPanel", shop.transform, 0, 0, 600, 400);
            icm.buyAllPanel = MenuButton("BuyAllPanel", menu.contentPanel, shop, 80, plainText, bulletPoints, breadCrumb);
            icm.buyAllPanel.imageNames = new[] { "Toybox", "PaintSection", "MusicSection", "Boat", "GardenSection", "TreasureIsland", "PicnicBasket" };
            icm.buyAllPanel.restorePurchase = Label("RestorePurchasesText", icm.buyAllPanel.buttonPanel);
            RectTransform restore = Rect("RestorePurchases", icm.buyAllPanel.buttonPanel, 0, 0, 200, 30, typeof(RestorePurchasesButton));
            OnClick(restore, restore.GetComponent<RestorePurchasesButton>().onClick);
            icm.balloonPanel = MenuButton("BalloonPanel", menu.contentPanel, shop, -80, plainText, bulletPoints, breadCrumb);
            menu.parentGatePrefab = gate;
            RectTransform warning = Rect("PurchaseInProgress", shop.transform, 0, 0, 1024, 768, typeof(PurchaseInProgressMessage));
            var warningScript = warning.GetComponent<PurchaseInProgressMessage>();
            warningScript.fade = OnClick(warning, warningScript.fadeTapped).GetComponent<Image>();
            warningScript.panelRectTransform = OnClick(Rect("Panel", warning, 0, 0, 400, 200), warningScript.panelTapped);
            warningScript.text = Label("Text", warningScript.panelRectTransform);
            warning.gameObject.SetActive(false);
            menu.purchaseInProgressWarning = warning.gameObject;
            EngineHost.Prefab(shop);

            // The old layer's purchase dialogues: the parent gate MakeInAppPurchaseButton opens, and its no-internet message.
            GameObject noInternet = OldDialogue("NoInternetDialogueIAP", typeof(NoInternetDialogueIAP), out GameObject noInternetScript);
            noInternetScript.GetComponent<NoInternetDialogueIAP>().noInternetMessageTextGO = Obj("Message", Vector3.zero, noInternetScript.transform, null, typeof(TextMesh)).GetComponent<TextMesh>();
            EngineHost.Prefab(noInternet);
            GameObject oldGate = OldDialogue("ParentGateIAPDialogue", typeof(ParentGateIAP), out GameObject oldGateScript);
            var parentGate = oldGateScript.GetComponent<ParentGateIAP>();
            parentGate.iconGO = Quad("Icon", oldGateScript.transform, new Vector3(0, 1, -0.1f), Vector3.one, false);
            parentGate.instructionsTextGO = Obj("Instructions", new Vector3(0, -0.5f, -0.1f), oldGateScript.transform, null, typeof(TextMesh)).GetComponent<TextMesh>();
            parentGate.fadeRenderer = oldGateScript.transform.Find("Fade").GetComponent<Renderer>();
            parentGate.noInternetPrefab = noInternet;
            EngineHost.Prefab(oldGate);
            Obj("IAPDialoguesPrefabsHolder", Vector3.zero, null, null, typeof(IAPDialoguesPrefabsHolder)).GetComponent<IAPDialoguesPrefabsHolder>().parentGatePrefab = oldGate;

            // The main menu: its canvas before its camera (the fade over the screen above the strip, the panel with the bookshelf,
            // mute and close buttons), and the old layer's strip of buttons (mute, video, buy) under its camera.
            GameObject main = DialogueCamera("MainMenu", typeof(MainMenu), typeof(NavigationCamera));
            var mainMenu = main.GetComponent<MainMenu>();
            mainMenu.canvas = CanvasRect("Canvas", main.transform, main.GetComponent<Camera>());
            mainMenu.fadeImage = Fade(mainMenu.canvas, mainMenu.fadeTapped, mainMenu.DetectPointerDown);
            mainMenu.fadeImage.rectTransform.localPosition = new Vector3(0, 120, 0);
            mainMenu.fadeImage.rectTransform.sizeDelta = new Vector2(1024, 528);
            mainMenu.mainPanel = Rect("MainPanel", mainMenu.canvas, 0, 0, 600, 400, typeof(Image));
            OnClick(Rect("BookshelfButton", mainMenu.mainPanel, -200, 150, 120, 60), mainMenu.bookShelfButtonTapped);
            OnClick(Rect("CloseButton", mainMenu.mainPanel, 270, 170, 40, 40), mainMenu.fadeTapped);
            mainMenu.muteButton = OnClick(Rect("MuteButton", mainMenu.mainPanel, 200, 150, 60, 60, typeof(RawImage)), mainMenu.muteButtonTapped).GetComponent<RawImage>();
            mainMenu.muteOnTexture = new Texture2D(1, 1) { name = "MuteOn" }; mainMenu.muteOffTexture = new Texture2D(1, 1) { name = "MuteOff" };
            mainMenu.moreFromText = Label("MoreFrom", mainMenu.mainPanel); mainMenu.moreFromShadow = Label("MoreFromShadow", mainMenu.mainPanel);
            mainMenu.priveTecLogo = Rect("Logo", mainMenu.mainPanel, 0, 28, 100, 40, typeof(RawImage)).GetComponent<RawImage>();
            mainMenu.bookShelfPanelPrefab = Prefab("BookShelfPanel");
            GameObject checkMute = Rect("CheckYourMuteSettings", mainMenu.canvas, 0, 0, 400, 200, typeof(CheckYourMuteSettings)).gameObject;
            checkMute.GetComponent<CheckYourMuteSettings>().dialogueText = Label("Text", checkMute.transform);
            checkMute.SetActive(false);
            mainMenu.checkYourMuteSettingsGO = checkMute;
            GameObject checkMutePrefab = Obj("CheckYourMuteSettingsDialogue", Vector3.zero, null, null, typeof(CheckYourMuteSettings));
            checkMutePrefab.GetComponent<CheckYourMuteSettings>().dialogueText = Label("Text", checkMutePrefab.transform);
            EngineHost.Prefab(checkMutePrefab);
            GameObject strip = Obj("Strip", new Vector3(0, -3, 5), main.transform, null, typeof(BoxCollider), typeof(Navigation));
            strip.GetComponent<BoxCollider>().size = new Vector3(40, 2, 0.1f);
            main.GetComponent<NavigationCamera>().navigation = strip.GetComponent<Navigation>();
            var mute = Quad("MuteButton", strip.transform, new Vector3(-5, 0, 0), new Vector3(2, 2, 1), false, typeof(MuteButton)).GetComponent<MuteButton>();
            mute.muteOnTexture = mainMenu.muteOnTexture; mute.muteOffTexture = mainMenu.muteOffTexture;
            mute.muteOnTextureDown = new Texture2D(1, 1) { name = "MuteOnDown" }; mute.muteOffTextureDown = new Texture2D(1, 1) { name = "MuteOffDown" };
            mute.checkMuteSettingDialoguePrefab = checkMutePrefab;
            var video = Quad("VideoButton", strip.transform, new Vector3(0, 0, 0), new Vector3(2, 2, 1), false, typeof(VideoButton)).GetComponent<VideoButton>();
            video.normalTexture = new Texture2D(1, 1) { name = "Video" }; video.downTexture = new Texture2D(1, 1) { name = "VideoDown" };
            float x = 5;
            foreach (string product in new[] { "BuyAll", "Toybox" })
            {
                var buy = Quad("Buy" + product, strip.transform, new Vector3(x, 0, 0), new Vector3(2, 2, 1), false, typeof(MakeInAppPurchaseButton)).GetComponent<MakeInAppPurchaseButton>();
                buy.iapName = product;
                buy.textMesh = Obj("Text", new Vector3(0, -0.7f, 0), buy.transform, null, typeof(TextMesh)).GetComponent<TextMesh>();
                buy.iconRenderer = buy.GetComponent<Renderer>();
                x += 10;
            }
            mainMenuPrefab = EngineHost.Prefab(main);

            // The corner buttons (the shop's and the main menu's) and the exit dialogue the back key opens.
            gd.iapUIButton = icm.iapUIButton = CornerButton("IAPUIButton", 0, shop).GetComponent<CornerUIButton>();
            gd.menuButton = CornerButton("MenuUIButton", 1, mainMenuPrefab).GetComponent<CornerUIButton>();
            // Its "yes" quits; "no" and the fade go back to the game.
            GameObject exit = CanvasRect("ExitDialogue", null, null, typeof(ExitDialogue)).gameObject;
            var exitDialogue = exit.GetComponent<ExitDialogue>();
            exitDialogue.fadeImage = Fade(exit.transform, exitDialogue.fadeTapped, exitDialogue.DetectPointerDown);
            exitDialogue.mainPanel = Rect("MainPanel", exit.transform, 0, 0, 400, 200, typeof(Image));
            exitDialogue.promptText = Label("Prompt", exitDialogue.mainPanel);
            exitDialogue.yesText = Label("Yes", OnClick(Rect("YesButton", exitDialogue.mainPanel, -100, -60, 120, 50), exitDialogue.yesTapped));
            exitDialogue.noText = Label("No", OnClick(Rect("NoButton", exitDialogue.mainPanel, 100, -60, 120, 50), exitDialogue.fadeTapped));
            exit.SetActive(false);
            controller.exitConfirmDialogue = exit;
        }
    }
}
