/*
 * Writes a scenario to a temporary file, passes NAME=VALUE variables and runs Main(), plus lookups
 * by name, two of which throw on absent or repeated matches.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RandomMapBuilder;

// Runs the script as the example host does: map variables, then Main(), on a scenario given as text.
static class ScriptRun
{
    public static RMScript Main(string scenario, params string[] variables)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, scenario);
        try
        {
            // scenarioFile comes first, so a later variable of that name replaces it; the file is
            // deleted only after Main() returns.
            return MainWith(variables.Prepend("scenarioFile=" + file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    public static RMScript MainWith(IEnumerable<string> variables)
    {
        RMScript script = new RMScript();
        foreach (string variable in variables)
        {
            // Splits at the first '=' only, so a value may hold '='; an entry without '=' throws.
            string[] parts = variable.Split('=', 2);
            script.SetVariable(parts[0], parts[1]);
        }
        script.Main();
        return script;
    }

    public static string Param(this TriggerPart part, string name) => part.Params.Single(p => p.Key == name).Value;

    public static IEnumerable<TriggerPart> Effects(this RMScript script, string type) =>
        script.Triggers.SelectMany(t => t.Effects).Where(e => e.Type == type);

    public static Trigger Trigger(this RMScript script, string name) => script.Triggers.Single(t => t.Name == name);
}
