using System;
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
using UnityEngine;
using UnityEngine.StandIn;

namespace Game.Tests
{
    /// <summary>
    /// Test data for the trivia scene: the objects its code looks up (the Unity scene and prefabs are
    /// not in the repository), a doctor signed in, and the web-service stand-in on a copy of its sheets.
    /// Animations that play once are ended a frame after they start, as their controllers would.
    /// </summary>
    sealed class Game2Scene : IDisposable
    {
        public readonly string Data;
        readonly WebServiceStandIn.Server mServer;
        readonly string mOldResources = Player.ResourcesRoot;

        public Game2Scene(bool online = true)
        {
            ResetStatics();
            Data = Path.Combine(Path.GetTempPath(), "g2-data-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Data, "settings"));
            foreach (string file in Directory.GetFiles(Path.Combine(Root(), "stubs", "WebService", "data")))
                File.Copy(file, Path.Combine(Data, Path.GetFileName(file)));
            string url = "http://127.0.0.1:1/";
            if (online)
            {
                mServer = WebServiceStandIn.Server.Start(0, Data, "tv-sheet", "tv-pass");
                url = mServer.Url;
            }
            File.WriteAllText(Path.Combine(Data, "settings", "tv_database.xml"),
                "<tv_database><url>" + url + "</url><ssid>tv-sheet</ssid><pass>tv-pass</pass></tv_database>");
            Player.ResourcesRoot = Data;
            Harness.Boot("PW_Transition", level =>
            {
                if (level == "PW_Transition") Child(new GameObject("GOP_Parent_Loader"), "spBlackMask_Loader").AddComponent<SpriteRenderer>();
                if (level == "TV_TriviaGame") BuildTrivia();
            });
            NPersistence_Manager.CTor();
            bool connected = false;
            TV_Database.Initialize(c => connected = c);
            TV_StaticSettings.ConnectionStatus = online ? EnumTV_ConnectionStatus.Online : EnumTV_ConnectionStatus.Persistence;
            if (online) { TV_Database.Instance.Connect(); Until(() => connected); }
        }

        public void Dispose()
        {
            mServer?.Dispose();
            Player.ResourcesRoot = mOldResources;
        }

        public static void ResetStatics()
        {
            typeof(TV_Database).GetField("M_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(NPersistence_Manager).GetField("M_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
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
            TV_StaticSettings.InitialConfiguration = new dtTV_InitialConfiguration { QuestionsByLevel = 2, ScoreByCorrectAnswer = 100, ScoreByIncorrectAnswer = 0,
                ScoreBySecond = 10, Star_1_percentage = 30, Star_2_percentage = 55, Star_3_percentage = 85, SpectatorBonusPercentage = 5, AnalyticEmails = new[] { "analytics@example.com" } };
        }

        /// <summary>Opens the game scene from a level select, as NScene_LevelSelect does, and waits for its question group.</summary>
        public void Play(int level = 1, EnumTV_Spectrum spectrum = EnumTV_Spectrum.Sensibio)
        {
            NDynamicObject parameters = new NDynamicObject();
            parameters.Write("spectrum", spectrum);
            parameters.Write("level", level);
            parameters.Write("cameFrom_levelSelect", true);
            WrapperReference.ChangeScene(NEnumScenes.TV_TriviaGame, parameters);
            Until(() => Application.loadedLevelName == "TV_TriviaGame" && Trivia.Engine != null && Trivia.Engine.GameStarted);
        }

        public TV_TriviaComponent Trivia { get { return GameObject.Find("GO_TriviaEngine").GetComponent<TV_TriviaComponent>(); } }
        public TV_MinigameController Minigame { get { return Trivia.Engine.MinigameController; } }
        public dtTV_QuestionGroup Group { get { return Trivia.Engine.FlowController.QuestionGroupData; } }

        public static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }
        public static string State(GameObject go) { return go.GetComponent<NAnimationController>().CurrentState; }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                foreach (NAnimationController ac in UnityEngine.Object.FindObjectsOfType<NAnimationController>())
                {
                    string s = ac.CurrentState ?? "";
                    Animator animator = ac.GetComponent<Animator>();
                    if ((s.Contains("ppear") || s.Contains("show")) && animator != null) animator.Play(s + "_end");
                }
                Harness.Frames(1);
                if (mServer != null) Thread.Sleep(2);
            }
        }

        public bool Until(Func<bool> condition, int maxFrames = 1500)
        {
            for (int i = 0; i < maxFrames && !condition(); i++) Step();
            return condition();
        }

        /// <summary>Presses and releases the mouse over the object's collider.</summary>
        public void Click(GameObject go)
        {
            Vector3 p = go.transform.position;
            Player.MousePosition = new Vector3(512f + p.x / (5f * 1024f / 768f) * 512f, 384f + p.y / 5f * 384f, 0f);
            Player.SetMouseButton(0, true);
            Step();
            Player.SetMouseButton(0, false);
            Step();
        }

        /// <summary>Waits until the current question's answers take touches, then clicks answer i.</summary>
        public void Answer(int i)
        {
            Until(() => Minigame.CurrentGame != null && Minigame.TimeSpentPlayingIndividualGame > 0f);
            Click(Minigame.CurrentGame.GameObject.transform.GetChild(1 + i).GetChild(0).gameObject);
        }

        public int CorrectIndex { get { return Trivia.Engine.FlowController.CurrentQuestionData.CorrectIndex; } }

        public void WaitForEnd()
        {
            Until(() => State(GameObject.Find("PFab_ScorecardPopup")) == "anim_scorecard_stand" || State(GameObject.Find("PFab_ConfirmationPopup")) == "anim_confirmation_stand");
        }

        public static string Exceptions()
        {
            return string.Join("\n", Player.Log.Where(l => l.Contains("Exception")));
        }

        static void BuildTrivia()
        {
            GameObject trivia = new GameObject("GO_TriviaEngine");
            trivia.AddComponent<TV_TriviaComponent>().MainCamera = Camera.main;
            Child(new GameObject("GO_Background"), "spTV_Question_Container").AddComponent<SpriteRenderer>();
            GameObject hud = Child(new GameObject("GOP_HudMaster"), "spMM_hud");
            hud.AddComponent<SpriteRenderer>();
            Text(hud, "text");
            Child(hud, "go_back");
            Child(hud, "go_silouthe").AddComponent<SpriteRenderer>();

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
            for (int i = 1; i <= 10; i++)
            {
                GameObject row = Text(ranking, "GO_TR_Title_" + i);
                Child(row, "loader");
                Text(row, "text_score");
                Text(row, "text_name");
            }

            GameObject question = Resources.Load<GameObject>("prefab/PFab_Question");
            if (question.transform.childCount == 0) Text(Animated(Child(question, "GOP_Question")), "text");
            GameObject answer = Resources.Load<GameObject>("prefab/PFab_Answer");
            if (answer.transform.childCount == 0)
            {
                GameObject parent = Animated(Child(answer, "GOP_Answer"));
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
            go.AddComponent<TextMesh>();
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
            go.AddComponent<BoxCollider>();
        }

        static string Root()
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Game.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }
}
