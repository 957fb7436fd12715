// The host's part of the metamorphosis: the "Metamorphosis" level (cocoon in the bed under the leaf, its segments,
// the butterfly and the camera that steps back) and the splash that comes first in the build order.
using System;
using System.Linq;
using UnityEngine;

namespace Example
{
    public static partial class Levels
    {
        static partial void RegisterMoreLevels()
        {
            // Passes MetamorphosisLevel as a delegate without calling it, so none of the level's
            // objects are made here; they are made whenever the host invokes the builder
            // registered under this name.
            EngineHost.RegisterLevel("Metamorphosis", MetamorphosisLevel);
        }

        /// <summary>Build index 0: InGameSplash moves on to the next level, "_LoadingScene".</summary>
        static void SplashLevel()
        {
            Obj("SplashCamera", Vector3.zero, null, "MainCamera", typeof(Camera));
            // The GUITexture is made and its InGameSplash component is kept as splash, so the name
            // fields below are set on that component.
            var splash = Obj("SplashScreen", Vector3.zero, null, null, typeof(GUITexture), typeof(InGameSplash)).GetComponent<InGameSplash>();
            // A legacy GUITexture draws at its transform's scale plus its pixel inset, so a zero
            // scale leaves the size to the pixel inset alone.
            splash.transform.localScale = Vector3.zero;
            // There are two image names per screen shape, one for high and one for low resolution;
            // the field names are used exactly as InGameSplash declares them.
            splash.wideScreenHiResImageName = "Splash-Wide-HiRes"; splash.wideScreenLowResImageName = "Splash-Wide-LowRes";
            splash.squareSreenHiResImageName = "Splash-Square-HiRes"; splash.squareScreenLowResImageName = "Splash-Square-LowRes";
        }

