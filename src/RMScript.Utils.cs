/*
 * The shared fields and helpers the map script calls: UtilsCH_ (civilization lookups, unit and tech
 * status), UtilsCT_ (combat tuning and the day-night cycle), UtilsEC_ (the AI market manager) and
 * UtilsGT_ (guardian tiers by player level). Each helper that changes the map adds one trigger, or
 * one per market trade, and fills it through the TriggerEffect_ helpers.
 */
using System;
using System.Collections.Generic;

public partial class RMScript : RandomMap
{
	public class TechLevelSet
	{
		public TechLevelSet(int level)
		{
			Level = level;
		}

		public int Level { get; }
	}

	public enum MiscTechType
	{
		TechWAL,
		TechTOW
	}

	public enum UnitAttackInfo
	{
		None,
		Melee,
		Ranged
	}

	private bool _bIsRepeat;
	private bool _bIsElite;
	private bool _bIsLegendary;
	private bool _isMapCoop;
	private int _mainPlayerId;
	private int _coopPlayerId;

	// One name per row of the civilization tables; it is the prefix of the civ's tech and unit names.
	private readonly string[] m_CivNames = {"Greek", "Egypt", "Celt", "Persia", "Roman", "Babylon", "Norse", "India"};
	// Name suffix of a level or age 1 to 4.
	private readonly string[] m_LevelSuffixes = {"1", "2", "3", "S"};

	private int _gtTierIndex;

	private string UtilsCH_GetCivName(int playerId)
	{
		return m_CivNames[GetPlayerCiv(playerId)];
	}

