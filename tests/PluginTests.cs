/*
 * Checks, through the stubbed game, what the HaydeeSkinCommando plug-in sets up: asset paths under
 * its resource prefix, three display names, and three Commando skins after the default with their
 * materials, meshes, base skin and icon colour. The static constructor runs the start-up once for
 * all tests, in the host's order.
 */
using System.Linq;
using RoR2;
using UnityEngine;
using Xunit;

namespace HaydeeSkinCommando.Tests
{
    public class PluginTests
    {
        const string Prefix = "@HaydeeSkinCommando:Assets/Imported/Haydee/";

        // Starts the game once, as the loader and the game do: the plug-in's Awake, then the catalogs.
        static PluginTests()
        {
            // Adding the component runs its Awake at once, and that has to happen before
            // SurvivorCatalog.Init.
            new GameObject("BepInEx").AddComponent<HaydeeSkinCommando>();
            SurvivorCatalog.Init();
        }

        [Fact]
        public void BundleIsRegisteredUnderThePrefix()
        {
            foreach (var asset in new[] { "Suit_H", "Suit_D", "Suit_W", "Pistol" })
                Assert.Equal(asset, Resources.Load<Material>(Prefix + asset + ".mat").name);
            foreach (var asset in new[] { "HaydeeCommando", "HaydeePistol" })
                Assert.Equal(asset, Resources.Load<Mesh>(Prefix + asset + ".mesh").name);
            // A path that the bundle does not list gives null, not a blank asset.
            Assert.Null(Resources.Load<Material>(Prefix + "Missing.mat"));
        }

        [Fact]
        public void TokensGiveTheDisplayNames()
        {
            Assert.Equal("Haydee (Human Legs)", Language.GetString("HAYDEE_COMMANDO_HUMAN_SKIN"));
            Assert.Equal("Haydee (Black Legs)", Language.GetString("HAYDEE_COMMANDO_BLACK_SKIN"));
            Assert.Equal("Haydee (White Legs)", Language.GetString("HAYDEE_COMMANDO_WHITE_SKIN"));
        }

        [Fact]
        public void LoadoutListsTheThreeOutfitsAfterTheDefault()
        {
            var body = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Commando).bodyPrefab;
            var skins = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(body));
            // The body catalog holds the controller's own array, so this holds only if the skins
            // end up in that same array.
            Assert.Same(body.GetComponentInChildren<ModelSkinController>().skins, skins);
            Assert.Equal(new[] { "HaydeeCommandoHuman", "HaydeeCommandoBlack", "HaydeeCommandoWhite" }, skins.Skip(1).Select(skin => skin.name));

            // The renderers are the left pistol, the right pistol, then the body mesh, in the
            // order the stub builds them; indices 0 to 2 below rely on this.
            var renderers = body.GetComponentsInChildren<Renderer>(true);
            var suits = new[] { "Suit_H", "Suit_D", "Suit_W" };
            var tones = new[] { new Color(131f / 255f, 92f / 255f, 67f / 255f), Color.black, Color.white };
            for (var i = 0; i < 3; i++)
            {
                var skin = skins[i + 1];
                Assert.Same(skins[0], Assert.Single(skin.baseSkins));
                string Material(int r) => skin.rendererInfos.Single(info => info.renderer == renderers[r]).defaultMaterial.name;
                string Mesh(int r) => skin.meshReplacements.Single(replacement => replacement.renderer == renderers[r]).mesh.name;
                Assert.Equal(new[] { "Pistol", "Pistol", suits[i] }, new[] { Material(0), Material(1), Material(2) });
                Assert.Equal(new[] { "HaydeePistol", "HaydeePistol", "HaydeeCommando" }, new[] { Mesh(0), Mesh(1), Mesh(2) });
                // On a CreateSkinIcon icon, the middle of row 0 lies in the bottom triangle, so
                // this compares the bottom colour with the skin's tone.
                Assert.Equal(tones[i], skin.icon.texture.GetPixel(skin.icon.texture.width / 2, 0));
            }
        }
    }
}
