/*
 * Keeps per-player battle counters, win streaks and per-style-group win tallies in the shared
 * state's WinStatistics object, creating that object on construction if it is missing.
 * RegisterGame updates the battle, win and streak counters. RegisterWinWithStyleGroup tallies wins
 * per group and raises events that pass totals taken from Defs.StyleGroups.
 */
using System;
using System.Linq;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
	public class WinStatisticsModule
	{
		SharedLogicCore _sharedLogicCore;
	
		public int TotalPVEBattles { get { return _sharedLogicCore.State.WinStatistics.TotalPVEBattles; } }
		public int TotalPVPBattles { get { return _sharedLogicCore.State.WinStatistics.TotalPVPBattles; } }
		
		public int PVPWins { get { return _sharedLogicCore.State.WinStatistics.WinsInPVP; } }
		public int PVEWins { get { return _sharedLogicCore.State.WinStatistics.WinsInPVE; } }
	
		public int MaxWinStreak { get { return _sharedLogicCore.State.WinStatistics.MaxWinStreak; } }
	
		public bool StatisticsResetShowed { 
			get { return _sharedLogicCore.State.WinStatistics.StatisticsResetShowed; }
			set { _sharedLogicCore.State.WinStatistics.StatisticsResetShowed = value; }
		}
	
		/// <summary>
		/// Both events start with an empty delegate, so they can be invoked without a null check
		/// unless a caller assigns null.
		/// </summary>
		public Action OnWinWithNewStyle = delegate {  };
		public Action<int, int> OnWinWithStyleGroup = delegate {  };
	
		public WinStatisticsModule(SharedLogicCore sharedLogicCore)
		{
			_sharedLogicCore = sharedLogicCore;
			// Ensures the state object exists, so the getters and Register methods below can
			// dereference WinStatistics right away.
			if(_sharedLogicCore.State.WinStatistics == null)
			{
				_sharedLogicCore.State.WinStatistics = new WinStatistics();
			}
		}
		
		
		#region Methods
		
		internal void RegisterWinInTournament()
		{
			_sharedLogicCore.State.WinStatistics.WinsInTournament++;
		}
	
		/// <summary>
		/// Looks up the group's tally with a linear search. A first win creates the entry and fires
		/// OnWinWithNewStyle before Amount is incremented. OnWinWithStyleGroup then passes the
		/// number of distinct groups won with and the total defined, for example (3, 10).
		/// </summary>
		internal void RegisterWinWithStyleGroup(string styleGroupId)
		{
			var win = _sharedLogicCore.State.WinStatistics
				.WinsWithStyleGroup.FirstOrDefault(x => x.StyleGroupId == styleGroupId);
			if (win == null)
			{
				win = new WinWithStyleGroup() {StyleGroupId = styleGroupId};
				_sharedLogicCore.State.WinStatistics.WinsWithStyleGroup.Add(win);
				OnWinWithNewStyle();
			}
			win.Amount++;

			OnWinWithStyleGroup(_sharedLogicCore.State.WinStatistics.WinsWithStyleGroup.Count, _sharedLogicCore.Defs.StyleGroups.Count);
		}
	
		public void RegisterGame(bool win, CampaignSection campaignSection)
		{
			// Pvp counts toward PvP totals, and Event, Campaign and Quest count toward PvE. Any
			// other section counts no battle but still changes the streak below.
			switch (campaignSection)
			{
				case CampaignSection.Pvp:
					_sharedLogicCore.State.WinStatistics.TotalPVPBattles++;
	
					if (win)
					{
						_sharedLogicCore.State.WinStatistics.WinsInPVP++;
					}
					break;
				case CampaignSection.Event:
				case  CampaignSection.Campaign:
				case  CampaignSection.Quest:
					_sharedLogicCore.State.WinStatistics.TotalPVEBattles++;
	
					if (win)
					{
						_sharedLogicCore.State.WinStatistics.WinsInPVE++;
					}
					break;
				default:
					break;
			}
	
			// For example, three wins raise CurrentWinStreak and MaxWinStreak to 3. A following
			// loss resets the current streak to 0 while the maximum stays 3.
			if (win)
			{
				_sharedLogicCore.State.WinStatistics.CurrentWinStreak++;
	
				if (_sharedLogicCore.State.WinStatistics.MaxWinStreak < _sharedLogicCore.State.WinStatistics.CurrentWinStreak)
				{
					_sharedLogicCore.State.WinStatistics.MaxWinStreak = _sharedLogicCore.State.WinStatistics.CurrentWinStreak;
				}
			}
			else
			{
				_sharedLogicCore.State.WinStatistics.CurrentWinStreak = 0;
			}
		}
		
		#endregion
	}
}
