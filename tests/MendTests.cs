/*
 * Checks the Player Destroy All Units effect and how a coop player is set up, by its civ and by
 * whether its slot is human.
 */
using System.Linq;
using Xunit;

public class MendTests
{
    [Fact]
    public void DestroyAllUnitsAddsTheUnitsEffect()
    {
        RMScript script = new RMScript();
        // Needed first, since the helper adds its effect to the last trigger.
        script.CreateTrigger("generator", true, true);

        script.TriggerEffect_PlayerDestroyAllUnits(4);

        var effect = Assert.Single(script.Triggers[0].Effects);
        Assert.Equal("Player Destroy All Units", effect.Type);
        Assert.Equal("4", effect.Param("Player"));
    }

    [Fact]
    public void CoopHumanIsSetUpWithoutFortressAndAiCoopSlotIsNot()
    {
        const string scenario = "player 1 0 0 human\nplayer 2 5 0 human\nplayer 3 1 1 ai\n";

        RMScript coop = ScriptRun.Main(scenario, "EnemyTeamID=2", "CoopPlayerID=2");
        // Player 2 is Babylon, civ 5, so its age techs differ from the Greek main player's, and
        // its fortress stays forbidden.
        Assert.Equal(new[] { "1420", "1483", "1418" }, coop.Trigger("Force_Age_3_P2").Effects.Select(e => e.Param("TechID")));
        Assert.Contains(coop.Effects("Forbid and Disable Unit"), e => e.Param("ProtoUnit") == "Babylon_Bldg_Fortress");
        Assert.Equal(new[] { "1" }, coop.Effects("Unforbid and Enable Unit").Select(e => e.Param("PlayerID")));

        // Slot 3 is an AI, so naming it the coop player sets nothing up for it.
        RMScript aiSlot = ScriptRun.Main(scenario, "EnemyTeamID=2", "CoopPlayerID=3");
        Assert.DoesNotContain(aiSlot.Triggers, t => t.Name == "Force_Age_3_P3");
        Assert.DoesNotContain(aiSlot.Effects("Forbid and Disable Unit"), e => e.Param("PlayerID") == "3");
    }
}
