// The toys of "Main": the toy box IAPContentManager loads full ("IAPObjects/ToyBox": lid, ball, robot, ladybug,
// bubble maker with its bubbles, vine) or as a wireframe while unpaid ("IAPObjects/ToyBoxWireframe": lid and the
// wireframe toys that rise with it), the walls the dragged toys stay between, and the balloon stall with its balloons.
// The box and the stall stand in the play area (x 40). Missing art is a blank placeholder.
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace Example
{
    public static partial class Levels
    {
        static readonly Vector3 toyBoxPosition = new Vector3(40, 0.5f, 3);

        /// <summary>The box (facing the camera), with the two points GameData's hint draws the lid's drag between.</summary>
        static Transform ToyBoxBody(GameObject root)
        {
            Transform body = Obj("ToyBox", Vector3.zero, root.transform).transform;
            body.localEulerAngles = new Vector3(0, 180, 0);
            Obj("ToyboxHintA", new Vector3(0, 1.1f, 0.8f), body);
            Obj("ToyboxHintB", new Vector3(0, 3, -1), body);
            return body;
        }

        /// <summary>The lid, hinged at the back of the box; opening turns it about x to -110.</summary>
        static ToyBoxLid ToyBoxLidOn(Transform body)
        {
            GameObject lid = Obj("Lid", new Vector3(0, 1, -1), body, "ToyBox", typeof(AudioSource), typeof(BoxCollider), typeof(ToyBoxLid));
            lid.GetComponent<BoxCollider>().center = new Vector3(0, 0.1f, 1);
            lid.GetComponent<BoxCollider>().size = new Vector3(3, 0.2f, 2);
            var script = lid.GetComponent<ToyBoxLid>();
            script.chestOpenSound = new AudioClip { name = "ChestOpen", length = 0.5f };
            script.chestCloseSound = new AudioClip { name = "ChestClose", length = 0.5f };
            script.hintPointA = Obj("LidHintA", new Vector3(0, 0.1f, 1.8f), lid.transform).transform;
            script.hintPointB = Obj("LidHintB", new Vector3(0, 2, 0), lid.transform).transform;
            return script;
        }

        /// <summary>A vine's links, each hanging from the one before (its HingeJoint2D's connected body and anchor), folded in the box;
        /// the top link is held where the vine is.</summary>
        static GameObject[] ToyVineChain(Transform vine, bool physics)
        {
            var chain = new GameObject[7];
            for (int i = 0; i < chain.Length; i++)
            {
                chain[i] = Obj("Chain" + i, i == 0 ? Vector3.zero : new Vector3(0, -1, 0), i == 0 ? vine : chain[i - 1].transform);
                if (physics) { var link = chain[i].AddComponent<Rigidbody2D>(); link.isKinematic = true; link.drag = 1; }
                if (i == 0) continue;
                chain[i].transform.localEulerAngles = new Vector3(0, 0, i % 2 == 1 ? 160 : -160);
                if (!physics) continue;
                chain[i].AddComponent<Collider2D>();
                var hinge = chain[i].AddComponent<HingeJoint2D>();
                hinge.connectedBody = chain[i - 1].GetComponent<Rigidbody2D>();
                hinge.connectedAnchor = new Vector2(0, -1);
                var grip = chain[i].AddComponent<SphereCollider>();
                grip.radius = 0.3f;
                grip.isTrigger = true;   // what a finger takes hold of: the links' own physics is 2-D
                chain[i].AddComponent<ColliderSendMessagesUpwards>().sendMessagesTo = vine.gameObject;
            }
            return chain;
        }

        /// <summary>The full toy box: the lid and the toys it lifts, with their inspector values.</summary>
        static void FillToyBox(GameObject root, GameObject bubblePrefab, int playArea)
        {
            ToyBoxLid lid = ToyBoxLidOn(ToyBoxBody(root));

            GameObject ball = Obj("Ball", new Vector3(-1.1f, 0.7f, 0.3f), root.transform, "Ball",
                typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody), typeof(NavMeshObstacle), typeof(AudioSource), typeof(Ball), typeof(LimitDragToPlayArea));
            ball.GetComponent<SphereCollider>().radius = 0.3f;
            ball.GetComponent<Rigidbody>().isKinematic = true;   // at rest in the box (no colliders of its own here) until let go
            ball.GetComponent<Rigidbody>().mass = 5;   // a kick sends it a few metres
            var ballScript = ball.GetComponent<Ball>();
            ballScript.dragDistanceFromCamera = 20;
            ballScript.hitSoundClip = new AudioClip { name = "BallHit", length = 0.3f };
            ballScript.kickSoundClip = new AudioClip { name = "BallKick", length = 0.3f };
            ballScript.lidClosedRefTransform = Obj("BallPressedIn", new Vector3(-1.1f, 0.1f, 0.3f), root.transform).transform;

            GameObject robot = Obj("AndroidRobot", new Vector3(0.1f, 0.1f, 0.5f), root.transform, "Robot",
                typeof(BoxCollider), typeof(Rigidbody), typeof(Animation), typeof(AudioSource), typeof(AndroidRobot), typeof(LimitDragToPlayArea));
            robot.transform.localEulerAngles = new Vector3(0, 180, 0);
            robot.GetComponent<BoxCollider>().center = new Vector3(0, 0.45f, 0);   // clear of the floor it walks on
            robot.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.8f, 0.4f);
            robot.GetComponent<Rigidbody>().isKinematic = true;
            robot.GetComponent<AudioSource>().clip = new AudioClip { name = "RobotWalk", length = 1 };
            robot.GetComponent<AudioSource>().loop = true;
            var robotScript = robot.GetComponent<AndroidRobot>();
            robotScript.voices = new[] { new AudioClip { name = "RobotBump", length = 0.5f }, new AudioClip { name = "RobotTalk", length = 0.8f } };
            robotScript.voicesAS = Obj("Voice", new Vector3(0, 0.7f, 0), robot.transform, null, typeof(AudioSource)).GetComponent<AudioSource>();
            robotScript.lidClosedRefTransform = Obj("RobotPressedIn", new Vector3(0.1f, -0.3f, 0.5f), root.transform).transform;

            GameObject ladyBug = Obj("LadyBug", new Vector3(0.7f, 0.3f, 0.3f), root.transform, "LadyBug",
                typeof(SphereCollider), typeof(NavMeshObstacle), typeof(Animation), typeof(AudioSource), typeof(LadyBug), typeof(LimitDragToPlayArea));
            ladyBug.GetComponent<SphereCollider>().radius = 0.3f;
            ladyBug.GetComponent<SphereCollider>().isTrigger = true;   // what a finger touches; its body below bumps into things
            ladyBug.GetComponent<AudioSource>().clip = new AudioClip { name = "LadyBugCrawl", length = 1 };
            ladyBug.GetComponent<LadyBug>().lidClosedRefTransform = Obj("LadyBugPressedIn", new Vector3(0.7f, -0.1f, 0.3f), root.transform).transform;
            // The body the physics engine bumps into things, riding with the bug just above the floor; the game's own raycasts pass through it.
            GameObject ladyBugBody = Obj("LadyBugBody", new Vector3(0, 0.35f, 0), ladyBug.transform, null,
                typeof(SphereCollider), typeof(Rigidbody), typeof(LadyBugRigidBodyScript));
            ladyBugBody.layer = 2;
            ladyBugBody.GetComponent<SphereCollider>().radius = 0.3f;
            ladyBugBody.GetComponent<Rigidbody>().useGravity = false;
            ladyBugBody.GetComponent<LadyBugRigidBodyScript>().parentScript = ladyBug.GetComponent<LadyBug>();

            GameObject maker = Obj("BubbleMaker", new Vector3(-0.5f, 0.6f, -0.3f), root.transform, "BubbleMaker",
                typeof(BoxCollider), typeof(Rigidbody), typeof(NavMeshObstacle), typeof(BubbleMaker), typeof(LimitDragToPlayArea));
            maker.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.6f, 0.3f);
            maker.GetComponent<Rigidbody>().isKinematic = true;
            var makerScript = maker.GetComponent<BubbleMaker>();
            makerScript.dragDistanceFromCamera = 15;
            makerScript.bubblePrefab = bubblePrefab;
            makerScript.bubbleSpawnerTransform = Obj("BubbleSpawner", new Vector3(0, 0.5f, 0), maker.transform).transform;
            makerScript.lidClosedRefTransform = Obj("BubbleMakerPressedIn", new Vector3(-0.5f, 0.1f, -0.3f), root.transform).transform;
            GameObject burst = Obj("BubbleBurst", Vector3.zero, root.transform, "BubbleBurst", typeof(ParticleSystem), typeof(AudioSource));
            burst.GetComponent<AudioSource>().clip = new AudioClip { name = "BubblePop", length = 0.3f };
            burst.GetComponent<AudioSource>().playOnAwake = false;

            GameObject vine = Obj("Vine", new Vector3(1.2f, 0.6f, -0.4f), root.transform, null, typeof(BoxCollider), typeof(SnapToObject), typeof(Vine));
            vine.transform.localEulerAngles = new Vector3(0, -90, 0);
            vine.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            var vineScript = vine.GetComponent<Vine>();
            vineScript.chain = ToyVineChain(vine.transform, true);
            // Where the caterpillar hangs: on the fifth link; off to one side until the vine hangs from the ceiling.
            GameObject snap = Obj("VineSnapToObject", new Vector3(-0.2f, -1.39f, 0), vineScript.chain[4].transform, null,
                typeof(SnapToObjectActions), typeof(CaterpillarInSnapAreaAction));
            snap.GetComponent<SnapToObjectActions>().messageToSend = "caterpillarDraggedOnVine";
            snap.GetComponent<CaterpillarInSnapAreaAction>().parentRigidbody2D = vineScript.chain[4].GetComponent<Rigidbody2D>();
            snap.GetComponent<CaterpillarInSnapAreaAction>().topChainTransform = vineScript.chain[0].transform;
            vineScript.snapToTransform = snap.transform;
            vineScript.snapToCeilingRefTransform = Obj("VineCeiling", Vector3.zero, vine.transform).transform;
            vineScript.snapToCeilingRefTransform.position = new Vector3(playArea + 2, 10, 3);
            vineScript.snapToCeilingRefTransform.rotation = Quaternion.identity;
            var vineSnap = vine.GetComponent<SnapToObject>();
            vineSnap.snapTransform = snap.transform;
            vineSnap.snapAnimationName = "HangOnVine";
            vineSnap.addSnapTransformOnAwake = false;
            // A grip at the vine's end that pulls its last link about.
            Obj("VineGrip", new Vector3(0, -1, 0), vineScript.chain[6].transform, null,
                typeof(SphereCollider), typeof(VaineChain)).GetComponent<SphereCollider>().radius = 0.3f;

            lid.objectsThatReadProgress = new[] { ball, robot, ladyBug, maker, vine };
            lid.toys = new[] { ball, robot, ladyBug, maker, vine, burst };
        }

        /// <summary>The wireframe box: its lid lifts the wireframe toys, which do nothing else.</summary>
        static void FillToyBoxWireframe(GameObject root)
        {
            ToyBoxLid lid = ToyBoxLidOn(ToyBoxBody(root));
            GameObject maker = Obj("BubbleMakerWF", new Vector3(-0.5f, 0.6f, -0.3f), root.transform, null, typeof(BubbleMakerWF));
            maker.GetComponent<BubbleMakerWF>().lidClosedRefTransform = Obj("BubbleMakerWFPressedIn", new Vector3(-0.5f, 0.1f, -0.3f), root.transform).transform;
            GameObject ladyBug = Obj("LadyBugWF", new Vector3(0.7f, 0.3f, 0.3f), root.transform, null, typeof(LadyBugWF));
            ladyBug.GetComponent<LadyBugWF>().lidClosedRefTransform = Obj("LadyBugWFPressedIn", new Vector3(0.7f, -0.1f, 0.3f), root.transform).transform;
            GameObject vine = Obj("VineFW", new Vector3(1.2f, 0.6f, -0.4f), root.transform, null, typeof(VineFW));
            vine.transform.localEulerAngles = new Vector3(0, -90, 0);
            vine.GetComponent<VineFW>().chain = ToyVineChain(vine.transform, false);
            lid.objectsThatReadProgress = new[] { maker, ladyBug, vine };
            lid.toys = new[] { maker, ladyBug, vine };
        }

        /// <summary>A balloon: its string swings from the caterpillar's hand, the balloon on top pops when tapped.</summary>
        static GameObject BaloonPrefab()
        {
            GameObject baloon = Prefab("Baloon", null, typeof(Baloon));
            var script = baloon.GetComponent<Baloon>();
            script.stringTransform = Obj("String", Vector3.zero, baloon.transform, null, typeof(MeshRenderer)).transform;
            GameObject body = Obj("BaloonBody", new Vector3(0, 2.5f, 0), script.stringTransform, null,
                typeof(MeshRenderer), typeof(SphereCollider), typeof(BaloonTapArea));
            body.GetComponent<SphereCollider>().radius = 0.6f;
            script.baloonTransform = body.transform;
            script.baloonRenderer = body.GetComponent<MeshRenderer>();
            script.popsTopParent = Obj("Pops", Vector3.zero, body.transform, null, typeof(Animation)).transform;
            script.pops = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                script.pops[i] = Obj("Pop" + i, new Vector3(i - 1, 0, 0) * 0.3f, script.popsTopParent, null, typeof(MeshRenderer));
                script.pops[i].GetComponent<MeshRenderer>().enabled = false;
            }
            return EngineHost.Prefab(baloon);
        }

        /// <summary>The stall: a tap walks the caterpillar over; it shows the shop's menu (a scene copy whose balloon panel gives a free
        /// balloon) or, with everything bought, hands a balloon over directly. Found by name and by tag, so it has both.</summary>
        static void BaloonStallIn(int playArea, IAPContentManager icm)
        {
            GameObject stall = Obj("BaloonStall", new Vector3(playArea + 8, 0, 7), null, "BaloonStall",
                typeof(BoxCollider), typeof(AudioSource), typeof(BaloonStall));
            stall.GetComponent<BoxCollider>().center = new Vector3(0, 1.5f, 0);
            stall.GetComponent<BoxCollider>().size = new Vector3(2.5f, 3, 1.5f);
            var script = stall.GetComponent<BaloonStall>();
            script.boardingPosTransform = Obj("BaloonStallBoarding", new Vector3(-1, 0, -3), stall.transform).transform;
            script.baloonPrefab = BaloonPrefab();
            script.baloonTextures = new[] { "Red", "Yellow", "Blue" }.Select(n => new Texture2D(1, 1) { name = "Baloon" + n }).ToArray();
            script.oneBaloonRotation = new[] { Vector3.zero };
            script.oneBaloonStringLengths = new[] { 2.5f };
            script.twoBaloonRotations = new[] { new Vector3(0, 0, 15), new Vector3(0, 0, -15) };
            script.twoBaloonStringLengths = new[] { 2.5f, 2.2f };
            script.threeBaloonRotations = new[] { new Vector3(0, 0, 20), Vector3.zero, new Vector3(0, 0, -20) };
            script.threeBaloonStringLengths = new[] { 2.4f, 2.8f, 2.2f };
            script.caterpillarHand = Obj("BaloonHand", new Vector3(0, 0.8f, 0.3f), GameObject.FindWithTag("Caterpillar").transform).transform;
            script.popSound = new AudioClip { name = "BaloonPop", length = 0.3f };
            script.inflateSound = new AudioClip { name = "BaloonInflate", length = 0.5f };
            script.tapSound = new AudioClip { name = "BaloonStallTap", length = 0.2f };
            for (int i = 0; i < 2; i++)
                Obj("StallBaloon" + i, new Vector3(i - 0.5f, 3.2f + i * 0.3f, 0), stall.transform, null, typeof(MeshRenderer), typeof(BaloonStallBaloon));

            // The shop's menu, kept in the scene for the stall; its panels show the shop's own items.
            var shopPrefab = GameObject.Find("IAPUIButton").GetComponent<CornerUIButton>().menuPrefab;
            var menu = (GameObject)UnityEngine.Object.Instantiate(shopPrefab);
            menu.SetActive(false);
            Transform panels = menu.GetComponent<IAPMenu>().contentPanel;
            panels.Find("BuyAllPanel").GetComponent<IAPMenuButton>().iapItem = icm.buyAllOption;
            panels.Find("BalloonPanel").GetComponent<IAPMenuButton>().iapItem = icm.getBaloonOption;
            script.iapMenu = menu;
            script.balloonPanel = panels.Find("BalloonPanel").gameObject;
        }

        static partial void ToysArea()
        {
            const int playArea = 40;
            var icm = GameObject.Find("IAPContentManager").GetComponent<IAPContentManager>();

            // The toy box IAPContentManager loads: full, or the wireframe the shop's tap opens the menu from.
            GameObject bubble = Prefab("Bubble", null, typeof(SphereCollider), typeof(MeshRenderer), typeof(Bubble));
            bubble.tag = "Bubble";
            bubble.GetComponent<SphereCollider>().radius = 0.4f;
            GameObject toyBox = (GameObject)Resources.Load("IAPObjects/ToyBox", typeof(GameObject));
            toyBox.transform.position = toyBoxPosition;
            FillToyBox(toyBox, bubble, playArea);
            EngineHost.Prefab(toyBox, "IAPObjects/ToyBox");
            GameObject wireframe = (GameObject)Resources.Load("IAPObjects/ToyBoxWireframe", typeof(GameObject));
            wireframe.transform.position = toyBoxPosition;
            FillToyBoxWireframe(wireframe);
            EngineHost.Prefab(wireframe, "IAPObjects/ToyBoxWireframe");

            // The play area's walls: dragged toys stay between them (LimitDragToPlayArea looks for both); taps pass through.
            foreach (int side in new[] { -1, 1 })
            {
                GameObject wall = Obj(side < 0 ? "PlayAreaWallLeft" : "PlayAreaWallRight", new Vector3(playArea + side * 12, 5, 0), null, null,
                    typeof(BoxCollider));
                wall.GetComponent<BoxCollider>().size = new Vector3(1, 20, 80);
                wall.layer = 2;
            }
            foreach (string toy in new[] { "Ball", "AndroidRobot", "LadyBug", "BubbleMaker" })
            {
                var limit = toyBox.transform.Find(toy).GetComponent<LimitDragToPlayArea>();
                limit.layerMask = 1 << 2;
                limit.skin = 0.3f;
            }

            BaloonStallIn(playArea, icm);
        }
    }
}
