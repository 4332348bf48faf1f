/*
 * Keeps the game's data in memory (initial configuration, doctor accounts, spectators, per-user
 * game progress and the question bank) and answers lookups against it through callbacks, each
 * invoked before the method returns. The Parse_ methods fill the fields from JSON objects that
 * flatten lists as a "length" entry plus keys with a numeric suffix; the sign-in and DB_ methods
 * then search those arrays linearly. DB_SaveGameData and AddUserGameDataToPersistence change
 * UserGameData in place, and only DB_SaveGameData then asks NPersistence_Manager to save. The
 * Parse_ calls have to run first: with the fields still null, the sign-in, configuration,
 * doctor-list and save calls report failure, while the game-data and high-score calls still report
 * success with an empty record or a null array.
 */
using System.Collections.Generic;

using Scripts.com.game.trivia_engine.configuration;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.game.scenes;
using LitJson;

using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.database.game_data;

namespace Scripts.com.game.rentevel.persistence
{
    /// <summary>
    /// A struct, so assigning it copies every field. The array and list fields are references, so
    /// copies share their contents, but replacing one of those fields (as the Parse_ methods and
    /// Array.Resize do) affects only the copy it is done on.
    /// </summary>
    [System.Serializable]
    public struct NPersistence_General	
    {
        #region //Declaracion de variables (CAMPOS/DATOS) 

        private static NPersistence_General M_Instance;
        /// <summary>
        /// The getter returns a copy of M_Instance, so changes that replace a field on that copy
        /// reach the stored instance only when the copy is assigned back through the setter.
        /// </summary>
        public static NPersistence_General Instance
        {
            get
            { return M_Instance; }
            set
            { M_Instance = value; }
        }

        /// <summary>
        /// Set by Parse_InitialConfiguration and handed out unchanged by DB_GetInitConfiguration,
        /// whether or not the user is found.
        /// </summary>
        public dtTV_InitialConfiguration InitialConfiguration;
        /// <summary>
        /// Searched by SignIn, DB_GetInitConfiguration, DB_Spectator_GetAllDoctors and
        /// DB_GetHighscore; null until Parse_Doctors runs.
        /// </summary>
        public dtTV_UserData[] Doctors;
        /// <summary>
        /// Matched by access code in DB_SpectatorSignIn; null until Parse_Spectators runs.
        /// </summary>
        public dtTV_SpectatorData[] Spectator;
        /// <summary>
        /// The save methods update the first entry whose UserName matches, or grow the array by one
        /// and append.
        /// </summary>
        public dtTV_UserGameData[] UserGameData;
        /// <summary>
        /// One entry per spectrum, created on demand by CreateOrGetSpectrumQuestions while
        /// Parse_Spectrums runs; each entry holds that spectrum's question groups.
        /// </summary>
        public List<dtTV_SpectrumQuestions> SpectrumQuestions;
        #endregion

        public void Parse_InitialConfiguration(JsonData data)
        {
            // The JSON object is serialized back to text and parsed again into a key/value bag;
            // ReadAndForceCast<T> then reads each named entry as the requested type.
            NDynamicObject parameters = NCommon.GetParameters(data.ToString());

            dtTV_InitialConfiguration conf = new dtTV_InitialConfiguration();
            // The key answer_quantity_per_level feeds QuestionsByLevel; the key and field names
            // differ, so keep them paired when renaming either.
            conf.QuestionsByLevel = parameters.ReadAndForceCast<int>("answer_quantity_per_level");
            conf.ScoreByCorrectAnswer = parameters.ReadAndForceCast<float>("score_by_correct_answer");
            conf.ScoreByIncorrectAnswer = parameters.ReadAndForceCast<float>("score_by_incorrect_answer");
            conf.ScoreBySecond = parameters.ReadAndForceCast<float>("score_by_second");
            conf.Star_1_percentage = parameters.ReadAndForceCast<float>("star_1_percentage");
            conf.Star_2_percentage = parameters.ReadAndForceCast<float>("star_2_percentage");
            conf.Star_3_percentage = parameters.ReadAndForceCast<float>("star_3_percentage");
            conf.SpectatorBonusPercentage = parameters.ReadAndForceCast<float>("spectator_bonus_percentage");
            // The addresses arrive as one string. Splitting on NCommon.SPLITTER_COMMA gives one
            // element per entry, so a string with no separator, even an empty one, yields a
            // one-element array.
            string raw_emails = parameters.ReadAndForceCast<string>("emails_analytic");
            conf.AnalyticEmails = raw_emails.Split(NCommon.SPLITTER_COMMA);
            // Built in a local and assigned at the end, so the field is replaced only after every
            // entry has been read.
            this.InitialConfiguration = conf;
        }

