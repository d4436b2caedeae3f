/*
 * Builds a campaign scenario map from a scenario file named in the map variables, then tunes it by
 * difficulty. Main reads the repeat, elite and legendary flags and the player IDs into shared
 * fields, loads the scenario and places quest-target objects. It then calls PostInitSetup, which
 * passes the flags to CommonMapSetup. CommonMapSetup sets lighting or a day-night cycle, sets up
 * every enemy team through SetupAiEnemy (damage handlers, a market manager and, on repeat runs,
 * fortification and age-up boosts), and then strengthens the neutral guardians owned by player 0.
 * The public TriggerEffect_ helpers each add one trigger effect and fill its parameters, and they
 * are called after CreateTrigger, as AddSpecialEnemyBoosts and SetWallsAndTowersToAgeS do.
 */
using System;
using System.Collections.Generic;

public partial class RMScript : RandomMap
{
    //main function
    public override void Main()
    {
        // Pre-initialisation runs first; the matching UtilsGT_Init is called only after the
        // scenario is loaded and the quest targets are placed.
        UtilsGT_PreInit();

        SetStatusText("", 0.01f);

        // Each flag defaults to false when its variable is absent, so a plain first run takes the
        // mildest branches below. The elite key carries a "b" prefix and the other two keys do
        // not, so callers must use these exact names.
        _bIsRepeat = VariableGet("IsREPEAT", false);
        _bIsElite = VariableGet("bIsELITE", false);
        _bIsLegendary = VariableGet("IsLEGENDARY", false);

        string scenarioFile = VariableGet("scenarioFile", "");

        // With no scenario file there is nothing to load, so Main stops here. PostInitSetup and
        // all AI and guardian tuning are skipped, and the status text reports the failure.
        if (string.IsNullOrEmpty(scenarioFile))
        {
            SetStatusText("Failed to load. Invalid scenarioFile.");
            return;
        }

        PreInitSetup();

        // The terrain set is chosen by name before InitializeFromScenario loads the scenario.
        GetTerrain("Roman Inland");

        InitializeFromScenario(scenarioFile);
        SetSkipBeautify(true);

        //default classes
        Class questTargets = new Class("questTargets");
        Class nuggets = new Class("nuggets");

        ClassDistanceConstraint distquestTargets = new ClassDistanceConstraint("quest target constraint", questTargets, 30);

        ClassDistanceConstraint distNuggets = new ClassDistanceConstraint("avoidNuggets", nuggets, 5);

        // Quest Target 
        PlaceExternalObjects(questTargets);

        // Shared utility initialisation comes after the map content exists and before the player
        // IDs are read and PostInitSetup runs.
        UtilsGT_Init();

        // -1 is the "not given" sentinel; a missing MainPlayerID falls back to player 1 and logs
        // an info line.
        _mainPlayerId = VariableGet("MainPlayerID", -1);

        if (_mainPlayerId == -1)
        {
            Info("No MainPlayerID specified, defaulting to 1");
            _mainPlayerId = 1;
        }

        _coopPlayerId = VariableGet("CoopPlayerID", -1);
        // Coop needs both a given CoopPlayerID and a human in that slot. An AI in the coop slot
        // leaves _isMapCoop false, so the coop ID is left out of the settings log and that player
        // is not set up as a human player.
        _isMapCoop = _coopPlayerId != -1 && IsPlayerHuman(_coopPlayerId);

        PostInitSetup();

        SetStatusText("Done.");
    }

    private void PreInitSetup()
    {
    }

    //Post Init Call Functions
    private void PostInitSetup()
    {
        // The two branches differ only in whether the coop player ID appears in the logged
        // settings line.
        if (_isMapCoop)
        {
            Info("MAP SETTINGS: bIsREPEAT:[" + _bIsRepeat.ToString() + "], bIsELITE:[" + _bIsElite.ToString() + "], bIsLEGENDARY:[" + _bIsLegendary.ToString() + "], region:[" + region + "], MainPlayerID:[" + _mainPlayerId + "], CoopPlayerID:[" + _coopPlayerId + "]");
        }
        else
        {
            Info("MAP SETTINGS: bIsREPEAT:[" + _bIsRepeat.ToString() + "], bIsELITE:[" + _bIsElite.ToString() + "], bIsLEGENDARY:[" + _bIsLegendary.ToString() + "], region:[" + region + "], MainPlayerID:[" + _mainPlayerId + "]");
        }

        // Lighting, enemy AI and guardian tuning all run before the human players are set up; in
        // a coop map the coop player is set up after the main player.
        CommonMapSetup(_bIsRepeat, _bIsElite, _bIsLegendary);

        SetupHumanPlayer(_mainPlayerId);
        if (_isMapCoop)
        {
            SetupHumanPlayer(_coopPlayerId);
        }
    }
    
