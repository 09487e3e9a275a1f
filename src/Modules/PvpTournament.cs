/*
 * Runs a simulated PvP tournament held in the shared state. It builds a field of generated rivals
 * whose ratings and game counts are scattered around the player's own Elo record, and offers a few
 * opponents for each fight. It updates the player's rating after every battle. TryUpdateTournament
 * compares elapsed time with a 48-hour window and, once it has passed, rebuilds the field and
 * resets the fight count. The public data getters return FencingSerializer.Clone results rather
 * than the live state objects, and GetSocialPlayer derives a repeatable name and icon from a user
 * id.
 */
using System;
using System.Linq;
using EloRating;
using DraviBex.FencingSerialization;
using DraviBex.SharedLogic.Defs;
using DraviBex.SharedLogicBase;
using S = DraviBex.SharedLogic.States;

namespace DraviBex.SharedLogic.Modules
{
	public class PvpTournament
	{
		/// <summary>
		/// Also caps how far below the player's own count a rival's played-games value may be
		/// drawn.
		/// </summary>
		const int FightsPerTournament = 10;
		const int RandomOpponents = 3;
		/// <summary>
		/// Count of generated rivals; once the player's own entry is appended, Players holds 50
		/// entries.
		/// </summary>
		const int TournamentPlayers = 49;
		/// <summary>
		/// Multiplier range for rival ratings: a player rated 1000 gets rivals drawn between about
		/// 500 and 2000.
		/// </summary>
		const float EloRatingDispersionMax = 2f;
		const float EloRatingDispersionMin = .5f;
		/// <summary>
		/// Upper bound of the played-games offset; the lower bound comes from the player's own
		/// count in InitializeNewTournament.
		/// </summary>
		const int EloRatingGameDispersionMax = 100;
		const int EloRatingGameDispersionMin = -10;
		readonly SharedLogicCore _sharedLogic;
		readonly EloRatingCalculator _eloRatingCalculator;

		RandomModule Rand { get { return _sharedLogic.Context.Random; } }

		S.PvpTournamentData TournamentData { get { return _sharedLogic.State.TournamentData; } }

		S.EloPlayer PlayerRating { get { return _sharedLogic.State.TournamentRating; } }

		/// <summary>
		/// BeginTimestamp holds raw ticks, which are compared against DateTime.UtcNow below.
		/// </summary>
		DateTime BeginningTimestamp { get { return new DateTime(TournamentData.BeginTimestamp); } }

		TimeSpan CurrentTournamentSpentTime { get { return DateTime.UtcNow - BeginningTimestamp; } }

		TimeSpan TotalTournamentDuration { get { return new TimeSpan(48, 0, 0); } }

		/// <summary>
		/// Becomes negative once the window has passed, until TryUpdateTournament starts a new
		/// tournament.
		/// </summary>
		public TimeSpan TimeToNextTournament { get { return TotalTournamentDuration - CurrentTournamentSpentTime; } }

		public string[] RandomIcons = { "oppopnent1", "oppopnent2", "oppopnent3", "oppopnent4", "oppopnent5" }; //5 icons

