/*
 * Keeps the game's local save: one NPersistence_General value is stored as hex text under a single
 * key in a storage file, loaded by the constructor and written back by Save. CTor creates the one
 * shared instance that Instance returns. UpdateFromDatabaseInChunks sends 43 requests plus one per
 * stored user. Their callbacks fill in question groups, doctors, spectators and the initial
 * configuration, and merge each user's progress with the database copy level by level, by date.
 * The responses raise a shared counter, and the caller's finish callback runs once when it reaches
 * mChunksToProcess; levels that are newer locally are pushed back to the database, and a timer
 * saves the merged value to disk.
 */
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.system.storage;
using Assets.Scripts.com.dravazo.framewok.utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Scripts.com.game.rentevel.database;
using Scripts.com.game.rentevel.database.game_data;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.trivia_engine.configuration;
using UnityEngine;

namespace Scripts.com.game.rentevel.persistence
{
	/// <summary>
	/// Manager para persistir datos de manera local en el sistema de archivos nativo del dispositivo.
	/// </summary>
	public class NPersistence_Manager
	{
		/// <summary>
		/// Key under which the whole save is stored in the storage file; Save writes it and the
		/// constructor checks for it.
		/// </summary>
		public const string GAME_DATA_ID = "persistence_data";
		/// <summary>
		/// Name handed to CreateStorageFile to choose the storage file.
		/// </summary>
		public const string GAME_DATA_FILE_PATH = "dravazo_talvania_gamification_dr_game";

		/// <summary>
		/// True only when the constructor found a saved value; the user merge also uses it as one
		/// of its two gates.
		/// </summary>
		private bool mHasPersistenceData;
		/// <summary>
		/// The single value that everything merges into; Save marshals it whole, so a field added
		/// to it goes to disk too.
		/// </summary>
		private NPersistence_General mGeneral;
		private NStorageFile mStorageFile;

		private Action mCallbackDatabaseUpdateFinished;
		/// <summary>
		/// The caller's finish callback for the current run; it is cleared right after it fires, so
		/// later counter bumps cannot call it a second time.
		/// </summary>
		private Action mCallbackDatabaseUpdateInChunksFinished;
		/// <summary>
		/// Number of chunks every run asks for: 40 question groups, the doctors, the visitors and
		/// the configuration.
		/// </summary>
		private const int M_CHUNKS_COUNT = 43;
		/// <summary>
		/// Completed chunks that trigger the finish callback: M_CHUNKS_COUNT plus one per stored
		/// user whose data the run asks for.
		/// </summary>
		private int mChunksToProcess;
		/// <summary>
		/// Reset to 0 at the start of each run and raised by each counted response; every callback
		/// compares it with mChunksToProcess using &gt;=.
		/// </summary>
		private int mChunksProcessCounter;

		/// <summary>
		/// Set only by CTor; the public constructor does not assign it, so Instance stays null
		/// until CTor has run.
		/// </summary>
		private static NPersistence_Manager M_Instance = null;
		public static NPersistence_Manager Instance
		{
			get
			{
				return M_Instance;
			}
		}

		/// <summary>
		/// Lazy creation: the first call builds and loads the manager, and later calls return the
		/// same object.
		/// </summary>
		public static NPersistence_Manager CTor()
		{
			if (M_Instance == null)
			{
				M_Instance = new NPersistence_Manager();
			}

			return M_Instance;
		}

		/// <summary>
		/// Starts from NPersistence_General.Instance and opens the storage file; if the key exists,
		/// the saved value replaces that default.
		/// </summary>
		public NPersistence_Manager()
		{
			mHasPersistenceData = false;
			mGeneral = NPersistence_General.Instance;
			mStorageFile = WrapperReference.CreateStorageFile(NPersistence_Manager.GAME_DATA_FILE_PATH);
			mStorageFile.OpenFile();

			if (mStorageFile.HasProperty(NPersistence_Manager.GAME_DATA_ID))
			{
				mHasPersistenceData = true;
				string json_persistence_data = mStorageFile.Read<string>(NPersistence_Manager.GAME_DATA_ID);

				// The stored text is hex, as Save writes it with the hexadecimal format, so it is
				// turned back into bytes and unmarshaled into NPersistence_General.
				byte[] byte_array = json_persistence_data.HexaStringToByteArray();
				mGeneral = byte_array.GetStructFromByteArray<NPersistence_General>();

				WrapperReference.Log("NPersistence_Manager::CTor> Loaded the persistence data.");

				return;
			}
			else
			{
				mHasPersistenceData = false;
			}
		}

		/// <summary>
		/// The setter replaces the whole value that Save writes and that the merges update.
		/// </summary>
		public NPersistence_General General
		{
			get { return mGeneral; }
			set { mGeneral = value; }
		}