	private List<string> UtilsCH_GetCivUnits(int playerId)
	{
		List<string> units = new List<string>();
		string prefix = UtilsCH_GetCivName(playerId) + "_";
		foreach (string unit in ProtoUnitAttackInfo.Keys)
		{
			if (unit.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
			{
				units.Add(unit);
			}
		}
		return units;
	}

	private void UtilsCH_CreateTrigger()
	{
		CreateTrigger("UtilsCH_" + m_CurrentCHTriggerIndex++, true, true);
	}

	private bool UtilsCH_IsCivMatching(int playerId, int civ)
	{
		return GetPlayerCiv(playerId) == civ;
	}

	private int UtilsCH_GetAgeTechID(int playerId, int age)
	{
		return age == 1 ? m_TechData_Start[GetPlayerCiv(playerId)] : m_TechData_Age[GetPlayerCiv(playerId), age - 2];
	}

	// The civ's own tech wins over the common one, and the common one over its shadow; -1 when none.
	private int UtilsCH_GetMiscTechByTypeAndAge(int playerId, MiscTechType type, int age)
	{
		string name = (type == MiscTechType.TechWAL ? "TechArmorWall" : "TechTower") + m_LevelSuffixes[age - 1];
		foreach (string candidate in new[] {UtilsCH_GetCivName(playerId) + name, name, name + "_Shadow"})
		{
			if (TechTreeId.TryGetValue(candidate, out int techId))
			{
				return techId;
			}
		}
		return -1;
	}

	private string UtilsCH_GetFortress(int playerId)
	{
		return UtilsCH_GetCivName(playerId) + "_Bldg_Fortress";
	}

	private string UtilsCH_GetGuardtower(int playerId)
	{
		return UtilsCH_GetCivName(playerId) + "_Bldg_GuardTower";
	}

	private List<string> UtilsCH_GetMilitaryByAttackType(int playerId, UnitAttackInfo attack)
	{
		return UtilsCH_GetCivUnits(playerId).FindAll(unit => ProtoUnitAttackInfo[unit] == attack);
	}

	private void UtilsCH_ForbidAllUnits(int playerId)
	{
		UtilsCH_CreateTrigger();
		foreach (string unit in UtilsCH_GetCivUnits(playerId))
		{
			TriggerEffect_ForbidAndDisableUnit(playerId, unit);
		}
	}

	private void UtilsCH_EnableUnitTypeBySuffix(int playerId, string suffix)
	{
		UtilsCH_CreateTrigger();
		foreach (string unit in UtilsCH_GetCivUnits(playerId))
		{
			if (unit.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
			{
				TriggerEffect_UnforbidAndEnableUnit(playerId, unit);
			}
		}
	}

	private void UtilsCH_DisableAllCivTech(int playerId)
	{
		UtilsCH_CreateTrigger();
		string civName = UtilsCH_GetCivName(playerId);
		foreach (KeyValuePair<string, int> tech in TechTreeId)
		{
			if (tech.Key.StartsWith(civName, StringComparison.OrdinalIgnoreCase))
			{
				TriggerEffect_SetTechStatus(playerId, tech.Value, (int) TechStatus.Unobtainable);
			}
		}
	}

	// Makes the civ's unit techs of the set's level obtainable, or active when forced, after an
	// optional delay in seconds.
	private void UtilsCH_UpgradeTech(int playerId, TechLevelSet techLevelSet, float delay = 0, bool force = false)
	{
		UtilsCH_CreateTrigger();
		if (delay > 0)
		{
			UtilsCT_AddTimerCondition(delay);
		}

		string prefix = UtilsCH_GetCivName(playerId) + "Tech";
		string suffix = m_LevelSuffixes[techLevelSet.Level - 1];
		foreach (KeyValuePair<string, int> tech in TechTreeId)
		{
			string name = tech.Key;
			if (name.EndsWith("_Shadow", StringComparison.OrdinalIgnoreCase))
			{
				name = name.Substring(0, name.Length - "_Shadow".Length);
			}
			if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
			{
				TriggerEffect_SetTechStatus(playerId, tech.Value, force ? m_TechStatusActive : m_TechStatusObtainable);
			}
		}
	}

	private void UtilsCT_CreateTrigger(float delay)
	{
		CreateTrigger("UtilsCT_" + m_CurrentCTTriggerIndex++, true, true);
		if (delay > 0)
		{
			UtilsCT_AddTimerCondition(delay);
		}
	}

	private void UtilsCT_AddTimerCondition(float seconds)
	{
		AddTriggerCondition("Timer");
		SetTriggerConditionParamInt("Seconds", (int) seconds, false);
	}

	// Each delta is a fractional change (-0.2 is -20 %) to the melee or ranged attack's damage.
	private void UtilsCT_AddDPSEffects(int playerId, List<string> units, float hack, float pierce, float crush, float divine, bool melee)
	{
		ModifyProtoUnitFields hackField = melee ? ModifyProtoUnitFields.MeleeHack : ModifyProtoUnitFields.RangedHack;
		float[] deltas = {hack, pierce, crush, divine};
		foreach (string unit in units)
		{
			for (int i = 0; i < deltas.Length; i++)
			{
				TriggerEffect_ModifyProtounit(playerId, unit, hackField + i, deltas[i], "Percent");
			}
		}
	}

	private void UtilsCT_ModifyUnitHealth(int playerId, string unit, float hitpoints, float delay)
	{
		UtilsCT_CreateTrigger(delay);
		TriggerEffect_ModifyProtounit(playerId, unit, ModifyProtoUnitFields.Hitpoints, hitpoints);
	}

	private void UtilsCT_ModifyUnitMeleeDPS(int playerId, string unit, float hack, float pierce, float crush, float divine)
	{
		UtilsCT_ModifyUnitDPS(playerId, new List<string> {unit}, hack, pierce, crush, divine);
	}

	private void UtilsCT_ModifyUnitRangedDPS(int playerId, string unit, float hack, float pierce, float crush, float divine)
	{
		UtilsCT_ModifyUnitDPS(playerId, new List<string> {unit}, hack, pierce, crush, divine, false);
	}

	private void UtilsCT_ModifyUnitDPS(int playerId, List<string> units, float hack, float pierce, float crush, float divine, bool melee = true)
	{
		UtilsCT_CreateTrigger(0);
		UtilsCT_AddDPSEffects(playerId, units, hack, pierce, crush, divine, melee);
	}

	// Raises the units' damage by delta once the other player's population reaches the count.
	private void UtilsCT_SetDPSPopCheckToggle(float delta, List<string> units, int playerId, int otherPlayerId, int population, bool melee = true)
	{
		CreateTrigger("UtilsCT_" + m_CurrentCTTriggerIndex++, true, false);
		AddTriggerCondition("Player Population");
		SetTriggerConditionParamInt("PlayerID", otherPlayerId, false);
		SetTriggerConditionParam("Op", ">=", false);
		SetTriggerConditionParamInt("Count", population, false);
		UtilsCT_AddDPSEffects(playerId, units, delta, delta, delta, delta, melee);
	}

	// Markers 1 to 4 are morning, noon, afternoon and evening. The starting marker is set at once,
	// and the next three follow in turn after the given numbers of seconds.
	private void UtilsCT_StartDayNightCycle(int startingTod, int firstTime, int secondTime, int thirdTime)
	{
		string[] lightSets = {"Morning", "Noon", "Afternoon", "Evening"};
		int[] times = {firstTime, secondTime, thirdTime};
		SetLightingSet(lightSets[startingTod - 1]);
		for (int i = 0; i < times.Length; i++)
		{
			UtilsCT_CreateTrigger(times[i]);
			TriggerEffect_SetLighting(lightSets[(startingTod + i) % lightSets.Length], 0);
		}
	}

	// Every AI player of the team trades each resource it holds at least sellAbove of for each one
	// it holds less than buyBelow of, every interval seconds.
	private void UtilsEC_AddMarketManager(int team, int sellAbove, int buyBelow, int sellAmount, int buyAmount, int interval)
	{
		string[] resources = {"Food", "Wood", "Gold", "Stone"};
		for (int pid = 1; pid < cNumberPlayers; pid++)
		{
			if (GetPlayerTeam(pid) != team || IsPlayerHuman(pid))
			{
				continue;
			}

			foreach (string sold in resources)
			{
				foreach (string bought in resources)
				{
					if (sold == bought)
					{
						continue;
					}

					CreateTrigger("UtilsEC_Market_P" + pid + "_" + sold + "To" + bought, true, true, true, 0, false, false);
					UtilsCT_AddTimerCondition(interval);
					UtilsEC_AddResourceCondition(pid, sold, ">=", sellAbove);
					UtilsEC_AddResourceCondition(pid, bought, "<", buyBelow);
					TriggerEffect_GrantResources(pid, sold, sellAmount);
					TriggerEffect_GrantResources(pid, bought, buyAmount);
				}
			}
		}
	}

	private void UtilsEC_AddResourceCondition(int playerId, string resource, string op, int amount)
	{
		AddTriggerCondition("Player Resource");
		SetTriggerConditionParamInt("PlayerID", playerId, false);
		SetTriggerConditionParam("ResName", resource, false);
		SetTriggerConditionParam("Op", op, false);
		SetTriggerConditionParamInt("Amount", amount, false);
	}

	// The guardian tier follows the player level, kept within 1 and the maximum level.
	private void UtilsGT_PreInit()
	{
		int level = Math.Clamp(VariableGet("PlayerLevel", _gtStartingPlayerLevel), 1, _gtMaxPlayerLevel);
		_gtTierIndex = Math.Min((level - 1) / _gtLevelsPerTier, _gtNuggetHp.Length - 1);
	}

	// Records the tier in a quest variable and sets every guardian's health and damage for it.
	private void UtilsGT_Init()
	{
		CreateTrigger("UtilsGT_" + _gtCurrentTrackingIndex++, true, true);
		TriggerEffect_QuestVarSet(_gtPlayerTier, _gtTierIndex);

		foreach (KeyValuePair<string, UnitAttackInfo> unit in ProtoUnitAttackInfo)
		{
			if (!unit.Key.StartsWith("Nugget_Npc_"))
			{
				continue;
			}

			UtilsCT_ModifyUnitHealth(0, unit.Key, _gtNuggetHp[_gtTierIndex], 0);
			if (unit.Value == UnitAttackInfo.Melee)
			{
				float dps = _gtNuggetMeleeDps[_gtTierIndex];
				UtilsCT_ModifyUnitMeleeDPS(0, unit.Key, dps, dps, dps, dps);
			}
			else
			{
				float dps = _gtNuggetRangedDps[_gtTierIndex];
				UtilsCT_ModifyUnitRangedDPS(0, unit.Key, dps, dps, dps, dps);
			}
		}
	}
}
