/*
 * Plays each job of the game through its scenes and checks the visible outcome. Every test starts
 * with Scenes.Open or Game(), which opens the default scene and presses the start menu. The tests
 * then drive the hero with Scenes.Hold key presses and wait with Scenes.Run. They read state from
 * PlayerAction, Enemy and EnemySpawner, and from the HUD found under the UISC tag. Sounds are
 * checked as "sound: name" lines captured from the console by Printed.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The scripts keep static instances, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of JOBS.md, each played through the scenes that the example builds.</summary>
public class JobTests
{
    /// <summary>
    /// Opens the default scene and goes through the start menu, so a game test begins with the hero
    /// in play at angle 0 in form index 1, the bear form on key 2.
    /// </summary>
    internal static PlayerAction Game()
    {
        Scenes.Open("default");
        return PressStart();
    }

    /// <summary>
    /// Waits 3 s for the menu, presses button 0 to start, then waits 2 s more so
    /// PlayerAction.Instance is set before it is returned. It is also called after WinCountinue
    /// reloads the level.
    /// </summary>
    internal static PlayerAction PressStart()
    {
        Scenes.Run(3);
        Object.FindObjectsOfType<StartInterface>()[0].DoActionButton(0);
        Scenes.Run(2);
        return PlayerAction.Instance;
    }

    /// <summary>
    /// The tutorial creatures sit behind the hero at the start (see
    /// RuleTests.An_attack_misses_the_creatures_behind_the_hero), so a 0.2 s tap of A turns it
    /// toward them. Then 1.2 s of Space in the starting bear form kills all three.
    /// </summary>
    internal static void KillTutorialCreatures()
    {
        Scenes.Hold("A", 0.2f);
        Scenes.Hold("Space", 1.2f);
    }

    /// <summary>
    /// These query live objects on every call, so they see creatures spawned or destroyed since the
    /// last call. Angle is the hero's position round the planet in degrees.
    /// </summary>
    internal static Enemy[] Creatures() => Object.FindObjectsOfType<Enemy>();
    internal static GameInterface Hud() => GameObject.FindGameObjectWithTag("UISC").GetComponent<GameInterface>();
    internal static float Angle(PlayerAction hero) => hero.transform.eulerAngles.z;

    /// <summary>
    /// Captures everything the play action writes to Console.Out, which is where sound lines
    /// appear.
    /// </summary>
    internal static string Printed(Action play)
    {
        var before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // The finally puts the previous writer back even when play throws, so later tests do not
        // keep writing into this StringWriter.
        try { play(); } finally { Console.SetOut(before); }
        return output.ToString();
    }

    /// <summary>
    /// A single frame of the Boot scene is enough to load Logo.
    /// </summary>
    [Fact]
    public void Boot_opens_the_scene_at_build_index_1()
    {
        Scenes.Open("Boot");
        Scenes.Run(Scenes.Frame);
        Assert.Equal("Logo", Engine.SceneName);
    }

    [Fact]
    public void Logo_fades_in_holds_fades_out_and_opens_Intro()
    {
        Scenes.Open("Logo");
        var logo = Object.FindObjectsOfType<Image>()[0];
        // After 3 s the fade-in is complete (alpha at least 1), after 1.5 s more the alpha lies
        // strictly between 0 and 1, and 1 s after that Intro has replaced Logo.
        Scenes.Run(3);
        Assert.True(logo.color.a >= 1);
        Scenes.Run(1.5f);
        Assert.InRange(logo.color.a, 0.01f, 0.99f);
        Scenes.Run(1);
        Assert.Equal("Intro", Engine.SceneName);
    }

    [Fact]
    public void Intro_holds_35_seconds_fades_and_opens_the_game()
    {
        Scenes.Open("Intro");
        // At 34.9 s the image is still fully opaque; 2 s more pass the 35 s mark and cover the
        // fade, leaving default open.
        Scenes.Run(34.9f);
        Assert.Equal(1, Object.FindObjectsOfType<Image>()[0].color.a);
        Scenes.Run(2);
        Assert.Equal("default", Engine.SceneName);
    }

    [Fact]
    public void Start_menu_runs_the_newest_button_starting_the_game_and_button_1_quits()
    {
        Scenes.Open("default");
        var menu = Object.FindObjectsOfType<StartInterface>()[0];
        // Button 1 is pressed before button 0 and only the later press takes effect. The game
        // starts, the menu hides, the ambient track drops to 0 and the fight track rises, and
        // creatures from 3 distinct spawners exist.
        menu.DoActionButton(1);
        menu.DoActionButton(0);
        Scenes.Run(5);
        Assert.False(Engine.QuitRequested);
        Assert.False(menu.gameObject.activeSelf);
        Assert.Equal(0, menu.ambient.volume);
        Assert.True(menu.fight.volume > 0);
        Assert.Equal(3, Creatures().Select(e => e.enemySpawner).Distinct().Count());

        // In a fresh scene where only button 1 is pressed, QuitRequested is set instead.
        Scenes.Open("default");
        Object.FindObjectsOfType<StartInterface>()[0].DoActionButton(1);
        Scenes.Run(5);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void A_and_D_walk_the_hero_round_the_planet_and_both_keys_idle()
    {
        var hero = Game();
        // Holding A for 0.4 s moves the hero to 10 degrees, which is 25 degrees per second. The
        // sprite and shadow flip, the mist turns the other way to 359, and the planet turns by
        // between 1 and 10 degrees.
        Scenes.Hold("A", 0.4f);
        Assert.Equal(10, Angle(hero), 1);
        Assert.True(hero.spriteRenderer.flipX && hero.shadow.flipX);
        Assert.Equal(359, hero.mist.eulerAngles.z, 1);
        Assert.InRange(hero.planet.eulerAngles.z, 1, 10);
        // D for 0.8 s goes back 20 degrees: 10 - 20 = -10, read as 350. Holding both keys then
        // leaves the angle there and sets the Indle animation.
        Scenes.Hold("D", 0.8f);
        Assert.Equal(350, Angle(hero), 1);
        Assert.False(hero.spriteRenderer.flipX);
        Scenes.Hold("A+D", 0.4f);
        Assert.Equal(350, Angle(hero), 1);
        Assert.Equal(AnimationType.Indle, hero.animationType);
    }

    [Fact]
    public void Number_keys_switch_form_collider_head_and_zoom()
    {
        var hero = Game();
        var collider = hero.GetComponent<BoxCollider2D>();
        // Reversing the fox's animation list checks that actualAnimIndex is found by animation
        // type rather than by a fixed position in the array.
        var fox = hero.formValueReference[0];
        fox.Animations = fox.Animations.Reverse().ToArray();
        // Key 1 selects form index 0 with collider width 1, lights only the first head icon (alpha
        // 1 against 0.5) and zooms the camera below size 10. Key 3 selects index 2 with width 1.5.
        Scenes.Hold("1", 0.5f);
        Assert.Equal(0, hero.actualFormIndex);
        Assert.Equal(1, collider.size.x);
        Assert.Equal(AnimationType.Indle, hero.animationType);
        Assert.Equal(AnimationType.Indle, fox.Animations[hero.actualAnimIndex].animationType);
        Assert.Equal(new[] { 1, 0.5f, 0.5f }, Hud().Head.Select(h => h.GetComponent<Image>().color.a));
        Assert.True(Camera.main.orthographicSize < 10);
        Scenes.Hold("3", 0.1f);
        Assert.Equal(2, hero.actualFormIndex);
        Assert.Equal(1.5f, collider.size.x);
    }

    [Fact]
    public void Space_in_fox_form_jumps_forward_at_twice_walking_speed_for_half_a_second()
    {
        var hero = Game();
        // Key 1 picks the fox form; the jump carries the hero from 0 to 320, 40 degrees in the D
        // direction, within a tolerance of 1.5.
        Scenes.Hold("1", 0.1f);
        Scenes.Hold("Space", 0.1f);
        Scenes.Run(1);
        Assert.Equal(320, Angle(hero), 1.5);
    }

    [Fact]
    public void Holding_space_in_bear_form_kills_the_creatures_it_faces()
    {
        var hero = Game();
        // The three kills are counted in killedEnemys, every creature enters Dying, a die sound
        // and a woosh or bear_hit sound print, and three sprite renderers remain parented to
        // spawners.
        var output = Printed(KillTutorialCreatures);
        Assert.Equal(3, hero.killedEnemys);
        Assert.All(Creatures(), e => Assert.Equal(Enemy.State.Dying, e.state));
        Assert.Contains("sound: die_", output);
        Assert.Matches("sound: (woosh|bear_hit)_", output);
        Assert.Equal(3, Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.transform.parent?.GetComponent<EnemySpawner>() != null));
        // One second later the gauge reads 0.3, so the three kills are worth 30 of its 100 points;
        // 40 points show as 0.4 in the HUD test.
        Scenes.Run(1);
        Assert.Equal(0.3f, Hud().ObeliskProgressBar.fillAmount, 0.01);
    }

    [Fact]
    public void Sail_form_dives_swims_between_the_walls_heals_faster_and_surfaces()
    {
        var hero = Game();
        // Child 1 is the swimming body, and its local y tracks depth: 15 at the surface, between
        // 12.5 and 13.5 against the bottom.
        var swimmer = hero.transform.GetChild(1);
        Scenes.Hold("3", 0.1f);
        // Walking for 1.5 s in sail form prints the underwater-energy line; S then dives and the
        // Swimming animation plays.
        var output = Printed(() => Scenes.Hold("A", 1.5f));
        Assert.Contains("sound: ICanSenseTheEnergyUnderwater", output);
        Scenes.Hold("S", 0.1f);
        Scenes.Run(1);
        Assert.True(hero.UnderWater);
        Assert.Equal(AnimationType.Swimming, hero.animationType);
        // Underwater the hero regains 4 health per second after damage, checked to 0.1.
        hero.Damage(50);
        float health = hero._health;
        Scenes.Run(1);
        Assert.Equal(health + 4, hero._health, 0.1);
        // Holding S and then A drives the swimmer into the bottom and left walls, which set
        // bottonLocked and leftLocked. W for 3 s brings it back to y 15 and out of the water.
        Scenes.Hold("S", 3);
        Assert.True(hero.bottonLocked);
        Assert.InRange(swimmer.localPosition.y, 12.5f, 13.5f);
        Scenes.Hold("A", 1);
        Assert.True(hero.leftLocked);
        Scenes.Hold("W", 3);
        Assert.False(hero.UnderWater);
        Assert.Equal(15, swimmer.localPosition.y);

        // Dying underwater undoes the sail form. Eight seconds after lethal damage child 0 is
        // active again and the collider is back to the bear's width 2. A then walks 10 degrees in
        // 0.4 s, as at the start.
        Scenes.Hold("S", 0.1f);
        hero.Damage(1000);
        Scenes.Run(8);
        Assert.True(hero.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(2, hero.GetComponent<BoxCollider2D>().size.x);
        Scenes.Hold("A", 0.4f);
        Assert.Equal(10, Angle(hero), 1);
    }

    [Fact]
    public void Creatures_attack_the_hero_wait_when_it_leaves_and_attack_the_monument()
    {
        var hero = Game();
        // Creatures go for the hero at once and hurt it within 2 s. With 50 gauge points,
        // switching to sail form and walking right for 0.4 s leaves some creatures Waiting. Three
        // seconds later some attack the monument and the gauge is below 0.5.
        Assert.All(Creatures(), e => Assert.Equal(Enemy.State.AttackingPlayer, e.state));
        Scenes.Run(2);
        Assert.True(hero._health < 100);
        hero.AddObeliskPoints(50);
        Scenes.Hold("3", 0.1f);
        Scenes.Hold("D", 0.4f);
        Assert.Contains(Creatures(), e => e.state == Enemy.State.Waiting);
        Scenes.Run(3);
        Assert.Contains(Creatures(), e => e.state == Enemy.State.AttackingObelisk);
        Assert.True(Hud().ObeliskProgressBar.fillAmount < 0.5f);
    }

    [Fact]
    public void Three_kills_open_the_spawners_and_the_hero_in_an_area_turns_its_creatures()
    {
        var hero = Game();
        // After three kills and 10 s the IMissTheTasteOfBlood line plays, and 9 scouts are out
        // with 9 creatures heading for their spawner's monument.
        var output = Printed(() => { KillTutorialCreatures(); Scenes.Run(10); });
        Assert.Contains("sound: IMissTheTasteOfBlood", output);
        Assert.Equal(9, EnemySpawner.currentScoutsCount);
        Assert.Equal(9, Creatures().Count(e => e.destination == e.enemySpawner.obelisk));
        // D for 3.6 s at 25 degrees per second moves the hero 90 degrees, from 0 to 270, the angle
        // of one spawner. That spawner's creatures turn toward the hero's actualTransform, and the
        // scout count drops by 3 to 6.
        Scenes.Hold("D", 3.6f);
        Assert.Equal(6, EnemySpawner.currentScoutsCount);
        var spawner = Object.FindObjectsOfType<EnemySpawner>().Single(s => s.transform.eulerAngles.z == 270);
        Assert.All(Creatures().Where(e => e.enemySpawner == spawner), e => Assert.Same(hero.actualTransform, e.destination));

        // Damaging an Idle creature must print no exception over the next 3 s and leaves the
        // creature Idle.
        var idle = Creatures().First(e => e.state == Enemy.State.Idle);
        idle.Damage(10);
        Assert.DoesNotContain("exception", Printed(() => Scenes.Run(3)));
        Assert.Equal(Enemy.State.Idle, idle.state);
    }

    [Fact]
    public void At_zero_health_the_hero_dies_and_returns_at_the_monument_in_bear_form()
    {
        var hero = Game();
        // With 50 gauge points, the hero walks 10 degrees and switches to the fox form, which
        // takes 1.5 times damage; the creatures bring its health to 0 within 3 s.
        hero.AddObeliskPoints(50);
        Scenes.Hold("A", 0.4f);
        Scenes.Hold("1", 0.1f);
        Scenes.Run(3);
        Assert.Equal(0, hero._health);
        // One second after death, health is back at 100, the form is index 1 (bear) and the gauge
        // has gone from 0.5 to 0. After 1.5 s more the hero stands at angle 0 by the monument and
        // every creature is dying.
        Scenes.Run(1);
        Assert.Equal((100, 1, 0f), (hero._health, hero.actualFormIndex, Hud().ObeliskProgressBar.fillAmount));
        Scenes.Run(1.5f);
        Assert.Equal(0, Angle(hero));
        Assert.All(Creatures(), e => Assert.Equal(Enemy.State.Dying, e.state));
    }

    [Fact]
    public void A_shard_gives_health_and_gauge_hides_and_comes_back()
    {
        var hero = Game();
        // Turning the hero to 330 puts it on a shard, and a single frame collects it for 20 health
        // and 15 gauge points (0.15). The shard stays hidden until the hero moves to 300 and 5 s
        // pass.
        hero.Damage(60);
        float health = hero._health;
        hero.transform.eulerAngles = new Vector3(0, 0, 330);
        var output = Printed(() => Scenes.Run(Scenes.Frame));
        Assert.Contains("sound: ThisCristal", output);
        Assert.Equal(health + 20, hero._health, 0.1);
        Assert.Equal(0.15f, Hud().ObeliskProgressBar.fillAmount, 0.001);
        var shard = hero.ShardsParent.GetChild(0).GetChild(0).gameObject;
        Assert.False(shard.activeSelf);
        hero.transform.eulerAngles = new Vector3(0, 0, 300);
        Scenes.Run(5);
        Assert.True(shard.activeSelf);
    }

    [Fact]
    public void A_full_gauge_shows_the_win_and_stops_time_and_continue_reloads_the_level()
    {
        var hero = Game();
        // A full gauge shows Win and sets timeScale to 0, so holding A moves nothing.
        hero.AddObeliskPoints(100);
        Assert.True(hero.Win.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Scenes.Hold("A", 0.5f);
        Assert.Equal(0, Angle(hero));
        // WinCountinue reloads the level within a frame. The old hero compares equal to null
        // through Unity's == for destroyed objects, timeScale is back to 1, and the new Instance
        // has Win hidden.
        hero.WinCountinue();
        Scenes.Run(Scenes.Frame);
        Assert.True(hero == null);
        Assert.Equal(1, Time.timeScale);
        Assert.False(PlayerAction.Instance.Win.activeSelf);
    }

    [Fact]
    public void A_level_continued_after_a_win_with_scouts_out_sends_scouts_again()
    {
        // After a win with 9 scouts out and a restart, three kills and 10 s must again send 9
        // scouts to the monument.
        var hero = Game();
        KillTutorialCreatures();
        Scenes.Run(10);
        hero.AddObeliskPoints(100);
        hero.WinCountinue();
        Scenes.Run(Scenes.Frame);
        PressStart();
        KillTutorialCreatures();
        Scenes.Run(10);
        Assert.Equal(9, Creatures().Count(e => e.destination == e.enemySpawner.obelisk));
    }

    [Fact]
    public void Hud_bars_follow_health_and_gauge_and_the_alert_frame_slides_in_and_out()
    {
        var hero = Game();
        var hud = Hud();
        // The health bar fill is health / 100, and 40 gauge points fill both the progress bar and
        // the monument image to 0.4.
        hero.Damage(40);
        Assert.Equal(hero._health / 100, hud.HealthBar.fillAmount);
        hero.AddObeliskPoints(40);
        Assert.Equal((0.4f, 0.4f), (hud.ObeliskProgressBar.fillAmount, hud.ObeliskProgressMonument.fillAmount));
        // D for 2 s takes the hero 50 degrees, to 310, past the 30-degree limit, so the attacked
        // event takes effect. The alert frame slides to x 0 to 5 within 1 s and back to 495 to 500
        // once cleared.
        Scenes.Hold("D", 2);
        hero.ObeliskAtackedEvent(true);
        Scenes.Run(1);
        Assert.InRange(hud.ObeliskCamFrame.anchoredPosition.x, 0, 5);
        hero.ObeliskAtackedEvent(false);
        Scenes.Run(1);
        Assert.InRange(hud.ObeliskCamFrame.anchoredPosition.x, 495, 500);
    }

    [Fact]
    public void Sound_manager_plays_clips_never_overlaps_a_name_and_switches_off()
    {
        Scenes.Open("default");
        // One frame lets SoundManager.Instance be set.
        Scenes.Run(Scenes.Frame);
        var sound = SoundManager.Instance;
        var output = Printed(() =>
        {
            // The second die request is refused, so only one die_ line prints. The named clips
            // print in order, and PlayOneSound("unknown") prints woosh_1 instead of its name.
            sound.PlayRandomSoundIfCan("die", 1, 10);
            sound.PlayRandomSoundIfCan("die", 1, 10);
            sound.PlayOneSound("bear_2");
            sound.Play("woosh_3");
            sound.PlayOneSound("unknown");
        });
        Assert.Single(output.Split('\n'), l => l.StartsWith("sound: die_"));
        Assert.EndsWith("sound: bear_2\nsound: woosh_3\nsound: woosh_1\n", output);
        // Stop clears the AudioSource's clip, and 0.6 s later the same die name may play again.
        sound.Stop("woosh_3");
        Assert.Null(sound.GetComponent<AudioSource>().clip);
        Scenes.Run(0.6f);
        Assert.Contains("sound: die_", Printed(() => sound.PlayRandomSoundIfCan("die", 1, 10)));
        output = Printed(() =>
        {
            // After SwitchSound(false) saves the preference, neither PlayRandomSound nor
            // PlayOneSound prints anything.
            sound.SwitchSound(false);
            sound.PlayRandomSound("bear", 1, 5);
            sound.PlayOneSound("bear_1");
        });
        Assert.Equal("prefs saved: sound=False\n", output);
    }
}
