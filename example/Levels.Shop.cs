// The shop and the menus of "Main": the corner buttons, the shop menu (IAPMenu) with its parent gate and messages, the
// main menu (whose old dialogue layer holds the mute, video and buy buttons on a strip), the exit dialogue and the
// wireframes' taps. Menus and dialogues are prefabs the game instantiates; missing art is a blank placeholder.
using System;
using UnityEngine;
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
            Quad("RoundedBlueSquare", dialogue.transform, Vector3.zero, Vector3.one, true, typeof(RoundedBlueSquare));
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

            // The shop's messages in the scene: no internet, purchase failed.
            icm.noInternetGO.AddComponent<NoInternet>();
            icm.noInternetGO.GetComponent<NoInternet>().panel = Rect("Panel", icm.noInternetGO.transform, 0, 0, 400, 200);
            icm.noInternetGO.GetComponent<NoInternet>().noInternetMessageText = Label("Message", icm.noInternetGO.transform);
            icm.purchaseFailedGO.AddComponent<PurchaseFailed>();
            icm.purchaseFailedGO.GetComponent<PurchaseFailed>().panel = Rect("Panel", icm.purchaseFailedGO.transform, 0, 0, 400, 200);
            icm.purchaseFailedGO.GetComponent<PurchaseFailed>().purchaseFailedText = Label("Message", icm.purchaseFailedGO.transform);

            // The parent gate the shop opens: an overlay canvas in screen pixels.
            GameObject gate = Obj("IAPParentGate", new Vector3(512, 384, 0), null, null, typeof(NewIAPParentGate));
            var gateScript = gate.GetComponent<NewIAPParentGate>();
            gateScript.panelRectTransform = Rect("Panel", gate.transform, 0, 0, 600, 400);
            gateScript.iconImage = Rect("Icon", gateScript.panelRectTransform, 0, 80, 100, 100, typeof(Image)).GetComponent<Image>();
            gateScript.instructionTextField = Label("Instruction", gateScript.panelRectTransform);
            gateScript.titleAndPriceTextField = Label("TitleAndPrice", gateScript.panelRectTransform);
            gateScript.fade = Rect("Fade", gate.transform, 0, 0, 1024, 768, typeof(Image)).GetComponent<Image>();
            EngineHost.Prefab(gate);

            // The shop menu: the buy-all and balloon panels, restore purchases, and the purchase-in-progress warning.
            GameObject plainText = Obj("PlainTextPanel", Vector3.zero); Label("Description", plainText.transform); EngineHost.Prefab(plainText);
            GameObject bulletPoints = Obj("BulletPointPanel", Vector3.zero); Label("Description", bulletPoints.transform); EngineHost.Prefab(bulletPoints);
            GameObject breadCrumb = Prefab("BreadCrumb", null, typeof(Image), typeof(BreadCrumb));
            breadCrumb.GetComponent<BreadCrumb>().image = breadCrumb.GetComponent<Image>();
            breadCrumb.GetComponent<BreadCrumb>().normalSprite = new Sprite { name = "BreadCrumb" };
            breadCrumb.GetComponent<BreadCrumb>().activeSprite = new Sprite { name = "BreadCrumbActive" };
            GameObject shop = Obj("IAPMenu", new Vector3(0, -2000, 0), null, "UIDialogueCamera", typeof(Camera), typeof(IAPMenu));
            var menu = shop.GetComponent<IAPMenu>();
            menu.fadeImage = Rect("Fade", shop.transform, 0, 0, 1024, 768, typeof(Image)).GetComponent<Image>();
            menu.contentPanel = Rect("ContentPanel", shop.transform, 0, 0, 600, 400);
            icm.buyAllPanel = MenuButton("BuyAllPanel", menu.contentPanel, shop, 80, plainText, bulletPoints, breadCrumb);
            icm.buyAllPanel.imageNames = new[] { "Toybox", "PaintSection", "MusicSection", "Boat", "GardenSection", "TreasureIsland", "PicnicBasket" };
            icm.buyAllPanel.restorePurchase = Label("RestorePurchasesText", icm.buyAllPanel.buttonPanel);
            Rect("RestorePurchases", icm.buyAllPanel.buttonPanel, 0, 0, 200, 30, typeof(RestorePurchasesButton));
            icm.balloonPanel = MenuButton("BalloonPanel", menu.contentPanel, shop, -80, plainText, bulletPoints, breadCrumb);
            menu.parentGatePrefab = gate;
            RectTransform warning = Rect("PurchaseInProgress", shop.transform, 0, 0, 1024, 768, typeof(PurchaseInProgressMessage));
            var warningScript = warning.GetComponent<PurchaseInProgressMessage>();
            warningScript.panelRectTransform = Rect("Panel", warning, 0, 0, 400, 200);
            warningScript.text = Label("Text", warningScript.panelRectTransform);
            warningScript.fade = warning.gameObject.AddComponent<Image>();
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

            // The main menu: its canvas, and the old layer's strip of buttons (mute, video, buy) under its camera.
            GameObject main = DialogueCamera("MainMenu", typeof(MainMenu), typeof(NavigationCamera));
            var mainMenu = main.GetComponent<MainMenu>();
            mainMenu.canvas = Rect("Canvas", main.transform, 0, 0, 1024, 768);
            mainMenu.mainPanel = Rect("MainPanel", mainMenu.canvas, 0, 0, 600, 400);
            mainMenu.fadeImage = Rect("Fade", mainMenu.canvas, 0, 0, 1024, 768, typeof(Image)).GetComponent<Image>();
            mainMenu.muteButton = Rect("MuteButton", mainMenu.mainPanel, 200, 150, 60, 60, typeof(RawImage)).GetComponent<RawImage>();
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
            GameObject exit = Obj("ExitDialogue", Vector3.zero, null, null, typeof(ExitDialogue));
            var exitDialogue = exit.GetComponent<ExitDialogue>();
            exitDialogue.mainPanel = Rect("MainPanel", exit.transform, 0, 0, 400, 200);
            exitDialogue.fadeImage = Rect("Fade", exit.transform, 0, 0, 1024, 768, typeof(Image)).GetComponent<Image>();
            exitDialogue.promptText = Label("Prompt", exitDialogue.mainPanel);
            exitDialogue.yesText = Label("Yes", exitDialogue.mainPanel);
            exitDialogue.noText = Label("No", exitDialogue.mainPanel);
            exit.SetActive(false);
            controller.exitConfirmDialogue = exit;
        }
    }
}
