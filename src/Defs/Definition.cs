/*
 * Declares plain serializable records with public fields for game content such as campaign levels
 * and tiers, AI presets, customization, quests, rewards, styles and message events, plus the
 * Definitions container that holds one list per record kind. Beyond a few derived properties, the
 * records carry no logic. CampaignLevelDef answers its stage questions by scanning
 * Definitions.LevelDefs. Once the lists are filled, PopulateOptimizedCollections must run to build
 * the keyed lookups. Those lookups are null before that call and are not kept by serialization,
 * because their backing fields are marked NonSerialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraviBex.Serialization;
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Defs
{
	[Serializable]
	public class AbilityDef
	{
		public AbilityType Type;
		public string Name;
		public string Description;
	}
	
	[Serializable]
	public class AIBehaviorDef
	{
		public string Id;
		public float Aggression;
		public float AggressionWeight;
		public float DefenceWeight;
		public float MinTimeInIdle;
		public float MaxTimeInIdle;
		public float MinDefenceTime;
		public float MaxDefenceTime;
		public float MinDefenceDistance;
		public float MaxDefenceDistance;
		public float ChanceOfBlocking;
		public float ChanceToBeatOppAttack;
		public float ChanceCounterAttack;
		public float ChanceToProvokeOppAttack;
		public float ChanceToUseSpecial; 
		public bool IsTutorial;
		public bool IsCanMove;
		public float AntiSpamTimer;
	
		public string CountryId;
		public string BannerId;

		/// <summary>
		/// Overwrites every field of target with this instance's values, including Id, so target
		/// becomes a field-for-field duplicate. Strings are assigned by reference, which is
		/// harmless because strings are immutable. A null target throws NullReferenceException at
		/// the first assignment. Any field added to the class must also be added here, or copies
		/// will keep the target's old value for it.
		/// </summary>
		public void CopyTo(AIBehaviorDef target)
		{
			target.Aggression = Aggression;
			target.AggressionWeight = AggressionWeight;
			target.DefenceWeight = DefenceWeight;
			target.MinTimeInIdle = MinTimeInIdle;
			target.MaxTimeInIdle = MaxTimeInIdle;
			target.MinDefenceTime = MinDefenceTime;
			target.MaxDefenceTime = MaxDefenceTime;
			target.MinDefenceDistance = MinDefenceDistance;
			target.MaxDefenceDistance = MaxDefenceDistance;
			target.ChanceOfBlocking = ChanceOfBlocking;
			target.ChanceToBeatOppAttack = ChanceToBeatOppAttack;
			target.ChanceCounterAttack = ChanceCounterAttack;
			target.ChanceToProvokeOppAttack = ChanceToProvokeOppAttack;
			target.ChanceToUseSpecial = ChanceToUseSpecial;
			// Id is copied as well, so after the call target matches this preset under the same
			// key.
			target.Id = Id;
			target.IsTutorial = IsTutorial;
			target.IsCanMove = IsCanMove;
			target.AntiSpamTimer = AntiSpamTimer;
			target.BannerId = BannerId;
			target.CountryId = CountryId;
		}
	}
	
	[Serializable]
	public class AISettingsDef
	{
		public string Id;
		/// <summary>
		/// AttackAction, DefenceAction and SpecialAction each hold a single BattleActionType, so a
		/// settings preset names exactly one action per role.
		/// </summary>
		public BattleActionType AttackAction;
		public BattleActionType DefenceAction;
		public BattleActionType SpecialAction;
		/// <summary>
		/// Holds a string key; AIBehaviorDef.Id is the matching string key among the shown records.
		/// </summary>
		public string BehaviorPreset;
	}	
	
	[Serializable]
	public class BankCardsDef
	{
		public string Id;
		public string Name;
		public MoneyType MoneyType;
		public int Amount;
		/// <summary>
		/// Price is a double while Amount is an int, so fractional prices fit but the granted
		/// amount is always whole.
		/// </summary>
		public double Price;
	}
	
	[Serializable]
	public class BannerDef : CustomizationItem
	{
		public bool IsCountryFlag;
		public bool CacheOnStart;
		
		public PerkType PerkType;
		public string PerkName;
		public string PerkDesc;
		/// <summary>
		/// PerkType, PerkName, PerkDesc and PerkCoeff together describe one perk per banner; only
		/// one coefficient is stored.
		/// </summary>
		public float PerkCoeff;
	}
	
	[Serializable]
	public class BattleActionDef
	{
		/// <summary>
		/// Each action def is a flat row; other defs reference it only through BattleActionType
		/// values, such as CounterAttackAction here or Attack/Defend/Fient in StyleDef.
		/// </summary>
		public bool IsInitialAction;
		public bool IsInterruptable;
		public BattleActionFamily Family;
		public BattleActionType Type;
		/// <summary>
		/// Names the action type stored for countering; it is a type value, not a reference to
		/// another BattleActionDef instance.
		/// </summary>
		public BattleActionType CounterAttackAction;
		public bool PassBlock;
	
		public BattleActionSubset Subset;
	
		public string Name;
		public float MinAttackDistance;
		public float MaxAttackDistance;
		public float MinigameDistance;
		public BattleActionSlot Slot;
		public string Description;
		public bool AllowChangeSaberShape;
		/// <summary>
		/// Priority is a plain int with no range enforced here.
		/// </summary>
		public int Priority;
		public string LockerId;
		public string PropertyId;
		public bool Mastered;
		public float Cooldown;
		public float ConcentrationCost;
	}
	
	[Serializable]
	public class BattleRevenue
	{
		public int Ingame;
		public int Exp;
	}	
	
	[Serializable]
	public class CampaignEventData
	{
		public CampaignEventType Type;
		public int MaxHits;
		public int MaxPoints;
		public int Time;
	
		public string Name;
		public string Description;
	}
	
	[Serializable]
	public class CampaignLevelDef
	{
		public string Name;
		public string EventName;
		public string SportsmanName;
		public string NameMan;
		public string NameWoman;
		public string Icon;
		public string AiBehaviourPreset;
		public string Id;
		public string Description;
		public string OppCustomization;
		public string PlrCustomization;
		public string RevenueId;
		public int Level;
		public string DisplayName;
		public CampaignTier Tier;
		public CampaignEventType EventType; 
		public CampaignSection CampaignSection;
		public CampaignCameraType CameraType;
		public ArenaTrackId ArenaTrackId;
		public CampaignUIType CampaignUiType;
		public PointsDisplayType PointsDisplay;
		public int MinRating;
		public string BlockerId;
		public string Cutscene;
		public string UnityScene;
		public string RoundPresetId;
		public string RepertuarPresetId;
		public int LadderStep;
		public int Stage;
		public int EnergyCost;
		public string City;
		public int Skill;
		public bool RestartAvailable;
		public bool IsInRandomEventsPool;
		public int SportsmanExperience;
		public bool IsInitialEvent;
		public string OppBanner;
		public bool HasAlternateView;
	
		/// <summary>
		/// Derived from CampaignSection on each read, so it always agrees with that field and is
		/// never serialized on its own.
		/// </summary>
		public bool IsEvent { get { return CampaignSection == CampaignSection.Event; } }
		public bool IsTutorial { get { return CampaignSection == CampaignSection.Tutorial; } }
		/// <summary>
		/// Counts every level in defs.LevelDefs that shares this level's Tier and LadderStep,
		/// including this level itself, which is what makes the result a stage count. For example,
		/// three defs with the same Tier, LadderStep 2 and Stages 0, 1 and 2 give 3. The LadderStep
		/// &gt; 0 test reads this instance's own value, so when LadderStep is 0 or negative it is
		/// false for every element and the count is 0. The scan walks the whole list on every call.
		/// </summary>
		public int GetStagesCount(Definitions defs)
		{
			return defs.LevelDefs.Count(x => x.Tier == Tier && x.LadderStep == LadderStep && LadderStep > 0);
		}
		
		/// <summary>
		/// Stage is treated as zero-based. With the three-stage example the count is 3, so only
		/// Stage 2 is last. With LadderStep 0 the count is 0, so the comparison is against -1.
		/// </summary>
		public bool IsLastStage(Definitions defs)
		{
			return Stage == GetStagesCount(defs) - 1;
		}
	
		/// <summary>
		/// A level is multi-staged only when at least two levels share its Tier and a positive
		/// LadderStep; a LadderStep of 0 or less always gives false.
		/// </summary>
		public bool IsMultiStaged(Definitions defs)
		{
			return GetStagesCount(defs) > 1;
		}
		
		/// <summary>
		/// Returns the first level in list order with the same Tier and LadderStep and Stage 0;
		/// with the three-stage example that is the Stage 0 def, and a Stage 0 level returns itself
		/// when it comes first. Unlike GetStagesCount, there is no LadderStep &gt; 0 filter here.
		/// Enumerable.First throws InvalidOperationException when no such level exists.
		/// </summary>
		public CampaignLevelDef GetParentLevelDef(Definitions defs)
		{
			return defs.LevelDefs.First(x => x.Tier == Tier && x.LadderStep == LadderStep && x.Stage == 0);
		}
	}
	
	[Serializable]
	public class CityDef
	{
		public string Id;
		public string CountryId;
		public string Name;
	}
	
	[Serializable]
	public class ClubMission
	{
		public string Id;
		public string Name;
		public int Duration;
		public float Difficulty;
		public int SlotId;
	
	}
	
	[Serializable]
	public class ClubMissionRevenue
	{
		public string MissionId;
		public string RevenueId;
		public int Priority;
		public float Chance;
	}
	
	[Serializable]
	public class ClubMissionSlot
	{
		public int Id;
		public string LockerId;
		public string Color;
	}
	
	[Serializable]
	public class CountryDef
	{
		public string Id;
		public string Name;
		public string CampaignBackgroundId;
		public string CampaignBackgroundAnim;
		public string GeoLocator;
		public string SecondCountryId;
		public string ThirdCountryId;
	}
	
	[Serializable]
	public class CustomizationColorDef : CustomizationItem
	{
		/// <summary>
		/// ItemId is a string key, and Color holds the color as text; this record inherits the
		/// other shared fields from CustomizationItem.
		/// </summary>
		public string ItemId;
		public string Color;
	}	
	
	[Serializable]
	public class CustomizationDef : CustomizationItem
	{
		public CustomizationPart Part;
		public PlayerChar Gender;
		public string Texture;
		/// <summary>
		/// GroupId and the FullSet bonus fields sit side by side. Each record stores both the
		/// single-item value and the full-set value, such as FocusUnitsGain and
		/// FocusUnitsGainFullSet.
		/// </summary>
		public int GroupId;
		public float RevenueBonus;
		public float RevenueSetBonus;
		public bool Default;
		public bool IsForSale;
		public float FocusUnitsGain;
		public float FocusThresholdBonus;
		public float FocusUnitsGainFullSet;
		public float FocusThresholdBonusFullSet;
		public string RevenueId;
		public float FocusAmountBonus;
		public float FocusRecoverySpeedBonus;
	}
	
	/// <summary>
	/// Base for BannerDef, CustomizationColorDef and CustomizationDef, which supply their shared
	/// key, display and lock fields. It carries no [Serializable] attribute of its own, unlike its
	/// subclasses.
	/// </summary>
	public class CustomizationItem
	{
		public string Id;
		public string Name;
		public string LockerId;
		public string PropertyId;
		public string Description;
		public string Icon;
		public bool SelectionBlocked;
		public bool Colorable;
	}
	
	[Serializable]
	public class CustomizationPresetDef
	{
		public string Id;
		/// <summary>
		/// Separate man and woman customization keys let one preset serve either character gender;
		/// WeaponId and ColorId are shared by both.
		/// </summary>
		public string ManCustomizationId;
		public string WomanCustomizationId;
		public string WeaponId;
		public string ColorId;
	}
	
	[Serializable]
	public class DailyRewardDef
	{
		/// <summary>
		/// Day is an int key; nothing here requires days to be unique or consecutive.
		/// </summary>
		public int Day;
		public string RevenueId;
	
	}
	
	/// <summary>
	/// Central container of all definition lists. The public list fields are filled as data, and
	/// the private dictionaries are derived from them by PopulateOptimizedCollections.
	/// </summary>
	[Serializable]
	public class Definitions
	{
		/// <summary>
		/// Every lookup dictionary is NonSerialized, so a deserialized instance starts with all of
		/// them null and PopulateOptimizedCollections must run again before any lookup property is
		/// read.
		/// </summary>
		[NonSerialized]
		private Dictionary<string, CampaignLevelDef> m_levelDefsById;
		[NonSerialized]
		private Dictionary<string, LockerDef> m_lockerDefsById;
		[NonSerialized]
		private Dictionary<string, BannerDef> m_bannersById;
		[NonSerialized]
		private Dictionary<string, QuestDef> m_questsById;
		[NonSerialized]
		private Dictionary<string, StyleGroupDef> m_styleGroupsById;
		[NonSerialized]
		private Dictionary<string, List<StyleDef>> m_stylesByGroupId;
		[NonSerialized]
		private Dictionary<string, MenuButtonDef> m_menuButtonDefsById;
		[NonSerialized]
		private Dictionary<string, MessageEventDef> m_messageEventsById;
		[NonSerialized]
		private Dictionary<string, List<MessageEventDef>> m_messageEventsByTriggerId;
		/// <summary>
		/// Two-level index keyed first by FirstCityOpponentDef.Id and then by its CountryId.
		/// </summary>
		[NonSerialized]
		private Dictionary<string, Dictionary<string, FirstCityOpponentDef>> m_firstCityOpponentNames;

		/// <summary>
		/// Each lookup property returns the live dictionary rather than a copy, so changes made
		/// through it alter the shared index, but they do not touch the source list.
		/// </summary>
		public Dictionary<string, CampaignLevelDef> LevelDefsById 
		{
			get { return m_levelDefsById; }
		}
	
		public Dictionary<string, LockerDef> LockerDefsById 
		{
			get { return m_lockerDefsById; }
		}
	
		public Dictionary<string, BannerDef> BannersById 
		{
			get { return m_bannersById; }
		}
	
		public Dictionary<string, QuestDef> QuestsById  
		{
			get { return m_questsById; }
		}
		
		public Dictionary<string, StyleGroupDef> StyleGroupsById  
		{
			get { return m_styleGroupsById; }
		}
		
		public Dictionary<string, List<StyleDef>> StylesByGroupId 
		{
			get { return m_stylesByGroupId; }
		}

		public Dictionary<string, MenuButtonDef> MenuButtonDefsById
		{
			get { return m_menuButtonDefsById; }
		}

		public Dictionary<string, MessageEventDef> MessageEventsById
		{
			get { return m_messageEventsById; }
		}

		/// <summary>
		/// Maps a CampaignTriggerId to every message event that carries it, in list order.
		/// </summary>
		public Dictionary<string, List<MessageEventDef>> MessageEventsByTriggerId
		{
			get { return m_messageEventsByTriggerId; }
		}

		/// <summary>
		/// Outer key is FirstCityOpponentDef.Id and inner key is CountryId, despite the property
		/// name; see PopulateOptimizedCollections.
		/// </summary>
		public Dictionary<string, Dictionary<string, FirstCityOpponentDef>> FirstCityOpponentNamesCountryId
		{
			get { return m_firstCityOpponentNames; }
		}
		
		[GooglePageRef("CampaignCampaign")]
		public List<CampaignLevelDef> LevelDefs;
		[GooglePageRef("CampaignCampaignTiers")]
		public List<CampaignTierDef> LevelTiers;
		[GooglePageRef("Weapons")]
		public List<WeaponDef> WeaponDefs;
		[GooglePageRef("Energy")]
		public List<EnergyDef> Energy;
		[GooglePageRef("AISettingsPresets")]
		public List<AISettingsDef> AiSettingsDefs;
		[GooglePageRef("AIBehaviorPresets")]
		public List<AIBehaviorDef> AiBehaviorDefs;
		[GooglePageRef("Experience")]
		public List<ExperienceDef> ExperienceDefs;
		[GooglePageRef("Customization")]
		public List<CustomizationDef> CustomizationDefs;
		[GooglePageRef("CustomizationPreset")]
		public List<CustomizationPresetDef> CustomizationPresetDefs;
		[GooglePageRef("CampaignEvents")]
		public List<CampaignEventData> CampaignEventData;
		[GooglePageRef("Lockers")]
		public List<LockerDef> LockerDefs;
		[GooglePageRef("Property")]
		public List<PropertyDef> PropertyDefs;
		[GooglePageRef("Abilities")]
		public List<AbilityDef> Abilities;
		[GooglePageRef("MessageEvents")]
		public List<MessageEventDef> MessageEvents;
		[GooglePageRef("Cities")]
		public List<CityDef> Cities;
		[GooglePageRef("Countries")]
		public List<CountryDef> Countries;
		[GooglePageRef("Banners")]
		public List<BannerDef> Banners;
		[GooglePageRef("CustomizationColors")]
		public List<CustomizationColorDef> CustomizationColors;
		/// <summary>
		/// One row per localization Id, with one text column per supported locale.
		/// </summary>
		[GooglePageRef("Localization")]
		public List<LocalizationDef> LocalizationDef;
		[GooglePageRef("Quests")]
		public List<QuestDef> Quests;
		[GooglePageRef("Revenues")]
		public List<RevenueDef> Revenues;
		[GooglePageRef("Tournaments")]
		public List<TournamentDef> Tournaments;
		[GooglePageRef("TournamentSteps")]
		public List<TournamentStepDef> TournamentSteps;
		[GooglePageRef("Styles")]
		public List<StyleDef> Styles;
		[GooglePageRef("StyleGroups")]
		public List<StyleGroupDef> StyleGroups;
		[GooglePageRef("OpponentNames")]
		public List<OpponentNameDef> OpponentNames;
		[GooglePageRef("BankCardsDefs")]
		public List<BankCardsDef> BankCards;
		[GooglePageRef("DevisionDef")]
		public List<DevisionDef> DevisionDefs;
		[GooglePageRef("LockersList")]
		public List<LockersList> LockersList;
		[GooglePageRef("Locales")]
		public List<LocaleDef> Locales;
		[GooglePageRef("StyleLock")]
		public List<StyleLockDef> StyleLockDef;
		[GooglePageRef("ClubMission")]
		public List<ClubMission> ClubMission;
		[GooglePageRef("ClubMissionSlots")]
		public List<ClubMissionSlot> ClubMissionSlots;
		[GooglePageRef("ClubMissionRevenues")]
		public List<ClubMissionRevenue> ClubMissionRevenues;
		[GooglePageRef("MenuButtons")]
		public List<MenuButtonDef> MenuButtons;
		[GooglePageRef("DailyRewards")]
		public List<DailyRewardDef> DailyRewards;
		[GooglePageRef("PlayerSkillSettings")]
		public List<PlayerSkillSettingsDef> PlayerSkillSettings;
		[GooglePageRef("PvPSkillSettings")]
		public List<PvpSkillSettingsDef> PvpSkillSettings;
		[GooglePageRef("FightTechniqueDefs")]
		public List<FightTechniqueDefs> FightTechniqueDefs;
		[GooglePageRef("FirstCityOpponents")]
		public List<FirstCityOpponentDef> CityOpponentsNames;
		
	
		[GooglePageRef("BattleActionDefs")] 
		public List<BattleActionDef> ActionDefs = new List<BattleActionDef>();

		/// <summary>
		/// Builds every keyed lookup from the list fields; call it after the lists are loaded and
		/// again after deserialization. Each call replaces all the dictionaries with new ones, so
		/// repeated calls rebuild from scratch without piling up entries. Any referenced list left
		/// null makes ForEach or foreach throw NullReferenceException partway through, leaving some
		/// dictionaries built and others not.
		/// </summary>
		public void PopulateOptimizedCollections()
		{
			m_lockerDefsById = new Dictionary<string, LockerDef>();
			// Dictionary.Add throws ArgumentException on a duplicate Id and ArgumentNullException
			// on a null Id, so each of these one-to-one maps requires unique, non-null keys in its
			// source list.
			LockerDefs.ForEach(lockerDef => m_lockerDefsById.Add(lockerDef.Id, lockerDef));

			m_bannersById = new Dictionary<string, BannerDef>();
			Banners.ForEach(banner => m_bannersById.Add(banner.Id, banner));
			
			m_levelDefsById = new Dictionary<string, CampaignLevelDef>();
			LevelDefs.ForEach(levelDef => m_levelDefsById.Add(levelDef.Id, levelDef));

			m_questsById = new Dictionary<string, QuestDef>();
			Quests.ForEach(questDef => m_questsById.Add(questDef.Id, questDef));

			m_menuButtonDefsById = new Dictionary<string, MenuButtonDef>();
			MenuButtons.ForEach(buttonDef => m_menuButtonDefsById.Add(buttonDef.Id, buttonDef));

			m_styleGroupsById = new Dictionary<string, StyleGroupDef>();
			StyleGroups.ForEach(styleGroupDef => m_styleGroupsById.Add(styleGroupDef.Id, styleGroupDef));
			
			m_stylesByGroupId = new Dictionary<string, List<StyleDef>>();
			// Groups styles by GroupId with each group's list in source order, so a group of two
			// styles A then B maps to [A, B]. Duplicate style Ids are accepted here, but a null
			// GroupId throws.
			foreach (var style in Styles)
			{
				if(m_stylesByGroupId.ContainsKey(style.GroupId))
					m_stylesByGroupId[style.GroupId].Add(style);
				else
					m_stylesByGroupId[style.GroupId] = new List<StyleDef>{style};
			}


			// Unlike the trigger index below, this map throws on repeated message event Ids.
			m_messageEventsById = new Dictionary<string, MessageEventDef>();
			MessageEvents.ForEach(messageEvent => m_messageEventsById.Add(messageEvent.Id, messageEvent));

			m_messageEventsByTriggerId = new Dictionary<string, List<MessageEventDef>>();
			// Many events may share one CampaignTriggerId and are appended in list order; a null
			// trigger id throws ArgumentNullException.
			foreach (var messageEvent in MessageEvents)
			{
				if(m_messageEventsByTriggerId.ContainsKey(messageEvent.CampaignTriggerId))
					m_messageEventsByTriggerId[messageEvent.CampaignTriggerId].Add(messageEvent);
				else
					m_messageEventsByTriggerId[messageEvent.CampaignTriggerId] = new List<MessageEventDef>{messageEvent};
			}

			m_firstCityOpponentNames = new Dictionary<string, Dictionary<string, FirstCityOpponentDef>>();
			// TryGetValue creates each inner dictionary on first sight of an Id and reuses it
			// afterward. For example, rows (Id "a", CountryId "x") and (Id "a", CountryId "y")
			// yield one outer entry "a" with inner keys "x" and "y". A second row with the same Id
			// and CountryId makes the inner Add throw ArgumentException.
			foreach (var opponentsName in CityOpponentsNames)
			{
				Dictionary<string, FirstCityOpponentDef> opponentNames;
				if (!m_firstCityOpponentNames.TryGetValue(opponentsName.Id, out opponentNames))
				{
					opponentNames = new Dictionary<string, FirstCityOpponentDef>();
					m_firstCityOpponentNames.Add(opponentsName.Id, opponentNames);
				}
				
				opponentNames.Add(opponentsName.CountryId, opponentsName);
			}
		}
	
		
	}
	
	
	
	[Serializable]
	public class DevisionDef
	{
		public int Level;
		public string Icon;
		public string Text;
	}
	
	[Serializable]
	public class EnergyDef
	{
		public string EnergyTag;
		/// <summary>
		/// Holds a duration in seconds per single energy point, alongside the maximum, refill cost
		/// and minimum level for the same EnergyTag.
		/// </summary>
		public int OnePointRefillDurationSeconds;
		public int MaximumEnergy;
		public int RefillCost;
		public int MinimumLevel;
	}
	
	[Serializable]
	public class ExperienceDef
	{
		/// <summary>
		/// Pairs a Level with its Experience value and the focus, evasion and break stats stored
		/// for that level.
		/// </summary>
		public int Level;
		public int Experience;
		public float MaxFocus;
		public float ConcentrateRecovery;
		public float EvasionChance;
		public float BreakChance;
	}
	
	[Serializable]
	public class CampaignTierDef
	{
		public CampaignTier Tier;
		public string Name;
		public string Icon;
		public string BlockerId;
		public string CampaignBackgroundId;
		public bool UseHomeCountry;
		public bool Hidden;
		public string CountryId;
		public int MaxEvents;
		/// <summary>
		/// WinStyleExp and LooseStyleExp are separate per-tier ints for the two outcomes.
		/// </summary>
		public int WinStyleExp;
		public int LooseStyleExp;
	}
	
	
	[Serializable]
	public class FightTechniqueDefs
	{
		public string Action;
		public string Type;
		public int Level;
		public int ConcentrateCost;
		public float Cooldown;
		/// <summary>
		/// CritChance is stored as an int, not a float fraction like the chance fields in
		/// AIBehaviorDef.
		/// </summary>
		public int CritChance;
		public int IncreasePrice;
		public int AdditionalFunction;
	}
	
	[Serializable]
	public class FirstCityOpponentDef
	{
		public string Id;
		public string CountryId;
		public string ManName;
		public string WomanName;
	}
	
	[Serializable]
	public class LocaleDef
	{
		public string Id;
		public string Locale;
		public string Name;
	}
	
	[Serializable]
	public class LocalizationDef
	{
		public string Id;
		public string en_US;
		public string ru_RU;
		public string fr_FR;
		public string it_IT;
		public string de_DE;
		public string es_ES;
		public string zh_CN;
	}
	
	[Serializable]
	public class LockerDef
	{
		public string Id;
		public string MissionId;
		public string Message;
		public string StyleLockId;
		public int Level;
	}
	
	[Serializable]
	public class LockersList
	{
		public string Id;
		public string LockerId;
	}
	
	[Serializable]
	public class MenuButtonDef
	{
		public string Id;
		public string LockerId;
		public string Description;
		public string Icon;
		public bool HasNotification;
	
	}
	
	[Serializable]
	public class MessageEventDef
	{
		public string Id;
		public bool IsRepeatable;
		public string ScreenPresetId;
		public string CampaignTriggerId;
		public string SenderPresetId;
		public string CaptionId;
		public string DescriptionId;
		public MessageEventSenderType SenderType;
		public MessageEventTriggerType TriggerType;
		public MessageEventFormatVariableType FormatVariableZero;
		public MessageEventFormatVariableType FormatVariableOne;
	}
	
	[Serializable]
	public class OpponentNameDef
	{
		/// <summary>
		/// Id is an int here, while FirstCityOpponentDef uses a string Id.
		/// </summary>
		public int Id;
		public string CountryId;
		public string ManName;
		public string WomanName;
	}
	
	[Serializable]
	public class PlayerSkillSettingsDef
	{
		/// <summary>
		/// The event modifiers are separate floats, one for each listed event kind, applied on top
		/// of PointsPerWin and PointsPerDefeat.
		/// </summary>
		public float MinPointsToActivate;
		public int Difficulty;
		public float PointsPerWin;
		public float PointsPerDefeat;
	
		public float RegularEventModifier;
		public float SabreEventModifier;
		public float OneTouchEventModifier;
		public float NonStopEventModifier;
		public float InfiniteHitsEventModifier;
	}
	
	[Serializable]
	public class PropertyDef
	{
		public string Id;
		public int PriceIngame;
		public int PriceReal;
		public int PriceTower;
	}
	
	[Serializable]
	public class PVPRatingDef
	{
		public bool FacebookOpponent;
		public string WinRevenueId;
		public int PRatingLoose;
		public int PRatingDraw;
	}
	
	[Serializable]
	public class PvpSkillSettingsDef
	{
		public float MinPointsToActivate;
		/// <summary>
		/// Holds a difficulty range as two ints instead of PlayerSkillSettingsDef's single
		/// Difficulty.
		/// </summary>
		public int MinDifficulty;
		public int MaxDifficulty;
		public float PointsPerWin;
		public float PointsPerDefeat;
	}
	
	[Serializable]
	public class QuestDef
	{
		public string Id;
		public string Name;
		public string Description;
		public string Icon;
		public int Amount;
		/// <summary>
		/// AmountOffset sits beside Amount as a separate int; nothing here ties the two together.
		/// </summary>
		public int AmountOffset;
		public string RevenueId;
		public string StyleGroup;
		public QuestType QuestType;
		public QuestClass QuestClass;
		public bool AddToDefaultState;
		public int RequiredLevel;
		public bool AutoRevenue;
		public int SortingOrder;
		public int AchievementLevel;
		public int ShelfIndex;
		public string GooglePlayId;
		public BattleActionFamily BattleActionFamily;
	}
	
	[Serializable]
	public class RevenueDef
	{
		public string Id;
		public int Exp;
		public int Ingame;
		public int Real;
		public int PRating;
		public string QuestId;
		public string PropertyId;
		public string LockerId;
		public string Icon;
		public string Description;
		public int AchievementPoints;
	}
	
	[Serializable]
	public class StyleDef
	{
		public string Id;
		/// <summary>
		/// GroupId is the key PopulateOptimizedCollections uses to build StylesByGroupId.
		/// </summary>
		public string GroupId;
		public string Name;
		public string Description;
		public string Icon;
		public string LockerId;
		public string PropertyId;
		public int MinExp;
		public int MaxExp;
		public BattleActionType Attack;
		public BattleActionType Defend;
		public BattleActionType Fient;
	
		/// <summary>
		/// Builds a new three-element array on each read in the order Attack, Defend, Fient.
		/// Changes made to the returned array do not flow back into the fields.
		/// </summary>
		public BattleActionType[] Actions
		{
			get { return new[] {Attack, Defend, Fient}; }
		}
	}
	
	[Serializable]
	public class StyleGroupDef
	{
		public string Id;
		public string Name;
		public string Icon;
		public string LockerId;
		public string QuestId;
	}
	
	[Serializable]
	public class StyleLockDef
	{
		public string Id;
		public StyleLockType Type;
		public string OtherStyle;
		/// <summary>
		/// Amount pairs with Type and OtherStyle to describe one lock condition per row.
		/// </summary>
		public int Amount;
	}
	
	[Serializable]
	public class TournamentDef
	{
		public string Id;
		public int Order;
		public int Group;
		public string Name;
		public int Duration;
		/// <summary>
		/// Names a LockersList Id; several LockersList rows may share one Id, each carrying a
		/// different LockerId.
		/// </summary>
		public string LockersListId;
	
	}
	
	[Serializable]
	public class TournamentStepDef
	{
		public string Id;
		public string TournamentId;
		/// <summary>
		/// Steps are linked to a tournament through TournamentId; MinRating and MaxRating give the
		/// rating band stored for the step.
		/// </summary>
		public int Step;
		public string Name;
		public string RevenueId;
		public int MinRating;
		public int MaxRating;
		public string Icon;
	}
}
