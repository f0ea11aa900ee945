// Stand-in for the game's side: its body and survivor catalogs with the Commando body prefab,
// skins, the language table, and the On.RoR2 hook for the survivor catalog's start.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public enum SurvivorIndex { Commando }

    public class SurvivorDef
    {
        public GameObject bodyPrefab;
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }
    }

    public class SkinDef : ScriptableObject
    {
        public SkinDef[] baseSkins;
        public Sprite icon;
        public string nameToken;
        public string unlockableName;
        public GameObject rootObject;
        public GameObjectActivation[] gameObjectActivations;
        public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
        public MeshReplacement[] meshReplacements;
        public ProjectileGhostReplacement[] projectileGhostReplacements;
        public MinionSkinReplacement[] minionSkinReplacements;

        public struct GameObjectActivation { }

        public struct MeshReplacement
        {
            public Renderer renderer;
            public Mesh mesh;
        }

        public struct ProjectileGhostReplacement { }

        public struct MinionSkinReplacement { }
    }

    public static class BodyCatalog
    {
        static GameObject[] bodyPrefabs = new GameObject[0];
        static SkinDef[][] skins = new SkinDef[0][];

        public static int FindBodyIndex(GameObject bodyPrefab) => System.Array.IndexOf(bodyPrefabs, bodyPrefab);

        public static SkinDef[] GetBodySkins(int bodyIndex) => skins[bodyIndex];

        internal static GameObject FindBodyPrefab(string name) => System.Array.Find(bodyPrefabs, body => body.name == name);

        // Builds the game's one body here, Commando: under its model, the renderers are the two
        // pistols, then the body. Each body's skins are copied from its ModelSkinController.
        internal static void Init()
        {
            var model = new GameObject("CommandoModel");
            foreach (var rendererName in new[] { "PistolLeft", "PistolRight", "CommandoMesh" })
            {
                var child = new GameObject(rendererName);
                child.AddComponent<Renderer>();
                model.children.Add(child);
            }
            var controller = model.AddComponent<ModelSkinController>();
            controller.skins = new[] { new SkinDef { name = "skinCommandoDefault", nameToken = "COMMANDO_DEFAULT_SKIN", rootObject = model } };
            var body = new GameObject("CommandoBody");
            body.children.Add(model);
            bodyPrefabs = new[] { body };
            skins = new[] { controller.skins };
        }
    }

    public static class SurvivorCatalog
    {
        static SurvivorDef[] survivorDefs = new SurvivorDef[0];

        public static SurvivorDef GetSurvivorDef(SurvivorIndex survivorIndex) => survivorDefs[(int)survivorIndex];

        /// <summary>The game's catalog start: the body catalog first, then this one, through every hook on it.</summary>
        public static void Init()
        {
            BodyCatalog.Init();
            On.RoR2.SurvivorCatalog.Run(() => survivorDefs = new[] { new SurvivorDef { bodyPrefab = BodyCatalog.FindBodyPrefab("CommandoBody") } });
        }
    }

    public static class Language
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string> { ["COMMANDO_DEFAULT_SKIN"] = "Default" };

        /// <summary>The text for a token, or the token itself when none is known.</summary>
        public static string GetString(string token) => strings.TryGetValue(token, out var text) ? text : token;
    }
}

namespace On.RoR2
{
    public static class SurvivorCatalog
    {
        public delegate void orig_Init();

        public delegate void hook_Init(orig_Init orig);

        static readonly List<hook_Init> hooks = new List<hook_Init>();

        public static event hook_Init Init { add => hooks.Add(value); remove => hooks.Remove(value); }

        // Each hook gets the next one as orig, the last added outermost and the catalog's own
        // work innermost.
        internal static void Run(orig_Init init)
        {
            foreach (var hook in hooks)
            {
                var inner = init;
                init = () => hook(inner);
            }
            init();
        }
    }
}
