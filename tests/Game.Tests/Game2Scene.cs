/*
 * Sets up a trivia game test and drives it one frame at a time. The constructor may start the web
 * service and keep its data folder. It then boots at PW_Transition with a callback that builds the
 * trivia objects when TV_TriviaGame loads, signs in, creates persistence, initialises the
 * database, and connects if online. Tests can then seed the save file with Persist and
 * SaveQuestions before calling Play. Play, Answer and WaitForEnd all rest on Step, Until and Must,
 * which advance frames, end show and appear animations, and throw with the log on timeout. Dispose
 * stops the service and restores the resources root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Assets.Scripts.com.dravazo.framewok.components.animation;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.game.scenes.data;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.database;
using Scripts.com.game.rentevel.persistence;
using Scripts.com.game.trivia_engine;
using Scripts.com.game.trivia_engine.components;
using Scripts.com.game.trivia_engine.configuration;
using Scripts.com.game.trivia_engine.minigames;
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// Test data for the trivia scene: the objects its code looks up (the Unity scene and prefabs are
    /// not in the repository), a doctor signed in, and the web-service stand-in on a copy of its sheets.
    /// Animations that play once end a frame after they start: their clip moves on, as the controller assets make it.
    /// </summary>
    sealed class Game2Scene : IDisposable
    {
        /// <summary>
        /// Only the online constructor sets this, through StartService. It stays null offline.
        /// </summary>
        public readonly string Data;
        readonly IDisposable mService;
        /// <summary>
        /// Read when the fixture is created so that Dispose can restore it.
        /// </summary>
        readonly string mOldResources = Player.ResourcesRoot;
        /// <summary>
        /// The minigame last clicked, so that Answer waits for a different one.
        /// </summary>
        TV_BaseTriviaMinigame mAnswered;

        public Game2Scene(bool online = true)
        {
            if (online) mService = Harness.StartService(out Data);
            // Any first level: the game scene needs parameters, so Play opens it from there.
            Harness.Boot("PW_Transition", level => { if (level == "TV_TriviaGame") { Player.Log.Clear(); BuildTrivia(); } });
            SignIn();
            // Creates the manager that Persist, SaveQuestions and ReloadSave reach through
            // NPersistence_Manager.Instance.
            NPersistence_Manager.CTor();
            bool connected = false;
            // The callback only records the result. Must waits on it below, using reply timing.
            TV_Database.Initialize(c => connected = c);
            TV_StaticSettings.ConnectionStatus = online ? EnumTV_ConnectionStatus.Online : EnumTV_ConnectionStatus.Persistence;
            // Offline there is no Connect and no wait. connected stays false.
            if (online) { TV_Database.Instance.Connect(); Must(() => connected, "connection", true); }
        }

        public void Dispose()
        {
            // mService is null offline, so this does nothing there.
            StopService();
            Player.ResourcesRoot = mOldResources;
        }

        public void StopService() { mService?.Dispose(); }

        /// <summary>The rows of one of the service's sheets, header first.</summary>
        public string[][] Sheet(string name)
        {
            // Each line is split at every comma, and the header row stays at index 0.
            return File.ReadAllLines(Path.Combine(Data, name + ".csv")).Select(l => l.Split(',')).ToArray();
        }

        /// <summary>
        /// A substring match over any line logged since the last clear.
        /// </summary>
        public static bool Logged(string text) { return Player.Log.Any(l => l.Contains(text)); }

        /// <summary>The save file as the loader leaves it: this doctor with no progress yet.</summary>
        public static void Persist()
        {
            // The saved doctors become just the signed-in user, with one progress entry holding
            // only the user name. The changed value is then assigned back to General.
            NPersistence_General general = NPersistence_Manager.Instance.General;
            general.Doctors = new[] { TV_StaticSettings.UserData };
            general.UserGameData = new[] { new dtTV_UserGameData { UserName = "drperez" } };
            NPersistence_Manager.Instance.General = general;
        }

        /// <summary>Saved questions of Sensibio at a level, one per sub-group given; the first answer is the correct one.</summary>
        public static void SaveQuestions(int level, params int[] subGroups)
        {
            // Starts from Empty with a fresh group list, so only the questions added below are
            // kept.
            dtTV_SpectrumQuestions spectrum = dtTV_SpectrumQuestions.Empty;
            spectrum.Spectrum = EnumTV_Spectrum.Sensibio;
            spectrum.QuestionGroups = new List<dtTV_QuestionGroup>();
            for (int i = 0; i < subGroups.Length; i++)
                spectrum.AddQuestion(level, "Guardada " + i, "Correcta", "Incorrecta 1", "Incorrecta 2", "", 0, 10f, subGroups[i]);
            NPersistence_General general = NPersistence_Manager.Instance.General;
            // Replaces every saved spectrum with this single Sensibio entry.
            general.SpectrumQuestions = new List<dtTV_SpectrumQuestions> { spectrum };
            NPersistence_Manager.Instance.General = general;
        }

        /// <summary>Opens the save file again, as the next start of the game does.</summary>
        public static NPersistence_Manager ReloadSave()
        {
            // M_Instance is private and static, so it is reached by reflection. If it is renamed,
            // GetField returns null and this line throws.
            typeof(NPersistence_Manager).GetField("M_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return NPersistence_Manager.CTor();
        }

        static void SignIn()
        {
            // Each fixture starts from a new general persistence object.
            NPersistence_General.Instance = new NPersistence_General();
            TV_StaticSettings.IsPlayingOffline = false;
            TV_StaticSettings.CampaignIsActive = false;
            TV_StaticSettings.MultiplierCampaign = 1;
            TV_StaticSettings.LoginCharacter = EnumTV_LoginCharacter.Doctor;
            TV_StaticSettings.UserName_SignedIn = "drperez";
            TV_StaticSettings.AccessCodeSpectator_SignedIn = string.Empty;
            TV_StaticSettings.Spectator_FullName = string.Empty;
            TV_StaticSettings.UserData = new dtTV_UserData { IdDoctor = 2, UserName = "drperez", Name = "Luis", LastName = "Perez", Sex = EnumTV_UserSex.Male,
                UserCategory = "gold", Email_1 = "luis.perez@example.com", Email_2 = "", Email_3 = "", Email_4 = "" };
            // QuestionsByLevel = 2, so a level in these tests asks two questions.
            TV_StaticSettings.InitialConfiguration = new dtTV_InitialConfiguration { QuestionsByLevel = 2, ScoreByCorrectAnswer = 100, ScoreByIncorrectAnswer = 0,
                ScoreBySecond = 10, Star_1_percentage = 30, Star_2_percentage = 55, Star_3_percentage = 85, SpectatorBonusPercentage = 5, AnalyticEmails = new[] { "analytics@example.com" } };
        }

        /// <summary>Opens the game scene from a level select, as NScene_LevelSelect does, and waits for its question group.</summary>
        public void Play()
        {
            NDynamicObject parameters = new NDynamicObject();
            parameters.Write("spectrum", EnumTV_Spectrum.Sensibio);
            parameters.Write("level", 1);
            parameters.Write("cameFrom_levelSelect", true);
            WrapperReference.ChangeScene(NEnumScenes.TV_TriviaGame, parameters);
            // Uses reply timing, because the game starts only after the service has answered.
            Must(() => Application.loadedLevelName == "TV_TriviaGame" && Trivia.Engine != null && Trivia.Engine.GameStarted, "the game to start", true);
        }

        /// <summary>
        /// Found by name on every call, so this throws until the game scene has loaded.
        /// </summary>
        public TV_TriviaComponent Trivia { get { return GameObject.Find("GO_TriviaEngine").GetComponent<TV_TriviaComponent>(); } }
        public TV_MinigameController Minigame { get { return Trivia.Engine.MinigameController; } }
        public dtTV_QuestionGroup Group { get { return Trivia.Engine.FlowController.QuestionGroupData; } }

        public static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }
        public static string State(GameObject go) { return go.GetComponent<NAnimationController>().CurrentState; }

        /// <summary>
        /// Before each frame, a controller whose state name contains "ppear" (as in both appear and
        /// disappear) or "show" gets Animator.Play(""). This ends one-shot animations after a
        /// frame.
        /// </summary>
        public void Step(int frames = 1, float dt = 1f / 30f)
        {
            for (int i = 0; i < frames; i++)
            {
                foreach (NAnimationController ac in UnityEngine.Object.FindObjectsOfType<NAnimationController>())
                {
                    string s = ac.CurrentState ?? "";
                    Animator animator = ac.GetComponent<Animator>();
                    if ((s.Contains("ppear") || s.Contains("show")) && animator != null) animator.Play("");
                }
                Harness.Frames(1, dt);
                // With the service running, real time passes as well: 5 ms for short steps and 1
                // ms otherwise. For example, 3000 reply steps of 0.005 s give 15 s of game time
                // and at least 15 s of sleep.
                if (mService != null) Thread.Sleep(dt < 0.01f ? 5 : 1);
            }
        }

        /// <summary>Steps until the condition holds; a wait for the service's reply runs the game at real time, as request timeouts count game time.</summary>
        public bool Until(Func<bool> condition, bool reply = false)
        {
            // The limits are 1500 steps of 1/30 s (50 s of game time) or, when waiting for a
            // reply, 3000 steps of 0.005 s. The result is checked once more after the last step.
            for (int i = 0; i < (reply ? 3000 : 1500) && !condition(); i++) Step(1, reply ? 0.005f : 1f / 30f);
            return condition();
        }

        void Must(Func<bool> condition, string what, bool reply = false)
        {
            // The message names what was awaited and lists the whole log.
            if (!Until(condition, reply)) throw new TimeoutException("No " + what + ":\n" + string.Join("\n", Player.Log));
        }

        /// <summary>Presses and releases the mouse over the object's collider.</summary>
        public void Click(GameObject go)
        {
            Vector3 p = go.transform.position;
            // Maps world units to a 1024 by 768 screen whose view is centred on the origin and
            // spans ±5 units vertically and ±5·1024/768 horizontally. For example, a button at (3,
            // 2) becomes (742.4, 537.6).
            Player.MousePosition = new Vector3(512f + p.x / (5f * 1024f / 768f) * 512f, 384f + p.y / 5f * 384f, 0f);
            Player.SetMouseButton(0, true);
            // One step with the button pressed, then one step after release.
            Step();
            Player.SetMouseButton(0, false);
            Step();
        }

        /// <summary>Waits for the next question's answers to take touches (its timer runs), then clicks answer i (the right one by default).</summary>
        public void Answer(int i = -1)
        {
            // Must not only see a minigame but also see its timer above zero, so the click comes
            // after the answers start taking touches.
            Must(() => Minigame.CurrentGame != null && Minigame.CurrentGame != mAnswered && Minigame.TimeSpentPlayingIndividualGame > 0f, "a question");
            mAnswered = Minigame.CurrentGame;
            ClickAnswer(i < 0 ? CorrectIndex : i);
        }

        public void ClickAnswer(int i)
        {
            // Child 0 is skipped, so answer i is child 1 + i. Its first child is the GOP_Answer
            // object that holds the collider.
            Click(Minigame.CurrentGame.GameObject.transform.GetChild(1 + i).GetChild(0).gameObject);
        }

        public int CorrectIndex { get { return Trivia.Engine.FlowController.CurrentQuestionData.CorrectIndex; } }

        public void WaitForEnd()
        {
            // GameObject.Find returns null for an inactive or absent object, and State would then
            // throw, so both popups must be active while this waits.
            Must(() => State(GameObject.Find("PFab_ScorecardPopup")) == "anim_scorecard_stand" || State(GameObject.Find("PFab_ConfirmationPopup")) == "anim_confirmation_stand", "the end");
        }

        public static string Exceptions()
        {
            // The level report's mail has no server here; its logged failure is expected.
            return string.Join("\n", Player.Log.Where(l => l.Contains("Exception") && !l.Contains("SendEmailToGmail")));
        }

        static void BuildTrivia()
        {
            GameObject trivia = new GameObject("GO_TriviaEngine");
            // The trivia component gets Camera.main as its camera.
            trivia.AddComponent<TV_TriviaComponent>().MainCamera = Camera.main;
            Child(new GameObject("GO_Background"), "spTV_Question_Container").AddComponent<SpriteRenderer>();
            GameObject hud = Child(new GameObject("GOP_HudMaster"), "spMM_hud");
            hud.AddComponent<SpriteRenderer>();
            Text(hud, "text");
            Child(hud, "go_back");
            Child(hud, "go_silouthe").AddComponent<SpriteRenderer>();

            // The popup's buttons sit at (-3, 2) and (3, 2), the points Click aims at.
            GameObject popup = Animated(new GameObject("PFab_ConfirmationPopup"));
            Text(popup, "code");
            Clickable(popup, "code_confirmation_bg", -3f, 2f);
            Clickable(popup, "button_confirmation_ok", 3f, 2f);

            GameObject main = new GameObject("GO_ScorecardPopup");
            Animated(Child(main, "PFab_ScorecardPopup"));
            GameObject card = Child(main, "GOP_Scorecard");
            GameObject stars = Child(card, "GO_Stars");
            for (int i = 1; i <= 3; i++) Animated(Child(stars, "parent_star_" + i));
            GameObject texts = Child(card, "GO_Texts");
            foreach (string name in new[] { "GO_Text_Level_Title", "GO_Text_Score_Value", "GO_Text_Accum_Score_Value" }) Text(texts, name);
            Child(card, "spScore_CampaignMultiplier");
            Clickable(card, "spScore_Button_Retry", -3f, 0f);
            Clickable(card, "spScore_Button_Home", 3f, 0f);

            GameObject ranking = new GameObject("GO_Ranking");
            // Makes ten ranking rows, each with a loader and score and name texts.
            for (int i = 1; i <= 10; i++)
            {
                GameObject row = Text(ranking, "GO_TR_Title_" + i);
                Child(row, "loader");
                Text(row, "text_score");
                Text(row, "text_name");
            }

            // Loaded prefab assets are changed in place. The childCount check keeps a later load
            // of the scene in the same run from adding a second set of children.
            GameObject question = Resources.Load<GameObject>("prefab/PFab_Question");
            if (question.transform.childCount == 0) Text(Animated(Child(question, "GOP_Question")), "text");
            GameObject answer = Resources.Load<GameObject>("prefab/PFab_Answer");
            if (answer.transform.childCount == 0)
            {
                GameObject parent = Animated(Child(answer, "GOP_Answer"));
                // The 6 by 1 box is centred on the answer, where Click aims.
                parent.AddComponent<BoxCollider>().size = new Vector3(6f, 1f, 1f);
                Text(parent, "text");
                Child(parent, "sprite").AddComponent<SpriteRenderer>();
            }
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }

        static GameObject Text(GameObject parent, string name)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<MeshRenderer>();
            // The font path differs from the one used by Game1Scenes.
            go.AddComponent<TextMesh>().font = Resources.Load<Font>("fonts/scene_font");
            return go;
        }

        static GameObject Animated(GameObject go)
        {
            go.AddComponent<Animator>();
            go.AddComponent<NAnimationController>();
            return go;
        }

        static void Clickable(GameObject parent, string name, float x, float y)
        {
            GameObject go = Child(parent, name);
            go.transform.localPosition = new Vector3(x, y, 0f);
            // A BoxCollider of default size at the given local position, so Click can hit it.
            go.AddComponent<BoxCollider>();
        }
    }
}
