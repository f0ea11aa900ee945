/*
 * Adds three extra Commando skins built from an asset bundle embedded in the assembly. Awake opens
 * the bundle and registers it with R2API's ResourcesAPI under the "@HaydeeSkinCommando" prefix. It
 * also registers three display-name tokens and hooks SurvivorCatalog.Init. When the game runs that
 * init, the hook lets it finish and then calls the Human, Black and White builders in that order.
 * Each builder makes a SkinDef, appends it to the ModelSkinController on Commando's body prefab,
 * and writes the grown array into BodyCatalog's private skins table. The controller's array and
 * that table entry are the state all three builders share, so each one sees the skins appended
 * before it.
 */
using System;
using BepInEx;
using RoR2;
using System.Security;
using System.Security.Permissions;
using UnityEngine;
using UnityEngine.Networking;
using R2API;
using R2API.Utils;

#pragma warning disable CS0618

namespace HaydeeSkinCommando
{
    /// <summary>
    /// Tells R2API that the skins need no network sync but every player must run the same mod
    /// version, and asks it to load the PrefabAPI, LoadoutAPI, SurvivorAPI, ResourcesAPI and
    /// LanguageAPI submodules this class calls into.
    /// </summary>
    [NetworkCompatibility(CompatibilityLevel.NoNeedForSync, VersionStrictness.EveryoneNeedSameModVersion)]
    [R2APISubmoduleDependency(nameof(PrefabAPI), nameof(LoadoutAPI), nameof(SurvivorAPI), nameof(ResourcesAPI), nameof(LanguageAPI))]
    [BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
    [BepInPlugin("com.dalterix_.Commando_Haydee_Skin", "Commando Haydee Skin", "1.0.0")]
    public class HaydeeSkinCommando : BaseUnityPlugin
    {
        /// <summary>
        /// BepInEx calls this once when the plugin loads. That is before the survivor catalog
        /// exists, so the skins themselves are added later from the hook rather than here.
        /// </summary>
        private void Awake()
        {
            // The string must match the manifest name of the embedded bundle exactly: the
            // assembly's default namespace followed by the resource's file name.
            var assetStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("HaydeeSkinCommando.haydeecommandobundle");
            // LoadFromStream reads from the stream while the bundle is being used, so the
            // stream is left open for as long as the bundle is loaded.
            var assetBundle = AssetBundle.LoadFromStream(assetStream);
            // After this call, a Resources.Load path that starts with "@HaydeeSkinCommando:" is
            // looked up in this bundle, and the text after the colon is the asset's path inside
            // it. Every material and mesh path below relies on that prefix.
            ResourcesAPI.AddProvider(new AssetBundleResourcesProvider("@HaydeeSkinCommando", assetBundle));

            // Skins can only be added once Commando's SurvivorDef and body prefab are registered,
            // so the work is deferred until the catalog's own init runs.
            On.RoR2.SurvivorCatalog.Init += (orig) =>
            {
                // The original init must run first; otherwise GetSurvivorDef in the builders would
                // have nothing to return.
                orig();

                // The call order fixes where the new skins sit in the list. For example, if
                // Commando starts with 2 skins, Human lands at index 2, Black at 3 and White at 4.
                AddHaydeeSkinCommandoHuman();
                AddHaydeeSkinCommandoBlack();
                AddHaydeeSkinCommandoWhite();
            };

            // These keys must match the NameToken values in the builders, or the loadout screen
            // shows the raw token instead of the name.
            LanguageAPI.Add("HAYDEE_COMMANDO_HUMAN_SKIN", "Haydee (Human Legs)");
            LanguageAPI.Add("HAYDEE_COMMANDO_BLACK_SKIN", "Haydee (Black Legs)");
            LanguageAPI.Add("HAYDEE_COMMANDO_WHITE_SKIN", "Haydee (White Legs)");
        }

        /// <summary>
        /// Builds the Black variant. Its suit material is Suit_D, and the third icon colour is
        /// black.
        /// </summary>
        private void AddHaydeeSkinCommandoBlack()
        {
            // Adding the loadout item
            var survivorDef = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Commando);
            // The prefab is edited in place, so the change applies to every Commando body spawned
            // from it afterwards.
            var bodyPrefab = survivorDef.bodyPrefab;
            // Passing true includes inactive renderers, which keeps the indices stable. Index 2 is
            // treated as the body and indices 0 and 1 as the two pistols. A prefab with fewer than
            // three renderers would throw here when the array is indexed.
            var renderers = bodyPrefab.GetComponentsInChildren<Renderer>(true);
            // The first ModelSkinController in the hierarchy is taken. Its GameObject becomes the
            // skin's RootObject, the object the skin is applied to.
            var skinController = bodyPrefab.GetComponentInChildren<ModelSkinController>();
            var rootObject = skinController.gameObject;
            // BaseSkins lists the default skin at index 0, whose settings are applied before this
            // skin's own renderer and mesh changes. The empty activation, projectile and minion
            // arrays leave those parts as the default skin has them.
            var skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = LoadoutAPI.CreateSkinIcon(Color.black, new Color(0, 103f / 255f, 141f / 255f), Color.black, Color.white),
                Name = "HaydeeCommandoBlack",
                NameToken = "HAYDEE_COMMANDO_BLACK_SKIN",
                RootObject = rootObject,
                BaseSkins = new[]
                {
                    skinController.skins[0]
                },
                UnlockableName = "",
                GameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                },
                RendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // The suit material on renderer 2 is the only material that differs
                        // between the three builders.
                        defaultMaterial = Resources.Load<Material>("@HaydeeSkinCommando:Assets/Imported/Haydee/Suit_D.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[2]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@HaydeeSkinCommando:Assets/Imported/Haydee/Pistol.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@HaydeeSkinCommando:Assets/Imported/Haydee/Pistol.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1]
                    }
                },
                MeshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        // Both pistol renderers share one mesh and one material. All the
                        // meshes are the same across the three variants, and each variant differs
                        // only in its suit material.
                        mesh = Resources.Load<Mesh>("@HaydeeSkinCommando:Assets/Imported/Haydee/HaydeeCommando.mesh"),
                        renderer = renderers[2]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@HaydeeSkinCommando:Assets/Imported/Haydee/HaydeePistol.mesh"),
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@HaydeeSkinCommando:Assets/Imported/Haydee/HaydeePistol.mesh"),
                        renderer = renderers[1]
                    }
                },
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
                { },
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                { }
            };

            // Array.Resize allocates a new array one longer, copies the old skins into it and
            // assigns it back through ref. The new last slot starts as null and is filled on the
            // next line. For example, a length of 3 becomes 4, and the new skin goes into index 3.
            Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
            skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            // Because Resize made a new array object, anything still holding the old reference
            // would not see the new skin. This reads BodyCatalog's private per-body skins table so
            // it can be pointed at the new array.
            var skins_data = Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            // The slot is found by Commando's body index. Each builder rewrites the same slot with
            // the array as it stands after its own append, so the last builder leaves all three
            // skins there.
            skins_data[BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            Reflection.SetFieldValue(typeof(BodyCatalog), "skins", skins_data);
        }

        /// <summary>
        /// Builds the Human variant. It matches the Black builder except for its Suit_H material,
        /// its name and token, and an icon whose third colour is (131, 92, 67) out of 255.
        /// </summary>
        private void AddHaydeeSkinCommandoHuman()
        {
            // Adding the loadout item
            var survivorDef = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Commando);
            var bodyPrefab = survivorDef.bodyPrefab;
            var renderers = bodyPrefab.GetComponentsInChildren<Renderer>(true);
            var skinController = bodyPrefab.GetComponentInChildren<ModelSkinController>();
            var rootObject = skinController.gameObject;
            var skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = LoadoutAPI.CreateSkinIcon(Color.black, new Color(0, 103f / 255f, 141f / 255f), new Color(131f / 255f, 92f / 255f, 67f / 255f), Color.white),
                Name = "HaydeeCommandoHuman",
                NameToken = "HAYDEE_COMMANDO_HUMAN_SKIN",
                RootObject = rootObject,
                BaseSkins = new[]
                {
                    skinController.skins[0]
                },
                UnlockableName = "",
                GameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                },
                RendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // Suit_H replaces Suit_D here; the pistol materials and all renderer
                        // indices stay the same as in the other builders.
                        defaultMaterial = Resources.Load<Material>("@HaydeeSkinCommando:Assets/Imported/Haydee/Suit_H.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[2]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@HaydeeSkinCommando:Assets/Imported/Haydee/Pistol.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@HaydeeSkinCommando:Assets/Imported/Haydee/Pistol.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1]
                    }
                },
                MeshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@HaydeeSkinCommando:Assets/Imported/Haydee/HaydeeCommando.mesh"),
                        renderer = renderers[2]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@HaydeeSkinCommando:Assets/Imported/Haydee/HaydeePistol.mesh"),
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@HaydeeSkinCommando:Assets/Imported/Haydee/HaydeePistol.mesh"),
                        renderer = renderers[1]
                    }
                },
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
                { },
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                { },
            };

            // This builder runs first in the hook, so it extends the original skins array and the
            // Black and White builders grow the result further.
            Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
            skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            // At this point the table entry still holds the array from before this append, and the
            // next line replaces it with the array that includes Human.
            var skins_data = Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins_data[BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            Reflection.SetFieldValue(typeof(BodyCatalog), "skins", skins_data);
        }

        /// <summary>
        /// Builds the White variant. It differs from the other two only in its Suit_W material, its
        /// name and token, and an icon whose third colour is white.
        /// </summary>
        private void AddHaydeeSkinCommandoWhite()
        {
            // Adding the loadout item
            var survivorDef = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Commando);
            var bodyPrefab = survivorDef.bodyPrefab;
            var renderers = bodyPrefab.GetComponentsInChildren<Renderer>(true);
            var skinController = bodyPrefab.GetComponentInChildren<ModelSkinController>();
            var rootObject = skinController.gameObject;
            var skinDefInfo = new LoadoutAPI.SkinDefInfo
            {
                Icon = LoadoutAPI.CreateSkinIcon(Color.black, new Color(0, 103f / 255f, 141f / 255f), Color.white, Color.white),
                Name = "HaydeeCommandoWhite",
                NameToken = "HAYDEE_COMMANDO_WHITE_SKIN",
                RootObject = rootObject,
                BaseSkins = new[]
                {
                    skinController.skins[0]
                },
                UnlockableName = "",
                GameObjectActivations = new SkinDef.GameObjectActivation[]
                {
                },
                RendererInfos = new CharacterModel.RendererInfo[]
                {
                    new CharacterModel.RendererInfo
                    {
                        // Suit_W goes on renderer 2, the same renderer the other two builders give
                        // their suit materials.
                        defaultMaterial = Resources.Load<Material>("@HaydeeSkinCommando:Assets/Imported/Haydee/Suit_W.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[2]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@HaydeeSkinCommando:Assets/Imported/Haydee/Pistol.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[0]
                    },
                    new CharacterModel.RendererInfo
                    {
                        defaultMaterial = Resources.Load<Material>("@HaydeeSkinCommando:Assets/Imported/Haydee/Pistol.mat"),
                        defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                        ignoreOverlays = false,
                        renderer = renderers[1]
                    }
                },
                MeshReplacements = new SkinDef.MeshReplacement[]
                {
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@HaydeeSkinCommando:Assets/Imported/Haydee/HaydeeCommando.mesh"),
                        renderer = renderers[2]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@HaydeeSkinCommando:Assets/Imported/Haydee/HaydeePistol.mesh"),
                        renderer = renderers[0]
                    },
                    new SkinDef.MeshReplacement
                    {
                        mesh = Resources.Load<Mesh>("@HaydeeSkinCommando:Assets/Imported/Haydee/HaydeePistol.mesh"),
                        renderer = renderers[1]
                    }
                },
                ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[]
                { },
                MinionSkinReplacements = new SkinDef.MinionSkinReplacement[]
                { }
            };

            // This runs last, so the array grows to its final length here, the original count plus
            // three.
            Array.Resize(ref skinController.skins, skinController.skins.Length + 1);
            skinController.skins[skinController.skins.Length - 1] = LoadoutAPI.CreateNewSkinDef(skinDefInfo);

            // After this builder finishes, BodyCatalog's entry for Commando holds the array with
            // all three added skins in the order Human, Black, White.
            var skins_data = Reflection.GetFieldValue<SkinDef[][]>(typeof(BodyCatalog), "skins");
            skins_data[BodyCatalog.FindBodyIndex(bodyPrefab)] = skinController.skins;
            Reflection.SetFieldValue(typeof(BodyCatalog), "skins", skins_data);
        }
    }
}