        public void Parse_Doctors(JsonData data)
        {
            NDynamicObject parameters = NCommon.GetParameters(data.ToString());
            // Entries are flattened with the array index as suffix: with length 2 the names come
            // from ud_name_0 and ud_name_1, and likewise for every other field.
            int length = parameters.ReadAndForceCast<int>("length");
            // The array is replaced outright, so earlier doctors are dropped; a length of 0 leaves
            // an empty, non-null array.
            this.Doctors = new dtTV_UserData[length];
            for (int i = 0; i < length; i++)
            {
                string k = i.ToString();
                dtTV_UserData d = new dtTV_UserData();
                d.IdDoctor = parameters.ReadAndForceCast<int>("ud_id_doctor_" + k);
                d.Name = parameters.ReadAndForceCast<string>("ud_name_" + k);
                d.LastName = parameters.ReadAndForceCast<string>("ud_last_name_" + k);
                d.Speciality = parameters.ReadAndForceCast<string>("ud_speciality_" + k);
                d.UserName = parameters.ReadAndForceCast<string>("ud_userName_" + k);
                d.Password = parameters.ReadAndForceCast<string>("ud_password_" + k);
                d.Email_1 = parameters.ReadAndForceCast<string>("ud_email1_" + k);
                d.Email_2 = parameters.ReadAndForceCast<string>("ud_email2_" + k);
                d.Email_3 = parameters.ReadAndForceCast<string>("ud_email3_" + k);
                d.Email_4 = parameters.ReadAndForceCast<string>("ud_email4_" + k);
                d.UserCategory = parameters.ReadAndForceCast<string>("user_category_" + k);
                string char_sex = parameters.ReadAndForceCast<string>("sex_" + k);
                // Compared after lowercasing: "M" or "m" gives Male, "F" or "f" gives Female, and
                // anything else, including an empty string, gives Undefined.
                switch (char_sex.ToLower())
                {
                    case "m":
                        d.Sex = EnumTV_UserSex.Male;
                        break;
                    case "f":
                        d.Sex = EnumTV_UserSex.Female;
                        break;
                    default:
                        d.Sex = EnumTV_UserSex.Undefined;
                        break;
                }
                this.Doctors[i] = d;
            }
        }
        public void Parse_Spectators(JsonData data)
        {
            NDynamicObject parameters = NCommon.GetParameters(data.ToString());
            // Same flattened layout as Parse_Doctors, with keys such as name_0, lastname_0 and
            // access_code_0; the array is replaced, not extended.
            int length = parameters.ReadAndForceCast<int>("length");
            this.Spectator = new dtTV_SpectatorData[length];
            for (int i = 0; i < length; i++)
            {
                string k = i.ToString();
                dtTV_SpectatorData d = new dtTV_SpectatorData();
                d.Name = parameters.ReadAndForceCast<string>("name_" + k);
                d.LastName = parameters.ReadAndForceCast<string>("lastname_" + k);
                d.AccessCode = parameters.ReadAndForceCast<string>("access_code_" + k);
                this.Spectator[i] = d;
            }
        }

        public void Parse_Users(JsonData data)
        {
            NDynamicObject parameters = NCommon.GetParameters(data.ToString());
            // Each user's twelve spectrum slots come from the hex strings gd_1_k through gd_12_k.
            // For the user at index 3, the first slot is read from gd_1_3.
            int length = parameters.ReadAndForceCast<int>("length");
            this.UserGameData = new dtTV_UserGameData[length];
            for (int i = 0; i < length; i++)
            {
                string k = i.ToString();
                dtTV_UserGameData d = new dtTV_UserGameData();
                // Read from user_doctor_k; DB_GetGameData, DB_SaveGameData and DB_GetHighscore all
                // match users on this value.
                d.UserName = parameters.ReadAndForceCast<string>("user_doctor_" + k);
                d.TotalScore = parameters.ReadAndForceCast<int>("total_score_" + k);
                // Each hex string is decoded by ConvertRawGameDataToSpectrumData, so an empty
                // string gives dtTV_DBSpectrum.Empty for that slot.
                d.Spectrum_1 = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_1_" + k));
                d.Spectrum_2 = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_2_" + k));
                d.Spectrum_3 = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_3_" + k));
                d.Spectrum_4 = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_4_" + k));
                d.Spectrum_5 = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_5_" + k));
                d.Spectrum_6 = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_6_" + k));
                d.Spectrum_7 = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_7_" + k));
                d.Spectrum_8 = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_8_" + k));
                d.Spectrum_9 = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_9_" + k));
                d.Spectrum_10 = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_10_" + k));
                d.Spectrum_11 = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_11_" + k));
                d.Spectrum_12 = ConvertRawGameDataToSpectrumData(parameters.ReadAndForceCast<string>("gd_12_" + k));
                this.UserGameData[i] = d;
            }
        }

