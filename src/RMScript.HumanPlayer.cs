/*
 * Sets up a human player's tech tree: forbids its civ's units and techs, then adds a trigger of
 * type Age3Acquired that sets its age 1 to 3 techs active; only the main player regains the
 * fortress.
 */
using RandomMapBuilder;

public partial class RMScript : RandomMap
{
	private void SetupHumanPlayer(int playerId)
	{
		UtilsCH_ForbidAllUnits(playerId);
		UtilsCH_DisableAllCivTech(playerId);

		CreateTrigger("Force_Age_3_P" + playerId, true, true, false, MapTriggerType.Age3Acquired, false, false);
		TriggerEffect_SetTechStatus(playerId, UtilsCH_GetAgeTechID(playerId, 1), m_TechStatusActive);
		TriggerEffect_SetTechStatus(playerId, UtilsCH_GetAgeTechID(playerId, 2), m_TechStatusActive);
		TriggerEffect_SetTechStatus(playerId, UtilsCH_GetAgeTechID(playerId, 3), m_TechStatusActive);

		if (playerId == _mainPlayerId)
		{
			UtilsCH_EnableUnitTypeBySuffix(playerId, "Bldg_Fortress");
		}
	}
}
