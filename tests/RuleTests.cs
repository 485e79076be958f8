/*
 * Checks the thresholds, clamps and branches behind the jobs. The JobTests helpers, imported
 * statically, start a game, kill the first creatures and inspect the creatures and the HUD.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static JobTests;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void The_monument_counts_as_attacked_only_while_the_hero_is_over_30_degrees_away()
    {
        var hero = Game();
        // Angles 20 and 340 lie within 30 degrees of the monument at 0, so the event is refused;
        // 40 and 320 lie beyond that limit.
        foreach (var (angle, attacked) in new[] { (20f, false), (340f, false), (40f, true), (320f, true) })
        {
            hero.transform.eulerAngles = new Vector3(0, 0, angle);
            hero.ObeliskAtackedEvent(true);
            Assert.Equal(attacked, hero.ObeliskIsAtacked);
        }
        // From 320, A for 0.6 s walks about 15 degrees to 335, back within range, which clears the
        // flag.
        Scenes.Hold("A", 0.6f);
        Assert.False(hero.ObeliskIsAtacked);
    }

    [Fact]
    public void Health_and_gauge_stay_within_0_and_100()
    {
        var hero = Game();
        // The gauge is clamped at 0 below and at 100 above, filling to 1 after 150 points; lethal
        // damage stops health at 0.
        hero.DamageObelisk(10);
        Assert.Equal(0, Hud().ObeliskProgressBar.fillAmount);
        hero.Damage(1000);
        Assert.Equal(0, hero._health);
        hero.AddObeliskPoints(150);
        Assert.Equal(1, Hud().ObeliskProgressBar.fillAmount);
    }

    [Fact]
    public void An_attack_misses_the_creatures_behind_the_hero()
    {
        Game();
        // Without first tapping A, 1.2 s of Space leaves every creature at 100 hp and prints no
        // bear_hit.
        var output = Printed(() => Scenes.Hold("Space", 1.2f));
        Assert.All(Creatures(), e => Assert.Equal(100, e.hp));
        Assert.DoesNotContain("bear_hit", output);
    }

    [Fact]
    public void Damage_to_the_hero_is_scaled_by_form()
    {
        var hero = Game();
        // The fox (key 1) takes 1.5 times damage and the bear (key 2) half, so 10 damage costs 15
        // and then 5.
        foreach (var (key, scale) in new[] { ("1", 1.5f), ("2", 0.5f) })
        {
            Scenes.Hold(key, 0.1f);
            float health = hero._health;
            hero.Damage(10);
            Assert.Equal(health - 10 * scale, hero._health, 0.001);
        }
    }

    [Fact]
    public void A_waiting_creature_ignores_the_hero_until_its_wait_ends()
    {
        Game();
        // Sail form and then 0.3 s of A put every creature into Waiting; within 1 s more at least
        // one attacks the hero again.
        Scenes.Hold("3", 0.1f);
        Scenes.Hold("A", 0.3f);
        Assert.All(Creatures(), e => Assert.Equal(Enemy.State.Waiting, e.state));
        Scenes.Run(1);
        Assert.Contains(Creatures(), e => e.state == Enemy.State.AttackingPlayer);
    }

    [Fact]
    public void No_group_leaves_while_the_scouts_would_pass_the_cap()
    {
        Game();
        KillTutorialCreatures();
        // With 8 scouts already out, any group leaving would pass the cap. So 10 s after the kills
        // the count stays at 8 and no creature heads for the monument.
        EnemySpawner.currentScoutsCount = 8;
        Scenes.Run(10);
        Assert.Equal(8, EnemySpawner.currentScoutsCount);
        Assert.DoesNotContain(Creatures(), e => e.destination == e.enemySpawner.obelisk);
    }
}