		public string[] RandomNames =
		{
			"Arlen Ashgrove", "Arlen Brindle", "Arlen Coldwater", "Arlen Dunmere", "Arlen Emberly",
			"Arlen Foxhall", "Arlen Greystone", "Arlen Hollin", "Arlen Ironwood", "Arlen Juniper",
			"Bexa Ashgrove", "Bexa Brindle", "Bexa Coldwater", "Bexa Dunmere", "Bexa Emberly",
			"Bexa Foxhall", "Bexa Greystone", "Bexa Hollin", "Bexa Ironwood", "Bexa Juniper",
			"Corvin Ashgrove", "Corvin Brindle", "Corvin Coldwater", "Corvin Dunmere", "Corvin Emberly",
			"Corvin Foxhall", "Corvin Greystone", "Corvin Hollin", "Corvin Ironwood", "Corvin Juniper",
			"Dalia Ashgrove", "Dalia Brindle", "Dalia Coldwater", "Dalia Dunmere", "Dalia Emberly",
			"Dalia Foxhall", "Dalia Greystone", "Dalia Hollin", "Dalia Ironwood", "Dalia Juniper",
			"Eskel Ashgrove", "Eskel Brindle", "Eskel Coldwater", "Eskel Dunmere", "Eskel Emberly",
			"Eskel Foxhall", "Eskel Greystone", "Eskel Hollin", "Eskel Ironwood", "Eskel Juniper",
			"Fenna Ashgrove", "Fenna Brindle", "Fenna Coldwater", "Fenna Dunmere", "Fenna Emberly",
			"Fenna Foxhall", "Fenna Greystone", "Fenna Hollin", "Fenna Ironwood", "Fenna Juniper",
			"Gorrim Ashgrove", "Gorrim Brindle", "Gorrim Coldwater", "Gorrim Dunmere", "Gorrim Emberly",
			"Gorrim Foxhall", "Gorrim Greystone", "Gorrim Hollin", "Gorrim Ironwood", "Gorrim Juniper",
			"Helka Ashgrove", "Helka Brindle", "Helka Coldwater", "Helka Dunmere", "Helka Emberly",
			"Helka Foxhall", "Helka Greystone", "Helka Hollin", "Helka Ironwood", "Helka Juniper",
			"Ivo Ashgrove", "Ivo Brindle", "Ivo Coldwater", "Ivo Dunmere", "Ivo Emberly",
			"Ivo Foxhall", "Ivo Greystone", "Ivo Hollin", "Ivo Ironwood", "Ivo Juniper",
			"Jorna Ashgrove", "Jorna Brindle", "Jorna Coldwater", "Jorna Dunmere", "Jorna Emberly",
			"Jorna Foxhall", "Jorna Greystone", "Jorna Hollin", "Jorna Ironwood", "Jorna Juniper",
			"Kellan Ashgrove", "Kellan Brindle", "Kellan Coldwater", "Kellan Dunmere", "Kellan Emberly",
			"Kellan Foxhall", "Kellan Greystone", "Kellan Hollin", "Kellan Ironwood", "Kellan Juniper",
			"Lysa Ashgrove", "Lysa Brindle", "Lysa Coldwater", "Lysa Dunmere", "Lysa Emberly",
			"Lysa Foxhall", "Lysa Greystone", "Lysa Hollin", "Lysa Ironwood", "Lysa Juniper",
			"Morrow Ashgrove", "Morrow Brindle", "Morrow Coldwater", "Morrow Dunmere", "Morrow Emberly",
			"Morrow Foxhall", "Morrow Greystone", "Morrow Hollin", "Morrow Ironwood", "Morrow Juniper",
			"Nessa Ashgrove", "Nessa Brindle", "Nessa Coldwater", "Nessa Dunmere", "Nessa Emberly",
			"Nessa Foxhall", "Nessa Greystone", "Nessa Hollin", "Nessa Ironwood", "Nessa Juniper",
			"Orrin Ashgrove", "Orrin Brindle", "Orrin Coldwater", "Orrin Dunmere", "Orrin Emberly",
			"Orrin Foxhall", "Orrin Greystone", "Orrin Hollin", "Orrin Ironwood", "Orrin Juniper"
		};

		public PvpTournament(SharedLogicCore sharedLogic)
		{
			_sharedLogic = sharedLogic;
			_eloRatingCalculator = new EloRatingCalculator();
		}

		/// <summary>
		/// Only rolls over when the spent time is strictly over 48 hours; end processing runs first
		/// so it still sees the old field before InitializeNewTournament clears it.
		/// </summary>
		internal void TryUpdateTournament()
		{
			if (CurrentTournamentSpentTime > TotalTournamentDuration)
			{
				ProcessTournamentEnd();
				InitializeNewTournament();
			}
		}

		public S.PvpTournamentData PvpTournamentData { get { return FencingSerializer.Clone<S.PvpTournamentData>(_sharedLogic.State.TournamentData); } }

		public S.EloPlayer TournamentRating { get { return FencingSerializer.Clone<S.EloPlayer>(_sharedLogic.State.TournamentRating); } }

		/// <summary>
		/// Fraction of the window used, clamped to 0..1: for example, 12 hours spent gives 0.25.
		/// </summary>
		public float TournamentProgress { get { return LordaraMathf.Clamp01((float)CurrentTournamentSpentTime.TotalSeconds / (float)TotalTournamentDuration.TotalSeconds); } }