		/// <summary>
		/// Reports only what the constructor found; later saves do not change it.
		/// </summary>
		public bool HasPersistenceData
		{
			get { return mHasPersistenceData; }
		}

		/// <summary>
		/// Función para iniciar la actualización de la base de datos.
		/// </summary>
		/// <param name="callback_finished">Callback para notificar cuando ha terminado el proceso completo de actualización de la base de datos.</param>
		public void UpdateFromDatabaseInChunks(Action callback_finished)
		{
			// With no database instance nothing is requested, and the else branch retries.
			if (TV_Database.Instance != null)
			{
				// Counter and target are reset before any request is sent, so responses counted in
				// an earlier run do not count toward this one. Example: with 3 stored users the
				// target is 43 + 3 = 46.
				mChunksProcessCounter = 0;
				mChunksToProcess = M_CHUNKS_COUNT + (mGeneral.UserGameData != null ? mGeneral.UserGameData.Length : 0);
				mCallbackDatabaseUpdateInChunksFinished = callback_finished;

				// Sheets gama_1 to gama_8 with five difficulty groups each give 8 × 5 = 40 of the
				// 43 chunks.
				int gamaMaxLevel = 8;
				for (int i = 1; i <= gamaMaxLevel; i++)
				{
					string sheetName = "gama_" + i.ToString();
					// sheetName and spectrum are declared inside the loop body, so each callback
					// captures its own iteration's values.
					EnumTV_Spectrum spectrum = TV_RentevelGame.ParseSpectrumSheetNameToEnum(sheetName);
					TV_Database.Instance.DB_GetQuestionsAndAnswers(
						spectrum, sheetName, 1, (dtTV_QuestionGroup qg) =>
						{
							// Each of the five group callbacks stores its group and then counts
							// it; whichever response brings the counter to the target fires the
							// finish callback, in whatever order the responses arrive.
							Internal_UpdateQuestionGroup(qg);
							mChunksProcessCounter++;
							if (mChunksProcessCounter >= mChunksToProcess)
							{
								if (mCallbackDatabaseUpdateInChunksFinished != null)
								{
									mCallbackDatabaseUpdateInChunksFinished();
								}

								mCallbackDatabaseUpdateInChunksFinished = null;
							}
						}
					);

					TV_Database.Instance.DB_GetQuestionsAndAnswers(
						spectrum, sheetName, 2, (dtTV_QuestionGroup qg) =>
						{
							Internal_UpdateQuestionGroup(qg);
							mChunksProcessCounter++;
							if (mChunksProcessCounter >= mChunksToProcess)
							{
								if (mCallbackDatabaseUpdateInChunksFinished != null)
								{
									mCallbackDatabaseUpdateInChunksFinished();
								}

								mCallbackDatabaseUpdateInChunksFinished = null;
							}
						}
					);

					TV_Database.Instance.DB_GetQuestionsAndAnswers(
						spectrum, sheetName, 3, (dtTV_QuestionGroup qg) =>
						{
							Internal_UpdateQuestionGroup(qg);
							mChunksProcessCounter++;
							if (mChunksProcessCounter >= mChunksToProcess)
							{
								if (mCallbackDatabaseUpdateInChunksFinished != null)
								{
									mCallbackDatabaseUpdateInChunksFinished();
								}

								mCallbackDatabaseUpdateInChunksFinished = null;
							}
						}
					);

					TV_Database.Instance.DB_GetQuestionsAndAnswers(
						spectrum, sheetName, 4, (dtTV_QuestionGroup qg) =>
						{
							Internal_UpdateQuestionGroup(qg);
							mChunksProcessCounter++;
							if (mChunksProcessCounter >= mChunksToProcess)
							{
								if (mCallbackDatabaseUpdateInChunksFinished != null)
								{
									mCallbackDatabaseUpdateInChunksFinished();
								}

								mCallbackDatabaseUpdateInChunksFinished = null;
							}
						}
					);

					TV_Database.Instance.DB_GetQuestionsAndAnswers(
						spectrum, sheetName, 5, (dtTV_QuestionGroup qg) =>
						{
							Internal_UpdateQuestionGroup(qg);
							mChunksProcessCounter++;
							if (mChunksProcessCounter >= mChunksToProcess)
							{
								if (mCallbackDatabaseUpdateInChunksFinished != null)
								{
									mCallbackDatabaseUpdateInChunksFinished();
								}

								mCallbackDatabaseUpdateInChunksFinished = null;
							}
						}
					);
				}

				// Doctors, spectators and initial configuration each count as one chunk, but only
				// on success: a failed or null response logs a warning and leaves the counter
				// unchanged, so that run's finish callback is not reached.
				TV_Database.Instance.DB_GetAllDoctors_Offline("doctores", (success, resultData) =>
				  {
					  if (success && resultData != null)
					  {
						  WrapperReference.Log("NPersistence_Manager::DB_GetAllDoctors_Offline> Received.");
						  if (mGeneral.Doctors == null)
						  {
							  mGeneral.Doctors = new dtTV_UserData[resultData.Read<int>("length")];
						  }

						  // The array read here replaces whatever Doctors held before.
						  mGeneral.Doctors = resultData.Read<dtTV_UserData[]>("doctors");

						  mChunksProcessCounter++;
						  if (mChunksProcessCounter >= mChunksToProcess)
						  {
							  if (mCallbackDatabaseUpdateInChunksFinished != null)
							  {
								  mCallbackDatabaseUpdateInChunksFinished();
							  }

							  mCallbackDatabaseUpdateInChunksFinished = null;
						  }
					  }
					  else
					  {
						  WrapperReference.LogWarning("NPersistence_Manager::DB_GetAllDoctors_Offline> Can't load data.");
					  }
				  });

				TV_Database.Instance.DB_GetSpectators_Offline("visitante", (success, resultData) =>
				{
					if (resultData != null && success)
					{
						WrapperReference.Log("NPersistence_Manager::DB_GetSpectators_Offline> Received.");
						if (mGeneral.Spectator == null)
						{
							mGeneral.Spectator = new dtTV_SpectatorData[resultData.Read<int>("length")];
						}

						// As with doctors, the array read here replaces the stored spectators
						// whole.
						mGeneral.Spectator = resultData.Read<dtTV_SpectatorData[]>("spectators");

						mChunksProcessCounter++;
						if (mChunksProcessCounter >= mChunksToProcess)
						{
							if (mCallbackDatabaseUpdateInChunksFinished != null)
							{
								mCallbackDatabaseUpdateInChunksFinished();
							}

							mCallbackDatabaseUpdateInChunksFinished = null;
						}
					}
					else
					{
						WrapperReference.LogWarning("NPersistence_Manager::DB_GetSpectators_Offline> Can't load data.");
					}
				});

				TV_Database.Instance.DB_GetInitConfiguration_Offline("usuario", (success, resultData) =>
				{
					if (resultData != null && success)
					{
						WrapperReference.Log("NPersistence_Manager::DB_GetSpectators_Offline> Received.");
						// The stored initial configuration is replaced as a whole.
						mGeneral.InitialConfiguration = resultData.Read<dtTV_InitialConfiguration>("init_config");

						mChunksProcessCounter++;
						if (mChunksProcessCounter >= mChunksToProcess)
						{
							if (mCallbackDatabaseUpdateInChunksFinished != null)
							{
								mCallbackDatabaseUpdateInChunksFinished();
							}

							mCallbackDatabaseUpdateInChunksFinished = null;
						}
					}
					else
					{
						WrapperReference.LogWarning("NPersistence_Manager::DB_GetInitConfiguration_Offline> Can't load data.");
					}
				});

				// One request goes out per user stored locally; users known only to the database
				// are not fetched here.
				if (mGeneral.UserGameData != null)
				{
					for (int j = 0; j < mGeneral.UserGameData.Length; j++)
					{
						dtTV_UserGameData ugd = mGeneral.UserGameData[j];

						// Unlike the other chunks, this callback counts itself in every outcome,
						// including null data or a missing user_data property.
						TV_Database.Instance.DB_GetUserData_Offline(ugd.UserName, (success, resultData) =>
						{
							// Merging runs only if a save was loaded or the doctors response has
							// already arrived; otherwise the response is dropped with a warning.
							if (mHasPersistenceData || mGeneral.Doctors != null)
							{
								if (resultData != null)
								{
									if (resultData.HasProperty("user_data"))
									{
										// user_data holds the database copy of this user's game
										// data.
										dtTV_UserGameData ugd_fromDatabase = resultData.Read<dtTV_UserGameData>("user_data");

										WrapperReference.Log("NPersistence_Manager::DB_GetUserData_Offline> Received from: " + ugd_fromDatabase.UserName);

										// The response is matched to the local entry by UserName;
										// a database user with no local entry changes nothing.
										for (int i = 0; i < mGeneral.UserGameData.Length; i++)
										{
											dtTV_UserGameData ugdInPersistence = mGeneral.UserGameData[i];

											if (ugdInPersistence.UserName == ugd_fromDatabase.UserName)
											{
												bool isMoreUpdatedFromDB_1;
												// Each spectrum keeps, level by level, whichever
												// copy has the later ProcessedDate; the out flag is
												// true if a local level is newer or missing there.
												ugdInPersistence.Spectrum_1 = CheckDateSpectrumLevels(ugdInPersistence.Spectrum_1, ugd_fromDatabase.Spectrum_1, out isMoreUpdatedFromDB_1);
												bool isMoreUpdatedFromDB_2;
												ugdInPersistence.Spectrum_2 = CheckDateSpectrumLevels(ugdInPersistence.Spectrum_2, ugd_fromDatabase.Spectrum_2, out isMoreUpdatedFromDB_2);
												bool isMoreUpdatedFromDB_3;
												ugdInPersistence.Spectrum_3 = CheckDateSpectrumLevels(ugdInPersistence.Spectrum_3, ugd_fromDatabase.Spectrum_3, out isMoreUpdatedFromDB_3);
												bool isMoreUpdatedFromDB_4;
												ugdInPersistence.Spectrum_4 = CheckDateSpectrumLevels(ugdInPersistence.Spectrum_4, ugd_fromDatabase.Spectrum_4, out isMoreUpdatedFromDB_4);
												bool isMoreUpdatedFromDB_5;
												ugdInPersistence.Spectrum_5 = CheckDateSpectrumLevels(ugdInPersistence.Spectrum_5, ugd_fromDatabase.Spectrum_5, out isMoreUpdatedFromDB_5);
												bool isMoreUpdatedFromDB_6;
												ugdInPersistence.Spectrum_6 = CheckDateSpectrumLevels(ugdInPersistence.Spectrum_6, ugd_fromDatabase.Spectrum_6, out isMoreUpdatedFromDB_6);
												bool isMoreUpdatedFromDB_7;
												ugdInPersistence.Spectrum_7 = CheckDateSpectrumLevels(ugdInPersistence.Spectrum_7, ugd_fromDatabase.Spectrum_7, out isMoreUpdatedFromDB_7);
												bool isMoreUpdatedFromDB_8;
												ugdInPersistence.Spectrum_8 = CheckDateSpectrumLevels(ugdInPersistence.Spectrum_8, ugd_fromDatabase.Spectrum_8, out isMoreUpdatedFromDB_8);
												bool isMoreUpdatedFromDB_9;
												ugdInPersistence.Spectrum_9 = CheckDateSpectrumLevels(ugdInPersistence.Spectrum_9, ugd_fromDatabase.Spectrum_9, out isMoreUpdatedFromDB_9);
												bool isMoreUpdatedFromDB_10;
												ugdInPersistence.Spectrum_10 = CheckDateSpectrumLevels(ugdInPersistence.Spectrum_10, ugd_fromDatabase.Spectrum_10, out isMoreUpdatedFromDB_10);
												bool isMoreUpdatedFromDB_11;
												ugdInPersistence.Spectrum_11 = CheckDateSpectrumLevels(ugdInPersistence.Spectrum_11, ugd_fromDatabase.Spectrum_11, out isMoreUpdatedFromDB_11);
												bool isMoreUpdatedFromDB_12;
												ugdInPersistence.Spectrum_12 = CheckDateSpectrumLevels(ugdInPersistence.Spectrum_12, ugd_fromDatabase.Spectrum_12, out isMoreUpdatedFromDB_12);

												// TotalScore is rebuilt from the merged levels of
												// all twelve spectra rather than merged itself.
												// Example: two spectra whose level scores add up to
												// 300 and 150, with the rest empty, give 450.
												ugdInPersistence.TotalScore = 0;
												ugdInPersistence.TotalScore += GetScoreFromSpectrumData(ugdInPersistence.Spectrum_1);
												ugdInPersistence.TotalScore += GetScoreFromSpectrumData(ugdInPersistence.Spectrum_2);
												ugdInPersistence.TotalScore += GetScoreFromSpectrumData(ugdInPersistence.Spectrum_3);
												ugdInPersistence.TotalScore += GetScoreFromSpectrumData(ugdInPersistence.Spectrum_4);
												ugdInPersistence.TotalScore += GetScoreFromSpectrumData(ugdInPersistence.Spectrum_5);
												ugdInPersistence.TotalScore += GetScoreFromSpectrumData(ugdInPersistence.Spectrum_6);
												ugdInPersistence.TotalScore += GetScoreFromSpectrumData(ugdInPersistence.Spectrum_7);
												ugdInPersistence.TotalScore += GetScoreFromSpectrumData(ugdInPersistence.Spectrum_8);
												ugdInPersistence.TotalScore += GetScoreFromSpectrumData(ugdInPersistence.Spectrum_9);
												ugdInPersistence.TotalScore += GetScoreFromSpectrumData(ugdInPersistence.Spectrum_10);
												ugdInPersistence.TotalScore += GetScoreFromSpectrumData(ugdInPersistence.Spectrum_11);
												ugdInPersistence.TotalScore += GetScoreFromSpectrumData(ugdInPersistence.Spectrum_12);

												// These flags tell SaveToCloudProgressFromUser which
												// spectra to send.
												ugdInPersistence.NeedsUpdateSPEC_1 = isMoreUpdatedFromDB_1;
												ugdInPersistence.NeedsUpdateSPEC_2 = isMoreUpdatedFromDB_2;
												ugdInPersistence.NeedsUpdateSPEC_3 = isMoreUpdatedFromDB_3;
												ugdInPersistence.NeedsUpdateSPEC_4 = isMoreUpdatedFromDB_4;
												ugdInPersistence.NeedsUpdateSPEC_5 = isMoreUpdatedFromDB_5;
												ugdInPersistence.NeedsUpdateSPEC_6 = isMoreUpdatedFromDB_6;
												ugdInPersistence.NeedsUpdateSPEC_7 = isMoreUpdatedFromDB_7;
												ugdInPersistence.NeedsUpdateSPEC_8 = isMoreUpdatedFromDB_8;
												ugdInPersistence.NeedsUpdateSPEC_9 = isMoreUpdatedFromDB_9;
												ugdInPersistence.NeedsUpdateSPEC_10 = isMoreUpdatedFromDB_10;
												ugdInPersistence.NeedsUpdateSPEC_11 = isMoreUpdatedFromDB_11;
												ugdInPersistence.NeedsUpdateSPEC_12 = isMoreUpdatedFromDB_12;

												// Written back before the push, because
												// SaveToCloudProgressFromUser and
												// AWS_ForceSaveSpectrumToDB read the flags and
												// TotalScore from mGeneral.UserGameData, not from
												// this local copy.
												mGeneral.UserGameData[i] = ugdInPersistence;

												SaveToCloudProgressFromUser(ref ugdInPersistence);
												// Stops at the first name match, so an entry with
												// the same name later in the array is not merged.
												break;
											}
										}
									}
								}
								else
								{
									WrapperReference.LogWarning("NPersistence_Manager::DB_GetUserData_Offline> Can't load data.");
								}
							}
							else
							{
								WrapperReference.LogWarning("NPersistence_Manager::DB_GetUserData_Offline> Can't load data.");
							}

							mChunksProcessCounter++;
							if (mChunksProcessCounter >= mChunksToProcess)
							{
								if (mCallbackDatabaseUpdateInChunksFinished != null)
								{
									mCallbackDatabaseUpdateInChunksFinished();
								}

								mCallbackDatabaseUpdateInChunksFinished = null;
							}
						});
					}
				}

				// Scheduled once per run whether or not every chunk has arrived; the save holds
				// whatever has been merged when the 10000 timer fires.
				WrapperReference.CreateCallbackTimer(10000, () =>
				{
					Save();
				});
			}
			else
			{
				WrapperReference.LogWarning("NPersistence_Manager::UpdateFromDatabaseInChunks> Can't update because Database is not instanced.");
				// Retries the whole run with the same callback after a 2500 timer, and keeps
				// retrying for as long as the database instance is missing.
				WrapperReference.CreateCallbackTimer(2500, () =>
				{
					UpdateFromDatabaseInChunks(callback_finished);
				});
			}
		}

