/*
 * Runs the map script on small scenarios and checks the triggers, effects and output lines it
 * records, reading parameters by name through the ScriptRun helpers.
 */
using System.Collections.Generic;
using System.Linq;
using RandomMapBuilder;
using Xunit;

// One test per job of the script, through Main() or the public TriggerEffect_ helpers.
public class MainTests
{
    /// <summary>
    /// Player 1 is a human of civ 0, Greek in m_CivNames, on team 0; player 2 is an AI of civ 5,
    /// Babylon, on team 1.
    /// </summary>
    private const string HumanAndBabylonAi = "player 1 0 0 human\nplayer 2 5 1 ai\n";

    /// <summary>
    /// Param throws unless each part has exactly one parameter of that name, so a missing or
    /// repeated parameter fails the test instead of giving null.
    /// </summary>
    private static string[] Values(IEnumerable<TriggerPart> parts, string name) => parts.Select(p => p.Param(name)).ToArray();

    /// <summary>
    /// Timer seconds in trigger order; among UtilsCH_ triggers, only those from UtilsCH_UpgradeTech
    /// with a positive delay carry a Timer.
    /// </summary>
    private static string[] TimerSeconds(RMScript script, string triggerPrefix) =>
        Values(script.Triggers.Where(t => t.Name.StartsWith(triggerPrefix)).SelectMany(t => t.Conditions).Where(c => c.Type == "Timer"), "Seconds");

    [Fact]
    public void FirstRunOnSampleTunesEnemiesGuardiansAndHumanPlayer()
    {
        // Reads sample.scn from the working directory as given, so no temporary scenario file is
        // written.
        RMScript script = ScriptRun.MainWith(new[] { "scenarioFile=sample.scn", "EnemyTeamID=2" });

        Assert.Equal("status: Done.", script.Output.Last());
        Assert.Contains("info: MAP SETTINGS: bIsREPEAT:[False], bIsELITE:[False], bIsLEGENDARY:[False], region:[Greek Mainland], MainPlayerID:[1]", script.Output);
        var modify = script.Effects("Modify ProtoUnit").ToList();
        Assert.Contains(modify, e => e.Param("PlayerID") == "2" && e.Param("Delta") == "-0.3");
        var toggles = script.Triggers.Where(t => t.Conditions.Any(c => c.Type == "Player Population")).ToList();
        // The first condition of each population toggle is its Player Population check, and the
        // distinct counts must come in this order.
        Assert.Equal(new[] { "40", "50", "60", "70" }, Values(toggles.Select(t => t.Conditions[0]), "Count").Distinct());
        Assert.DoesNotContain(toggles, t => t.RunImmediately);
        // Effects[1] grants the bought resource; at 12 triggers per AI player, one per ordered
        // pair of the four resources, 24 is two players' worth.
        Assert.Equal(24, script.Triggers.Count(t => t.Name.StartsWith("UtilsEC_Market_P") && t.Loop && t.Effects[1].Param("Amount") == "350"));
        Assert.DoesNotContain(modify, e => e.Param("ProtoUnit").EndsWith("_Bldg_Fortress"));
        // Field 0 is Hitpoints; 450 is the tier 3 guardian health from UtilsGT_Init and must come
        // before the 2500 change.
        Assert.Equal(new[] { "450", "2500" }, Values(modify.Where(e => e.Param("ProtoUnit") == "Nugget_Npc_Hippikon" && e.Param("Field") == "0"), "Delta"));
        // Field 1 is MeleeHack, the first of the four fields UtilsCT_AddDPSEffects writes for a
        // melee unit.
        Assert.Contains(modify, e => e.Param("ProtoUnit") == "Nugget_Npc_Hippikon" && e.Param("Field") == "1" && e.Param("Delta") == "0.55");

        Assert.Equal(6, script.Effects("Forbid and Disable Unit").Count(e => e.Param("PlayerID") == "1"));
        var disabled = Values(script.Effects("Set Tech Status").Where(e => e.Param("Status") == "0"), "TechID");
        Assert.Contains("0", disabled);
        Assert.DoesNotContain("53", disabled);
        var ageUp = script.Trigger("Force_Age_3_P1").Effects;
        // Ages 1, 2 and 3 in that order: the start tech, then the first two age techs of civ 0, so
        // tech 0, made unobtainable above, is set active here.
        Assert.Equal(new[] { "74", "0", "1" }, Values(ageUp, "TechID"));
        Assert.All(ageUp, e => Assert.Equal("2", e.Param("Status")));
        Assert.Equal(new[] { "Greek_Bldg_Fortress" }, Values(script.Effects("Unforbid and Enable Unit"), "ProtoUnit"));
    }

    [Fact]
    public void WithoutScenarioFileNothingIsBuilt()
    {
        RMScript script = ScriptRun.MainWith(new[] { "EnemyTeamID=2" });

        // Main stops before making any trigger when the scenarioFile variable is missing.
        Assert.Equal("status: Failed to load. Invalid scenarioFile.", script.Output.Last());
        Assert.Empty(script.Triggers);
    }