    //Start: TriggerEfect Functions: These are what generators will use to add configured effects to scenario.
    public void TriggerEffect_AICreateDefendPlan(int armyPlayerID, int armyID, string strPlanName, string strPos, float engageRange, int evaluationFrequency, float gatherDist)
    {
        // Adds one "AI Create Defend Plan" effect for the army identified by the player and army
        // IDs. The area is passed as a position string, and engage range, evaluation frequency and
        // gather distance are passed as given.
        AddTriggerEffect("AI Create Defend Plan");
        SetTriggerEffectParamArmy("SrcArmy", armyPlayerID, armyID, false);
        SetTriggerEffectParam("PlanName", strPlanName, false);
        SetTriggerEffectParam("Area", strPos, false);
        SetTriggerEffectParamFloat("EngageRange", engageRange, false);
        SetTriggerEffectParamInt("EvaluationFrequency", evaluationFrequency, false);
        SetTriggerEffectParamFloat("GatherDistance", gatherDist, false);
    }
	public void TriggerEffect_QuestVarEcho(string strQuestVar)
	{
		// Adds an effect that echoes the named quest variable; only the variable name is set.
		AddTriggerEffect("Quest Var Echo");
		SetTriggerEffectParam("QVName", strQuestVar, false);
	}
	public void TriggerEffect_QuestVarModify(string strQuestVar, string strOp, int val)
	{
		// The operator is forwarded as a string without checks, so it must be a value the "Quest
		// Var Modify" effect accepts.
		AddTriggerEffect("Quest Var Modify");
		SetTriggerEffectParam("QVName", strQuestVar, false);
		SetTriggerEffectParam("Oper", strOp, false);
		SetTriggerEffectParamInt("Value", val, false);
	}

	public void TriggerEffect_QuestVarSet(string strQuestVar, int val)
	{
		// Assigns an integer value to the named quest variable, unlike
		// TriggerEffect_QuestVarModify, which applies an operator.
		AddTriggerEffect("Quest Var Set");
		SetTriggerEffectParam("QVName", strQuestVar, false);
		SetTriggerEffectParamInt("Value", val, false);
	}
	public void TriggerEffect_QuestObjectiveFail(int questID, string strObjectiveName)
	{
		// Fails the named objective of the given quest; it takes the same parameters as the
		// Complete helper below.
		AddTriggerEffect("Quest Objective : Fail");
		SetTriggerEffectParamInt("QuestID", questID, false);
		SetTriggerEffectParam("ObjectiveName", strObjectiveName, false);
	}
	public void TriggerEffect_QuestObjectiveComplete(int questID, string strObjectiveName)
	{
		AddTriggerEffect("Quest Objective : Complete");
		SetTriggerEffectParamInt("QuestID", questID, false);
		SetTriggerEffectParam("ObjectiveName", strObjectiveName, false);
	}
	public void TriggerEffect_ForbidAndDisableUnit(int playerID, string strUnit)
	{
		// Forbids and disables the named proto unit for one player;
		// TriggerEffect_UnforbidAndEnableUnit sets the same two parameters.
		AddTriggerEffect("Forbid and Disable Unit");
		SetTriggerEffectParamInt("PlayerID", playerID, false);
		SetTriggerEffectParam("ProtoUnit", strUnit, false);
	}
	// needed tag function to make editor object comments work.
    public void TriggerEffect_ModifyUnit()
	{
	}