        public static void MetamorphosisLevel()
        {
            // The camera's starting point and where it looks.
            GameObject snap = Obj("CameraSnapPoint", new Vector3(0, 3.5f, -8), null, "CameraSnapPoint");
            // This point is a child of the snap point, so its position is an offset from it: from
            // (0, 3.5, -8), the offset (0, -2.5, 8) aims the look-at point down and forward to (0,
            // 1, 0).
            Obj("CameralookAtTargetSnapPoint", new Vector3(0, -2.5f, 8), snap.transform, "CameraLookAtTargetSnapPoint");

            // The hints drawn over the cocoon, on the interface camera.
            GameObject uiCam = Obj("UICamera", new Vector3(0, 0, -100), null, "UICamera", typeof(Camera), typeof(HintsEngine));
            // An orthographic camera draws the dots and the hand at one size, whatever their
            // depth.
            uiCam.GetComponent<Camera>().orthographic = true;
            var hints = uiCam.GetComponent<HintsEngine>();
            hints.dotPrefab = Prefab("HintDot", null, typeof(MeshRenderer));
            // The array is created with 16 null entries, and its length is the pool size
            // HintsEngine gets; the paint area uses 24.
            hints.dotPool = new GameObject[16];
            // At local z -30 the hand is behind the interface camera (world z -130 with the camera
            // at -100), so it is out of view at the start.
            GameObject hand = Obj("HintHand", new Vector3(0, 0, -30), uiCam.transform, null, typeof(MeshRenderer));
            hints.handIconTransform = hand.transform;
            hints.handIconRenderer = hand.GetComponent<MeshRenderer>();
            // The tap circle is a child of the hand, so it follows wherever the hand is moved.
            hints.hintTapCircleAnimation = Obj("HintTapCircle", Vector3.zero, hand.transform, null, typeof(Animation)).GetComponent<Animation>();

            // The bed with the cocoon lying in it, covered by the leaf.
            Obj("TreeTrunkBed", Vector3.zero, null, "Bed");
            GameObject cocoon = Obj("Cocoon", new Vector3(0, 0.6f, 0), null, null, typeof(BoxCollider), typeof(AudioSource), typeof(Cocoon));
            // A tilt of 80° about z lays the upright cocoon nearly on its side, as it lies in the
            // bed.
            cocoon.transform.eulerAngles = new Vector3(0, 0, 80);
            cocoon.GetComponent<BoxCollider>().size = new Vector3(0.5f, 1.4f, 0.5f);
            // The cocoon's collider starts disabled, and so do the segments' colliders below, so
            // taps cannot reach them until a script enables them.
            cocoon.GetComponent<BoxCollider>().enabled = false;
            var cocoonScript = cocoon.GetComponent<Cocoon>();
            cocoonScript.segments = new GameObject[3];
            for (int i = 0; i < cocoonScript.segments.Length; i++)
            {
                // Segments stack downward in the cocoon's own space: i = 0, 1, 2 gives y = 0.45, 0
                // and -0.45, each 0.35 in front of its centre; their names count from 1.
                GameObject segment = Obj("CocoonSegment" + (i + 1), new Vector3(0, 0.45f - i * 0.45f, -0.35f), cocoon.transform, null, typeof(BoxCollider), typeof(CocoonSegment));
                segment.GetComponent<BoxCollider>().size = new Vector3(0.7f, 0.42f, 0.1f);
                segment.GetComponent<BoxCollider>().enabled = false;
                cocoonScript.segments[i] = segment;
            }
            cocoonScript.liftSound = new AudioClip { name = "CocoonLift", length = 1 };
            cocoonScript.wiggleAudioClip = new AudioClip { name = "CocoonWiggle", length = 1 };
            // Both clip arrays hold three clips, the same count as the segments.
            cocoonScript.segmentTapAudioClips = new[] { 1, 2, 3 }.Select(n => new AudioClip { name = "SegmentTap" + n, length = 0.5f }).ToArray();
            cocoonScript.segmentRemovedAudioClips = new[] { 1, 2, 3 }.Select(n => new AudioClip { name = "SegmentRemoved" + n, length = 0.5f }).ToArray();
            GameObject leaf = Obj("TreeTrunkBed-Leaf", new Vector3(0, 1, 0), null, null, typeof(BoxCollider), typeof(BedLeafCocconScene));
            leaf.GetComponent<BoxCollider>().size = new Vector3(3, 0.3f, 2);
            // The covered pose is at the leaf's own start point, (0, 1, 0); the floor pose sits
            // 4.5 to the left, at ground level.
            leaf.GetComponent<BedLeafCocconScene>().leafCoveredTransform = Obj("LeafCovered", new Vector3(0, 1, 0)).transform;
            leaf.GetComponent<BedLeafCocconScene>().leafOnFloorTransform = Obj("LeafOnFloor", new Vector3(-4.5f, 0, 0)).transform;

            // The butterfly inside, and the plane behind it that the finger's ray hits once it is out.
            GameObject butterfly = Obj("Butterfly", new Vector3(0, 1.6f, 0.05f), null, "Butterfly", typeof(Animation), typeof(AudioSource), typeof(Butterfly));
            // The hatch clip's length is 9.3, just under the 10 of the hatch sound.
            butterfly.GetComponent<Animation>()["Hatch"].length = 9.3f;
            butterfly.GetComponent<Animation>()["FlyLoop"].length = 1;
            butterfly.GetComponent<AudioSource>().clip = new AudioClip { name = "ButterflyHatch", length = 10 };
            GameObject interaction = Obj("InteractionCollider", new Vector3(0, 2, 6), null, null, typeof(BoxCollider), typeof(ButterflyInteractions));
            // This collider is a wide, thin wall of 40 × 30 placed 6 behind the cocoon, so a ray
            // from the camera through almost any point on screen hits it.
            interaction.GetComponent<BoxCollider>().size = new Vector3(40, 30, 0.2f);
            interaction.GetComponent<BoxCollider>().enabled = false;
            interaction.GetComponent<ButterflyInteractions>().butterflyTransform = butterfly.transform;
            // The collider starts disabled and only the cocoon script gets a reference to it, so
            // turning it on is left to that script.
            cocoonScript.interactionColliderGameObject = interaction;

            // The camera: it lifts the cocoon to itself, then steps back and ends the game.
            GameObject cam = Obj("Main Camera", new Vector3(0, 2, -8), null, "MainCamera",
                typeof(Camera), typeof(AudioSource), typeof(TapAndSwipeController), typeof(MetamorphosisCamera));
            cam.GetComponent<AudioSource>().clip = new AudioClip { name = "MetamorphosisMusic", length = 60 };
            // The music clip is assigned but starts at volume 0.
            cam.GetComponent<AudioSource>().volume = 0;
            cam.GetComponent<TapAndSwipeController>().hintEngineScript = hints;
            var mc = cam.GetComponent<MetamorphosisCamera>();
            // A child 8 ahead of the camera on its local z axis, so it starts straight in front of
            // the camera.
            mc.lookAtTarget = Obj("CameraLookAtTarget", new Vector3(0, 0, 8), cam.transform).transform;
            mc.cocoon = cocoon.transform;
            // The cocoon's target (0, 1.6, 0) is the same point as the look-at target's, and it is
            // the butterfly's height.
            mc.targetCocoonPosition = new Vector3(0, 1.6f, 0);
            mc.targetCocoonEulerAngles = Vector3.zero;
            mc.targetCameraPosition = new Vector3(0, 3.1f, -5.5f);
            mc.targetLookAtTargetPosition = new Vector3(0, 1.6f, 0);
            // Each fade texture is a single pixel.
            mc.fadeTextureBlack = new Texture2D(1, 1); mc.fadeTextureWhite = new Texture2D(1, 1);
            Prefab("ChristmasEnviro_MetamorphosisScene", "ChristmasEnviro_MetamorphosisScene");

            Obj("AnalyticsSender", Vector3.zero, null, null, typeof(AnalyticsSender));
        }
    }
}
