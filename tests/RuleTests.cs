/*
 * Checks the walls-and-towers branches, the clamp of player level to a guardian tier, and which
 * techs UtilsCH_UpgradeTech picks by civ and level.
 */
using System.Linq;
using Xunit;

// The rules the jobs rest on, where a fault would pass quietly.
public class RuleTests
{
    [Fact]
    public void WallsAndTowersToAgeSTakeTheBabylonOrTheOtherBranch()
    {
        // Two AI players on team 1: player 2 of civ 5, Babylon, and player 3 of civ 0, Greek.
        const string scenario = "player 1 0 0 human\nplayer 2 5 1 ai\nplayer 3 0 1 ai\n";

        RMScript script = ScriptRun.Main(scenario, "EnemyTeamID=2", "IsREPEAT=true", "bIsELITE=true", "SetWallsAndTowersToAgeS=true");

        Assert.Equal(new[] { "53", "54", "268", "1502", "1503", "1504", "302" },
            script.Trigger("p2setWallsAndTowersToAgeS").Effects.Select(e => e.Param("TechID")));
        Assert.Equal(new[] { "53", "54", "268", "57", "58", "59", "302" },
            script.Trigger("p3setWallsAndTowersToAgeS").Effects.Select(e => e.Param("TechID")));
        // Asking for age S leaves out the age 4 triggers.
        Assert.DoesNotContain(script.Triggers, t => t.Name.EndsWith("setWallsAndTowersToAge4"));
    }

    /// <summary>
    /// Level -9 clamps to 1, giving tier 0; no PlayerLevel gives the starting level's tier 3; level
    /// 99 clamps to the maximum and gives tier 4.
    /// </summary>
    [Theory]
    [InlineData("PlayerLevel=-9", "0", "150", "0.15")]
    [InlineData("EnemyTeamID=2", "3", "450", "0.55")]
    [InlineData("PlayerLevel=99", "4", "700", "0.7")]
    public void GuardianTierFollowsPlayerLevelWithinBounds(string variable, string tier, string hitpoints, string rangedDamage)
    {
        RMScript script = ScriptRun.Main("player 1 0 0 human\n", variable);

        // The one effect of that trigger sets the quest variable to the tier index.
        Assert.Equal(tier, script.Trigger("UtilsGT_1001").Effects.Single().Param("Value"));
        Assert.Equal(hitpoints, script.Effects("Modify ProtoUnit").First(e => e.Param("ProtoUnit") == "Nugget_Npc_GuardWolf").Param("Delta"));
        // Field 5 is RangedHack; a guardian that is not melee takes the ranged damage table.
        Assert.Equal(rangedDamage, script.Effects("Modify ProtoUnit").First(e => e.Param("ProtoUnit") == "Nugget_Npc_BanditArcher" && e.Param("Field") == "5").Param("Delta"));
    }

    [Fact]
    public void UpgradeTechPicksTheCivsUnitTechsOfEachLevel()
    {
        const string scenario = "player 1 0 0 human\nplayer 2 0 1 ai\nplayer 3 1 1 ai\n";

        RMScript script = ScriptRun.Main(scenario, "EnemyTeamID=2", "IsREPEAT=true");

        // Picks UtilsCH_ triggers by position, so the test rests on the order in which Main
        // creates them.
        string[] TechIds(int first) => script.Triggers.Where(t => t.Name.StartsWith("UtilsCH_")).ElementAt(first)
            .Effects.Select(e => e.Param("TechID")).ToArray();
        string[] greekLevel1 = TechIds(0);
        Assert.Contains("7", greekLevel1);
        Assert.Contains("10", greekLevel1);
        Assert.Contains("25", greekLevel1);
        Assert.DoesNotContain("8", greekLevel1);
        Assert.DoesNotContain("3", greekLevel1);
        Assert.Contains("79", TechIds(7));
        Assert.DoesNotContain("78", TechIds(7));
    }
}