	public void TriggerEffect_ModifyProtounit(int playerID, string strUnit, ModifyProtoUnitFields field, float delta)
	{
		// This overload fixes relativity to "Absolute". For example, (2, unit, field, 50f)
		// forwards to the five-argument version with "Absolute" as the last argument.
		TriggerEffect_ModifyProtounit(playerID, strUnit, field, delta, "Absolute");
	}
	public void TriggerEffect_ModifyProtounit(int playerID, string strUnit, ModifyProtoUnitFields field, float delta, string strRelativity)
	{
		AddTriggerEffect("Modify ProtoUnit");
		SetTriggerEffectParamInt("PlayerID", playerID, false);
		SetTriggerEffectParam("ProtoUnit", strUnit, false);
		// The ModifyProtoUnitFields value is stored by its integer value, so the enum's numbering
		// must match what the effect expects.
		SetTriggerEffectParamInt("Field", (int)field, false);
		SetTriggerEffectParamFloat("Delta", delta, false);
		SetTriggerEffectParam("Relativity", strRelativity, false);
	}
	public void TriggerEffect_UnforbidAndEnableUnit(int playerID, string strUnit)
	{
		AddTriggerEffect("Unforbid and Enable Unit");
		SetTriggerEffectParamInt("PlayerID", playerID, false);
		SetTriggerEffectParam("ProtoUnit", strUnit, false);
	}
	public void TriggerEffect_SetPlayerDefeated(int playerID)
	{
		// Marks the given player as defeated through a single "Player" parameter.
		AddTriggerEffect("Set Player Defeated");
		SetTriggerEffectParamInt("Player", playerID, false);
	}
	public void TriggerEffect_PlayerDestroyAllUnits(int playerID)
	{
		AddTriggerEffect("Player Destroy All Units");
		SetTriggerEffectParamInt("Player", playerID, false);
	}
	public void TriggerEffect_PlayerDestroyAllBuildings(int playerID)
	{
		AddTriggerEffect("Player Destroy All Buildings");
		SetTriggerEffectParamInt("Player", playerID, false);
	}
	public void TriggerEffect_FlareMinimap(int playerID, float duration, string strPos, string strFlashBool)
	{
		// Position and the flash flag are strings, so a boolean flag has to be passed as text.
		AddTriggerEffect("Flare Minimap");
		SetTriggerEffectParamInt("PlayerID", playerID, false);
		SetTriggerEffectParamFloat("Duration", duration, false);
		SetTriggerEffectParam("Position", strPos, false);
		SetTriggerEffectParam("Flash", strFlashBool, false);
	}
	public void TriggerEffect_FlashUI(string strName, int flashLimit, float colorR, float colorG, float colorB)
	{
		// The flash colour is given as three separate float channels plus a flash limit.
		AddTriggerEffect("Flash UI");
		SetTriggerEffectParam("Name", strName, false);
		SetTriggerEffectParamInt("FlashLimit", flashLimit, false);
		SetTriggerEffectParamFloat("ColorR", colorR, false);
		SetTriggerEffectParamFloat("ColorG", colorG, false);
		SetTriggerEffectParamFloat("ColorB", colorB, false);
	}
	public void TriggerEffect_CounterAddTimer(string strName, int startTime, int endTime, string strMsg, int eventID)
	{
		// Adds a named counter timer with start and stop values, a message, and an event ID passed
		// to the "Event" parameter.
		AddTriggerEffect("Counter:Add Timer");
		SetTriggerEffectParam("Name", strName, false);
		SetTriggerEffectParamInt("Start", startTime, false);
		SetTriggerEffectParamInt("Stop", endTime, false);
		SetTriggerEffectParam("Msg", strMsg, false);
		SetTriggerEffectParamInt("Event", eventID, false);
	}
	public void TriggerEffect_SetLighting(string setName, float fadeTime)
	{
		// Switches to the named lighting set over the given fade time; SetMapLighting instead
		// calls SetLightingSet directly at map build time.
		AddTriggerEffect("Set Lighting");
		SetTriggerEffectParam("SetName", setName, false);
		SetTriggerEffectParamFloat("FadeTime", fadeTime, false);
	}
	public void TriggerEffect_ArmyBuildBuilding(int armyPlayerID, int armyID, string strUnit, string strPos)
	{
		// Orders the identified army to build the named proto unit at the destination point
		// string.
		AddTriggerEffect("Army Build Building");
		SetTriggerEffectParamArmy("SrcArmy", armyPlayerID, armyID, false);
		SetTriggerEffectParam("ProtoUnit", strUnit, false);
		SetTriggerEffectParam("DstPoint", strPos, false);
	}
	public void TriggerEffect_ArmyFlash(int armyPlayerID, int armyID, float duration)
	{
		AddTriggerEffect("Army Flash");
		SetTriggerEffectParamArmy("SrcArmy", armyPlayerID, armyID, false);
		SetTriggerEffectParamFloat("Duration", duration, false);
	}
	public void TriggerEffect_ArmyConvert(int armyPlayerID, int armyID, int playerIDConvert)
	{
		// Moves the whole army to the player given by playerIDConvert.
		AddTriggerEffect("Army Convert");
		SetTriggerEffectParamArmy("SrcArmy", armyPlayerID, armyID, false);
		SetTriggerEffectParamInt("PlayerID", playerIDConvert, false);
	}
	public void TriggerEffect_ArmyMove(int armyPlayerID, int armyID, string strDestPos, string strBoolAttackMove)
	{
		// Attack-move is a string flag; this overload adds no event ID.
		AddTriggerEffect("Army Move");
		SetTriggerEffectParamArmy("SrcArmy", armyPlayerID, armyID, false);
		SetTriggerEffectParam("DstPoint", strDestPos, false);
		SetTriggerEffectParam("AttackMove", strBoolAttackMove, false);
	}
	public void TriggerEffect_ArmyMove(int armyPlayerID, int armyID, string strDestPos, string strBoolAttackMove, int eventID)
	{
		// Same as the four-argument ArmyMove, but it also sets EventID.
		AddTriggerEffect("Army Move");
		SetTriggerEffectParamArmy("SrcArmy", armyPlayerID, armyID, false);
		SetTriggerEffectParam("DstPoint", strDestPos, false);
		SetTriggerEffectParam("AttackMove", strBoolAttackMove, false);
		SetTriggerEffectParamInt("EventID", eventID, false);
	}
	public void TriggerEffect_ArmyDeploy(int armyPlayerID, int armyID, string strUnit, string strPos, int count, string strBoolClear)
	{
		// Forwards with a heading of 0.
		TriggerEffect_ArmyDeploy(armyPlayerID, armyID, strUnit, strPos, count, 0, strBoolClear);
	}
	public void TriggerEffect_ArmyDeploy(int armyPlayerID, int armyID, string strUnit, string strPos, int count, int heading, string strBoolClear)
	{
		// Deploys count units of the named proto into the army at the location. The Clear flag is
		// forwarded as a string.
		AddTriggerEffect("Army Deploy");
		SetTriggerEffectParamArmy("SrcArmy", armyPlayerID, armyID, false);
		SetTriggerEffectParam("ProtoName", strUnit, false);
		SetTriggerEffectParam("Location", strPos, false);
		SetTriggerEffectParamInt("Count", count, false);
		SetTriggerEffectParamInt("Heading", heading, false);
		SetTriggerEffectParam("Clear", strBoolClear, false);
	}
	public void TriggerEffect_ArmySetStance(int armyPlayerID, int armyID, string stanceStr)
	{
		// The stance is passed through as text, so its spelling must match what the effect
		// accepts.
		AddTriggerEffect("Army Set Stance");
		SetTriggerEffectParamArmy("SrcArmy", armyPlayerID, armyID, false);
		SetTriggerEffectParam("Stance", stanceStr, false);
	}
	public void TriggerEffect_Diplomacy(int player1ID, string strStatus, int player2ID)
	{
		// Sets the diplomacy status between two players. The one-way helper below sets the same
		// parameters on the "Diplomacy One Way" effect.
		AddTriggerEffect("Diplomacy");
		SetTriggerEffectParamInt("Player1", player1ID, false);
		SetTriggerEffectParam("Status", strStatus, false);
		SetTriggerEffectParamInt("Player2", player2ID, false);
	}
	public void TriggerEffect_DiplomacyOneWay(int player1ID, string strStatus, int player2ID)
	{
		AddTriggerEffect("Diplomacy One Way");
		SetTriggerEffectParamInt("Player1", player1ID, false);
		SetTriggerEffectParam("Status", strStatus, false);
		SetTriggerEffectParamInt("Player2", player2ID, false);
	}
	public void TriggerEffect_GrantResources(int playerID, string strResource, int amount)
	{
		// Grants the amount of the named resource to one player; the resource name is forwarded as
		// given.
		AddTriggerEffect("Grant Resources");
		SetTriggerEffectParamInt("PlayerID", playerID, false);
		SetTriggerEffectParam("ResName", strResource, false);
		SetTriggerEffectParamInt("Amount", amount, false);
	}
	public void TriggerEffect_RevealerCreate(int playerID, string strRevealerName, string strPos, float distLOS, string strBoolBlackmapOnly)
	{
		// Creates a named revealer at a position with a line-of-sight radius. The name is what
		// TriggerEffect_RevealerSetActiveState uses to find it later.
		AddTriggerEffect("Revealer : Create");
		SetTriggerEffectParamInt("PlayerID", playerID, false);
		SetTriggerEffectParam("RevealerName", strRevealerName, false);
		SetTriggerEffectParam("RevealerLoc", strPos, false);
		SetTriggerEffectParamFloat("RevealerLOS", distLOS, false);
		SetTriggerEffectParam("BlackmapOnly", strBoolBlackmapOnly, false);
	}
	public void TriggerEffect_RevealerSetActiveState(string strRevealerName, string strBool)
	{
		// Turns a revealer on or off by the name given when it was created.
		AddTriggerEffect("Revealer : Set Active State");
		SetTriggerEffectParam("RevealerName", strRevealerName, false);
		SetTriggerEffectParam("ActiveState", strBool, false);
	}
	public void TriggerEffect_AIFunc(int playerID, string strFuncName, int parameter)
	{
		// Calls the named AI function for a player with a single integer parameter.
		AddTriggerEffect("AI Func");
		SetTriggerEffectParamInt("PlayerID", playerID, false);
		SetTriggerEffectParam("FnName", strFuncName, false);
		SetTriggerEffectParamInt("Parameter", parameter, false);
	}
	public void TriggerEffect_UnitCreateMulti(int playerID, string strUnit, string strPos, int count, int heading)
	{
		// Creates count units at one location with a heading; TriggerEffect_UnitCreate below
		// creates one unit and sets no count or heading.
		AddTriggerEffect("Unit Create Multi");
		SetTriggerEffectParamInt("PlayerID", playerID, false);
		SetTriggerEffectParam("ProtoName", strUnit, false);
		SetTriggerEffectParam("Location", strPos, false);
		SetTriggerEffectParamInt("Count", count, false);
		SetTriggerEffectParamInt("Heading", heading, false);
	}
	public void TriggerEffect_UnitCreate(int playerID, string strUnit, string strPos)
	{
		AddTriggerEffect("Unit Create");
		SetTriggerEffectParamInt("PlayerID", playerID, false);
		SetTriggerEffectParam("ProtoName", strUnit, false);
		SetTriggerEffectParam("Location", strPos, false);
	}
	public void TriggerEffect_SetTechStatus(int playerID, int techID, int statusToSet)
	{
		// The tech status is an int; callers in this class pass (int)TechStatus values such as
		// Obsolete.
		AddTriggerEffect("Set Tech Status");
		SetTriggerEffectParamInt("PlayerID", playerID, false);
		SetTriggerEffectParamInt("TechID", techID, false);
		SetTriggerEffectParamInt("Status", statusToSet, false);
	}
	public void TriggerEffect_FireEvent(int triggerID)
	{
		// Fires the event with the given ID, passed to the "EventID" parameter.
		AddTriggerEffect("Fire Event");
		SetTriggerEffectParamInt("EventID", triggerID, false);
	}
	public void TriggerEffect_RenderFogBlackMap(string boolShowFog, string boolShowBlackMap)
	{
		// Fog and black map visibility are passed as two string flags.
		AddTriggerEffect("Render Fog/Black Map");
		SetTriggerEffectParam("Fog", boolShowFog, false);
		SetTriggerEffectParam("Black", boolShowBlackMap, false);
	}
	public void TriggerEffect_PlaySoundSet(string strSetName)
	{
		// Plays a sound set by name.
		AddTriggerEffect("Play SoundSet");
		SetTriggerEffectParam("SetName", strSetName, false);
	}
	public void TriggerEffect_AttachEffect(int unitID, string filename)
	{
		// Attaches an effect file to a single unit by its ID rather than to an army.
		AddTriggerEffect("Attach Effect");
		SetTriggerEffectParamUnit("SrcObject", unitID, false);
		SetTriggerEffectParam("Filename", filename, false);
	}

