/*
 * Applies client commands to a SportsmanState in strict serial order. ApplyCommands checks that a
 * packet holds consecutive serial numbers and passes each command to Process. Process skips
 * commands it has already applied, rejects gaps, advances the stored serial, and then runs the
 * handler for the first non-null payload field, usually through a module on Context. Context is
 * built in the constructor around this core, and modules reach the state through State. The class
 * also exposes the state as JSON and as bytes, and as a control hash that ignores the user id and
 * the command serial.
 */
using System;
using System.Linq;
using DraviBex.SharedLogicBase;
using System.Collections.Generic;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogic.States;
using Newtonsoft.Json;
using DraviBex.FencingSerialization;

namespace DraviBex.SharedLogic
{
  public class SharedLogicCore : SharedLogicAbstract<SportsmanState, Definitions, Command>
  {
    /// <summary>
    /// Holds every module that the dispatch in Process calls; it is created once in the constructor
    /// with a reference to this core.
    /// </summary>
    public Context Context;

    /// <summary>
    /// Internal view of the base class's state, so that modules in this assembly can read and
    /// change it directly.
    /// </summary>
    internal SportsmanState State
    {
      get { return _state; }
    }

    public override long LeaderboardPoints
    {
      get { return Context.MkTowerModule.LeaderbardPoints; }
    }

    public SharedLogicCore(SportsmanState state, Definitions defs) : base(state, defs)
    {
      Context = new Context(this);
    }

    /// <summary>
    /// Example: a packet with serials 5, 6 and 7 loops index over 5 to 7 and checks commands[0] to
    /// commands[2]. If the second command had serial 8, the packet is rejected at that point after
    /// command 5 has already been processed. An empty list returns at once.
    /// </summary>
    public override void ApplyCommands(List<object> commands)
    {
      if (commands.Count == 0)
        return;

      var firstCommand = (Command)commands[0];
      var serialNumber = firstCommand.SerialNumber;
      for (int index = serialNumber; index < serialNumber + commands.Count; index++)
      {
        // Every element is cast to Command, so an object of any other type throws an
        // InvalidCastException here.
        var command = (Command)commands[index - serialNumber];
        if (command.SerialNumber != index)
          throw new SharedLogicException(SharedLogicException.SharedLogicExceptionType.WRONG_COMMANDS_EXCEPTION,
            "Wrong commands order. Commands in packet: " + commands.Count + " 'for loop' index: " + index +
            " actual serial number: " + command.SerialNumber);

        Process(command);
      }
    }