        /// <summary>
        /// An empty string returns dtTV_DBSpectrum.Empty without decoding. Otherwise the hex text
        /// is turned into bytes and NMarshalCommon marshals those bytes into a dtTV_DBSpectrum.
        /// </summary>
        private dtTV_DBSpectrum ConvertRawGameDataToSpectrumData(string game_data_hex)
        {
            dtTV_DBSpectrum result = dtTV_DBSpectrum.Empty;
            if (game_data_hex.Length > 0)
            {
                byte[] data = NCommon.HexaStringToByteArray(game_data_hex);
                result = NMarshalCommon.GetStructFromByteArray<dtTV_DBSpectrum>(data);
            }
            return result;
        }

        public void Parse_Spectrums(JsonData data)
        {
            // Expects an array of arrays of question objects. Elements that are not arrays are
            // skipped at either level, and a root that is not an array leaves SpectrumQuestions as
            // it was. The spectrum comes from each question's own spectrum_index, not from its
            // position.
            if (data.IsArray)
            {
                // Recreated on every call, so questions from an earlier parse are discarded rather
                // than merged.
                this.SpectrumQuestions = new List<dtTV_SpectrumQuestions>();
                for (int i = 0; i < data.Count; i++)
                {
                    JsonData spectrumData = data[i];
                    if (spectrumData.IsArray)
                    {
                        for (int j = 0; j < spectrumData.Count; j++)
                        {
                            JsonData questionData = spectrumData[j];
                            NDynamicObject parameters = NCommon.GetParameters(questionData.ToString());

                            // spectrum_index is zero-based in the data while the enum is offset by
                            // one: an index of 0 is cast to enum value 1, and an index of 4 to
                            // value 5.
                            EnumTV_Spectrum spectrum = GetSpectrumFromIndex(parameters.ReadAndForceCast<int>("spectrum_index") + 1);
                            int index;
                            // Finds this spectrum's entry or appends a new one, and returns it
                            // together with its list position in index.
                            dtTV_SpectrumQuestions spectrumQuestion = CreateOrGetSpectrumQuestions(spectrum, out index);
                            spectrumQuestion.AddQuestion(parameters.ReadAndForceCast<int>("level"), parameters.ReadAndForceCast<string>("question_data"), parameters.ReadAndForceCast<string>("answer_1_data"), parameters.ReadAndForceCast<string>("answer_2_data"), parameters.ReadAndForceCast<string>("answer_3_data"), parameters.ReadAndForceCast<string>("answer_4_data"), parameters.ReadAndForceCast<int>("correct_index"), parameters.ReadAndForceCast<float>("time_to_answer"), parameters.ReadAndForceCast<int>("sub_group"));
                            // The updated entry is stored back at that position, so the list keeps
                            // the question just added even if entries are held by value.
                            this.SpectrumQuestions[index] = spectrumQuestion;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search by Spectrum that returns the first match. On a miss it starts from
        /// dtTV_SpectrumQuestions.Empty, gives it a fresh QuestionGroups list and the requested
        /// spectrum, appends it, and sets index to the new last position. SpectrumQuestions must
        /// already be non-null, which Parse_Spectrums ensures before calling.
        /// </summary>
        private dtTV_SpectrumQuestions CreateOrGetSpectrumQuestions(EnumTV_Spectrum spectrum, out int index)
        {
            index = -1;
            dtTV_SpectrumQuestions dtQuestions = dtTV_SpectrumQuestions.Empty;
            bool findIt = false;
            for (int i = 0; i < SpectrumQuestions.Count; i++)
            {
                if (SpectrumQuestions[i].Spectrum == spectrum)
                {
                    index = i;
                    findIt = true;
                    dtQuestions = SpectrumQuestions[i];
                    break;
                }
            }
            if (!findIt)
            {
                dtQuestions.QuestionGroups = new List<dtTV_QuestionGroup>();
                dtQuestions.Spectrum = spectrum;
                this.SpectrumQuestions.Add(dtQuestions);
                index = this.SpectrumQuestions.Count - 1;
            }
            return dtQuestions;
        }

        /// <summary>
        /// A plain integer cast with no range check, so a number that has no named enum member
        /// still comes back as that value.
        /// </summary>
        private EnumTV_Spectrum GetSpectrumFromIndex(int index)
        {
            EnumTV_Spectrum spec = (EnumTV_Spectrum)index;
            return spec;
        }

        /// <summary>
        /// Both name and password must equal a stored doctor's, compared with case-sensitive
        /// ordinal string equality, and the first match wins. Success passes the stored UserName
        /// and true; failure passes an empty string and false, and a null Doctors array counts as
        /// failure.
        /// </summary>
        public void SignIn(string userName, string password, System.Action<string, bool> onSignedInCallback)
        {
            bool exist = false;
            int index = -1;
            if (this.Doctors != null)
            {
                for (int i = 0; i < this.Doctors.Length; i++)
                {
                    dtTV_UserData user = this.Doctors[i];
                    if (user.UserName == userName && user.Password == password)
                    {
                        exist = true;
                        index = i;
                        break;
                    }
                }
            }
            if (exist)
            {
                onSignedInCallback.Invoke(this.Doctors[index].UserName, true);
            }
            else
            {
                onSignedInCallback.Invoke(string.Empty, false);
            }
        }

        /// <summary>
        /// Only the access code is checked; sheet_name is not read. The loop does not stop at a
        /// match, so if several spectators share a code, the returned name fields are those of the
        /// last one. On success the bag carries success, name, lastname and access_code.
        /// </summary>
        public void DB_SpectatorSignIn(string sheet_name, string access_code, System.Action<bool, NDynamicObject> onGetDataCallback)
        {
            bool exist = false;
            NDynamicObject parametersToReturn = null;
            if (this.Spectator != null)
            {
                for (int i = 0; i < this.Spectator.Length; i++)
                {
                    dtTV_SpectatorData user = Spectator[i];
                    if (user.AccessCode == access_code)
                    {
                        exist = true;
                        parametersToReturn = new NDynamicObject();
                        parametersToReturn.Write<bool>("success", true);
                        parametersToReturn.Write<string>("name", user.Name);
                        parametersToReturn.Write<string>("lastname", user.LastName);
                        parametersToReturn.Write<string>("access_code", user.AccessCode);
                    }
                }
            }
            if (exist)
            {
                onGetDataCallback.Invoke(true, parametersToReturn);
            }
            else
            {
                onGetDataCallback.Invoke(false, null);
            }
        }

        /// <summary>
        /// Looks up the doctor by user name alone; user_table is not read. The current
        /// InitialConfiguration is passed in both outcomes, and on a miss the user data is a
        /// default dtTV_UserData.
        /// </summary>
        public void DB_GetInitConfiguration(string user_name, string user_table, System.Action<bool, dtTV_InitialConfiguration, dtTV_UserData> onGetConfiguration)
        {
            dtTV_UserData dtUserData = new dtTV_UserData();
            bool exist = false;
            if (this.Doctors != null)
            {
                for (int i = 0; i < this.Doctors.Length; i++)
                {
                    dtTV_UserData user = this.Doctors[i];
                    if (user.UserName == user_name)
                    {
                        exist = true;
                        dtUserData = user;
                        break;
                    }
                }
            }

            if (exist)
            {
                onGetConfiguration.Invoke(true, this.InitialConfiguration, dtUserData);
            }
            else
            {
                onGetConfiguration.Invoke(false, this.InitialConfiguration, dtUserData);
            }
        }

        /// <summary>
        /// Matches on UserName and wraps the first matching record in a bag under user_game_data;
        /// sheet_name is not read.
        /// </summary>
        public void DB_GetGameData(string sheet_name, string user_name, System.Action<bool, NDynamicObject> onGetDataCallback)
        {
            bool exist = false;
            dtTV_UserGameData gameData = new dtTV_UserGameData();
            if (this.UserGameData != null)
            {
                for (int i = 0; i < this.UserGameData.Length; i++)
                {
                    dtTV_UserGameData pair = this.UserGameData[i];
                    if (pair.UserName == user_name)
                    {
                        exist = true;
                        gameData = pair;
                        break;
                    }
                }
            }
            if (exist)
            {
                NDynamicObject parameters = new NDynamicObject();
                parameters.Write<dtTV_UserGameData>("user_game_data", gameData);
                onGetDataCallback.Invoke(true, parameters);
            }
            else
            {
                // The callback therefore reports true in both branches. Only the record's contents
                // (the requested name, a TotalScore of 0 and default spectra) tell an unknown user
                // apart.
                NDynamicObject emptyParameters = new NDynamicObject();
                dtTV_UserGameData pair = new dtTV_UserGameData();
                pair.UserName = user_name;
                pair.TotalScore = 0;
                emptyParameters.Write<dtTV_UserGameData>("user_game_data", pair);

                // A user with no stored game data yet gets this empty record.
                onGetDataCallback.Invoke(true, emptyParameters);
            }
        }

        /// <summary>
        /// Copies each doctor's id, names, user name, category and speciality into a
        /// dtTV_DBDoctors. These are written under the keys "0", "1" and so on after a "length"
        /// entry, a flattened layout like the one Parse_Doctors reads but with different key names.
        /// A null Doctors array gives false and null.
        /// </summary>
        public void DB_Spectator_GetAllDoctors(string sheet_name, System.Action<bool, NDynamicObject> onGetDataCallback)
        {
            NDynamicObject parameters = null;
            if (this.Doctors != null)
            {
                parameters = new NDynamicObject();
                parameters.Write<int>("length", this.Doctors.Length);
                for (int i = 0; i < this.Doctors.Length; i++)
                {
                    dtTV_UserData doctor = this.Doctors[i];
                    // Declared without new, so every field of dtTV_DBDoctors must be assigned
                    // before the struct is written. A field added to that struct needs an
                    // assignment here.
                    dtTV_DBDoctors dbDoctor;
                    dbDoctor.Id = doctor.IdDoctor;
                    dbDoctor.Name = doctor.Name;
                    dbDoctor.LastName = doctor.LastName;
                    dbDoctor.UserName = doctor.UserName;
                    dbDoctor.UserCategory = doctor.UserCategory;
                    dbDoctor.UserSpeciality = doctor.Speciality;
                    parameters.Write<dtTV_DBDoctors>(i.ToString(), dbDoctor);
                }

                onGetDataCallback.Invoke(true, parameters);
            }
            else
            {
                onGetDataCallback.Invoke(false, null);
            }
        }

        /// <summary>
        /// Passes the first question group with the requested DifficultyGroup inside the first
        /// spectrum entry matching the sheet name, or dtTV_QuestionGroup.Empty if none matches.
        /// There is no success flag, so callers have to recognise Empty.
        /// </summary>
        public void DB_GetQuestionsAndAnswers(string fromSheetName, int difficultyGroup, System.Action<dtTV_QuestionGroup> onGetDataCallback)
        {
            bool exist = false;

            dtTV_QuestionGroup questionGroup = dtTV_QuestionGroup.Empty;
            if (SpectrumQuestions != null)
            {
                for (int i = 0; i < this.SpectrumQuestions.Count; i++)
                {
                    dtTV_SpectrumQuestions pair = SpectrumQuestions[i];
                    // The sheet name is converted to the enum by TV_RentevelGame and then compared
                    // with each entry's Spectrum.
                    EnumTV_Spectrum sd = TV_RentevelGame.ParseSpectrumSheetNameToEnum(fromSheetName);
                    if (pair.Spectrum == sd)
                    {
                        for (int j = 0; j < pair.QuestionGroups.Count; j++)
                        {
                            dtTV_QuestionGroup questionGroupIt = pair.QuestionGroups[j];
                            if (questionGroupIt.DifficultyGroup == difficultyGroup)
                            {
								exist = true;
								questionGroup = questionGroupIt;
								break;
							}
                        }
                    }
                    // The inner break leaves only the group loop; this check also ends the
                    // spectrum loop once a group has been found.
                    if (exist)
                    {
						break;
					}
                }
            }
            
            onGetDataCallback.Invoke(questionGroup);
        }

        /// <summary>
        /// Needs UserGameData to be non-null; otherwise nothing is stored and the callback gets
        /// false. For a known user, TotalScore is replaced by total_score (not added to) and one
        /// spectrum slot takes the decoded game_data. A new user is appended with only that slot
        /// and the score set. sheet_name is not read.
        /// </summary>
        public void DB_SaveGameData(string sheet_name, string userName, string spectrum, int total_score, string game_data, System.Action<bool> onGetDataCallback)
        {
            bool exist = false;
            if (UserGameData != null)
            {
                for (int i = 0; i < UserGameData.Length; i++)
                {
                    dtTV_UserGameData existing_user_game_data = UserGameData[i];
                    if (existing_user_game_data.UserName == userName)
                    {
                        exist = true;
                        existing_user_game_data.TotalScore = total_score;
                        EnumTV_Spectrum spectrum_in_struct = TV_RentevelGame.ParseSpectrumSheetNameToEnum(spectrum);
                        // Only the first eight spectra have cases. A name that parses to any other
                        // value leaves every slot unchanged, while TotalScore is still
                        // overwritten.
                        switch (spectrum_in_struct)
                        {
                            case EnumTV_Spectrum.Sensibio:
                                {
                                    existing_user_game_data.Spectrum_1 = ConvertHexDataToDBSpectrum(game_data);
                                }
                                break;
                            case EnumTV_Spectrum.AtoDerm:
                                {
                                    existing_user_game_data.Spectrum_2 = ConvertHexDataToDBSpectrum(game_data);
                                }
                                break;
                            case EnumTV_Spectrum.PhotoDerm:
                                {
                                    existing_user_game_data.Spectrum_3 = ConvertHexDataToDBSpectrum(game_data);
                                }
                                break;
                            case EnumTV_Spectrum.Cicabio:
                                {
                                    existing_user_game_data.Spectrum_4 = ConvertHexDataToDBSpectrum(game_data);
                                }
                                break;
                            case EnumTV_Spectrum.Sebium:
                                {
                                    existing_user_game_data.Spectrum_5 = ConvertHexDataToDBSpectrum(game_data);
                                }
                                break;
                            case EnumTV_Spectrum.Node:
                                {
                                    existing_user_game_data.Spectrum_6 = ConvertHexDataToDBSpectrum(game_data);
                                }
                                break;
                            case EnumTV_Spectrum.WhiteObjective:
                                {
                                    existing_user_game_data.Spectrum_7 = ConvertHexDataToDBSpectrum(game_data);
                                }
                                break;
                            case EnumTV_Spectrum.Hydrabio:
                                {
                                    existing_user_game_data.Spectrum_8 = ConvertHexDataToDBSpectrum(game_data);
                                }
                                break;
                        }
                        // existing_user_game_data is a struct copy taken from the array, so it
                        // must be written back here or the changes are lost.
                        UserGameData[i] = existing_user_game_data;
                        break;
                    }
                }
                if (!exist)
                {
                    // Array.Resize allocates an array one longer and copies the old entries,
                    // leaving the new last slot at its default until it is filled below.
                    System.Array.Resize<dtTV_UserGameData>(ref this.UserGameData, this.UserGameData.Length + 1);
                    dtTV_UserGameData new_user_game_data = new dtTV_UserGameData();
                    new_user_game_data.TotalScore = total_score;
                    new_user_game_data.UserName = userName;
                    // Same eight-case mapping as for a known user; the new record's other spectrum
                    // slots stay at their defaults.
                    EnumTV_Spectrum spectrum_in_struct = TV_RentevelGame.ParseSpectrumSheetNameToEnum(spectrum);
                    switch (spectrum_in_struct)
                    {
                        case EnumTV_Spectrum.Sensibio:
                            {
                                new_user_game_data.Spectrum_1 = ConvertHexDataToDBSpectrum(game_data);
                            }
                            break;
                        case EnumTV_Spectrum.AtoDerm:
                            {
                                new_user_game_data.Spectrum_2 = ConvertHexDataToDBSpectrum(game_data);
                            }
                            break;
                        case EnumTV_Spectrum.PhotoDerm:
                            {
                                new_user_game_data.Spectrum_3 = ConvertHexDataToDBSpectrum(game_data);
                            }
                            break;
                        case EnumTV_Spectrum.Cicabio:
                            {
                                new_user_game_data.Spectrum_4 = ConvertHexDataToDBSpectrum(game_data);
                            }
                            break;
                        case EnumTV_Spectrum.Sebium:
                            {
                                new_user_game_data.Spectrum_5 = ConvertHexDataToDBSpectrum(game_data);
                            }
                            break;
                        case EnumTV_Spectrum.Node:
                            {
                                new_user_game_data.Spectrum_6 = ConvertHexDataToDBSpectrum(game_data);
                            }
                            break;
                        case EnumTV_Spectrum.WhiteObjective:
                            {
                                new_user_game_data.Spectrum_7 = ConvertHexDataToDBSpectrum(game_data);
                            }
                            break;
                        case EnumTV_Spectrum.Hydrabio:
                            {
                                new_user_game_data.Spectrum_8 = ConvertHexDataToDBSpectrum(game_data);
                            }
                            break;
                    }
                    this.UserGameData[this.UserGameData.Length - 1] = new_user_game_data;
                }
                onGetDataCallback.Invoke(true);
            }
            else
            {
                onGetDataCallback.Invoke(false);
            }
            // Runs in every branch after the callback, including when UserGameData was null and
            // nothing changed.
            NPersistence_Manager.Instance.Save();
        }

        /// <summary>
        /// Unlike ConvertRawGameDataToSpectrumData there is no empty-string shortcut; the text is
        /// always decoded and marshalled.
        /// </summary>
        private dtTV_DBSpectrum ConvertHexDataToDBSpectrum(string hex_data)
        {
            byte[] data = NCommon.HexaStringToByteArray(hex_data);
            return NMarshalCommon.GetStructFromByteArray<dtTV_DBSpectrum>(data);
        }

        /// <summary>
        /// Builds one score per doctor that has a game-data record with the same UserName, in
        /// Doctors order; the three string parameters are not read. The array is sized to
        /// Doctors.Length, so unmatched doctors leave default entries at the end: with 5 doctors
        /// and 3 matches, slots 3 and 4 stay default. The array is null when Doctors is null or
        /// empty, and success is reported regardless.
        /// </summary>
        public void DB_GetHighscore(string sheet_doctors, string sheet_users, string user_category, System.Action<bool, dtTV_DBUserScore[]> callback)
        {
            int instances = 0;
            dtTV_DBUserScore[] scores = null;
            if (Doctors != null)
            {
                for (int i = 0; i < Doctors.Length; i++)
                {
                    dtTV_UserData user_data = Doctors[i];
                    if (scores == null)
                    {
                        scores = new dtTV_DBUserScore[Doctors.Length];
                    }
                    // If there is no game data, the array is still allocated but every entry stays
                    // at its default.
                    if (this.UserGameData == null)
                    {
                        continue;
                    }
                    for (int j = 0; j < this.UserGameData.Length; j++)
                    {
                        dtTV_UserGameData user_game_data = this.UserGameData[j];
                        if (user_game_data.UserName == user_data.UserName)
                        {
                            // Declared without new, so every field of dtTV_DBUserScore must be
                            // assigned before it is stored; a new field in that struct needs an
                            // assignment here.
                            dtTV_DBUserScore score;
                            score.UserName = user_game_data.UserName;
                            score.Name = user_data.Name;
                            score.LastName = user_data.LastName;
                            // Any sex other than Male, including Undefined, is reported as "f".
                            if (user_data.Sex == EnumTV_UserSex.Male)
                            {
                                score.Sex = "m";
                            }
                            else
                            {
                                score.Sex = "f";
                            }
                            score.Score = user_game_data.TotalScore;
                            // instances counts matches only, so filled entries are packed at the
                            // front of the array.
                            scores[instances] = score;
                            instances++;
                            break;
                        }
                    }
                }
            }
            callback.Invoke(true, scores);
        }

        /// <summary>
        /// Builds a fresh record for userName from the given spectra and stores it in that user's
        /// slot, appending a slot if the name is absent. Any previous record for the user is
        /// replaced whole rather than merged, and NPersistence_Manager.Save is not called here.
        /// </summary>
        public void AddUserGameDataToPersistence(string userName, List<dtTV_DBSpectrum> spectrums)
        {
            int find_user_game_data = -1;
            if (UserGameData != null)
            {
                for (int i = 0; i < UserGameData.Length; i++)
                {
                    if (UserGameData[i].UserName == userName)
                    {
                        find_user_game_data = i;
                        break;
                    }
                }
            }
            else
            {
                // A null array is replaced by an empty one, so the append below can resize it.
                UserGameData = new dtTV_UserGameData[0];
            }
            if (find_user_game_data == -1)
            {
                // For an unknown user the array grows by one and the record goes into the new last
                // slot.
                int newSize = UserGameData.Length + 1;
                System.Array.Resize<dtTV_UserGameData>(ref UserGameData, newSize);
                find_user_game_data = UserGameData.Length - 1;
            }
            // Declared without new, so all fields are assigned explicitly below; a field added to
            // dtTV_UserGameData must be assigned here too.
            dtTV_UserGameData user_game_data;
            user_game_data.UserName = userName;
            user_game_data.TotalScore = 0;
            user_game_data.NeedsUpdateSPEC_1 = false;
            user_game_data.NeedsUpdateSPEC_2 = false;
            user_game_data.NeedsUpdateSPEC_3 = false;
            user_game_data.NeedsUpdateSPEC_4 = false;
            user_game_data.NeedsUpdateSPEC_5 = false;
            user_game_data.NeedsUpdateSPEC_6 = false;
            user_game_data.NeedsUpdateSPEC_7 = false;
            user_game_data.NeedsUpdateSPEC_8 = false;
            user_game_data.NeedsUpdateSPEC_9 = false;
            user_game_data.NeedsUpdateSPEC_10 = false;
            user_game_data.NeedsUpdateSPEC_11 = false;
            user_game_data.NeedsUpdateSPEC_12 = false;
            user_game_data.Spectrum_1 = dtTV_DBSpectrum.Empty;
            user_game_data.Spectrum_2 = dtTV_DBSpectrum.Empty;
            user_game_data.Spectrum_3 = dtTV_DBSpectrum.Empty;
            user_game_data.Spectrum_4 = dtTV_DBSpectrum.Empty;
            user_game_data.Spectrum_5 = dtTV_DBSpectrum.Empty;
            user_game_data.Spectrum_6 = dtTV_DBSpectrum.Empty;
            user_game_data.Spectrum_7 = dtTV_DBSpectrum.Empty;
            user_game_data.Spectrum_8 = dtTV_DBSpectrum.Empty;
            user_game_data.Spectrum_9 = dtTV_DBSpectrum.Empty;
            user_game_data.Spectrum_10 = dtTV_DBSpectrum.Empty;
            user_game_data.Spectrum_11 = dtTV_DBSpectrum.Empty;
            user_game_data.Spectrum_12 = dtTV_DBSpectrum.Empty;
            // Only entries with Instanced set are used. Each goes to the slot for its Spectrum
            // value and adds its score from NScene_Metamap to TotalScore: with Sensibio worth 120
            // and Hydrabio 80, TotalScore ends at 200. If two instanced entries share a spectrum,
            // the later one fills the slot but both scores are counted, and a Spectrum value with
            // no case still adds its score.
            for (int i = 0; i < spectrums.Count; i++)
            {
                dtTV_DBSpectrum spectrum = spectrums[i];
                if (spectrum.Instanced)
                {
                    switch (spectrum.Spectrum)
                    {
                        case EnumTV_Spectrum.Sensibio:
                            {
                                user_game_data.Spectrum_1 = spectrum;
                                break;
                            }
                        case EnumTV_Spectrum.AtoDerm:
                            {
                                user_game_data.Spectrum_2 = spectrum;
                                break;
                            }
                        case EnumTV_Spectrum.PhotoDerm:
                            {
                                user_game_data.Spectrum_3 = spectrum;
                                break;
                            }
                        case EnumTV_Spectrum.Cicabio:
                            {
                                user_game_data.Spectrum_4 = spectrum;
                                break;
                            }
                        case EnumTV_Spectrum.Sebium:
                            {
                                user_game_data.Spectrum_5 = spectrum;
                                break;
                            }
                        case EnumTV_Spectrum.Node:
                            {
                                user_game_data.Spectrum_6 = spectrum;
                                break;
                            }
                        case EnumTV_Spectrum.WhiteObjective:
                            {
                                user_game_data.Spectrum_7 = spectrum;
                                break;
                            }
                        case EnumTV_Spectrum.Hydrabio:
                            {
                                user_game_data.Spectrum_8 = spectrum;
                                break;
                            }
                        case EnumTV_Spectrum.Nine:
                            {
                                user_game_data.Spectrum_9 = spectrum;
                                break;
                            }
                        case EnumTV_Spectrum.Ten:
                            {
                                user_game_data.Spectrum_10 = spectrum;
                                break;
                            }
                        case EnumTV_Spectrum.Eleven:
                            {
                                user_game_data.Spectrum_11 = spectrum;
                                break;
                            }
                        case EnumTV_Spectrum.Twelve:
                            {
                                user_game_data.Spectrum_12 = spectrum;
                                break;
                            }
                    }
                    user_game_data.TotalScore += NScene_Metamap.GetTotalScoreFromSpectrum(ref spectrum);
                }
            }
            // The record is assembled in a local and stored in a single assignment at the end, so
            // the array slot never holds a half-built record.
            UserGameData[find_user_game_data] = user_game_data;
        }
    }
}