    private void CommonMapSetup(bool bIsRepeat, bool bIsElite, bool bIsLegendary)
    {
        // Start the day at some random time
        // must be applied so that lights will initialize properly
        // lights do no start as the night starting set if this is not executed
        // this was a pre-existing function

        if (VariableGet("UseDayNigthCycle", false)) 
        {
            // The variable key is spelled "UseDayNigthCycle" and must be given that way. When it
            // is set, the day-night cycle replaces the fixed lighting set.
            SetDayNigthCycle(bIsRepeat);
        }
        else
        {
            SetMapLighting(bIsRepeat);
        }

        // EnemyTeamID is a comma-separated list of 1-based team numbers, and each one is turned
        // into a 0-based team ID. For example, "2,3" sets up teams 1 and 2.
        string sTeams = VariableGet("EnemyTeamID", string.Empty);
        try
        {
            if (!string.IsNullOrEmpty(sTeams))
            {
                // A non-numeric or empty entry, such as the trailing entry in "2,", is skipped; a
                // list with no numeric entry falls back to team 1 below.
                string[] list = Array.FindAll(sTeams.Split(','), s => int.TryParse(s, out _));
                if (list.Length > 0)
                {
                    foreach (string teamStr in list)
                    {
                        SetupAiEnemy(bIsRepeat, bIsElite, bIsLegendary, Convert.ToInt32(teamStr) - 1);
                    }
                }
                else
                {
                    throw new Exception("Invalid EnemyTeamID");
                }
            }
            else
            {
                throw new Exception("Invalid EnemyTeamID");
            }
        }
        catch (Exception)
        {
            Info("There wasn't a vaild EnemyTeamID");
            // The fallback team ID 1 is already 0-based, so it is the same team an EnemyTeamID of
            // "2" selects.
            SetupAiEnemy(bIsRepeat, bIsElite, bIsLegendary, 1);
        }

        // Guardians are tuned once, after every enemy team, whatever path the team parsing took.
        ModifyGuardians(bIsLegendary);
    }