		/// <summary>
		/// Looks up the player by name and sends every spectrum flagged as holding progress the
		/// database lacks, then clears all twelve flags.
		/// </summary>
		private void SaveToCloudProgressFromUser(ref dtTV_UserGameData userGameDataFromDB)
		{
			// The parameter is used only for its UserName; flags and spectra are read from the
			// matching array entry.
			for (int i = 0; i < mGeneral.UserGameData.Length; i++)
			{
				dtTV_UserGameData ugd_persistence = mGeneral.UserGameData[i];

				if (ugd_persistence.UserName == userGameDataFromDB.UserName)
				{
					// Only spectra 1 to 8 are checked for sending, and each needs both Instanced
					// and its flag; flags 9 to 12 are cleared below without a send.
					if (ugd_persistence.Spectrum_1.Instanced && ugd_persistence.NeedsUpdateSPEC_1)
					{
						AWS_ForceSaveSpectrumToDB(ugd_persistence.UserName, ugd_persistence.Spectrum_1);
					}
					if (ugd_persistence.Spectrum_2.Instanced && ugd_persistence.NeedsUpdateSPEC_2)
					{
						AWS_ForceSaveSpectrumToDB(ugd_persistence.UserName, ugd_persistence.Spectrum_2);
					}
					if (ugd_persistence.Spectrum_3.Instanced && ugd_persistence.NeedsUpdateSPEC_3)
					{
						AWS_ForceSaveSpectrumToDB(ugd_persistence.UserName, ugd_persistence.Spectrum_3);
					}
					if (ugd_persistence.Spectrum_4.Instanced && ugd_persistence.NeedsUpdateSPEC_4)
					{
						AWS_ForceSaveSpectrumToDB(ugd_persistence.UserName, ugd_persistence.Spectrum_4);
					}
					if (ugd_persistence.Spectrum_5.Instanced && ugd_persistence.NeedsUpdateSPEC_5)
					{
						AWS_ForceSaveSpectrumToDB(ugd_persistence.UserName, ugd_persistence.Spectrum_5);
					}
					if (ugd_persistence.Spectrum_6.Instanced && ugd_persistence.NeedsUpdateSPEC_6)
					{
						AWS_ForceSaveSpectrumToDB(ugd_persistence.UserName, ugd_persistence.Spectrum_6);
					}
					if (ugd_persistence.Spectrum_7.Instanced && ugd_persistence.NeedsUpdateSPEC_7)
					{
						AWS_ForceSaveSpectrumToDB(ugd_persistence.UserName, ugd_persistence.Spectrum_7);
					}
					if (ugd_persistence.Spectrum_8.Instanced && ugd_persistence.NeedsUpdateSPEC_8)
					{
						AWS_ForceSaveSpectrumToDB(ugd_persistence.UserName, ugd_persistence.Spectrum_8);
					}

					ugd_persistence.NeedsUpdateSPEC_1 = false;
					ugd_persistence.NeedsUpdateSPEC_2 = false;
					ugd_persistence.NeedsUpdateSPEC_3 = false;
					ugd_persistence.NeedsUpdateSPEC_4 = false;
					ugd_persistence.NeedsUpdateSPEC_5 = false;
					ugd_persistence.NeedsUpdateSPEC_6 = false;
					ugd_persistence.NeedsUpdateSPEC_7 = false;
					ugd_persistence.NeedsUpdateSPEC_8 = false;
					ugd_persistence.NeedsUpdateSPEC_9 = false;
					ugd_persistence.NeedsUpdateSPEC_10 = false;
					ugd_persistence.NeedsUpdateSPEC_11 = false;
					ugd_persistence.NeedsUpdateSPEC_12 = false;

					// The cleared flags are stored back, so a later Save or merge starts from
					// false.
					mGeneral.UserGameData[i] = ugd_persistence;

					break;
				}
			}
		}

