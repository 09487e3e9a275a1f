/*
 * Stores the character's chosen item and color for each customization part. It grants a one-time
 * set reward when a third item of one group becomes equipped. SetCustomization updates the part
 * and compares the set count before and after the change. When the count rises from 2 to 3, it
 * gives the revenue named by the newly set item's definition and records that item's group so it
 * pays only once.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DraviBex.SharedLogic.States;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.Utils;
using DraviBex.SharedLogicBase;
using DraviBex.FencingSerialization;

namespace DraviBex.SharedLogic.Modules
{
	public class CustomizationModule
	{
		private readonly SportsmanState _state;
		private readonly Definitions _defs;
		private readonly SharedLogicCore _sharedLogicCore;

		public System.Action<CustomizationPart, string, string> OnCustomizationChanged = delegate{};
		public System.Action<string> OnCollectionCompleted = delegate {};

		public CustomizationModule(SharedLogicCore sharedLogicCore)
		{
			_defs = sharedLogicCore.Defs;
			_state = sharedLogicCore.State;
			_sharedLogicCore = sharedLogicCore;
		}

		public List<CustomizationPartState> StateClone { get { return _state.Customization.Clone (); } }

		/// <summary>
		/// Without a stored choice, this falls back to the definition marked Default for that part;
		/// First throws if none exists.
		/// </summary>
		public string CustomizationByPart(CustomizationPart part)
		{
			CustomizationPartState customizationPartState = _state.Customization.FirstOrDefault (x => x.Part == part);
			if (customizationPartState != null) {
				return customizationPartState.Id;
			}
			return _defs.CustomizationDefs.First(x => x.Part == part && x.Default).Id;
		}

		/// <summary>
		/// Returns null when the part has no stored choice.
		/// </summary>
		public string CustomizationColorByPart(CustomizationPart part)
		{
			return _state.Customization.FirstOrDefault (x => x.Part == part)?.Color;
		}

		/// <summary>
		/// countBefore is read before the change, so the reward fires only on the step that
		/// completes the set, not on later changes while three items stay equipped.
		/// </summary>
		internal void SetCustomization(CustomizationPart part, string id, string colorId, DateTime dateTime)
		{
			int countBefore = SameGroupCustomization;
			CustomizationPartState customization = _state.Customization.FirstOrDefault(x => x.Part == part);
			if (customization != null) {
				customization.Id = id;
				customization.Color = colorId;
			} else {
				_state.Customization.Add (new CustomizationPartState() {Part = part, Id = id, Color = colorId});
			}
			int countAfter = SameGroupCustomization;
			if (countBefore == 2 && countAfter == 3) {
				CustomizationDef def = _sharedLogicCore.Defs.CustomizationDefs.First (x => x.Id == id);
				// The revenue comes from the definition of the item just set. Groups already paid
				// and default items are excluded.
				if (IsRevenueAvailable (def)) {
					RevenueUtils.GiveRevenue (_sharedLogicCore, _sharedLogicCore.Defs.Revenues.First (x => x.Id == def.RevenueId), dateTime);
					_sharedLogicCore.State.UsedCustomizationGroup.Add (def.GroupId);
					OnCollectionCompleted (def.RevenueId);
				}
			}
			
			OnCustomizationChanged (part, id, colorId);
		}

		public bool IsRevenueAvailable(CustomizationDef customizationDef)
		{
			return !HasAlreadyReceivedRevenue (customizationDef.GroupId) && !customizationDef.Default;
		}

		public bool HasAlreadyReceivedRevenue(int groupId)
		{
			return _sharedLogicCore.State.UsedCustomizationGroup.Contains (groupId);
		}

		/// <summary>
		/// Takes the largest same-group count found by anchoring on each of the three parts, so a
		/// group with three bonus items is found whichever parts hold them.
		/// </summary>
		internal int SameGroupCustomization
		{
			get
			{
				int hairstyleGroup = CountCustomizationWithSameGroup (CustomizationPart.HairStyle);
				int outfitGroup = CountCustomizationWithSameGroup (CustomizationPart.Outfit);
				int weaponGroup = CountCustomizationWithSameGroup (CustomizationPart.Weapon);
				return LordaraMathf.Max (hairstyleGroup, outfitGroup, weaponGroup);
			}
		}

		/// <summary>
		/// Counts equipped items across all parts that share the group of this part's item and
		/// carry a set bonus. The anchor item counts too when it has a bonus. Example: hair, outfit
		/// and weapon all in group 5, each with a bonus, give 3.
		/// </summary>
		private int CountCustomizationWithSameGroup(CustomizationPart part)
		{
			CustomizationPartState firstCustomization = _sharedLogicCore.State.Customization.FirstOrDefault (x => x.Part == part);
			if (firstCustomization == null) {
				return 0;
			}
			var firstDef = _sharedLogicCore.Defs.CustomizationDefs.First (x => x.Id == firstCustomization.Id);			
			int count = 0;
			for (int i = 0; i < _sharedLogicCore.State.Customization.Count; i++) {
				string customizationId = _sharedLogicCore.State.Customization [i].Id;
				CustomizationDef secondDef = _sharedLogicCore.Defs.CustomizationDefs.First (x => x.Id == customizationId);
				if (secondDef.FocusThresholdBonusFullSet > 0 || secondDef.RevenueSetBonus > 0) {
					if (secondDef.GroupId == firstDef.GroupId) {
						count++;
					}
				}
			}
			return count;
		}
	
	}
}
