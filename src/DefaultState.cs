/*
 * Builds a brand-new SportsmanState for a player from the game definitions alone, without touching
 * any module. It seeds currency, character, starting battle actions, first-tier campaign levels,
 * four energy pools, an Elo rating, quests, one mission per open club slot, default equipment,
 * spotted items and the current save version. It needs at least one entry in LevelTiers and in
 * Styles, and it throws if an open club slot has no mission.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.States;
using DraviBex.SharedLogic.Defs;
using DraviBex.FencingSerialization;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic
{
  public static class DefaultState
  {
    public const int DefaultMkAmount = 3;
    public const int DefaultAdvertisementAmount = 1;
    public static SportsmanState CreateDefaultState(Definitions defs, int userId)
    {
      var s = new SportsmanState();

      // Real currency starts at DefaultMkAmount (3), which is the same constant used for the
      // starting MkEnergy below.
      s.Real = DefaultMkAmount;
      s.Character = PlayerChar.Man;

      //Add default actions
      foreach (var actionDef in defs.ActionDefs.Where(actionDef => actionDef.IsInitialAction))
      {
        // Only actions flagged IsInitialAction are opened, and each one starts activated.
        s.OpenedActions.Add(new BattleActionState() { IsActivated = true, Type = actionDef.Type });
      }

      //add default campaign level
      var firstTier = defs.LevelTiers[0];
      // Only levels in the tier of the first LevelTiers entry are added; indexing [0] throws on an
      // empty list.
      var firstTierLevels = defs.LevelDefs.Where(x => x.Tier == firstTier.Tier);
      foreach (var levelDef in firstTierLevels)
      {
        // Only the level whose id equals "test1" starts as Passed, and every other first-tier
        // level starts as CurrentActive.
        s.Levels.Add(new CampaignLevelState() { Id = levelDef.Id, EventState = levelDef.Id == "test1" ? EventState.Passed : EventState.CurrentActive, CurrenLevel = levelDef.Level });
      }

      //create energy states
      s.Energy = new EnergyState() { Amount = 0, LastSpentTimestamp = 0 };
      s.PVPEnergy = new EnergyState() { Amount = 0, LastSpentTimestamp = 0 };
      // Stamina and PvP energy start empty, while MkEnergy and AdvertisementEnergy start at their
      // constants, 3 and 1.
      s.MkEnergy = new EnergyState() { Amount = DefaultMkAmount, LastSpentTimestamp = 0 };
      s.AdvertisementEnergy = new EnergyState() { Amount = DefaultAdvertisementAmount, LastSpentTimestamp = 0 };

      s.TournamentData = new PvpTournamentData();
      s.TournamentRating = new EloPlayer()
      {
        PlayedGames = 0,
        Rating = 400
      };

      s.UserId = userId;
      s.RandomSeed = 0;

      //Add available quests
      foreach (var questDef in defs.Quests)
      {
        if (questDef.AddToDefaultState)
        {
          var quest = new QuestState() { Id = questDef.Id };
          // Quests of type FIFFForceProgress start with one completion already counted.
          if (questDef.QuestType == QuestType.FIFFForceProgress)
            quest.Completed = 1;
          s.QuestState.Add(quest);
        }
      }

      // Only slots with a null or empty LockerId count as open at start, and each gets the first
      // matching mission in definition order.
      var slots = defs.ClubMissionSlots.Where(x => string.IsNullOrEmpty(x.LockerId)).ToArray();
      for (int index = 0; index < slots.Length; index++)
      {
        var slot = slots[index];
        var availableMissions = defs.ClubMission.Where(x => x.SlotId == slot.Id).ToArray();
        if (availableMissions.Length == 0)
        {
          throw new Exception("Not enough club missions for start");
        }
        var firstMission = availableMissions[0];
        s.ClubMissionStates.Add(new ClubMissionState(){
          Id = firstMission.Id,
        });
      }

      s.EquippedWeapon = "foil_05";
      s.QuestLogicData = new QuestLogicData() { LastGameResult = EloRatingGameResult.MatchPlayed };


      s.PvpState = new PvpState();

      s.CurrentTournamentId = "first_tournament";

      // First() throws if Styles is empty.
      s.CurrentActionsSetId = defs.Styles.First().Id;

      s.Country = "fie";
      s.HomeCountry = "fie";
      s.Banner = "fie";

      s.SpottedItems.AddRange(new[]{
        "RussianFlagHelmet_Man",
        "RussianFlagJacket_Man",
        "RussianFlagLegs_Man",

        "RussianFlagHelmet_Woman",
        "RussianFlagJacket_Woman",
        "RussianFlagLegs_Woman",

        "foil_05",
        "fie",
      });

      s.Version = Modules.StateVersionModule.CURRENT_SAVE_VERSION;
      s.NewLevelUnlocked = true;

      return s;
    }
  }
}