		/// <summary>
		/// Función que arma las listas separadas por comas con los datos de cada nivel de un espectro-nivel.
		/// </summary>
		/// <param name="userName">Nombre de usuario (cuenta de la base de datos, no necesariamente cuenta de acceso).</param>
		/// <param name="spectrumData">Información sobre el espectro-nivel (v.gr. tiempo jugado, docena de correctas, puntuación de gama, etc).</param>
		private void AWS_ForceSaveSpectrumToDB(string userName, dtTV_DBSpectrum spectrumData)
		{
			int spectrum = -1;
			string lvl = string.Empty;
			string correctAnswers = string.Empty;
			string totalAnswers = string.Empty;
			string score = string.Empty;
			string bestTime = string.Empty;
			string stars = string.Empty;
			string latestDate = string.Empty;

			if (spectrumData.Instanced)
			{
				spectrum = (int)spectrumData.Spectrum;

				for (int i = 0; i < spectrumData.Levels.Count; i++)
				{
					dtTV_DBLevel level = spectrumData.Levels[i];
					lvl += ((byte)level.GameLevel) + ",";
					score += level.Score + ",";
					correctAnswers += level.GoodAnswers + ",";
					totalAnswers += level.BadAnswers + ",";
					bestTime += level.TimePlayed.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
					stars += ((byte)level.LevelStars) + ",";
					latestDate += level.ProcessedDate + ",";
				}

				lvl = lvl.Substring(0, lvl.Length - 1);
				score = score.Substring(0, score.Length - 1);
				correctAnswers = correctAnswers.Substring(0, correctAnswers.Length - 1);
				totalAnswers = totalAnswers.Substring(0, totalAnswers.Length - 1);
				bestTime = bestTime.Substring(0, bestTime.Length - 1);
				stars = stars.Substring(0, stars.Length - 1);
				latestDate = latestDate.Substring(0, latestDate.Length - 1);
			}

			UnityEngine.Debug.Log("AWS_ForceSaveSpectrumToDB");

			// The service keeps each spectrum as its hex blob, which carries the same level data as
			// the lists, next to the user's total score.
			int totalScore = 0;
			// If a name repeats, the last match wins; with no match, 0 is sent.
			for (int i = 0; i < mGeneral.UserGameData.Length; i++)
			{
				if (mGeneral.UserGameData[i].UserName == userName)
				{
					totalScore = mGeneral.UserGameData[i].TotalScore;
				}
			}
			// Sends one spectrum: the column name comes from its spectrum, the data from its hex
			// blob, and no callback is passed, so the result is not checked here.
			TV_Database.Instance.DB_SaveGameData(TV_StaticSettings.SHEET_USER_DATABASE, userName, TV_RentevelGame.GetColNameDatabaseFromSpectrum(spectrumData.Spectrum), totalScore, TV_DatabaseGameData.GetHexDataFromSpectrumData(spectrumData), null);
		}

