/*
 * Builds every game module over one SharedLogicCore and exposes them as public fields, so modules
 * reach each other through this object. The constructor creates the four energy pools first, and
 * fills in starting state for the tower and advertisement pools when the saved state has none. It
 * then builds the remaining modules. Order matters where a module receives another module in its
 * constructor, so those dependencies are always created first.
 */
using S = DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
    public class Context
    {
        public Energy Energy;
        public Energy PVPEnergy;
        public Energy MkEnergy;
        public Energy AdvertisementEnergy;
        public RandomModule Random;
        public PvpTournament PvpTournament;
        public MoneyModule MoneyModule;
        public CampaignModule CampaignModule;
        public Queries Queries;
        public CustomizationModule CustomizationModule;
        public PropertyModule PropertyModule;
        public WeaponModule WeaponModule;
        public NotificationModule NotificationModule;
        public BannerModule BannerModule;
        public QuestModule QuestModule;
        public PvpModule PvpModule;
        public LockerModule LockerModule;
        public StyleModule StyleModule;
        public TutorialModule TutorialModule;
        public WinStatisticsModule WinStatisticsModule;
        public PlayerIdentity PlayerIdentity;
        public ClubModule ClubModule;
        public PerkModule PerkModule;
        public DailyRewardsModule DailyRewardsModule;
        public PlayerSkillModule PlayerSkillModule;
        public StateVersionModule StateVersionModule;
        public PlayerStatisticsModule PlayerStatisticsModule;
        public MkTowerModule MkTowerModule;
        public AdvertisementModule AdvertisementModule;
        public BattleSystemModule BattleSystemModule;

        public Context(SharedLogicCore sharedLogicCore)
        {
            // Each Energy looks up its definition by the enum name of its type. Defs.Energy
            // therefore needs an entry whose EnergyTag is "Stamina", "PvpStamina", "MkTower" or
            // "Advertisement", or construction throws. Energy reads the locker and perk modules
            // through sharedLogicCore.Context only when called, not in its constructor, so it can
            // be built before those modules exist.
            Energy = new Energy(sharedLogicCore, sharedLogicCore.State.Energy, S.EnergyType.Stamina);
            PVPEnergy = new Energy(sharedLogicCore, sharedLogicCore.State.PVPEnergy, S.EnergyType.PvpStamina);
            if (sharedLogicCore.State.MkEnergy == null)
            {
                // A missing tower pool state is created with 3 points; the advertisement pool
                // below gets 1.
                sharedLogicCore.State.MkEnergy = new S.EnergyState { Amount = 3 };
            }
            MkEnergy = new Energy(sharedLogicCore, sharedLogicCore.State.MkEnergy, S.EnergyType.MkTower);
            if (sharedLogicCore.State.AdvertisementEnergy == null)
            {
                sharedLogicCore.State.AdvertisementEnergy = new S.EnergyState { Amount = 1 };
            }
            AdvertisementEnergy = new Energy(sharedLogicCore, sharedLogicCore.State.AdvertisementEnergy, S.EnergyType.Advertisement);
            Random = new RandomModule(sharedLogicCore);
            PvpTournament = new PvpTournament(sharedLogicCore);
            MoneyModule = new MoneyModule(sharedLogicCore);
            Queries = new Queries(sharedLogicCore);
            CustomizationModule = new CustomizationModule(sharedLogicCore);
            PropertyModule = new PropertyModule(sharedLogicCore);
            WeaponModule = new WeaponModule(sharedLogicCore);
            NotificationModule = new NotificationModule(sharedLogicCore);
            BannerModule = new BannerModule(sharedLogicCore);
            PvpModule = new PvpModule(sharedLogicCore);
            StyleModule = new StyleModule(sharedLogicCore);
            TutorialModule = new TutorialModule(sharedLogicCore);
            WinStatisticsModule = new WinStatisticsModule(sharedLogicCore);
            PlayerIdentity = new PlayerIdentity(sharedLogicCore);
            PerkModule = new PerkModule(sharedLogicCore);
            // CampaignModule, ClubModule and LockerModule take the PerkModule built on the line
            // above; moving them before it would hand them a null perk module.
            CampaignModule = new CampaignModule(sharedLogicCore, PerkModule);
            ClubModule = new ClubModule(sharedLogicCore, PerkModule);
            LockerModule = new LockerModule(sharedLogicCore, PerkModule);
            // QuestModule receives nine already-built modules, so it must stay after all of them.
            QuestModule = new QuestModule(sharedLogicCore, StyleModule, PvpModule, ClubModule, PropertyModule, LockerModule, TutorialModule, WinStatisticsModule, CampaignModule);
            DailyRewardsModule = new DailyRewardsModule(sharedLogicCore);
            PlayerSkillModule = new PlayerSkillModule(sharedLogicCore);
            StateVersionModule = new StateVersionModule(sharedLogicCore);
            PlayerStatisticsModule = new PlayerStatisticsModule(sharedLogicCore);
            // MkTowerModule creates its own MkTowerState when the saved state has none, and its
            // StartContest spends from the MkEnergy pool built above.
            MkTowerModule = new MkTowerModule(sharedLogicCore);
            AdvertisementModule = new AdvertisementModule(sharedLogicCore);
        }
    }
}