    [Fact]
    public void EliteRepeatStrengthensEnemyAndBlocksItsWalls()
    {
        RMScript script = ScriptRun.Main(HumanAndBabylonAi, "EnemyTeamID=2", "IsREPEAT=true", "bIsELITE=true");

        var modify = script.Effects("Modify ProtoUnit").ToList();
        Assert.Contains(modify, e => e.Param("ProtoUnit") == "Babylon_Unit_Archer" && e.Param("Delta") == "-0.5");
        Assert.All(script.Effects("Grant Resources").Where(e => !e.Param("Amount").StartsWith("-")), e => Assert.Equal("500", e.Param("Amount")));
        Assert.Contains(modify, e => e.Param("ProtoUnit") == "Babylon_Bldg_Fortress" && e.Param("Field") == "0" && e.Param("Delta") == "15000");
        Assert.Equal(new[] { "1502", "52", "1503", "53", "1504", "54", "302", "268" },
            Values(script.Trigger("p2setWallsAndTowersToAge4").Effects, "TechID"));
        Assert.Equal(new[] { "480", "900", "1200", "1800" }, TimerSeconds(script, "UtilsCH_"));
    }

    [Fact]
    public void LegendaryHalvesUpgradeTimesAndChangesOnlyTheRaiderChief()
    {
        RMScript script = ScriptRun.Main(HumanAndBabylonAi, "EnemyTeamID=2", "IsREPEAT=true", "IsLEGENDARY=true");

        // Each legendary delay is half the elite one: 480, 900, 1200 and 1800 become 240, 450, 600
        // and 900.
        Assert.Equal(new[] { "240", "450", "600", "900" }, TimerSeconds(script, "UtilsCH_"));
        var guardianHealth = script.Effects("Modify ProtoUnit")
            .Where(e => e.Param("ProtoUnit").StartsWith("Nugget_") && e.Param("Field") == "0" && e.Param("Delta") != "450");
        // 450 is the tier 3 health every guardian gets, so any other health change must be the
        // raider chief's.
        Assert.Equal("Nugget_Npc_RaiderChief", Assert.Single(guardianHealth).Param("ProtoUnit"));
    }

    [Fact]
    public void LightingIsGivenNoneOrADayNightCycle()
    {
        Assert.Equal("Dusk", ScriptRun.Main(HumanAndBabylonAi, "lighting=Dusk").LightingSet);
        Assert.Null(ScriptRun.Main(HumanAndBabylonAi).LightingSet);

        // Starting marker 1 gives Morning at once; the three timed triggers take lightSets[(1 + i)
        // % 4] for i = 0, 1, 2, which are Noon, Afternoon and Evening.
        RMScript cycle = ScriptRun.Main(HumanAndBabylonAi, "UseDayNigthCycle=true");
        Assert.Equal("Morning", cycle.LightingSet);
        var steps = cycle.Triggers.Where(t => t.Effects.Any(e => e.Type == "Set Lighting")).ToList();
        Assert.Equal(new[] { "Noon", "Afternoon", "Evening" }, steps.Select(t => t.Effects[0].Param("SetName")));
        Assert.Equal(new[] { "120", "230", "350" }, steps.Select(t => t.Conditions.Single().Param("Seconds")));
    }

    [Fact]
    public void EnemyTeamsAreParsedOrFallBackToTeamIdOne()
    {
        const string scenario = "player 1 0 0 human\nplayer 2 1 1 ai\nplayer 3 2 2 ai\n";

        RMScript both = ScriptRun.Main(scenario, "EnemyTeamID=2,3");
        Assert.Contains(both.Triggers, t => t.Name == "UtilsEC_Market_P2_FoodToWood");
        Assert.Contains(both.Triggers, t => t.Name == "UtilsEC_Market_P3_FoodToWood");

        // Entries that do not parse are skipped, and the P2 market trigger is still made only
        // once.
        RMScript skipped = ScriptRun.Main(scenario, "EnemyTeamID=2,x,3,");
        Assert.Single(skipped.Triggers, t => t.Name == "UtilsEC_Market_P2_FoodToWood");
        Assert.Contains(skipped.Triggers, t => t.Name == "UtilsEC_Market_P3_FoodToWood");

        // With no valid entry the script falls back to team 1, which holds player 2 but not player
        // 3.
        RMScript bad = ScriptRun.Main(scenario, "EnemyTeamID=x");
        Assert.Contains("info: There wasn't a vaild EnemyTeamID", bad.Output);
        Assert.Contains(bad.Triggers, t => t.Name == "UtilsEC_Market_P2_FoodToWood");
        Assert.DoesNotContain(bad.Triggers, t => t.Name.StartsWith("UtilsEC_Market_P3"));
    }

    [Fact]
    public void ShortTriggerEffectHelpersForwardTheirDefaults()
    {
        RMScript script = new RMScript();
        // Effects go to the last trigger, so one must exist before the helpers run.
        script.CreateTrigger("generator", true, true);

        script.TriggerEffect_ModifyProtounit(2, "Greek_Unit_Hoplite", ModifyProtoUnitFields.MeleePierce, 50f);
        script.TriggerEffect_ArmyDeploy(2, 7, "Greek_Unit_Hoplite", "10,20", 3, "true");

        var effects = script.Triggers[0].Effects;
        // Field 2 is MeleePierce; Absolute is the mode the short overload fills in.
        Assert.Equal(new[] { "2", "Greek_Unit_Hoplite", "2", "50", "Absolute" }, effects[0].Params.Select(p => p.Value));
        Assert.Equal("Army Deploy", effects[1].Type);
        // The army is written as player and army id joined by a comma; the "0" is a value the call
        // does not pass.
        Assert.Equal(new[] { "2,7", "Greek_Unit_Hoplite", "10,20", "3", "0", "true" }, effects[1].Params.Select(p => p.Value));
    }
}
