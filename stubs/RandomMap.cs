// Stand-in for the host game's random map builder: the base class of a map script. It keeps the
// map variables, reads a plain text scenario, and records the status and info lines, the lighting
// set and every trigger with its conditions and effects, so that a host can print them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace RandomMapBuilder
{
    public class TriggerPart
    {
        public TriggerPart(string type)
        {
            Type = type;
        }

        public string Type { get; }
        public List<KeyValuePair<string, string>> Params { get; } = new List<KeyValuePair<string, string>>();
    }

    public class Trigger
    {
        public string Name { get; set; }
        public bool Active { get; set; }
        public bool RunImmediately { get; set; }
        public bool Loop { get; set; }
        public int Type { get; set; }
        public List<TriggerPart> Conditions { get; } = new List<TriggerPart>();
        public List<TriggerPart> Effects { get; } = new List<TriggerPart>();
    }

    public abstract class RandomMap
    {
        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();
        private readonly Dictionary<int, (int Civ, int Team, bool Human)> _players = new Dictionary<int, (int, int, bool)>();

        protected string region = "";
        protected int cNumberPlayers = 1;

        public List<string> Output { get; } = new List<string>();
        public List<Trigger> Triggers { get; } = new List<Trigger>();
        public string LightingSet { get; private set; }

        public abstract void Main();

        public void SetVariable(string name, string value) => _variables[name] = value;

        public bool VariableGet(string name, bool defaultValue) =>
            _variables.TryGetValue(name, out string value) ? bool.Parse(value) : defaultValue;

        public int VariableGet(string name, int defaultValue) =>
            _variables.TryGetValue(name, out string value) ? int.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public string VariableGet(string name, string defaultValue) =>
            _variables.TryGetValue(name, out string value) ? value : defaultValue;

        public void SetStatusText(string text, float progress = 1f) => Write("status: " + text);

        public void Info(string message) => Write("info: " + message);

        private void Write(string line)
        {
            Console.WriteLine(line);
            Output.Add(line);
        }

        public TerrainData GetTerrain(string name) => new TerrainData();

        public void SetSkipBeautify(bool skip)
        {
        }

        public void PlaceExternalObjects(Class objectClass)
        {
        }

        public int RandInt(int min, int max) => Random.Shared.Next(min, max + 1);

        public void SetLightingSet(string name) => LightingSet = name;

        // Lines: "region NAME..." and "player ID CIV TEAM human|ai"; blank and '#' lines are skipped.
        public void InitializeFromScenario(string file)
        {
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }

                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words[0] == "region")
                {
                    region = line.Substring("region".Length).Trim();
                }
                else if (words[0] == "player")
                {
                    int id = int.Parse(words[1], CultureInfo.InvariantCulture);
                    _players[id] = (int.Parse(words[2], CultureInfo.InvariantCulture), int.Parse(words[3], CultureInfo.InvariantCulture), words[4] == "human");
                    cNumberPlayers = Math.Max(cNumberPlayers, id + 1);
                }
            }
        }

        public bool IsPlayerHuman(int playerId) => _players.TryGetValue(playerId, out var player) && player.Human;

        public int GetPlayerTeam(int playerId) => _players.TryGetValue(playerId, out var player) ? player.Team : -1;

        public int GetPlayerCiv(int playerId) => _players.TryGetValue(playerId, out var player) ? player.Civ : -1;

        public void CreateTrigger(string name, bool active, bool runImmediately) =>
            CreateTrigger(name, active, runImmediately, false, 0, false, false);

        public void CreateTrigger(string name, bool active, bool runImmediately, bool loop, MapTriggerType type, bool option1, bool option2) =>
            CreateTrigger(name, active, runImmediately, loop, (int)type, option1, option2);

        public void CreateTrigger(string name, bool active, bool runImmediately, bool loop, int type, bool option1, bool option2) =>
            Triggers.Add(new Trigger { Name = name, Active = active, RunImmediately = runImmediately, Loop = loop, Type = type });

        private Trigger LastTrigger => Triggers[Triggers.Count - 1];

        public void AddTriggerCondition(string type) => LastTrigger.Conditions.Add(new TriggerPart(type));

        public void SetTriggerConditionParam(string name, string value, bool flag) => SetParam(LastTrigger.Conditions, name, value);

        public void SetTriggerConditionParamInt(string name, int value, bool flag) =>
            SetParam(LastTrigger.Conditions, name, value.ToString(CultureInfo.InvariantCulture));

        public void AddTriggerEffect(string type) => LastTrigger.Effects.Add(new TriggerPart(type));

        public void SetTriggerEffectParam(string name, string value, bool flag) => SetParam(LastTrigger.Effects, name, value);

        public void SetTriggerEffectParamInt(string name, int value, bool flag) =>
            SetParam(LastTrigger.Effects, name, value.ToString(CultureInfo.InvariantCulture));

        public void SetTriggerEffectParamFloat(string name, float value, bool flag) =>
            SetParam(LastTrigger.Effects, name, value.ToString(CultureInfo.InvariantCulture));

        public void SetTriggerEffectParamArmy(string name, int playerId, int armyId, bool flag) =>
            SetParam(LastTrigger.Effects, name, playerId.ToString(CultureInfo.InvariantCulture) + "," + armyId.ToString(CultureInfo.InvariantCulture));

        public void SetTriggerEffectParamUnit(string name, int unitId, bool flag) =>
            SetParam(LastTrigger.Effects, name, unitId.ToString(CultureInfo.InvariantCulture));

        private static void SetParam(List<TriggerPart> parts, string name, string value) =>
            parts[parts.Count - 1].Params.Add(new KeyValuePair<string, string>(name, value));
    }
}