    private void SetupAiEnemy(bool bIsRepeat, bool bIsElite, bool bIsLegendary, int teamId)
    {
        // Damage handlers and the market manager apply to every enemy team. Fortress, tower, wall
        // and age-up boosts are added only on repeat runs.
        AddDPSHandlers(bIsRepeat, bIsElite, bIsLegendary, teamId);
        AddMarketManager(bIsRepeat, bIsLegendary, teamId);

        if (bIsRepeat)
        {
            AddSpecialEnemyBoosts(bIsElite, bIsLegendary, teamId);
        }
    }

    private void ModifyGuardians(bool bIsLegendary)
    {
        // Every change here targets player 0. Legendary runs change only Nugget_Npc_RaiderChief.
        // All other runs change the other four guardian types and leave the raider chief as
        // loaded.
        if (bIsLegendary)
        {
            UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_RaiderChief", 1200, 0);
            UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_RaiderChief", 2, 1f, 1f, 1f);
        }
        else
        {
            UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_Hippikon", 2500, 0);
            UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_Hippikon", 2, 2f, 2f, 1f);

            UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_GuardWolf", 800, 0);
            UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_GuardWolf", 2, 2f, 2f, 1f);

            UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_BanditArcher", 800, 0);
            UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_BanditArcher", 2, 2f, 2f, 1f);

            UtilsCT_ModifyUnitHealth(0, "Nugget_Npc_BadariSlinger", 800, 0);
            UtilsCT_ModifyUnitMeleeDPS(0, "Nugget_Npc_BadariSlinger", 2, 2f, 2f, 1f);
        }
    }

