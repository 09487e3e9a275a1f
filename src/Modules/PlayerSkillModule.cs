/*
 * Maps the player's skill points to difficulty settings and picks AI behaviour for campaign (PvE)
 * fights. The PvE and PvP skill definitions are chosen by scanning their definition lists from the
 * end for the last entry whose MinPointsToActivate the current points reach. The public level
 * properties read from that chosen entry. GetPveAiBehaviorBySkill passes the PvE difficulty to
 * GetPveAiBehavior, which builds a behaviour id from the campaign tier and the skill when the AI
 * settings name no preset.
 */
using DraviBex.SharedLogic;
using System.Linq;
using System.Runtime.InteropServices;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using DraviBex.SharedLogic.Utils;
using DraviBex.FencingSerialization;
using S = DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
    public class PlayerSkillModule
    {
        private SharedLogicCore _sharedLogicCore;

        public PlayerSkillModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
        }

        /// <summary>
        /// Each read repeats the scan in CurrentPveSkillDef.
        /// </summary>
        public int CurrentPveSkillLevel
        {
            get 
            { 
                return CurrentPveSkillDef.Difficulty; 
            }
        }

        public int MinPvpSkillLevel
        {
            get 
            { 
                return CurrentPvpSkillDef.MinDifficulty; 
            }
        }

        public int MaxPvpSkillLevel
        {
            get 
            { 
                return CurrentPvpSkillDef.MaxDifficulty; 
            }
        }

        public AIBehaviorDef GetPveAiBehavior(AISettingsDef aiSettingsDef, int skill)
        {
			string behaviorId = aiSettingsDef.BehaviorPreset;
            var campaignTier = _sharedLogicCore.Context.CampaignModule.GetCurrentTierDef().Tier;
            if (string.IsNullOrEmpty(behaviorId))
            {
				// The id is the tier's enum name, an underscore and the skill; for example,
				// CampaignIntro with skill 0 gives "CampaignIntro_0". FirstOrDefault returns null
				// when no behaviour has that id.
				behaviorId = campaignTier + "_" + skill;
			}
            return _sharedLogicCore.Defs.AiBehaviorDefs.FirstOrDefault(x => x.Id == behaviorId);
        }        

        public AIBehaviorDef GetPveAiBehaviorBySkill(AISettingsDef aiSettingsDef)
        {            
            var tier = _sharedLogicCore.Context.CampaignModule.GetCurrentTierDef().Tier;
            var difficulty = 0;
            // The intro tier always uses difficulty 0, whatever the player's skill points.
            if (tier != S.CampaignTier.CampaignIntro)
				difficulty = CurrentPveSkillLevel;            
            return GetPveAiBehavior(aiSettingsDef, difficulty);
        }

        internal PvpSkillSettingsDef CurrentPvpSkillDef
        {
            get
            {
                // Scanning from the end relies on the list being ordered by rising
                // MinPointsToActivate, so the highest threshold reached wins; for example,
                // thresholds 0, 100 and 250 with 120 points pick the 100 entry. If no threshold is
                // reached it returns null, and the level properties above dereference that result.
                for (int i = _sharedLogicCore.Defs.PvpSkillSettings.Count - 1; i >= 0; i--)
                {
                    var skillSettings = _sharedLogicCore.Defs.PvpSkillSettings[i];
                    if (_sharedLogicCore.State.PvpSkillPoints >= skillSettings.MinPointsToActivate)
                        return skillSettings;
                }
                return null;
            }
        }

        internal PlayerSkillSettingsDef CurrentPveSkillDef
        {
            get
            {
                // Same selection as CurrentPvpSkillDef, but over PlayerSkillSettings and
                // DifficultySkillPoints.
                for (int i = _sharedLogicCore.Defs.PlayerSkillSettings.Count - 1; i >= 0; i--)
                {
                    var skillSettings = _sharedLogicCore.Defs.PlayerSkillSettings[i];
                    if (_sharedLogicCore.State.DifficultySkillPoints >= skillSettings.MinPointsToActivate)
                        return skillSettings;
                }
                return null;
            }
        }
    }
}