		/// <summary>
		/// Stores one received question group: a spectrum not yet listed gets a new entry, and
		/// otherwise the group with the same DifficultyGroup is replaced or, if absent, appended.
		/// Example: receiving group 2 of the same spectrum twice leaves a single group 2, the later
		/// one.
		/// </summary>
		private void Internal_UpdateQuestionGroup(dtTV_QuestionGroup questionGroupInput)
		{
			WrapperReference.Log("Internal_UpdateQuestionGroup::Result> Spectrum:", questionGroupInput.Spectrum.ToString(), " difficulty: ", questionGroupInput.DifficultyGroup);
			List<dtTV_SpectrumQuestions> storedSpectrumQuestions = null;
			// Created on first use so that the lookup below never runs on null.
			if (mGeneral.SpectrumQuestions == null)
			{
				mGeneral.SpectrumQuestions = new List<dtTV_SpectrumQuestions>();
			}
			storedSpectrumQuestions = mGeneral.SpectrumQuestions;

			bool foundSpectrum = false;
			int storedIdx = 0;
			dtTV_SpectrumQuestions storedSpectrumQuestion = dtTV_SpectrumQuestions.Empty;
			for (int i = 0; i < storedSpectrumQuestions.Count; i++)
			{
				if (storedSpectrumQuestions[i].Spectrum == questionGroupInput.Spectrum)
				{
					storedIdx = i;
					storedSpectrumQuestion = storedSpectrumQuestions[i];
					foundSpectrum = true;
					break;
				}
			}

			if (!foundSpectrum)
			{
				dtTV_SpectrumQuestions newSpectrum = dtTV_SpectrumQuestions.Empty;
				newSpectrum.Spectrum = questionGroupInput.Spectrum;
				newSpectrum.QuestionGroups = new List<dtTV_QuestionGroup>();
				newSpectrum.QuestionGroups.Add(questionGroupInput);
				storedSpectrumQuestions.Add(newSpectrum);
				mGeneral.SpectrumQuestions = storedSpectrumQuestions;
			}
			else
			{
				bool foundQuestionGroup = false;
				for (int i = 0; i < storedSpectrumQuestion.QuestionGroups.Count; i++)
				{
					if (storedSpectrumQuestion.QuestionGroups[i].DifficultyGroup == questionGroupInput.DifficultyGroup)
					{
						storedSpectrumQuestion.QuestionGroups[i] = questionGroupInput;
						foundQuestionGroup = true;
						break;
					}
				}

				if (!foundQuestionGroup)
				{
					storedSpectrumQuestion.QuestionGroups.Add(questionGroupInput);
				}
				// The entry is written back at its index so that the stored list holds the updated
				// copy.
				storedSpectrumQuestions[storedIdx] = storedSpectrumQuestion;
				mGeneral.SpectrumQuestions = storedSpectrumQuestions;
			}
		}

