// The host's part: starts the plug-in as BepInEx does, loads a world, plays the night of a world
// day and the following morning, and prints what the screen would show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using NightFeeders;
using NightFeeders.Core;
using UnityEngine;

// Options come from the command line as "--name value" pairs, with the leading dashes stripped; a
// later repeat of a name overwrites the earlier value.
var options = new Dictionary<string, string>();
// A name followed by nothing, or by another "--" option, counts as a switch set to "true". For
// example, "--full --day 3" gives full=true and day=3, because the index skips past each value it
// takes.
for (int i = 0; i < args.Length; i++)
    options[args[i].TrimStart('-')] = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "true";
// Any option not given falls back to its default here, so a bare run plays day 5 at (500, 0, 0)
// for player 1001.
string Option(string name, string fallback) => options.TryGetValue(name, out string value) ? value : fallback;

float x = float.Parse(Option("x", "500")), z = float.Parse(Option("z", "0"));
int day = int.Parse(Option("day", "5"));
long playerID = long.Parse(Option("id", "1001"));
float nightSeconds = float.Parse(Option("night", "30")), morningSeconds = float.Parse(Option("morning", "10"));

// The root must be set before the plug-in is created, because its base constructor builds the
// config file under this root's config folder and the log is written beside it.
Paths.BepInExRootPath = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx");
// Starting the plug-in before the world loads means its Awake has already registered items,
// creatures and pieces and applied the Harmony patches by the time LoadWorld runs.
Chainloader.Start(typeof(NightFeedersPlugin).Assembly);

Player player = Game.LoadWorld(new Vector3(x, 0f, z), playerID);
// With --full, the loop keeps adding a fresh clone of the scrap item until AddItem reports false.
// Cloning gives each slot its own item data rather than one shared instance.
if (Option("full", "false") == "true")
    while (player.GetInventory().AddItem(ObjectDB.instance.GetItemPrefab("BlackMetalScrap").GetComponent<ItemDrop>().m_itemData.Clone())) { }

EnvMan env = EnvMan.instance;
// World time is set to one second into the chosen day; with a 1200 s day, day 5 gives 6001 s. This
// is the moment the run plays as the night.
ZNet.instance.SetNetTime(day * env.m_dayLengthSec + 1.0);
EngineLoop.Run(nightSeconds);
Show($"night of day {day}");
// A quarter of a day later, plus one second, is the morning checkpoint; with a 1200 s day and day
// 5 that is 6000 + 300 + 1 = 6301 s.
ZNet.instance.SetNetTime(day * env.m_dayLengthSec + env.m_dayLengthSec * 0.25 + 1.0);
EngineLoop.Run(morningSeconds);
Show($"morning of day {day}");

// Prints a snapshot of the visible state (fog, environment, music, banner, creatures, effects,
// inventory, messages and ground drops) under the given title.
void Show(string title)
{
    string L(string text) => Localization.instance.Localize(text);
    Console.WriteLine($"===== {title} (world time {ZNet.instance.GetTimeSeconds():F0} s, day {env.GetCurrentDay()}) =====");
    Console.WriteLine($"player {player.GetPlayerID()} at {player.transform.position} in {player.GetCurrentBiome()}");
    Console.WriteLine($"fog: {(FogController.IsFogActive ? "on" : "off")}; forced environment: '{env.m_forceEnv}'; environment: {env.m_currentEnv.m_name}");
    Console.WriteLine($"render fog: {RenderSettings.fog}, {RenderSettings.fogMode}, density {RenderSettings.fogDensity}, colour {RenderSettings.fogColor}");
    AudioSource music = MusicMan.m_instance.m_musicSource;
    Console.WriteLine($"ambient music: {env.m_ambientMusic}; playing: {(music.isPlaying ? music.clip.name : "nothing")}");
    // Labels that are just "!" are filtered out of the banner text.
    Console.WriteLine($"banner: {(GUI.drawnLabels.Count > 0 ? string.Join(" / ", GUI.drawnLabels.Where(l => l != "!")) : "none")}");
    // Only non-player characters are listed. Any non-null AI target is printed as "player",
    // without checking what it actually is.
    foreach (Character c in UnityEngine.Object.FindObjectsOfType<Character>().Where(c => !c.IsPlayer()))
    {
        Character target = c.GetComponent<MonsterAI>()?.m_targetCreature;
        Transform flames = c.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.gameObject.name == "NightFeeders_SunriseFlames");
        // There are three states: no flames child at all, flames without a playing loop, or flames
        // whose AudioSource is playing.
        string burning = flames == null ? "no flames" : flames.GetComponent<AudioSource>()?.isPlaying == true ? "flames, fire loop" : "flames";
        Console.WriteLine($"creature {Utils.GetPrefabName(c.gameObject)} '{L(c.m_name)}' at {c.transform.position} in {WorldGenerator.instance.GetBiome(c.transform.position)}, target {(target == null ? "none" : "player")}, {burning}");
    }
    // Explosions are counted by the instantiated clone name, so only spawned copies of that effect
    // prefab are included.
    Console.WriteLine($"explosions: {UnityEngine.Object.FindObjectsOfType<GameObject>().Count(g => g.name == "fx_fireball_staff_explosion(Clone)")}");
    // The count in brackets is the number of inventory slots. Each group also counts slots, not
    // summed stack sizes.
    Console.WriteLine($"inventory ({player.GetInventory().m_inventory.Count}): {string.Join(", ", player.GetInventory().m_inventory.GroupBy(i => L(i.m_shared.m_name)).Select(g => $"{g.Key} x{g.Count()}"))}");
    Console.WriteLine($"messages: {string.Join(" | ", MessageHud.instance.m_messages)}");
    // Unlike the inventory line, each item lying on the ground is printed with its own stack size.
    foreach (ItemDrop drop in UnityEngine.Object.FindObjectsOfType<ItemDrop>())
        Console.WriteLine($"on the ground: {L(drop.m_itemData.m_shared.m_name)} x{drop.m_itemData.m_stack} at {drop.transform.position}");
}