    private void SetMapLighting(bool bIsRepeat)
    {
        // An explicit "lighting" variable always wins. Without one, a repeat run picks a random
        // set, and a first run sets no lighting here at all.
        string lightSet = VariableGet("lighting", "");

        if (string.IsNullOrEmpty(lightSet))
        {
            if (bIsRepeat)
            {
                switch (RandInt(1, 4))
                {
                    case 1:
                        // Roll 1 gives "MinoanMorning" when the region is "Minoan Crete", compared
                        // case-insensitively; in any other region it gives "Morning".
                        lightSet = (string.Compare(region, "Minoan Crete", StringComparison.OrdinalIgnoreCase) == 0) ? "MinoanMorning" : "Morning";
                        break;
                    case 2:
                        lightSet = "Noon";
                        break;
                    case 3:
                        lightSet = "Afternoon";
                        break;
                    case 4:
                        lightSet = "Evening";
                        break;
                    default:
                        lightSet = "INVALID";
                        break;
                }

                Info("SetMapLighting: Random: LightSet:[" + lightSet + "]");
                SetLightingSet(lightSet);
            }
        }
        else
        {
            Info("SetMapLighting: NonRandom: LightSet:[" + lightSet + "]");
            SetLightingSet(lightSet);
        }
    }

    // Starting TOD marker set to random for repeat maps
    private void SetDayNigthCycle(bool bIsRepeat)
    {
        // A first run always starts at marker 1, and a repeat run picks one of markers 1 to 4. The
        // three fixed values after it are passed to UtilsCT_StartDayNightCycle unchanged.
        int startingTod = (bIsRepeat) ? RandInt(1, 4) : 1;
        Info("SetDayNigthCycle: StartingTod:[" + startingTod + "]");
        UtilsCT_StartDayNightCycle(startingTod, 120, 230, 350);
    }

    private void AddMarketManager(bool bIsRepeat, bool bIsLegendary, int nTeam)
    {
        // Legendary wins over repeat. The three tiers differ only in the fourth argument: 800 for
        // legendary, 500 for repeat and 350 for a first run.
        if (bIsLegendary)
        {
            UtilsEC_AddMarketManager(nTeam, 1500, 1000, -1000, 800, 20);
        }
        else
        {
            if (bIsRepeat)
            {
                UtilsEC_AddMarketManager(nTeam, 1500, 1000, -1000, 500, 20);
            }
            else
            {
                UtilsEC_AddMarketManager(nTeam, 1500, 1000, -1000, 350, 20);
            }
        }
    }