		/// <summary>
		/// Sums Score over all levels; null Levels gives 0. Example: scores 120, 80 and 0 give 200.
		/// </summary>
		private int GetScoreFromSpectrumData(dtTV_DBSpectrum spectrum)
		{
			int score = 0;

			if (spectrum.Levels != null)
			{
				for (int i = 0; i < spectrum.Levels.Count; i++)
				{
					score += spectrum.Levels[i].Score;
				}
			}

			return score;
		}

		/// <summary>
		/// Función para verificar si los datos del espectro-nivel persistido localmente son menos actualizados que los que se pudieron recuperar de la base de datos.
		/// En caso de ser más actualizados los datos recuperados de la base de datos, a los de persistencia, se verificará qué datos son más actualizados y se 
		/// sincronizará el espectro-nivel con los datos sobreuviviendo en la persistencia.
		/// </summary>
		private dtTV_DBSpectrum CheckDateSpectrumLevels(dtTV_DBSpectrum ugd_persistence, dtTV_DBSpectrum ugd_database, out bool isMoreUpdatedFromDB)
		{
			// Rules: if both sides exist, local levels are replaced by database levels with the
			// same GameLevel when the local one is missing or has an older ProcessedDate, and
			// database levels with no local match are added. If only the database side exists it
			// is taken whole; if only the local side exists it is kept unchanged. The out flag is
			// true if a local level is newer than the database's or missing there, so it is sent.
			isMoreUpdatedFromDB = false;
			// Computed from the local copy before the merge below changes it; the loop is skipped
			// when the local side is not instanced, which leaves the flag false.
			for (int i = 0; ugd_persistence.Instanced && i < ugd_persistence.Levels.Count; i++)
			{
				isMoreUpdatedFromDB |= ugd_persistence.Levels[i].ProcessedDate > ugd_database.GetLevelGameData(ugd_persistence.Levels[i].GameLevel).ProcessedDate;
			}
			if (ugd_persistence.Instanced && ugd_database.Instanced)
			{
				for (int i = 0; i < ugd_persistence.Levels.Count; i++)
				{
					dtTV_DBLevel lvl = ugd_persistence.Levels[i];
					for (int j = 0; j < ugd_database.Levels.Count; j++)
					{
						dtTV_DBLevel lvl_database = ugd_database.Levels[j];

						// Levels are paired by GameLevel. Example: a local date of 100 against a
						// database date of 150 takes the database copy; 200 against 150 keeps the
						// local one and sets the flag above.
						if (lvl.GameLevel == lvl_database.GameLevel)
						{
							if (lvl.Instanced && lvl_database.Instanced)
							{
								// Equal dates keep the local level.
								if (lvl.ProcessedDate < lvl_database.ProcessedDate)
								{
									lvl = lvl_database;
								}
							}
							else if (!lvl.Instanced)
							{
								// A local level that is not instanced takes the database level
								// even if that one is not instanced either.
								lvl = lvl_database;
							}
							ugd_persistence.Levels[i] = lvl;
						}
					}
				}

				// Verificar qué niveles hay en la db que no estén en persistencia y agregarlos
				for (int j = 0; j < ugd_database.Levels.Count; j++)
				{
					bool levelFound = false;
					for (int i = 0; i < ugd_persistence.Levels.Count; i++)
					{
						if (ugd_database.Levels[j].GameLevel == ugd_persistence.Levels[i].GameLevel)
						{
							levelFound = true;
							break;
						}
					}

					if (!levelFound)
					{
						// AddOrUpdateLevel receives all seven fields of the database level that
						// has no local match.
						ugd_persistence.AddOrUpdateLevel(ugd_database.Levels[j].GoodAnswers,
															ugd_database.Levels[j].BadAnswers,
															ugd_database.Levels[j].TimePlayed,
															ugd_database.Levels[j].Score,
															ugd_database.Levels[j].ProcessedDate,
															ugd_database.Levels[j].GameLevel,
															ugd_database.Levels[j].LevelStars);
					}
				}
			}
			else if (!ugd_persistence.Instanced)
			{
				// When neither side is instanced, the database's uninstanced copy is returned.
				ugd_persistence = ugd_database;
			}
			return ugd_persistence;
		}

