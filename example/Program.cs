// The host's part: makes the map script, gives it the map variables (NAME=VALUE, one an argument),
// calls Main() and prints what the stand-in builder recorded.
using System;
using System.Linq;
using RandomMapBuilder;

RMScript script = new RMScript();
foreach (string arg in args)
{
    int split = arg.IndexOf('=');
    script.SetVariable(arg.Substring(0, split), arg.Substring(split + 1));
}

script.Main();

if (script.LightingSet != null)
{
    Console.WriteLine("lighting " + script.LightingSet);
}

foreach (Trigger trigger in script.Triggers)
{
    Console.WriteLine("trigger " + trigger.Name);
    foreach (TriggerPart condition in trigger.Conditions)
    {
        Console.WriteLine("  if " + Describe(condition));
    }
    foreach (TriggerPart effect in trigger.Effects)
    {
        Console.WriteLine("  do " + Describe(effect));
    }
}

static string Describe(TriggerPart part) =>
    string.Join(" ", new[] { part.Type }.Concat(part.Params.Select(p => p.Key + "=" + p.Value)));
