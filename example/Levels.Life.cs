// The caterpillar's life in "Main": the egg it hatches from, the light and the white backdrop of the hatching,
// the food and fun particles that fly to the bars, the hints' dots, the mesh that tells when it is on screen, and
// the snap points it can be dropped on (the bed, the painting chair).
using System.Linq;
using UnityEngine;

namespace Example
{
    public static partial class Levels
    {
        static partial void LifeArea()
        {
            GameObject caterpillar = GameObject.FindWithTag("Caterpillar");
            var gd = GameObject.FindWithTag("GameData").GetComponent<GameData>();
            Obj("Directional light", new Vector3(0, 10, 0), null, null, typeof(Light)).transform.eulerAngles = new Vector3(50, -30, 0);
            gd.hatchScene = HatchScene();

            // The caterpillar's visible mesh: its OnBecameVisible/Invisible go up to CaterpillarAI (isOnScreen).
            Obj("CaterpillarMesh", new Vector3(0, 0.3f, 0), caterpillar.transform, null, typeof(MeshRenderer), typeof(CaterpillarVisibilityChecker));

            // Food and fun particles fly from the caterpillar to their bars.
            Transform head = caterpillar.transform.Find("Root/HeadHead");
            gd.foodParticles = Particles("FoodParticles", gd.foodProgressBar.transform, head);
            gd.funParticles = Particles("FunParticles", gd.funProgressBar.transform, head);

            // Snap points the lifted caterpillar is dropped on.
            GameObject bed = GameObject.FindWithTag("Bed");
            SnapToPoint(bed, bed.transform.InverseTransformPoint(GameObject.Find("CaterpillarSleepPoint").transform.position), "caterpillarDraggedOnBed", "Sit");
        }

        /// <summary>A SnapToObject holder with its "SnapToPoint" child, whose SnapToObjectActions sends the message when the caterpillar is dropped there.</summary>
        public static GameObject SnapToPoint(GameObject holder, Vector3 localPosition, string message, string animationName = null)
        {
            GameObject point = Obj("SnapToPoint", localPosition, holder.transform, null, typeof(SnapToObjectActions));
            point.GetComponent<SnapToObjectActions>().messageToSend = message;
            holder.AddComponent<SnapToObject>().snapAnimationName = animationName;
            return point;
        }

        /// <summary>The egg on the floor in front of the camera, its two halves with their shadows, the crack and the white backdrop.</summary>
        static GameObject HatchScene()
        {
            GameObject scene = Obj("HatchScene", Vector3.zero, null, null, typeof(Animation));
            GameObject egg = Obj("Egg", new Vector3(0, 0.79f, 0), scene.transform, null, typeof(MeshRenderer), typeof(SphereCollider), typeof(AudioSource), typeof(Egg));
            egg.GetComponent<SphereCollider>().radius = 0.8f;
            var script = egg.GetComponent<Egg>();
            script.crack = Obj("Crack", new Vector3(0, 0, -0.5f), egg.transform, null, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            script.crack.enabled = false;
            script.half1 = Obj("EggHalf1", new Vector3(-0.4f, 0.5f, 0), scene.transform, null, typeof(MeshRenderer));
            script.half2 = Obj("EggHalf2", new Vector3(0.4f, 0.5f, 0), scene.transform, null, typeof(MeshRenderer));
            script.half1ShadowRefRenderer = EggShadow(script.half1, "ShadowHalfEgg1");
            script.half2ShadowRefRenderer = EggShadow(script.half2, "ShadowHalfEgg2");
            script.eggPopAnimation = scene.GetComponent<Animation>();
            script.eggPopAnimation["EggPop"].length = 1;
            script.whiteBG = Obj("WhiteBG", new Vector3(0, 0, 20), scene.transform, null, typeof(MeshRenderer));
            script.whiteBG.GetComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 0);
            script.wiggleAudioClip = new AudioClip { name = "EggWiggle", length = 0.5f };
            script.tapEggAudioClipSequence = Enumerable.Range(1, 6).Select(i => new AudioClip { name = "EggTap" + i, length = 0.3f }).ToArray();
            script.eggCrackAudioClip = new AudioClip { name = "EggCrack", length = 0.5f };
            script.eggPopAudioClip = new AudioClip { name = "EggPop", length = 0.5f };
            script.transitionAudioClip = new AudioClip { name = "Transition", length = 2 };
            return EngineHost.Prefab(scene);
        }

        static Renderer EggShadow(GameObject half, string name)
        {
            GameObject reference = Obj(half.name + "ShadowRef", Vector3.zero, half.transform, null, typeof(MeshRenderer));
            GameObject shadow = Obj(name, Vector3.zero, reference.transform, null, typeof(MeshRenderer), typeof(ShadowGeneric));
            shadow.GetComponent<ShadowGeneric>().maxStrength = 0.5f;
            return reference.GetComponent<MeshRenderer>();
        }

        static GameObject Particles(string name, Transform bar, Transform head)
        {
            GameObject particles = Obj(name, Vector3.zero, null, null, typeof(SatisfactionParticles));
            var script = particles.GetComponent<SatisfactionParticles>();
            script.particleTypes = new[] { new MyParticle { particlePrefab = Prefab(name + "Star", null, typeof(MeshRenderer)), scale = 0.3f, frequency = 6, textureTileScale = 0.25f } };
            script.targetProgressBar = bar;
            script.catHeadTransform = head;
            return particles;
        }
    }
}