		void ProcessTournamentEnd()
		{
		}

		void InitializeNewTournament()
		{
			// Clears the old field so repeated rollovers do not keep adding rivals.
			TournamentData.Players.Clear();
			for (int i = 0; i < TournamentPlayers; i++)
			{
				int uid = Rand.RandomInt(int.MaxValue);
				// Keeps the negative offset no larger than the player's own games: with 4 games
				// the offset starts at -4, so rivals never drop below 0; with 30 games it starts
				// at -10.
				int dispersedPlayedGames = LordaraMathf.Min(PlayerRating.PlayedGames, FightsPerTournament);
				int playedGames = PlayerRating.PlayedGames + Rand.RandomInt(-dispersedPlayedGames, EloRatingGameDispersionMax);
				float deviation = Rand.RandomFloat(EloRatingDispersionMin, EloRatingDispersionMax);
				// The result is truncated to int, so 1000 * 0.75 gives 750.
				int rating = (int)(PlayerRating.Rating * deviation);
				TournamentData.Players.Add(new S.PvpPlayerData { UserId = uid, Rating = new S.EloPlayer { PlayedGames = playedGames, Rating = rating } });
			}

			// The player's own entry is what ProcessBattleResult later looks up by State.UserId.
			TournamentData.Players.Add(new S.PvpPlayerData { UserId = _sharedLogic.State.UserId, Rating = PlayerRating });

			TournamentData.FightsRemain = FightsPerTournament;

			// Rounds the start down to midnight UTC, so the 48-hour window counts from the start
			// of the day and can be shorter than 48 hours from creation.
			long ts = DateTime.UtcNow.Ticks;
			long tsRounded = ts / TimeSpan.TicksPerDay;
			TournamentData.BeginTimestamp = tsRounded * TimeSpan.TicksPerDay;

			// The first draw already uses up one fight, so FightsRemain reads 9 once
			// initialization finishes.
			RandomizeOpponents();
		}

		/// <summary>
		/// Each call uses up one fight and draws three independent values, so the same value can
		/// appear more than once.
		/// </summary>
		void RandomizeOpponents()
		{
			// Callers must check FightsRemain first; ProcessBattleResult does this before calling.
			if (TournamentData.FightsRemain == 0)
				throw new Exception("Can't randomize opponents, FightsRemain == 0");
			TournamentData.FightsRemain--;
			TournamentData.Opponents.Clear();
			for (int i = 0; i < RandomOpponents; i++)
				TournamentData.Opponents.Add(Rand.RandomInt(TournamentPlayers));
		}

		internal void ProcessBattleResult(int opponentUid, S.EloRatingGameResult result)
		{
			// First throws if no entry in Players has this UserId.
			var opponentRating = TournamentData.Players.First(x => x.UserId == opponentUid).Rating;
			_eloRatingCalculator.ProcessGameResult(PlayerRating, opponentRating, result);

			// Copies the updated rating back into the player's own entry in Players, keeping the
			// list in step with State.TournamentRating.
			var myPlayer = TournamentData.Players.First(x => x.UserId == _sharedLogic.State.UserId);
			myPlayer.Rating = PlayerRating;

			// After the last fight the opponent list is emptied instead of redrawn, which would
			// throw.
			if (TournamentData.FightsRemain > 0)
				RandomizeOpponents();
			else
				TournamentData.Opponents.Clear();
		}

		public EloDivision GetEloDivision(int rating) { return _eloRatingCalculator.GetDivision(rating); }

		/// <summary>
		/// The seed is the uid itself, since an int's hash code is its value. The same uid
		/// therefore always gives the same name and icon, as long as the name is drawn before the
		/// icon.
		/// </summary>
		public S.SocialPlayer GetSocialPlayer(int uid)
		{
			var rnd = new Random(uid.GetHashCode());
			int rndNameId = rnd.Next(RandomNames.Length);
			int rndIconId = rnd.Next(RandomIcons.Length);
			return new S.SocialPlayer { FirstName = RandomNames[rndNameId], Icon = RandomIcons[rndIconId] };
		}
	}
}