		/// <summary>
		/// Reverses the constructor's load: it marshals, turns the bytes into hex text, writes them
		/// under GAME_DATA_ID and then calls SaveFile.
		/// </summary>
		public void Save()
		{
			bool hasErrorOnMarshal = false;
			byte[] stream = mGeneral.GetByteArrayFromStruct<NPersistence_General>(out hasErrorOnMarshal);
			
			// A marshal error is only logged; the write below still runs with whatever bytes came
			// back.
			if (hasErrorOnMarshal)
			{
				WrapperReference.LogError("NPersistence_Manager::Save> Error en el marshaling");
			}

			string json_data = stream.DataToFormatString(NCommon.STRINGFORMAT_HEXADECIMAL);

			mStorageFile.Write(NPersistence_Manager.GAME_DATA_ID, json_data);
			mStorageFile.SaveFile();

			WrapperReference.Log("NPersistence_Manager::Save");
		}

		/// <summary>
		/// The handler is installed before Connect so it is in place when the connection result is
		/// reported; on success a run starts with no finish callback, which still pushes newer
		/// local progress and schedules the save.
		/// </summary>
		public void ForceSaveToDatabase()
		{
			TV_Database.Instance.OverrideConnectionDelegate((bool connected) =>
			{
				WrapperReference.Log("NScene_Metamap::OverrideConnectionDelegate> Connected: " + connected);
				// A failed connection does nothing beyond the log line.
				if (connected)
				{
					UpdateFromDatabaseInChunks(null);
				}
			});

			TV_Database.Instance.Connect();
		}
	}
}
