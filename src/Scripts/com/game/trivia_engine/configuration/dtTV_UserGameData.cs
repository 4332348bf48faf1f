/*
 * Serializable game progress for one user: user name, total score, twelve spectrum records and
 * twelve update flags numbered to match them. Spectrum_n and NeedsUpdateSPEC_n share the same
 * number n, so changing how many spectrums are held means adding or removing both fields together,
 * keeping the two numbered series the same length.
 */
using UnityEngine;
using Scripts.com.game.rentevel.database.game_data;
using System;

namespace Scripts.com.game.trivia_engine.configuration
{
	[Serializable]
	public struct dtTV_UserGameData
	{
		public string UserName;


		public int TotalScore;


		public dtTV_DBSpectrum Spectrum_1;


		public dtTV_DBSpectrum Spectrum_2;


		public dtTV_DBSpectrum Spectrum_3;


		public dtTV_DBSpectrum Spectrum_4;


		public dtTV_DBSpectrum Spectrum_5;


		public dtTV_DBSpectrum Spectrum_6;


		public dtTV_DBSpectrum Spectrum_7;


		public dtTV_DBSpectrum Spectrum_8;


		public dtTV_DBSpectrum Spectrum_9;


		public dtTV_DBSpectrum Spectrum_10;


		public dtTV_DBSpectrum Spectrum_11;


		public dtTV_DBSpectrum Spectrum_12;



		/// <summary>
		/// One flag per spectrum field, numbered 1 to 12 like Spectrum_1 to Spectrum_12; as a
		/// struct bool it defaults to false.
		/// </summary>
		public bool NeedsUpdateSPEC_1;



		public bool NeedsUpdateSPEC_2;



		public bool NeedsUpdateSPEC_3;



		public bool NeedsUpdateSPEC_4;



		public bool NeedsUpdateSPEC_5;



		public bool NeedsUpdateSPEC_6;



		public bool NeedsUpdateSPEC_7;



		public bool NeedsUpdateSPEC_8;



		public bool NeedsUpdateSPEC_9;



		public bool NeedsUpdateSPEC_10;



		public bool NeedsUpdateSPEC_11;



		public bool NeedsUpdateSPEC_12;
	}

}
