/*
 * Applies the outcome of campaign, PvP and tournament fights to the shared game state, and tracks
 * which campaign events are active, waiting or passed. ProcessResults is the central path: it
 * fires the notification callbacks, records statistics, pays revenue from GetRevenue and perk
 * coefficients, adjusts skill points, marks levels passed and opens the next event, tier or
 * blocked level. All level bookkeeping goes through State.Levels, where list order matters because
 * a replacement event is inserted at the index of the event it replaces. LevelStates merges that
 * list with default states for every level definition. Random replacement prefers the event type
 * with the highest entry in State.CampaignEventWeights, then lowers that weight so other types are
 * favoured next time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.SharedLogicBase;
using DraviBex.SharedLogic.Defs;
using S = DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules {
    public class CampaignModule {
		/// <summary>
		/// These coefficients scale revenue in GetRevenue: a loss keeps 20 percent, a draw 50
		/// percent, and a replay of an already passed level 50 percent. Replay and loss multiply,
		/// so a lost replay of a level paying 100 gives round(round(100 * 0.5) * 0.2) = 10.
		/// </summary>
		const float LooseRevenueCoeff = 0.2f;
		const float DrawRevenueCoeff = 0.5f;
		const float ReplayRevenueCoeff = 0.5f;

		private readonly SharedLogicCore _sharedLogicCore;

		/// <summary>
		/// Backed directly by State.NewLevelUnlocked, so the flag persists with the state; this
		/// class only ever sets it to true, whenever it activates a new event.
		/// </summary>
		public bool IsNewEventUnlocked {
			get { return _sharedLogicCore.State.NewLevelUnlocked; }
			set { _sharedLogicCore.State.NewLevelUnlocked = value; }
		}

		/// <summary>
		/// Each callback starts as a no-op lambda, so it can be invoked without a null check;
		/// because these are public fields, assigning with = replaces the handler, while += adds to
		/// it.
		/// </summary>
		public Action<string> OnLockerUnlocked = s => { };
		public Action<string> OnPropertyOwned = s => { };
		public Action<DateTime> OnEventCompleted = s => { };
		public Action<S.EloRatingGameResult> OnPostBattleMessage = x => { };
		public Action<S.CampaignTier, DateTime> NewCityUnlocked = (s, dateTime) => { }; 
		public Action<string> OnUnlockCampaignEvent = x => { };

		private readonly PerkModule _perkModule;

		public CampaignModule(SharedLogicCore sharedLogicCore, PerkModule perkModule) {
			_sharedLogicCore = sharedLogicCore;
			_perkModule = perkModule;
		}

		#region Messages

		/// <summary>
		/// Every level definition matching the command's tier and ladder step goes back to
		/// WaitForUnlock, except the state with id "test1", which becomes CurrentActive.
		/// LevelStates yields a default state for levels not yet saved, and SaveLevelState appends
		/// such a state to State.Levels.
		/// </summary>
		internal void ResetCampaignStep(S.CommandResetCampaignStep cmd) {
			foreach (var definition in _sharedLogicCore.Defs.LevelDefs) {
				if(definition.Tier==cmd.Tier && definition.LadderStep==cmd.Step) {
					var levelState = LevelStates.First(x => x.Id == definition.Id);
					if (levelState.Id != "test1") {
						levelState.EventState = S.EventState.WaitForUnlock;
					} else {
						levelState.EventState = S.EventState.CurrentActive;
					}
					SaveLevelState(levelState);
				}
			}
			
		}

		/// <summary>
		/// Duplicates are ignored, so ReceivedMessageEvents holds each id at most once.
		/// </summary>
		internal void SetMessageEventReceived(string messageEventId) {
			if (!_sharedLogicCore.State.ReceivedMessageEvents.Contains(messageEventId))
				_sharedLogicCore.State.ReceivedMessageEvents.Add(messageEventId);
		}

		/// <summary>
		/// Revenue is computed before MarkLevelPassed runs, so the replay coefficient applies only
		/// if the level had been passed before this fight. Tournament fights return early after
		/// reporting to MkTowerModule, skipping level progression and the campaign fight statistics
		/// at the end.
		/// </summary>
		internal void ProcessResults(S.CommandPvpProcessResults cmd, DateTime timestamp) {
			var levelDef = _sharedLogicCore.Defs.LevelDefsById[cmd.CurrentLevel];
			// May be null if the level was never saved; then only the pass-and-unlock block
			// further down is skipped.
			var state = _sharedLogicCore.State.Levels.FirstOrDefault(x => x.Id == cmd.CurrentLevel);

			var money = _sharedLogicCore.Context.MoneyModule;

			if (OnPostBattleMessage != null) {
				OnPostBattleMessage(cmd.Result);
			}

			//Final duel should not increase win count
			if (levelDef.CampaignSection != S.CampaignSection.FinalDuel) {
				_sharedLogicCore.Context.WinStatisticsModule.RegisterGame(cmd.Result == S.EloRatingGameResult.Win, levelDef.CampaignSection);
				_sharedLogicCore.Context.PlayerStatisticsModule.BattleFinished(_sharedLogicCore.Context.WeaponModule.ActiveWeapon, _sharedLogicCore.Context.StyleModule.CurrentStyleGroup);
			}

			var currentEvent = _sharedLogicCore.State.Levels.FirstOrDefault(x => x.Id == levelDef.Id);

			// currentCampaignCompleted is true for a saved Campaign or Bossfight level. For those
			// sections isCampaign additionally needs CurrentActive, while any other section
			// qualifies as soon as its state exists. Example: replaying a passed Campaign level
			// gives false, so no property or locker rewards; a saved Pvp level gives true.
			var currentCampaignCompleted = ((currentEvent != null) && (levelDef.CampaignSection == S.CampaignSection.Campaign || levelDef.CampaignSection == S.CampaignSection.Bossfight));
			var isCampaign = (currentEvent != null) && ((currentEvent.EventState == S.EventState.CurrentActive && currentCampaignCompleted)
							|| (!currentCampaignCompleted));

			if (isCampaign && cmd.Result == S.EloRatingGameResult.Win) {
				// First-completion rewards: the revenue's property, if it has one, becomes owned
				// and listeners are told. Lockers tied to this mission that are still locked are
				// only reported through OnLockerUnlocked; this method does not change them.
				var revenue = _sharedLogicCore.Defs.Revenues.Find(item => item.Id == levelDef.RevenueId);
				if (!string.IsNullOrEmpty(revenue.PropertyId)) {
					_sharedLogicCore.Context.PropertyModule.SetPropertyAsOwned(revenue.PropertyId);
					OnPropertyOwned(revenue.PropertyId);
				}
				var lockers = _sharedLogicCore.Defs.LockerDefs.FindAll(x => x.MissionId == levelDef.Id);
				foreach (var locker in lockers) {
					if (_sharedLogicCore.Context.LockerModule.IsLocked(locker.Id)) {
						OnLockerUnlocked(locker.Id);
					}
				}

				lockers.Clear();

				// Completion is signalled only for Campaign or Bossfight events that were the
				// active one.
				if (currentCampaignCompleted && currentEvent.EventState == S.EventState.CurrentActive){
					OnEventCompleted(timestamp);
				}
			}

			if (cmd.Result == S.EloRatingGameResult.Win) {
				if (levelDef.CampaignSection != S.CampaignSection.FinalDuel) {
					_sharedLogicCore.Context.WinStatisticsModule.RegisterWinWithStyleGroup(_sharedLogicCore.Context.StyleModule.CurrentStyleGroup);
				}
			}

			var battleRevenue = GetRevenue(cmd.Result, cmd.CurrentLevel);

			// Each player hit pays the ReflectedHits perk value in ingame money, truncated to int;
			// for example, 7 hits with a value of 1.5 add 10.
			var coefficient = _sharedLogicCore.Context.PerkModule.GetPercCoeff(S.PerkType.ReflectedHits);
			if (coefficient != null && cmd.PlayerHits > 0) {
				_sharedLogicCore.Context.MoneyModule.AddIngame((int) (cmd.PlayerHits * coefficient.Value));
			}

			// A Pvp win or loss pays through QuestModule.GiveRevenue, plus a flat AzzurraFight
			// perk amount. A Pvp draw and every other section take the else branch, which adds
			// ingame money plus the flawless bonus, and real currency, straight to MoneyModule.
			if (levelDef.CampaignSection == S.CampaignSection.Pvp && (cmd.Result == S.EloRatingGameResult.Win || cmd.Result == S.EloRatingGameResult.Loss)) {
				_sharedLogicCore.Context.QuestModule.GiveRevenue(battleRevenue, timestamp);

				var azzurraFightCoeff = _sharedLogicCore.Context.PerkModule.GetPercCoeff(S.PerkType.AzzurraFight);
				if (azzurraFightCoeff != null) {
					_sharedLogicCore.Context.MoneyModule.AddIngame((int) azzurraFightCoeff.Value);
				}
			} else {
				var flawlessVictoryRevenue = GetFlawlessVictoryRevenueBonus(levelDef, cmd.Result, cmd.OpponentHits, cmd.OpponentPoints);

				money.AddIngame(battleRevenue.Ingame + flawlessVictoryRevenue);
				money.AddReal(battleRevenue.Real);
			}

			if (levelDef.CampaignSection != S.CampaignSection.FinalDuel) {
				// Style experience comes from the tier GetCurrentTierDef reports, not from the
				// fought level's tier; any result other than a win, a draw included, earns
				// LooseStyleExp.
				var currentTier = GetCurrentTierDef();
				var styleExp = cmd.Result == S.EloRatingGameResult.Win ? currentTier.WinStyleExp : currentTier.LooseStyleExp;
				_sharedLogicCore.Context.StyleModule.AddExpToCurrentStyleGroup(styleExp);
			}

			var currentCampaignWon =   cmd.Result == S.EloRatingGameResult.Win && levelDef.CampaignSection == S.CampaignSection.Campaign;

			// A boss win marks the boss passed. Only the first pass, when the previous state was
			// CurrentActive, opens the next tier, swaps in a blocked level and fires
			// NewCityUnlocked. It also starts the unlock-tier sequence unless the boss's tier is
			// the last non-hidden entry in LevelTiers.
			if (cmd.Result == S.EloRatingGameResult.Win && levelDef.CampaignSection == S.CampaignSection.Bossfight) {
				S.EventState bossPastState;
				MarkLevelPassed(cmd.CurrentLevel, out bossPastState);

				if (bossPastState == S.EventState.CurrentActive) {
					TryUnlockNextTierEvents(levelDef);
					TryUnlockBlockedLevel(levelDef);
					
					NewCityUnlocked(levelDef.Tier, timestamp);

					var lastTier = _sharedLogicCore.Defs.LevelTiers.Last(x => !x.Hidden).Tier;
					if (levelDef.Tier != lastTier) {
						_sharedLogicCore.State.IsUnlockTierSequenceActive = true;
					}
				}
			}

			// Pvp fights move PvpSkillPoints. Tournament results go to MkTowerModule and the
			// method returns. All other sections go through the PVE difficulty update.
			if (levelDef.CampaignSection == S.CampaignSection.Pvp) {
				ProcessPvpPlayerSkill(cmd);
			} else if (levelDef.CampaignSection == S.CampaignSection.Tournament) {
				if (cmd.Result == S.EloRatingGameResult.Win) {
					// The score passed on is the larger of the player's points and hits.
					_sharedLogicCore.Context.MkTowerModule.ContestWon(
						IsFlawlessVictory(cmd.OpponentPoints, cmd.OpponentHits),
						Math.Max(cmd.PlayerPoints, cmd.PlayerHits),
						cmd.Blocks,
						timestamp
					);
				} else {
					_sharedLogicCore.Context.MkTowerModule.ContestDefeat();
				}
				return;
			} else {
				ProcessPvePlayerSkill(levelDef, cmd);
			}

			// Campaign wins, and FinalDuel fights with any result, mark the level passed. Only on
			// a first pass is the saved state whose CurrenLevel is one higher activated. Levels
			// that exist only as LevelStates defaults are not found here.
			if (currentCampaignWon || levelDef.CampaignSection == S.CampaignSection.FinalDuel) {
				if (state != null) {
					S.EventState pastState;
					MarkLevelPassed(cmd.CurrentLevel, out pastState);

					if (pastState == S.EventState.CurrentActive) {
						var nextEvent = _sharedLogicCore.State.Levels.FirstOrDefault(x => x.CurrenLevel == state.CurrenLevel + 1);
						if (nextEvent != null) {
							OnUnlockCampaignEvent(nextEvent.Id);
							nextEvent.EventState = S.EventState.CurrentActive;
							SaveLevelState(nextEvent);
							IsNewEventUnlocked = true;
						}

						// The position in State.Levels is kept so that, at the end of a
						// multi-stage series, a random event can take the passed stage's slot.
						var passedLevelIndex = _sharedLogicCore.State.Levels.IndexOf(state);
						if (levelDef.IsMultiStaged(_sharedLogicCore.Defs)) {
							TryMarkStageSeriePassed(levelDef, passedLevelIndex);
						}
					}
				}
			}

			// Every Campaign or Bossfight fight counts through FightAdded. In the Reutlingen and
			// Chateaux tiers, non-boss fights also record their result, and Reckoning events count
			// as a boss try.
			var campaignFight = levelDef.CampaignSection == S.CampaignSection.Campaign || levelDef.CampaignSection == S.CampaignSection.Bossfight;
			var firstTiersFight = levelDef.Tier == S.CampaignTier.Reutlingen || levelDef.Tier == S.CampaignTier.Chateaux;
			if (campaignFight) {
				_sharedLogicCore.Context.PlayerStatisticsModule.FightAdded();

				if (firstTiersFight) {
					if (levelDef.CampaignSection != S.CampaignSection.Bossfight)
						_sharedLogicCore.Context.PlayerStatisticsModule.CampaingFight(cmd.Result);

					if (levelDef.EventType == S.CampaignEventType.Reckoning)
						_sharedLogicCore.Context.PlayerStatisticsModule.AddTryBossWin();
				}
			}
		}

		/// <summary>
		/// A win adds PointsPerWin, a loss adds PointsPerDefeat, and a draw adds nothing; the total
		/// is clamped to 0..100, so 98 plus 5 gives 100.
		/// </summary>
		private void ProcessPvpPlayerSkill(S.CommandPvpProcessResults cmd) {
			var skillDef = _sharedLogicCore.Context.PlayerSkillModule.CurrentPvpSkillDef;

			float points = 0;
			if (cmd.Result == S.EloRatingGameResult.Win)
				points = skillDef.PointsPerWin;
			else if (cmd.Result == S.EloRatingGameResult.Loss)
				points = skillDef.PointsPerDefeat;

			_sharedLogicCore.State.PvpSkillPoints += points;
			_sharedLogicCore.State.PvpSkillPoints = LordaraMathf.Clamp(_sharedLogicCore.State.PvpSkillPoints, 0, 100);
		}

		/// <summary>
		/// Skipped for FinalDuel, Pvp and OneWeapon events. Points are scaled by an event-type
		/// modifier and clamped to 0..100. If that moves the skill level, points reset: on a rise
		/// to the new definition's MinPointsToActivate plus 1.5 times abs(PointsPerDefeat), on a
		/// drop to MinPointsToActivate. Example: a new level with 40 and -4 gives 46.
		/// </summary>
		private void ProcessPvePlayerSkill(CampaignLevelDef levelDef, S.CommandPvpProcessResults cmd) {
			var validEvent = levelDef.CampaignSection != S.CampaignSection.FinalDuel
				&& levelDef.CampaignSection != S.CampaignSection.Pvp
				&& levelDef.EventType != S.CampaignEventType.OneWeapon;
			if (!validEvent)
				return;

			var skillDef = _sharedLogicCore.Context.PlayerSkillModule.CurrentPveSkillDef;

			var oldPoints = _sharedLogicCore.State.DifficultySkillPoints;
			var oldSkillLevel = _sharedLogicCore.Context.PlayerSkillModule.CurrentPveSkillLevel;

			float points = 0;
			if (cmd.Result == S.EloRatingGameResult.Win)
				points = skillDef.PointsPerWin;
			else if (cmd.Result == S.EloRatingGameResult.Loss)
				points = skillDef.PointsPerDefeat;

			// Задает цену фиксированную для каждого типа боя. 
			switch (levelDef.EventType) {
				case S.CampaignEventType.Regular:
				case S.CampaignEventType.Reckoning:
				case S.CampaignEventType.ReducedWeight:
				case S.CampaignEventType.MultiStageRegular:
					points *= skillDef.RegularEventModifier;
					break;
				case S.CampaignEventType.Sabre:
					points *= skillDef.SabreEventModifier;
					break;
				case S.CampaignEventType.OneTouch:
					points *= skillDef.OneTouchEventModifier;
					break;
				// SabreOneTouch shares the OneTouch modifier.
				case S.CampaignEventType.SabreOneTouch:
					points *= skillDef.OneTouchEventModifier;
					break;
				case S.CampaignEventType.InfiniteHits:
					points *= skillDef.InfiniteHitsEventModifier;
					break;
				// These types earn no skill points; any event type not listed in this switch keeps
				// its unscaled points.
				case S.CampaignEventType.OneWeapon:
				case S.CampaignEventType.DamageCap:
				case S.CampaignEventType.HitsSpeedScoreCap:
				case S.CampaignEventType.ExtraLongSabreArm:
				case S.CampaignEventType.ZeroTolerance:
				case S.CampaignEventType.EPeeClock:
				case S.CampaignEventType.SchneidersGame:
				case S.CampaignEventType.SbireGame:
				case S.CampaignEventType.ExtraLongTouch:
				case S.CampaignEventType.MultiStageHardGoing:
				case S.CampaignEventType.MultiStageAggresive:
				case S.CampaignEventType.MultiStageDefensive:
				case S.CampaignEventType.ChooseYourWeapon:
				case S.CampaignEventType.DoubleStyle:
				case S.CampaignEventType.SuddenDeath:
					points = 0;
					break;
			}

			_sharedLogicCore.State.DifficultySkillPoints += points;
			_sharedLogicCore.State.DifficultySkillPoints = LordaraMathf.Clamp(_sharedLogicCore.State.DifficultySkillPoints, 0, 100);

			// The skill definition and level are read again after the points change, so the reset
			// values below come from the definition for the new level.
			skillDef = _sharedLogicCore.Context.PlayerSkillModule.CurrentPveSkillDef;
			var newSkillLevel = _sharedLogicCore.Context.PlayerSkillModule.CurrentPveSkillLevel;
			if (newSkillLevel > oldSkillLevel) {
				_sharedLogicCore.State.DifficultySkillPoints = skillDef.MinPointsToActivate + LordaraMathf.Abs(skillDef.PointsPerDefeat) * 1.5f;
			} else if (newSkillLevel < oldSkillLevel) {
				_sharedLogicCore.State.DifficultySkillPoints = skillDef.MinPointsToActivate;
			}

			_sharedLogicCore.Log("Skill points changed from " + oldPoints + " to " + _sharedLogicCore.State.DifficultySkillPoints);
		}

		/// <summary>
		/// Only Campaign-section events are replaced, and only if their state is saved. In
		/// Reutlingen the current event stays and the next pool event is queued as WaitForUnlock.
		/// In other tiers the current event goes to WaitForUnlock and a random replacement becomes
		/// active at its index.
		/// </summary>
		internal void ReplaceEvent(S.CommandReplacePveEvent cmd, DateTime timestamp) {
			var currentLevelDef = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);
			if (currentLevelDef.CampaignSection != S.CampaignSection.Campaign) return;

			var currentLevelState = _sharedLogicCore.State.Levels.FirstOrDefault(x => x.Id == cmd.CurrentLevel);
			if (currentLevelState != null) {
				var index = _sharedLogicCore.State.Levels.IndexOf(currentLevelState);
				if (currentLevelDef.Tier == S.CampaignTier.Reutlingen) {
					AddNextEvent(currentLevelDef);
				} else {
					currentLevelState.EventState = S.EventState.WaitForUnlock;

					AddRandomEvent(currentLevelDef, index);
				}
			}
		}

		#endregion

		#region Service functions

		public bool IsMessageEventReceived(string messageEventId) {
			return _sharedLogicCore.State.ReceivedMessageEvents.Contains(messageEventId);
		}

		/// <summary>
		/// Returns false with a null list when no message events use the trigger id. Otherwise the
		/// out list holds every event of that trigger type, received ones included, and the result
		/// says whether any of them is still unreceived.
		/// </summary>
		public bool HasUnreceivedMessageEvents(string triggerId, S.MessageEventTriggerType triggerType, out List<MessageEventDef> availableEvents) {
			availableEvents = null;
			if (!_sharedLogicCore.Defs.MessageEventsByTriggerId.ContainsKey(triggerId)) {
				return false;
			}

			availableEvents = _sharedLogicCore.Defs.MessageEventsByTriggerId[triggerId].Where(messageEvent => messageEvent.TriggerType == triggerType).ToList();
			return availableEvents.Any(x => !IsMessageEventReceived(x.Id));
		}

		/// <summary>
		/// True if any level of the given tier that is not WaitForUnlock has HasAlternateView;
		/// states whose id has no definition are skipped.
		/// </summary>
		public bool HasAlternateView(CampaignTierDef campaignTier) {
			foreach (var state in _sharedLogicCore.State.Levels) {
				if (state.EventState == S.EventState.WaitForUnlock) {
					continue;
				}

				CampaignLevelDef level;
				_sharedLogicCore.Defs.LevelDefsById.TryGetValue(state.Id, out level);
				if (!(level != null && level.Tier == campaignTier.Tier) || !level.HasAlternateView)
				{
					continue;
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Flawless means the opponent scored neither points nor hits; since both must be zero, the
		/// order in which callers pass the two counts does not change the result.
		/// </summary>
		public bool IsFlawlessVictory(int opponentPoints, int opponentHits) {
			return opponentHits == 0 && opponentPoints == 0;
		}

		/// <summary>
		/// Tournament, FinalDuel, OneTouch and OneWeapon levels never earn the bonus, and neither
		/// does any result other than a win. A flawless win pays 10, or 10 times the
		/// FlawlessVictory perk value truncated; a value of 1.25 gives 12.
		/// </summary>
		public int GetFlawlessVictoryRevenueBonus(CampaignLevelDef level, S.EloRatingGameResult result, int opponentPoints, int opponentHits) {
			if (!(level.CampaignSection != S.CampaignSection.Tournament && level.CampaignSection != S.CampaignSection.FinalDuel && level.EventType != S.CampaignEventType.OneTouch && level.EventType != S.CampaignEventType.OneWeapon)) {
				return 0;
			}

			if (result != S.EloRatingGameResult.Win) {
				return 0;
			}

			if (IsFlawlessVictory(opponentPoints, opponentHits)) {
				var coeff = _perkModule.GetPercCoeff(S.PerkType.FlawlessVictory);
				if (coeff != null) {
					return (int) (10 * coeff.Value); 
				}

				return 10;
			}

			return 0;
		}

		#endregion

		/// <summary>
		/// When the last stage of a multi-stage series is passed, the parent level returns to
		/// WaitForUnlock, its locker is reported if still locked, and the property from its revenue
		/// becomes owned. A random event then takes the passed stage's index, and the win counts as
		/// a tournament win.
		/// </summary>
		private void TryMarkStageSeriePassed(CampaignLevelDef levelDef, int passedLevelIndex) {
			if (levelDef.IsMultiStaged(_sharedLogicCore.Defs) && levelDef.IsLastStage(_sharedLogicCore.Defs)) {
				var parentLevelDef = levelDef.GetParentLevelDef(_sharedLogicCore.Defs);

				var parentLevelState = LevelStates.First(x => x.Id == parentLevelDef.Id);
				parentLevelState.EventState = S.EventState.WaitForUnlock;

				var lockerDef = _sharedLogicCore.Defs.LockerDefs.FirstOrDefault(x=>x.MissionId == parentLevelDef.Id);
				if (lockerDef != null) {
					if (_sharedLogicCore.Context.LockerModule.IsLocked(lockerDef.Id)) {
						OnLockerUnlocked(lockerDef.Id);
					}
				}

				var revenue = _sharedLogicCore.Defs.Revenues.First(x => x.Id == parentLevelDef.RevenueId);
				if (!string.IsNullOrEmpty(revenue.PropertyId)) {
					_sharedLogicCore.Context.PropertyModule.SetPropertyAsOwned(revenue.PropertyId);
					OnPropertyOwned(revenue.PropertyId);
				}

				SaveLevelState(parentLevelState);

				AddRandomEvent(levelDef, passedLevelIndex);
				_sharedLogicCore.Context.WinStatisticsModule.RegisterWinInTournament();
			}
		}

		/// <summary>
		/// The last tier is the highest enum value among non-hidden tiers. Below it, the next tier
		/// is the enum value one higher, which must have at least one Campaign or Bossfight level
		/// or indexing [0] fails. The first such state in LevelStates order becomes CurrentActive,
		/// the rest are saved as WaitForUnlock, and all event weights are reset to equal shares.
		/// </summary>
		private void TryUnlockNextTierEvents(CampaignLevelDef levelDef) {
			var lastTier = S.CampaignTier.Reutlingen;
			var tiers = _sharedLogicCore.Defs.LevelTiers.Where(x => !x.Hidden);
			foreach (var t in tiers) {
				if (t.Tier > lastTier) {
					lastTier = t.Tier;
				}
			}

			if (levelDef.Tier != lastTier) {
				var nextTier = levelDef.Tier + 1;

				var nextTierEvents = _sharedLogicCore.Defs.LevelDefs.Where(x => x.Tier == nextTier && (x.CampaignSection == S.CampaignSection.Campaign || x.CampaignSection == S.CampaignSection.Bossfight)).Select(x => x.Id);

				var eventsToReplace = LevelStates.FindAll(x => nextTierEvents.Contains(x.Id));
				var eventToOpen = eventsToReplace[0];
				eventsToReplace.Remove(eventToOpen);

				AddLevel(eventToOpen, S.EventState.CurrentActive);
				IsNewEventUnlocked = true;

				foreach (var @event in eventsToReplace) {
					AddLevel(@event);
				}

				AverageEventWeights();
			}
		}

		/// <summary>
		/// Reutlingen adds events in a fixed order: from unblocked Campaign pool definitions in
		/// definition order, it takes the one at the position equal to the tier's count of
		/// non-waiting events. Example: 3 non-waiting events and 5 pool entries queue pool entry 3;
		/// with only 3 entries nothing is added.
		/// </summary>
		private void AddNextEvent(CampaignLevelDef currentLevelDef) {
			var allDefs = _sharedLogicCore.Defs.LevelDefs;

			var currentTierDefs = allDefs.Where(x => x.Tier == currentLevelDef.Tier).ToArray();

			var currentTier = _sharedLogicCore.Defs.LevelTiers.First(x => x.Tier == currentLevelDef.Tier);

			var levelStates = LevelStates;
			var currentTierEvents = levelStates.Where(x => x.EventState != S.EventState.WaitForUnlock && currentTierDefs.Any(d => d.Id == x.Id)).ToArray();

			var currentTierRandomLevelDefs = currentTierDefs.Where(x => x.CampaignSection == S.CampaignSection.Campaign && x.BlockerId == "none" && x.IsInRandomEventsPool ).ToList();

			if (currentTierRandomLevelDefs.Count == 0) {
				_sharedLogicCore.Log("Can't add random event after level " + currentLevelDef.Id);
			} else {
				if (currentTierRandomLevelDefs.Count > currentTierEvents.Length) {
					var nextEventDef = currentTierRandomLevelDefs[currentTierEvents.Length];

					var nextEvent = levelStates.First(x => x.Id == nextEventDef.Id);
					// Clearing OldId and OldPrizeExp marks the event as not replacing anything.
					nextEvent.OldId = "";
					nextEvent.OldPrizeExp = 0;

					AddLevel(nextEvent, S.EventState.WaitForUnlock);
				}
			}
		}

		/// <summary>
		/// Candidates are unblocked Campaign pool events of the same tier whose type differs from
		/// the current level's and from every non-waiting event in that tier. A random pick serves
		/// as fallback; when weights exist, the highest-weight type that has a candidate wins
		/// instead. The winner records the replaced level and its prize exp, takes the given index
		/// as CurrentActive, and the weights are updated.
		/// </summary>
		private void AddRandomEvent(CampaignLevelDef currentLevelDef, int index) {
			var allDefs = _sharedLogicCore.Defs.LevelDefs;

			var currentTierDefs = allDefs.Where(x => x.Tier == currentLevelDef.Tier).ToArray();

			var currentTier = _sharedLogicCore.Defs.LevelTiers.First(x => x.Tier == currentLevelDef.Tier);
			
			var oldRevenue = _sharedLogicCore.Defs.Revenues.First(x => x.Id == currentLevelDef.RevenueId);

			for (var safety = 0; safety < 1000; safety++) { 
				if (safety >= 999) {
					_sharedLogicCore.Log("Dead loop detected in AddRandomEvent");
				}

				var levelStates = LevelStates;

				var sameTierActiveEvents = levelStates.Where(x => x.EventState != S.EventState.WaitForUnlock && allDefs.First(def => def.Id == x.Id).Tier == currentLevelDef.Tier).ToList();

				var randomEventLevelDefs =
					currentTierDefs.Where(x => x.CampaignSection == S.CampaignSection.Campaign
												&& x.EventType != currentLevelDef.EventType
												&& !sameTierActiveEvents.Any(d => {
													var def = currentTierDefs.First(ctd => ctd.Id == d.Id);
													return def.EventType == x.EventType;} )
												&& x.BlockerId == "none"
												&& x.IsInRandomEventsPool).ToList();

				if (randomEventLevelDefs.Count == 0) {
					_sharedLogicCore.Log("Can't add random event after level " + currentLevelDef.Id);
					return;
				} else {
					var randomIndex = _sharedLogicCore.Context.Random.RandomInt(0, randomEventLevelDefs.Count);
					var weights = new List<S.CampaignEventWeight>(_sharedLogicCore.State.CampaignEventWeights);

					if (weights.Count > 0) {
						// Sorting is ascending by weight, with ties broken by event type, so
						// scanning from the end tries the heaviest type first. Example: weights A
						// 0.5, B 0.3, C 0.2 with candidates of types B and C picks B.
						weights.Sort((a, b) => {
							var value = a.Weight.CompareTo(b.Weight);
							if (value == 0) {
								value = a.EventType.CompareTo(b.EventType);
							}
							return value;
						});

						var found = false;
						for (var sortIndex = weights.Count - 1; sortIndex >= 0; sortIndex--) {
							var eventType = weights[sortIndex].EventType;
							for (var defIndex = 0; defIndex < randomEventLevelDefs.Count; defIndex++) {
								// When the replaced level is multi-staged, MultiStageRegular is
								// never chosen through the weights.
								if (currentLevelDef.IsMultiStaged(_sharedLogicCore.Defs) && eventType == S.CampaignEventType.MultiStageRegular) {
									continue;
								}
								if (randomEventLevelDefs[defIndex].EventType == eventType) {
									randomIndex = defIndex;
									found = true;
									break;
								}
							}
							if (found) {
								break;
							}
						}
					}

					var randomEventDef = randomEventLevelDefs[randomIndex];

					var randomEvent = levelStates.First(x => x.Id == randomEventDef.Id);
					randomEvent.OldId = currentLevelDef.Id;
					randomEvent.OldPrizeExp = oldRevenue.Exp;

					AddLevel(randomEvent, index);
					RecalculateEventWeights(randomEvent);
					return;
				}
			}
		}

		/// <summary>
		/// The positional overload always activates the state and inserts it at the index; the
		/// other overload keeps the state's position, or appends it, with the given event state.
		/// </summary>
		private void AddLevel(S.CampaignLevelState levelState, int index) {
			levelState.EventState = S.EventState.CurrentActive;
			SaveLevelState(levelState, index);
		}

		private void AddLevel(S.CampaignLevelState levelState, S.EventState state = S.EventState.WaitForUnlock) {
			levelState.EventState = state;
			SaveLevelState(levelState);
		}

		/// <summary>
		/// Only pool events affect weights. A new type is added at 0 and then all weights are
		/// equalised. An existing type loses 1/count, every other type gains the same, and each is
		/// clamped to [0,1]; with 4 types at 0.25, the chosen one drops to 0 and the others rise to
		/// 0.5.
		/// </summary>
		private void RecalculateEventWeights(S.CampaignLevelState addedEvent) {
			var def = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == addedEvent.Id);
			if (!def.IsInRandomEventsPool) {
				return;
			}

			var weight = _sharedLogicCore.State.CampaignEventWeights.FirstOrDefault(x => x.EventType == def.EventType);

			if (weight == null) {
				weight = new S.CampaignEventWeight { EventType = def.EventType, Weight = 0 };
				_sharedLogicCore.State.CampaignEventWeights.Add(weight);
				AverageEventWeights();
			} else {
				var weightToReduce = 1f / _sharedLogicCore.State.CampaignEventWeights.Count;

				weight.Weight -= weightToReduce;

				foreach (var w in _sharedLogicCore.State.CampaignEventWeights) {
					if (w.EventType != weight.EventType) w.Weight += weightToReduce;

					w.Weight = LordaraMathf.Clamp01(w.Weight);
				}
			}
		}

		/// <summary>
		/// Every weight becomes 1/count; 5 types give 0.2 each.
		/// </summary>
		private void AverageEventWeights() {
			foreach (var weight in _sharedLogicCore.State.CampaignEventWeights) {
				weight.Weight = 1f / _sharedLogicCore.State.CampaignEventWeights.Count;
			}
		}

		public int LastResultRate { get; private set; }

		/// <summary>
		/// Copies the level's revenue so scaling never alters the shared definition. A replay of a
		/// level with PassedCounter of 1 or more halves Ingame, Exp and PRating, then a loss or
		/// draw scales them again; Real is never scaled. Pvp PRating is also multiplied by the
		/// PVPRating perk and truncated. An unknown level yields a new RevenueDef with its default
		/// values.
		/// </summary>
		public RevenueDef GetRevenue(S.EloRatingGameResult gameResult, string level) {
			var revenue = new RevenueDef();

			var levelDef = _sharedLogicCore.Defs.LevelDefs.FirstOrDefault(x => x.Id == level);
			var state = LevelStatesClone.FirstOrDefault(x => x.Id == level);
			if (levelDef != null) {
				var levelDefRevenue = _sharedLogicCore.Defs.Revenues.First(x => x.Id == levelDef.RevenueId);
				revenue = new RevenueDef {
					Exp = levelDefRevenue.Exp,
					Id = levelDefRevenue.Id,
					Ingame = levelDefRevenue.Ingame,
					Real = levelDefRevenue.Real,
					PRating = levelDefRevenue.PRating,
					PropertyId = levelDefRevenue.PropertyId
				};

				if (state != null) {
					if (state.PassedCounter >= 1) {
						revenue.Ingame = LordaraMathf.RoundToInt(revenue.Ingame * ReplayRevenueCoeff);
						revenue.Exp = LordaraMathf.RoundToInt(revenue.Exp * ReplayRevenueCoeff);
						revenue.PRating = LordaraMathf.RoundToInt(revenue.PRating * ReplayRevenueCoeff);
					}
				} else {
					_sharedLogicCore.Log("Can't find any level state for " + level);
				}
			} else {
				_sharedLogicCore.Log("Can't find level def for " + level);
			}

			if (gameResult == S.EloRatingGameResult.Loss) {
				revenue.Ingame = LordaraMathf.RoundToInt(revenue.Ingame * LooseRevenueCoeff);
				revenue.Exp = LordaraMathf.RoundToInt(revenue.Exp * LooseRevenueCoeff);
				revenue.PRating = LordaraMathf.RoundToInt(revenue.PRating * LooseRevenueCoeff);
			}

			if (gameResult == S.EloRatingGameResult.Draw) {
				revenue.Ingame = LordaraMathf.RoundToInt(revenue.Ingame * DrawRevenueCoeff);
				revenue.Exp = LordaraMathf.RoundToInt(revenue.Exp * DrawRevenueCoeff);
				revenue.PRating = LordaraMathf.RoundToInt(revenue.PRating * DrawRevenueCoeff);
			}

			if (levelDef != null && levelDef.CampaignSection == S.CampaignSection.Pvp) {
				var coefficient = _sharedLogicCore.Context.PerkModule.GetPercCoeff(S.PerkType.PVPRating);
				if (coefficient != null) {
					revenue.PRating = (int) (revenue.PRating * coefficient.Value);
				}
			}

			return revenue;
		}

		/// <summary>
		/// Returns the same merged list as LevelStates: the list is new per call, but saved entries
		/// are the same objects as in State.Levels, so changing them changes the state.
		/// </summary>
		public List<S.CampaignLevelState> LevelStatesClone {
			get { return LevelStates; }
		}

		/// <summary>
		/// Saved states come first in saved order, keeping the first entry for each Id. Then a
		/// default WaitForUnlock state with PassedCounter 0 is added for each definition without
		/// one. Defaults are not stored until passed to SaveLevelState.
		/// </summary>
		internal List<S.CampaignLevelState> LevelStates {
			get {
				var result = new List<S.CampaignLevelState>();
				var dictionary = new Dictionary<string, S.CampaignLevelState>();

				var currentLevelStates = _sharedLogicCore.State.Levels;
				for (var i = 0; i < currentLevelStates.Count; i++) {
					if (!dictionary.ContainsKey(currentLevelStates[i].Id)) {
						result.Add(currentLevelStates[i]);
                        dictionary.Add(currentLevelStates[i].Id, currentLevelStates[i]);
					}
                }

				var all = _sharedLogicCore.Defs.LevelDefs;

				for (var i = 0; i < all.Count; i++) {
					if (!dictionary.ContainsKey(all[i].Id)) {
						var needLevel = new S.CampaignLevelState { Id = all[i].Id, EventState = S.EventState.WaitForUnlock, CurrenLevel = all[i].Level, PassedCounter = 0 };
						result.Add(needLevel);
						dictionary.Add(needLevel.Id, needLevel);
					}
				}

				return result;
			}
		}

		private class CampaignLevelStateComparer : IEqualityComparer<S.CampaignLevelState> {
			public bool Equals(S.CampaignLevelState x, S.CampaignLevelState y) {
				return x.Id == y.Id;
			}

			public int GetHashCode(S.CampaignLevelState obj) {
				return obj.Id.GetHashCode();
			}
		}

		/// <summary>
		/// Any entry with the same Id is removed first, so the index refers to the list after
		/// removal; Insert throws if the index exceeds the remaining count.
		/// </summary>
		private void SaveLevelState(S.CampaignLevelState state, int index) {
			var levelStates = _sharedLogicCore.State.Levels;

			var currentSameState = levelStates.FirstOrDefault(x => x.Id == state.Id);
			if (currentSameState != null) {
				levelStates.Remove(currentSameState);
			}

			levelStates.Insert(index, state);
		}

		/// <summary>
		/// Appends when the Id is absent, otherwise overwrites the first entry with that Id in
		/// place, keeping its position.
		/// </summary>
		private void SaveLevelState(S.CampaignLevelState state) {
			var levelStates = _sharedLogicCore.State.Levels;

			if(!levelStates.Exists(x => x.Id == state.Id)) {
				levelStates.Add(state);
			} else {
				for (int i = 0; i < levelStates.Count; i++) {
					if (levelStates[i].Id != state.Id) {
						continue;
					}
					levelStates[i] = state;
					return;
				}
			}
		}

		/// <summary>
		/// Looks for the first definition blocked by this level; it must be a Campaign event, or an
		/// exception is thrown. A random non-waiting event of that tier is moved to the end of
		/// State.Levels as WaitForUnlock. The blocked level then becomes CurrentActive at the freed
		/// index, with OldId naming the event it displaced. At least one non-waiting event must
		/// exist in that tier.
		/// </summary>
		private void TryUnlockBlockedLevel(CampaignLevelDef currentLevelDef) {
			var nextLevelDef = _sharedLogicCore.Defs.LevelDefs.FirstOrDefault(x => x.BlockerId == currentLevelDef.Id);
			if (nextLevelDef == null) return;
			
			if (nextLevelDef.CampaignSection == S.CampaignSection.Campaign) {
				var levelStates = LevelStates;
				var allDefs = _sharedLogicCore.Defs.LevelDefs;

				var currentTierEvents = levelStates.Where(x => x.EventState != S.EventState.WaitForUnlock && allDefs.First(def => def.Id == x.Id).Tier == nextLevelDef.Tier).ToArray();

				var randomEventIndex = _sharedLogicCore.Context.Random.RandomInt(0, currentTierEvents.Length);

				var idEventToReplace = currentTierEvents[randomEventIndex].Id;
				var blockedEvent = _sharedLogicCore.State.Levels.First(x => x.Id == idEventToReplace);

				int index = _sharedLogicCore.State.Levels.IndexOf(blockedEvent);

				// Removing and re-adding moves the displaced event to the end, so the saved index
				// now points at the entry where the replacement is inserted.
				_sharedLogicCore.State.Levels.Remove(blockedEvent);
				_sharedLogicCore.State.Levels.Add(blockedEvent);

				blockedEvent.EventState = S.EventState.WaitForUnlock;

				var blockedEventReplacement = levelStates.First(x => x.Id == nextLevelDef.Id);

				blockedEventReplacement.EventState = S.EventState.CurrentActive;
				blockedEventReplacement.OldId = blockedEvent.Id;

				IsNewEventUnlocked = true;

				SaveLevelState(blockedEventReplacement, index);
			} else {
				throw new Exception("BlockerId supported only for events");
			}
		}

		/// <summary>
		/// Reports the previous state so callers can tell a first pass (CurrentActive) from a
		/// replay. A missing state reports WaitForUnlock, so the callers' first-pass branches do
		/// not run.
		/// </summary>
		private void MarkLevelPassed(string levelId, out S.EventState pastState) {
			var state = _sharedLogicCore.State.Levels.FirstOrDefault(x => x.Id == levelId);
			if (state != null) {
				pastState = state.EventState;

				state.EventState = S.EventState.Passed;
				state.PassedCounter++;

				_sharedLogicCore.Log(string.Format("{0}| Mark level passed | Counter = {1} | PastState = {2}", levelId, state.PassedCounter, pastState));

				SaveLevelState(state);
			} else {
				pastState = S.EventState.WaitForUnlock;
				_sharedLogicCore.Log("MarkLevelPassed() | State is NULL");
			}
		}

		/// <summary>
		/// Shuffles in place from the last position down, swapping each position with a randomly
		/// chosen one at or below it, and returns the same list.
		/// </summary>
		public List<T> Shuffle<T>(List<T> list) {
			var count = list.Count;
			while (count > 1) {
				count--;
				var randomIndex = _sharedLogicCore.Context.Random.RandomInt(count + 1);
				var value = list[randomIndex];
				list[randomIndex] = list[count];
				list[count] = value;
			}
			return list;
		}

		/// <summary>
		/// Starts at 1 and adds one for each passed Bossfight in LevelStates order, stopping at the
		/// first one not passed; two passed bosses followed by an unpassed one give 3.
		/// </summary>
		public int GetCurrentTier() {
			var tier = 1;
			var levels = _sharedLogicCore.Context.CampaignModule.LevelStatesClone;
			for (var i = 0; i < levels.Count; i++) {
				if (_sharedLogicCore.Defs.LevelDefsById[levels[i].Id].CampaignSection == S.CampaignSection.Bossfight) {
					if (levels[i].EventState == S.EventState.Passed) {
						tier++;
					} else {
						break;
					}
				}
			}

			return tier;
		}

		/// <summary>
		/// Tiers are scanned from index 1. The first visible tier whose BlockerId level is not yet
		/// passed returns the tier before it; if no such tier exists, the last visible tier is
		/// returned. Because LevelStates includes defaults, a blocker level with a definition is
		/// always found.
		/// </summary>
		public CampaignTierDef GetCurrentTierDef() {
			var levels = LevelStates;
			var defs = _sharedLogicCore.Defs;

			for (var i = 1; i < defs.LevelTiers.Count; i++) {
				if (!defs.LevelTiers[i].Hidden && !string.IsNullOrEmpty(defs.LevelTiers[i].BlockerId)) {
					var level = levels.Find(state => state.Id == defs.LevelTiers[i].BlockerId);
					if (level != null && level.EventState != S.EventState.Passed)
						return defs.LevelTiers[i - 1];
				}
			}

			return defs.LevelTiers.Last(x=>!x.Hidden);
		}

		public CampaignTierDef GetTierDefByTier(S.CampaignTier tier) {
			return _sharedLogicCore.Defs.LevelTiers.First(x => x.Tier == tier);
		}

		/// <summary>
		/// False when the current tier has no boss, when the StrongholdsOfMg boss is already
		/// passed, or when the last definition with Level above 0 belongs to this tier and is
		/// passed. Otherwise true only if the boss's saved state exists and is not WaitForUnlock;
		/// an unsaved boss counts as unavailable.
		/// </summary>
		public bool IsBossFightAvailable {
			get
			{

				var tier = GetCurrentTierDef();
				if (tier == null)
                    return false;

				CampaignLevelDef currentBossFightDef = _sharedLogicCore.Defs.LevelDefs.FirstOrDefault(x => x.CampaignSection == S.CampaignSection.Bossfight && x.Tier == tier.Tier);
				if (currentBossFightDef == null)
					return false;

				// The last boss fight in the campaign has been won already
				if (tier.Tier == S.CampaignTier.StrongholdsOfMg) {
					var bossState = LevelStates.FirstOrDefault(x => x.Id == currentBossFightDef.Id);
					if (bossState != null && bossState.EventState == S.EventState.Passed)
						return false;
				}

				var lastLevelDef = _sharedLogicCore.Defs.LevelDefs.Last(x => x.Level > 0);

				if (lastLevelDef.Tier == tier.Tier) {
					var level = _sharedLogicCore.State.Levels.Find(x => x.Id == lastLevelDef.Id);
					if (level != null && level.EventState == S.EventState.Passed)
                        return false;
				}

				var state = _sharedLogicCore.State.Levels.FirstOrDefault(x => x.Id == currentBossFightDef.Id);
				return state != null && state.EventState != S.EventState.WaitForUnlock;
			}
		}

		public CountryDef GetCurrentCountry(S.CampaignTier tier) {
			return GetCurrentCountry(_sharedLogicCore.Defs.LevelTiers.First(x => x.Tier == tier));
		}

		/// <summary>
		/// Uses the name of the tier whose CountryId matches the resolved country, and falls back
		/// to the given tier's own name.
		/// </summary>
		public string GetCurrentTierName(CampaignTierDef def) {
			var country = GetCurrentCountry(def);
			return (_sharedLogicCore.Defs.LevelTiers.FirstOrDefault(x => x.CountryId == country.Id) ?? def).Name;
		}

		/// <summary>
		/// A UseHomeCountry tier resolves to the player's home country. A tier whose own country is
		/// the home country is shown as the first country that is neither the home country nor
		/// assigned to any tier. Otherwise the tier's own country is used.
		/// </summary>
		public CountryDef GetCurrentCountry(CampaignTierDef def) {
			var countryId = def.UseHomeCountry ? _sharedLogicCore.State.HomeCountry : def.CountryId;
			if (!def.UseHomeCountry && _sharedLogicCore.State.HomeCountry == def.CountryId)
				return _sharedLogicCore.Defs.Countries.First(x => x.Id != _sharedLogicCore.State.HomeCountry
																	&& !_sharedLogicCore.Defs.LevelTiers.Exists(tier => tier.CountryId == x.Id));
			return _sharedLogicCore.Defs.Countries.First(x => x.Id == countryId);
		}

		private void RefillEnergy(DateTime timestamp) {
			_sharedLogicCore.Context.Energy.SetFullEnergy(timestamp);
		}

		/// <summary>
		/// Records the level's event type once; repeated calls leave EventTypes unchanged.
		/// </summary>
		internal void SetEventTypePlayed(S.CommandSetEventTypePlayed cmd) {
			var lastLevel = _sharedLogicCore.Defs.LevelDefs.First(x => x.Id == cmd.CurrentLevel);
			if (!_sharedLogicCore.State.EventTypes.Contains(lastLevel.EventType))
				_sharedLogicCore.State.EventTypes.Add(lastLevel.EventType);
		}
		internal void SetEventTypePlayed(S.CampaignEventType eventType) {
			if (!_sharedLogicCore.State.EventTypes.Contains(eventType))
				_sharedLogicCore.State.EventTypes.Add(eventType);
		}

		/// <summary>
		/// Replaces every event of the current tier, visiting State.Levels from the end.
		/// Replacements are placed at the visited index or appended, so they land at or after
		/// positions already handled. ReplaceEvent ignores any entry that is not a Campaign event.
		/// </summary>
		internal void RefreshEvents(DateTime timestamp)
		{
			var tier = GetCurrentTierDef();

			for (var i = _sharedLogicCore.State.Levels.Count - 1; i >= 0; i--)
			{
				var state = _sharedLogicCore.State.Levels[i];
				var def = _sharedLogicCore.Defs.LevelDefs.FirstOrDefault(x => x.Id == state.Id);
				if (def == null)
				{
					_sharedLogicCore.Log("Can't find definition for level " + state.Id);
					continue;
				}
				if (def.Tier != tier.Tier)
				{
					continue;
				}
				ReplaceEvent(new S.CommandReplacePveEvent { CurrentLevel = _sharedLogicCore.State.Levels[i].Id }, timestamp);
			}
		}
	}
}
