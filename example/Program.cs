// The start: does the engine's part for the scripts in src/. Builds the scenes, runs 60 frames a
// second, turns typed commands into keys and button clicks, and prints one state line after each.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Set before any parsing, so "wait 1.5" parses and the state line prints "t=1.50" with a dot,
// whatever the machine's locale.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
// The first argument names the scene to start in; without one, the game starts at Boot.
Scenes.Open(args.Length > 0 ? args[0] : "Boot");
string line;
// Stops at end of input, or once Application.Quit has set QuitRequested, which is checked before
// each read.
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // An empty line gives null here and falls to the help text, whose continue skips the state
    // line.
    switch (words.FirstOrDefault())
    {
        case "wait": Scenes.Run(float.Parse(words[1])); break;
        case "hold": Scenes.Hold(words[1], float.Parse(words[2])); break;
        // Passes the button number to the first live start menu; when none is live, nothing
        // happens.
        case "click": UnityEngine.Object.FindObjectsOfType<StartInterface>().FirstOrDefault()?.DoActionButton(int.Parse(words[1])); break;
        case "continue": if (PlayerAction.Instance != null && PlayerAction.Instance.Win.activeSelf) PlayerAction.Instance.WinCountinue(); break;
        // Any word other than "on" turns sound off.
        case "sound": if (SoundManager.Instance != null) SoundManager.Instance.SwitchSound(words[1] == "on"); break;
        default: Console.WriteLine("commands: wait S | hold K[+K] S | click N | continue | sound on|off"); continue;
    }
    Console.WriteLine(State());
}

static string State()
{
    var state = $"t={Engine.SecondsPlayed:0.00} scene={Engine.SceneName}";
    var player = PlayerAction.Instance;
    // Outside the game scene, or before the player exists, only the time and scene are printed.
    if (Engine.SceneName != "default" || player == null) return state;
    var hud = GameObject.FindGameObjectWithTag("UISC").GetComponent<GameInterface>();
    // Enemies are counted per state value, and each group is printed as state:count.
    var creatures = UnityEngine.Object.FindObjectsOfType<Enemy>().GroupBy(e => e.state).Select(g => g.Key + ":" + g.Count());
    // head is the index of the first fully opaque head image, or -1 when none is; depth is the
    // local height of the hero's second child, which is the Shadow in the order Scenes.Default
    // adds them.
    return state + $" angle={player.transform.eulerAngles.z:0.0} form={player.actualFormIndex} health={player._health:0.0}"
        + $" gauge={hud.ObeliskProgressBar.fillAmount * 100:0.0} underwater={player.UnderWater} depth={player.transform.GetChild(1).localPosition.y:0.00}"
        + $" anim={player.animationType} kills={player.killedEnemys} creatures=[{string.Join(",", creatures)}] scouts={EnemySpawner.currentScoutsCount}"
        + $" alert={hud.ObeliskCamFrame.anchoredPosition.x:0} head={Array.FindIndex(hud.Head, h => h.GetComponent<Image>().color.a == 1)} win={player.Win.activeSelf}";
}