    private void AddDPSHandlers(bool bIsRepeat, bool bIsElite, bool bIsLegendary, int nTeam)
    {
        // Player 0 is skipped. Only non-human players on the requested team get handlers, and
        // their melee and ranged unit lists are fetched once per player.
        for (int pid = 1; pid < cNumberPlayers; pid++)
        {
            if (GetPlayerTeam(pid) == nTeam)
            {
                if (!IsPlayerHuman(pid))
                {
                    Info("SetEnemyDPSHandlers: player:[" + pid + "] team: [" + nTeam + "]");
                    List<string> meleeUnits = UtilsCH_GetMilitaryByAttackType(pid, UnitAttackInfo.Melee);
                    List<string> rangedUnits = UtilsCH_GetMilitaryByAttackType(pid, UnitAttackInfo.Ranged);
                    // Handlers are added once for each human player, including slot 0. In a coop
                    // game with two humans, each call below is made twice for the same AI player.
                    for (int otherPid = 0; otherPid < cNumberPlayers; otherPid++)
                    {
                        if (IsPlayerHuman(otherPid))
                        {
                            // Legendary is checked before repeat, so legendary with elite takes
                            // this branch. All units start at -0.2, with toggles of 0.1 at 30, 40
                            // and 50 and 0.2 at 80, 120, 160 and 180.
                            if (bIsLegendary)
                            {
                                UtilsCT_ModifyUnitDPS(pid, meleeUnits, -0.2f, -0.2f, -0.2f, -0.2f);
                                UtilsCT_ModifyUnitDPS(pid, rangedUnits, -0.2f, -0.2f, -0.2f, -0.2f, false);

                                UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnits, pid, otherPid, 30);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnits, pid, otherPid, 40);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnits, pid, otherPid, 50);
                                UtilsCT_SetDPSPopCheckToggle(0.2f, meleeUnits, pid, otherPid, 80);
                                UtilsCT_SetDPSPopCheckToggle(0.2f, meleeUnits, pid, otherPid, 120);
                                UtilsCT_SetDPSPopCheckToggle(0.2f, meleeUnits, pid, otherPid, 160);
                                UtilsCT_SetDPSPopCheckToggle(0.2f, meleeUnits, pid, otherPid, 180);

                                UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnits, pid, otherPid, 30, false);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnits, pid, otherPid, 40, false);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnits, pid, otherPid, 50, false);
                                UtilsCT_SetDPSPopCheckToggle(0.2f, rangedUnits, pid, otherPid, 80, false);
                                UtilsCT_SetDPSPopCheckToggle(0.2f, rangedUnits, pid, otherPid, 120, false);
                                UtilsCT_SetDPSPopCheckToggle(0.2f, rangedUnits, pid, otherPid, 160, false);
                                UtilsCT_SetDPSPopCheckToggle(0.2f, rangedUnits, pid, otherPid, 180, false);
                            }
                            else if (bIsRepeat)
                            {
                                // A repeat run starts at -0.2, or -0.5 when elite. Elite is read
                                // only here, so an elite first run without the repeat flag falls
                                // through to the first-run branch.
                                float bonusDps = -0.2f;

                                if (bIsElite)
                                {
                                    bonusDps = -0.5f;
                                }

                                UtilsCT_ModifyUnitDPS(pid, meleeUnits, bonusDps, bonusDps, bonusDps, bonusDps);
                                UtilsCT_ModifyUnitDPS(pid, rangedUnits, bonusDps, bonusDps, bonusDps, bonusDps, false);

                                // The repeat toggles are 0.1 at 30, 0.05 at 40 and 50, and 0.1 at
                                // 80, 120 and 160, applied alike to the melee and ranged lists.
                                UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnits, pid, otherPid, 30);
                                UtilsCT_SetDPSPopCheckToggle(0.05f, meleeUnits, pid, otherPid, 40);
                                UtilsCT_SetDPSPopCheckToggle(0.05f, meleeUnits, pid, otherPid, 50);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnits, pid, otherPid, 30, false);
                                UtilsCT_SetDPSPopCheckToggle(0.05f, rangedUnits, pid, otherPid, 40, false);
                                UtilsCT_SetDPSPopCheckToggle(0.05f, rangedUnits, pid, otherPid, 50, false);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnits, pid, otherPid, 80);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnits, pid, otherPid, 120);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnits, pid, otherPid, 160);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnits, pid, otherPid, 80, false);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnits, pid, otherPid, 120, false);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnits, pid, otherPid, 160, false);
                            }
                            else
                            {
                                // A first run starts at -0.3, with toggles only at 40 through 70:
                                // 0.1, 0.05, 0.05 and 0.1.
                                UtilsCT_ModifyUnitDPS(pid, meleeUnits, -0.3f, -0.3f, -0.3f, -0.3f);
                                UtilsCT_ModifyUnitDPS(pid, rangedUnits, -0.3f, -0.3f, -0.3f, -0.3f, false);

                                UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnits, pid, otherPid, 40);
                                UtilsCT_SetDPSPopCheckToggle(0.05f, meleeUnits, pid, otherPid, 50);
                                UtilsCT_SetDPSPopCheckToggle(0.05f, meleeUnits, pid, otherPid, 60);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, meleeUnits, pid, otherPid, 70);

                                UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnits, pid, otherPid, 40, false);
                                UtilsCT_SetDPSPopCheckToggle(0.05f, rangedUnits, pid, otherPid, 50, false);
                                UtilsCT_SetDPSPopCheckToggle(0.05f, rangedUnits, pid, otherPid, 60, false);
                                UtilsCT_SetDPSPopCheckToggle(0.1f, rangedUnits, pid, otherPid, 70, false);
                            }
                        }
                    }
                }
            }
        }
    }

    private void AddSpecialEnemyBoosts(bool bIsElite, bool bIsLegendary, int nTeam)
    {
        // The short overload always adds the age-up thresholds.
        AddSpecialEnemyBoosts(bIsElite, bIsLegendary, nTeam, true);
    }

    private void AddSpecialEnemyBoosts(bool bIsElite, bool bIsLegendary, int nTeam, bool upgradeTech)
    {
        for (int pid = 1; pid < cNumberPlayers; pid++)
        {
            if (GetPlayerTeam(pid) == nTeam)
            {
                if (!IsPlayerHuman(pid))
                {
                    // Every matching AI player's fortress gets the health change. Legendary also
                    // changes fortress ranged damage and guard tower health and damage.
                    UtilsCT_ModifyUnitHealth(pid, UtilsCH_GetFortress(pid), 15000, 0);

                    if (bIsLegendary)
                    {
                        UtilsCT_ModifyUnitRangedDPS(pid, UtilsCH_GetFortress(pid), 0, 0.5f, 0.5f, 0.5f);
                    }

                    if (bIsLegendary)
                    {
                        UtilsCT_ModifyUnitHealth(pid, UtilsCH_GetGuardtower(pid), 5000, 0);
                        UtilsCT_ModifyUnitRangedDPS(pid, UtilsCH_GetGuardtower(pid), 0, 0.5f, 0.5f, 0.5f);
                    }

                    // The SetWallsAndTowersToAgeS variable takes priority over the elite and
                    // legendary check. Only one of the two wall-and-tower paths runs for a player.
                    if (VariableGet("SetWallsAndTowersToAgeS", false))
                    {
                        SetWallsAndTowersToAgeS(pid);
                    }
                    else if (bIsElite | bIsLegendary)
                    {
                        // Builds one trigger per player, e.g. "p2setWallsAndTowersToAge4", then
                        // marks the wall and tower techs for ages 1 to 4 obsolete on it. Each tech
                        // is looked up for that player.
                        CreateTrigger("p" + pid + "setWallsAndTowersToAge4", true, true);

                        for (int i = 1; i <= 4; i++)
                        {
                            TriggerEffect_SetTechStatus(pid, UtilsCH_GetMiscTechByTypeAndAge(pid, MiscTechType.TechWAL, i), (int) TechStatus.Obsolete);
                            TriggerEffect_SetTechStatus(pid, UtilsCH_GetMiscTechByTypeAndAge(pid, MiscTechType.TechTOW, i), (int) TechStatus.Obsolete);
                        }
                    }

                    if (upgradeTech)
                    {
                        // Legendary halves every threshold: 480, 900, 1200 and 1800 become 240,
                        // 450, 600 and 900.
                        var force3Up = 480.0f;
                        var force4Up = 900.0f;
                        var force5Up = 1200.0f;
                        var force6Up = 1800.0f;
                        if (bIsLegendary)
                        {
                            force3Up = 240.0f;
                            force4Up = 450.0f;
                            force5Up = 600.0f;
                            force6Up = 900.0f;
                        }

                        TechLevelSet v2To3 = new TechLevelSet(1);

                        TechLevelSet v3To4 = new TechLevelSet(2);

                        TechLevelSet v4To5 = new TechLevelSet(3);

                        TechLevelSet v5To6 = new TechLevelSet(4);

                        // Each TechLevelSet is paired with its own threshold, from 1 with force3Up
                        // to 4 with force6Up, and each call passes true as its last argument.
                        UtilsCH_UpgradeTech(pid, v2To3, force3Up, true);
                        UtilsCH_UpgradeTech(pid, v3To4, force4Up, true);
                        UtilsCH_UpgradeTech(pid, v4To5, force5Up, true);
                        UtilsCH_UpgradeTech(pid, v5To6, force6Up, true);
                    }
                }
            }
        }
    }

    private void SetWallsAndTowersToAgeS(int playerId)
    {
        // The effects below go on a per-player trigger such as "p3setWallsAndTowersToAgeS". The
        // tech IDs are fixed, and only the tower set depends on the civilization check.
        CreateTrigger("p" + playerId + "setWallsAndTowersToAgeS", true, true);

        TriggerEffect_SetTechStatus(playerId, 53, (int) TechStatus.Obsolete); //wall i
        TriggerEffect_SetTechStatus(playerId, 54, (int) TechStatus.Obsolete); //wall ii
        TriggerEffect_SetTechStatus(playerId, 268, (int) TechStatus.Obsolete); //walls iii

        //CIV HANDLING
        if (UtilsCH_IsCivMatching(playerId, 5))
        {
            // A player matching civ 5 gets these three tower techs made obsolete instead of the
            // general tower techs; tech 302 is made obsolete in both branches.
            TriggerEffect_SetTechStatus(playerId, 1502, (int) TechStatus.Obsolete); //prosilioumTowerI
            TriggerEffect_SetTechStatus(playerId, 1503, (int) TechStatus.Obsolete); //prosilioumTowerII
            TriggerEffect_SetTechStatus(playerId, 1504, (int) TechStatus.Obsolete); //prosilioumTowerIII

            TriggerEffect_SetTechStatus(playerId, 302, (int) TechStatus.Obsolete); //mogontiacus
        }
        else
        {
            TriggerEffect_SetTechStatus(playerId, 57, (int) TechStatus.Obsolete); //tower i
            TriggerEffect_SetTechStatus(playerId, 58, (int) TechStatus.Obsolete); //tower ii
            TriggerEffect_SetTechStatus(playerId, 59, (int) TechStatus.Obsolete); //tower iii

            TriggerEffect_SetTechStatus(playerId, 302, (int) TechStatus.Obsolete); //mogontiacus
        }
    }

    private void ForcePlayerAgeUp(int playerId, int age, bool upgradeTech)
    {
        // The tech upgrade happens before the age check, so it still runs when age is below 1, and
        // only the trigger and effects are skipped.
        if (upgradeTech)
        {
            UtilsCH_UpgradeTech(playerId, new TechLevelSet(age));
        }

        if (age < 1)
        {
            return;
        }

        // The trigger name includes the age and the player, for example "..._Force_Age_4_P2". It
        // is created with MapTriggerType.Age3Acquired.
        CreateTrigger("UtilsSelmevo_Force_Age_" + age + "_P" + playerId, true, true, false, MapTriggerType.Age3Acquired,
                      false, false);

        // For age 4 on another civ, the age techs for ages 2, 3 and 4 are made obsolete. A civ 2
        // player breaks out before any effect is added, and a civ 5 player does too, but only when
        // age is 2.
        for (int i = 2; i <= age; ++i)
        {
            if (UtilsCH_IsCivMatching(playerId, 2) || ((age == 2) && UtilsCH_IsCivMatching(playerId, 5)))
            {
                break;
            }
            TriggerEffect_SetTechStatus(playerId, UtilsCH_GetAgeTechID(playerId, i), (int) TechStatus.Obsolete);
        }
    }

}
