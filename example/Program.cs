// Does the host's part: the loader adds the plug-in to a GameObject, the game starts its
// catalogs; then prints Commando's loadout.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using RoR2;
using UnityEngine;

// Plays the host for the plug-in assembly: adds its BepInPlugin type to a new GameObject, starts
// the catalogs, then prints every Commando skin with its renderers' materials and meshes and its
// icon's four edge colours.
var plugin = Assembly.Load("HaydeeSkinCommando").GetTypes().First(type => type.GetCustomAttribute<BepInPlugin>() != null);
var info = plugin.GetCustomAttribute<BepInPlugin>();
new GameObject(info.Name).AddComponent(plugin);
// This must come after AddComponent, whose Awake runs at once, so that anything registered there
// is in place when the catalogs start.
SurvivorCatalog.Init();

Console.WriteLine($"{info.Name} {info.Version} ({info.GUID})");
var body = SurvivorCatalog.GetSurvivorDef(SurvivorIndex.Commando).bodyPrefab;
var skins = BodyCatalog.GetBodySkins(BodyCatalog.FindBodyIndex(body));
for (var i = 0; i < skins.Length; i++)
{
    var skin = skins[i];
    Console.WriteLine($"{i}: {skin.name} \"{Language.GetString(skin.nameToken)}\"");
    foreach (var renderer in skin.rendererInfos)
    {
        var mesh = skin.meshReplacements.FirstOrDefault(replacement => replacement.renderer == renderer.renderer).mesh;
        Console.WriteLine($"   {renderer.renderer.name}: material {renderer.defaultMaterial?.name}, mesh {mesh?.name}");
    }
    if (skin.icon == null) continue;
    var icon = skin.icon.texture;
    // These are the last column and row indices: on a 128-pixel icon, w / 2 = 63 and h = 127 give
    // the middle of each edge, one point inside each triangle.
    int w = icon.width - 1, h = icon.height - 1;
    Console.WriteLine($"   icon top {icon.GetPixel(w / 2, h)}, right {icon.GetPixel(w, h / 2)}, bottom {icon.GetPixel(w / 2, 0)}, left {icon.GetPixel(0, h / 2)}");
}
