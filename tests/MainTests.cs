using System.Linq;
using RandomMapBuilder;
using Xunit;

public class MainTests
{
    [Fact]
    public void SampleScenarioSetsUpEnemiesGuardiansAndHumanPlayer()
    {
        RMScript script = new RMScript();
        script.SetVariable("scenarioFile", "sample.scn");
        script.SetVariable("EnemyTeamID", "2");

        script.Main();

        Assert.Equal("status: Done.", script.Output.Last());
        Assert.Contains(script.Output, line => line.StartsWith("info: MAP SETTINGS:"));
        Assert.Contains(script.Triggers, t => t.Name == "UtilsEC_Market_P3_GoldToStone");
        Assert.Contains(script.Triggers, t => t.Effects.Any(e => e.Params.Contains(new("ProtoUnit", "Nugget_Npc_GuardWolf"))));
        Trigger ageUp = script.Triggers.Single(t => t.Name == "Force_Age_3_P1");
        Assert.Equal(new[] { "74", "0", "1" }, ageUp.Effects.Select(e => e.Params[1].Value));
    }
}