    public override void Process(object commandObject)
    {
      var command = (Command)commandObject;
      // Commands at or below the stored serial are ignored, so a resent packet replays without
      // applying anything twice. Example: with the state at 6, command 6 returns here.
      if (_state.CommandSerialNumber >= command.SerialNumber)
        return;

      // With the state at 6, only serial 7 is accepted; serial 8 or higher means commands were
      // lost, and it throws.
      if (_state.CommandSerialNumber != command.SerialNumber - 1)
        throw new SharedLogicException(SharedLogicException.SharedLogicExceptionType.COMMANDS_LOSE_EXCEPTION,
          "Some commands were lost. State command serial number: " + _state.CommandSerialNumber +
          " current command serial number: " + command.SerialNumber);

      // The serial advances before the handler runs, so if a handler throws, the state still
      // counts this command as consumed.
      _state.CommandSerialNumber = command.SerialNumber;

      // Timestamp is read as ticks. A few handlers below receive the raw long instead: gender
      // choice, daily rewards, leaderboard entry and registration date.
      DateTime dateTime = new DateTime(command.Timestamp);
      // Only the first non-null payload in this chain's order is handled; any other payloads set
      // on the same command are ignored.
      if (command.CommandEnergyBuyFull != null)
      {
        switch (command.CommandEnergyBuyFull.EnergyType)
        {
          case EnergyType.Stamina:
            Context.Energy.BuyFullEnergy(dateTime);
            break;

          case EnergyType.PvpStamina:
            Context.PVPEnergy.BuyFullEnergy(dateTime);
            break;

          case EnergyType.MkTower:
            Context.MkEnergy.BuyFullEnergy(dateTime);
            break;
        }
      }
      else if (command.CommandEnergySpend != null)
      {
        var cmdEnergySpend = command.CommandEnergySpend;
        // Energy types that have no case here, MkTower among them, are spent with no effect.
        switch (cmdEnergySpend.EnergyType)
        {
          case EnergyType.Stamina:
            Context.Energy.Spend(dateTime, cmdEnergySpend.Amount);
            break;

          case EnergyType.PvpStamina:
            Context.PVPEnergy.Spend(dateTime, cmdEnergySpend.Amount);
            break;
        }
      }
      else if (command.CommandTournamentTryUpdate != null)
      {
        Context.PvpTournament.TryUpdateTournament();
      }
      else if (command.CommandTournamentProcessResults != null)
      {
        var cmdResults = command.CommandTournamentProcessResults;
        Context.PvpTournament.ProcessBattleResult(cmdResults.OpponentUid, cmdResults.Result);
      }
      else if (command.CommandPvpProcessResults != null)
      {
        Context.CampaignModule.ProcessResults(command.CommandPvpProcessResults, dateTime);
        // Campaign results for a battle are applied before quest progress for the same battle.
        Context.QuestModule.ProcessResults(command.CommandPvpProcessResults, dateTime);
      }
      else if (command.CommandReplacePveEvent != null)
      {
        Context.CampaignModule.ReplaceEvent(command.CommandReplacePveEvent, dateTime);
      }
      else if (command.CommandResetCampaignStep != null)
      {
        Context.CampaignModule.ResetCampaignStep(command.CommandResetCampaignStep);
      }
      else if (command.CommandSetActionActive != null)
      {
        var cmd = command.CommandSetActionActive;
        // An action that was never opened is added inactive first, so the slot swap below handles
        // it like any other.
        var newAction = State.OpenedActions.FirstOrDefault(action => action.Type == cmd.ActionType);
        if (newAction == null)
        {
          newAction = new BattleActionState() { IsActivated = false, Type = cmd.ActionType };
          State.OpenedActions.Add(newAction);
        }
        // First throws if no definition matches the action type.
        var newActionDef = Defs.ActionDefs.First(x => x.Type == newAction.Type);
        //old active action with the same slot
        var oldAction = State.OpenedActions.First(action => action.IsActivated && newActionDef.Slot == Defs.ActionDefs.First(x => x.Type == action.Type).Slot);
        // The old action is deactivated before the new one is activated. When the requested action
        // is already the active one, both names point to the same object, so it ends up active.
        oldAction.IsActivated = false;
        newAction.IsActivated = true;
      }
      else if (command.CommandSetGender != null)
      {
        var cmdCharacter = command.CommandSetGender;
        State.Character = cmdCharacter.Gender;
        // Choosing a gender also sets the first daily-reward stamp from the raw timestamp.
        Context.DailyRewardsModule.SetFirstStamp(command.Timestamp);
      }
      else if (command.CommandChangeCustomization != null)
      {
        var cmd = command.CommandChangeCustomization;
        Context.CustomizationModule.SetCustomization(cmd.Part, cmd.Id, cmd.Color, dateTime);
        Context.QuestModule.OnChangeCustomization(dateTime);
      }
      else if (command.CommandBuyProperty != null)
      {
        var cmd = command.CommandBuyProperty;
        Context.PropertyModule.BuyProperty(cmd.PropertyId);
      }
      else if (command.CommandChangeWeapon != null)
      {
        var cmd = command.CommandChangeWeapon;
        Context.WeaponModule.ActiveWeapon = cmd.WeaponId;
      }
      else if (command.CommandAddNewNotification != null)
      {
        Context.NotificationModule.AddNotification(command.CommandAddNewNotification);
      }
      else if (command.CommandUnlockAll != null)
      {
        // Each part of this command is independent: unlocking and result processing are optional,
        // while both currency grants always run, even when their amounts are zero.
        if(command.CommandUnlockAll.unlockAll)
          Context.LockerModule.DebugUnlockAll();

        if(command.CommandUnlockAll.CommandPvpProcessResults != null)
          Context.CampaignModule.ProcessResults(command.CommandUnlockAll.CommandPvpProcessResults, dateTime);

        Context.MoneyModule.AddIngame(command.CommandUnlockAll.ingameAmount);
        Context.MoneyModule.AddReal(command.CommandUnlockAll.realAmount);
      }
      else if (command.CommandRerollQuests != null)
      {
        Context.QuestModule.DebugRerollQuests(dateTime);
      }
      else if (command.CommandRegistration != null)
      {
        var cmdRegistration = command.CommandRegistration;
        Context.PlayerIdentity.Register(cmdRegistration);
      }
      else if (command.CommandSetBanner != null)
      {
        var cmdSetBanner = command.CommandSetBanner;
        Context.BannerModule.SetBanner(cmdSetBanner.BannerId);
      }
      else if (command.CommandDeleteQuest != null)
      {
        var cmdDeleteQuest = command.CommandDeleteQuest;
        Context.QuestModule.ReplaceQuestOnNewRandom(cmdDeleteQuest.QuestId, dateTime);
      }
      else if (command.CommandCompleteQuest != null)
      {
        var cmdCompleteQuest = command.CommandCompleteQuest;
        Context.QuestModule.CompleteQuest(cmdCompleteQuest.QuestId, dateTime);
      }
      else if (command.CommandIncreaseQuestCompletedNumber != null)
      {
        var cmdIncrement = command.CommandIncreaseQuestCompletedNumber;
        Context.QuestModule.IncreaseCompletedNumber(cmdIncrement.QuestId, cmdIncrement.Increment);
      }
      else if (command.CommandQuestRegisterBattleAction != null)
      {
        var cmdAction = command.CommandQuestRegisterBattleAction;
        Context.QuestModule.RegisterBattleAction(cmdAction.LevelId, cmdAction.ActionType, cmdAction.IsFirst, dateTime);
      }
      else if (command.CommandRegisterBlock != null)
      {
        var cmdAction = command.CommandRegisterBlock;
        Context.QuestModule.RegisterBlock(cmdAction.LevelId, cmdAction.CountOfBlocks, dateTime);
      }
      else if (command.CommandClearOldLevelId != null)
      {
        // Clears the old id link and its prize experience on every level in the list.
        for (int index = 0; index < _state.Levels.Count; index++)
        {
          _state.Levels[index].OldId = null;
          _state.Levels[index].OldPrizeExp = 0;
        }
      }
      else if (command.CommandSetPvpState != null)
      {
        Context.PvpModule.SaveState(command.CommandSetPvpState.PvpState);
      }
      else if (command.CommandSetFacebookOpponentId != null)
      {
        Context.PvpModule.SetFacebookOpponent(command.CommandSetFacebookOpponentId.FacebookId);
      }
      else if (command.CommandSetStyle != null)
      {
        var cmdStyle = command.CommandSetStyle;
        Context.StyleModule.SetCurrentStyle(cmdStyle.StyleId);
      }
      else if (command.CommandBuyMoney != null)
      {
        Context.MoneyModule.BuyMoneyPacket(command.CommandBuyMoney.PacketId);
      }
      else if (command.CommandTutorInfoPassed != null)
      {
        Context.TutorialModule.SetTutorialInfoPassed(command.CommandTutorInfoPassed.Flag);
      }
      else if (command.CommandMessageEventReceived != null)
      {
        Context.CampaignModule.SetMessageEventReceived(command.CommandMessageEventReceived.MessageEventId);
      }
      else if (command.CommandActionLearned != null)
      {
        Context.TutorialModule.SetActionLearned(command.CommandActionLearned.Flag);
      }
      else if (command.CommanPvpUpdateTournament != null)
      {
        Context.PvpModule.UpdateCurrentTournamentId(dateTime);
      }
      else if (command.CommandClubStartMission != null)
      {
        var cmdClubStartMission = command.CommandClubStartMission;
        Context.ClubModule.StartMission(cmdClubStartMission.MissionId, cmdClubStartMission.Friends, dateTime);
      }
      else if (command.CommandClubGiveRevenue != null)
      {
        var cmdClubGiveRevenue = command.CommandClubGiveRevenue;
        Context.ClubModule.GiveRevenue(cmdClubGiveRevenue.MissionId, dateTime);
      }
      else if (command.CommandClubCompleteMission != null)
      {
        var cmdClubCompleteMission = command.CommandClubCompleteMission;
        Context.ClubModule.CompleteMission(cmdClubCompleteMission.MissionId);
      }
      else if (command.CommandClubUpdateAvailableMissions != null)
      {
        Context.ClubModule.UpdateAvailableMissions(null);
      }
      else if (command.CommandFacebookLogin != null)
      {
        Context.PlayerIdentity.SetFacebookId(command.CommandFacebookLogin.FacebookId, dateTime);
      }
      else if (command.CommandPlayGamesLogin != null)
      {
        Context.PlayerIdentity.SetPlayGamesId(command.CommandPlayGamesLogin.PlayGamesUserId, dateTime);
      }
      else if (command.CommandGameCenterLogin != null)
      {
        Context.PlayerIdentity.SetGameCenterId(command.CommandGameCenterLogin.GameCenterUserId, dateTime);
      }
      else if (command.CommandClubRemoveMissionsWithFriends != null)
      {
        Context.ClubModule.RemoveAllMissionsWithHumans();
      }
      else if (command.CommandSetEventTypePlayed != null)
      {
        // Both calls can run for one command: the level-specific update when CurrentLevel is set,
        // and then the type-only update when the type is ContestPractice.
        if (!string.IsNullOrEmpty(command.CommandSetEventTypePlayed.CurrentLevel))
          Context.CampaignModule.SetEventTypePlayed(command.CommandSetEventTypePlayed);
        if (command.CommandSetEventTypePlayed.EventType == CampaignEventType.ContestPractice)
          Context.CampaignModule.SetEventTypePlayed(CampaignEventType.ContestPractice);
      }
      else if (command.CommandSetMenuVisited != null)
      {
        Context.PlayerIdentity.SetMenuVisited(command.CommandSetMenuVisited.MenuId);
      }
      else if (command.CommandSetItemSpotted != null)
      {
        Context.PlayerIdentity.SetItemSpotted(command.CommandSetItemSpotted.ItemId);
      }
      else if (command.CommandSetTierUnlockSequence != null)
      {
        Context.PlayerIdentity.SetTierUnlockSequence(command.CommandSetTierUnlockSequence.IsSequenceActive);
      }
      else if (command.CommandGetQuestRevenue != null)
      {
        var cmdGetQuestRevenue = command.CommandGetQuestRevenue;
        Context.QuestModule.GetQuestRevenue(cmdGetQuestRevenue.QuestId, dateTime);
      }
      else if (command.CommandRefreshCampaignEvents != null)
      {
        Context.CampaignModule.RefreshEvents(dateTime);
      }
      else if (command.CommandRegisterSuperFastAttack != null)
      {
        Context.QuestModule.CheckSuperFastAttack(command.CommandRegisterSuperFastAttack.Counter, dateTime);
      }
      else if (command.CommandClaimDailyReward != null)
      {
        Context.DailyRewardsModule.TryGiveDailyReward(command.Timestamp);
      }
      else if (command.CommandSetLastVisitedTournamentId != null)
      {
        State.LastVisitedTournamentId = command.CommandSetLastVisitedTournamentId.TournamentId;
      }
      else if (command.CommandDebugDailyReward != null)
      {
        Context.DailyRewardsModule.DebugGiveDailyReward(command.Timestamp);
      }
      else if (command.CommandSetStatisticFlag != null)
      {
        int flag = command.CommandSetStatisticFlag.Flag;
        // A flag is added only if it is not already present, so StatisticFlags holds no
        // duplicates.
        if(!_state.StatisticFlags.Contains(flag)){
          _state.StatisticFlags.Add(flag);
        }
      }
      else if (command.CommandInviteFriendToClub != null)
      {
        Context.QuestModule.OnInviteFriendToClub(dateTime);
      }
      else if (command.CommandCheckClubFriendsCount != null)
      {
        Context.QuestModule.CheckClubFriendsCount(command.CommandCheckClubFriendsCount.FriendCount, dateTime);
      }
      else if (command.CommandCompleteQuestUseFocus != null)
      {
        var cmdCompleteQuestUseFocus = command.CommandCompleteQuestUseFocus;
        Context.QuestModule.CheckQuestUseFocus(cmdCompleteQuestUseFocus.CounterOfUseFocus, dateTime);
      }
      else if (command.CommandRegisterQuestNonStopAttack != null)
      {
        Context.QuestModule.RegisterQuestNonStopAttack(dateTime);
      }
      else if (command.CommandSetColor != null)
      {
        var cmdSetColor = command.CommandSetColor;
        Context.PropertyModule.SetPropertyAsOwned(cmdSetColor.ColorPropertyId);
      }
      else if (command.CommandProcessStateVersion != null)
      {
        Context.StateVersionModule.ProcessState(dateTime);
      }
      else if (command.CommandResetEnergySpentTimestamp != null)
      {
        Context.Energy.ResetSpentTimestamp(dateTime);
        Context.PVPEnergy.ResetSpentTimestamp(dateTime);
      }
      else if (command.CommandOverrideUserId != null)
      {
        Context.PlayerIdentity.OverrideUserId(command.CommandOverrideUserId.NewId);
      }
      else if (command.CommandResetShowed != null)
      {
        Context.WinStatisticsModule.StatisticsResetShowed = true;
      }
      else if (command.CommandMkTowerStarted != null)
      {
        Context.MkTowerModule.StartContest(dateTime);
      }
      else if (command.CommandGetEnergy != null)
      {
        // Unlike the spend switch above, this switch throws on an energy type it does not list.
        switch (command.CommandGetEnergy.EnergyType)
        {
          case EnergyType.Stamina:
            Context.Energy.AddEnergy(command.CommandGetEnergy.Amount);
            break;

          case EnergyType.PvpStamina:
            Context.PVPEnergy.AddEnergy(command.CommandGetEnergy.Amount);
            break;

          case EnergyType.MkTower:
            Context.MkEnergy.AddEnergy(command.CommandGetEnergy.Amount);
            break;

          default:
            throw new Exception("Invalid EnergyType");
        }
      }
      else if (command.CommandMkBattleStarted != null)
      {
        Context.MkTowerModule.BattleStarted();
      }
      else if (command.CommandEnteredLeaderboardScreen != null)
      {
        Context.MkTowerModule.EnteredMkTower(command.Timestamp);
      }
      else if (command.CommandAdvertisementForMkEnergy != null)
      {
        Context.AdvertisementModule.SpendAdvertisementForMkEnergy(dateTime);
      }
      else if (command.CommandRemoveNotificationToIndex != null)
      {
        Context.NotificationModule.RemoveNotification(command.CommandRemoveNotificationToIndex.index);
      }
      else if (command.CommandPlayerRegistrationDate != null)
      {
        State.RegistrationDate = command.Timestamp;
      }
      else if (command.CommandCleanPlayerFightStaticTier != null)
      {
        // Passes the state's own TierFightStatistics to the statistics module.
        Context.PlayerStatisticsModule.CleanStatFight(State.TierFightStatistics);
      }
      else if (command.CommandNewLevelAnimationPassed != null)
      {
        Context.CampaignModule.IsNewEventUnlocked = false;
      }
      else
      {
        // Reached when no known payload is set, so a command with an empty or unknown body is
        // rejected after its serial has already been consumed.
        throw new InvalidOperationException("Invalid command " + commandObject);
      }
    }

    public override string StateInJson()
    {
      // Serializes the whole state with Newtonsoft.Json as indented text.
      return JsonConvert.SerializeObject(_state, Newtonsoft.Json.Formatting.Indented);
    }

    public override int CommandSerialNumber
    {
      get { return _state.CommandSerialNumber; }
    }

    public override byte[] SerializedState
    {
      // Computed by FencingSerializer from the current state on every read.
      get { return FencingSerializer.Serialize(_state); }
    }

    /// <summary>
    /// UserId and CommandSerialNumber are zeroed while the base hash is computed and then put back,
    /// so states that differ only in owner or command count hash the same. Example: user 42 at
    /// serial 10 and user 7 at serial 3 with otherwise equal data give equal results.
    /// </summary>
    public override int GetStateControlHash()
    {
      var userId = State.UserId;
      State.UserId = 0;

      var commandSerialNumber = State.CommandSerialNumber;
      State.CommandSerialNumber = 0;

      var result = base.GetStateControlHash();

      State.UserId = userId;
      State.CommandSerialNumber = commandSerialNumber;
      return result;
    }
  }
}
