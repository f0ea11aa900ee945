// Stand-in for the R2API modding library: resource providers, language tokens, skin
// definitions and icons, reflection helpers and the compatibility attributes.
using System;
using System.Collections.Generic;
using System.Reflection;
using RoR2;
using UnityEngine;

namespace R2API
{
    public static class PrefabAPI { }

    public static class SurvivorAPI { }

    public static class ResourcesAPI
    {
        static readonly Dictionary<string, AssetBundleResourcesProvider> providers = new Dictionary<string, AssetBundleResourcesProvider>();

        public static void AddProvider(AssetBundleResourcesProvider provider) => providers[provider.ModPrefix] = provider;

        // "@Prefix:Assets/…" goes to the provider registered under "@Prefix"; anything else is null.
        internal static T Load<T>(string path) where T : UnityEngine.Object
        {
            var colon = path.IndexOf(':');
            if (colon < 0 || !providers.TryGetValue(path.Substring(0, colon), out var provider)) return null;
            return provider.Load<T>(path.Substring(colon + 1));
        }
    }

    public class AssetBundleResourcesProvider
    {
        readonly AssetBundle bundle;

        public AssetBundleResourcesProvider(string modPrefix, AssetBundle bundle)
        {
            ModPrefix = modPrefix;
            this.bundle = bundle;
        }

        public string ModPrefix { get; }

        public T Load<T>(string path) where T : UnityEngine.Object => bundle.LoadAsset<T>(path);
    }

    public static class LanguageAPI
    {
        public static void Add(string key, string value) => Language.strings[key] = value;
    }

    public static class LoadoutAPI
    {
        public struct SkinDefInfo
        {
            public SkinDef[] BaseSkins;
            public Sprite Icon;
            public string NameToken;
            public string UnlockableName;
            public GameObject RootObject;
            public CharacterModel.RendererInfo[] RendererInfos;
            public SkinDef.MeshReplacement[] MeshReplacements;
            public SkinDef.GameObjectActivation[] GameObjectActivations;
            public SkinDef.ProjectileGhostReplacement[] ProjectileGhostReplacements;
            public SkinDef.MinionSkinReplacement[] MinionSkinReplacements;
            public string Name;
        }

        public static SkinDef CreateNewSkinDef(SkinDefInfo info) => new SkinDef
        {
            baseSkins = info.BaseSkins,
            icon = info.Icon,
            nameToken = info.NameToken,
            unlockableName = info.UnlockableName,
            rootObject = info.RootObject,
            rendererInfos = info.RendererInfos,
            meshReplacements = info.MeshReplacements,
            gameObjectActivations = info.GameObjectActivations,
            projectileGhostReplacements = info.ProjectileGhostReplacements,
            minionSkinReplacements = info.MinionSkinReplacements,
            name = info.Name,
        };

        /// <summary>A square icon cut along its diagonals into four triangles of the given colours.</summary>
        public static Sprite CreateSkinIcon(Color top, Color right, Color bottom, Color left)
        {
            const int size = 128;
            var texture = new Texture2D(size, size);
            for (var y = 0; y < size; y++)
                for (var x = 0; x < size; x++)
                {
                    // Offsets from the centre, doubled to stay whole; y counts up.
                    int dx = 2 * x + 1 - size, dy = 2 * y + 1 - size;
                    texture.SetPixel(x, y, dy >= Math.Abs(dx) ? top : -dy >= Math.Abs(dx) ? bottom : dx > 0 ? right : left);
                }
            return new Sprite { texture = texture };
        }
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { NoNeedForSync }

    public enum VersionStrictness { EveryoneNeedSameModVersion = 1 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        /// <summary>
        /// This stub ignores both arguments; R2API's attribute keeps them for its network
        /// compatibility check.
        /// </summary>
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness) { }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class R2APISubmoduleDependency : Attribute
    {
        /// <summary>
        /// The submodule names are ignored here, and every stubbed API works without being
        /// requested, unlike R2API, which loads only the submodules requested this way.
        /// </summary>
        public R2APISubmoduleDependency(params string[] submodules) { }
    }

    public static class Reflection
    {
        const BindingFlags Static = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T GetFieldValue<T>(Type staticType, string fieldName) => (T)staticType.GetField(fieldName, Static).GetValue(null);

        public static void SetFieldValue<T>(Type staticType, string fieldName, T value) => staticType.GetField(fieldName, Static).SetValue(null, value);
    }
}
