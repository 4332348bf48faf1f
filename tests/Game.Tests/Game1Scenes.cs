/*
 * Builds named object trees for whichever level loads and gives the scene tests helpers to sign
 * in, start a scene, wait for web replies, and read or tap those objects. Build is handed to
 * Harness.Boot as the level callback, so each load empties sNodes and refills it through Tree and
 * Node. Get, Text, Active, Tap and EndAnimation look objects up by key in that dictionary. Start
 * boots at the loader, lets the caller edit game data, changes scene, and then waits on Idle,
 * which reads the web request queue through Field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.components.animation;
using Assets.Scripts.com.dravazo.framewok.components.scene;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.game.scenes.data;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.database;
using Scripts.com.game.rentevel.database.game_data;
using Scripts.com.game.trivia_engine.configuration;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>Test data (the named objects the metamap, level select and test scenes look up) and a way to drive them.</summary>
    static class Game1Scenes
    {
        /// <summary>
        /// Keys are the root name, then the root and child names joined by '/', such as
        /// "GOP_Metamap/Ranking/RankingPopUp/Content". Build clears the dictionary, so objects from
        /// an earlier level can no longer be found here.
        /// </summary>
        static readonly Dictionary<string, GameObject> sNodes = new Dictionary<string, GameObject>();
        /// <summary>
        /// Each tile gets a "spMM_content_&lt;tile&gt;/txt_score" path under GOP_Spectrums on the
        /// metamap.
        /// </summary>
        static readonly string[] sTiles = { "sensibio", "atoderm", "photoderm", "cicabio", "sebium", "node", "whiteObjective", "hydrabio" };

        /// <summary>Signs in drperez (id 2, gold) as the login scene does.</summary>
        public static void SignIn(bool online)
        {
            // A true value signs in online; false leaves the session in persistence mode.
            TV_StaticSettings.ConnectionStatus = online ? EnumTV_ConnectionStatus.Online : EnumTV_ConnectionStatus.Persistence;
            TV_StaticSettings.IsPlayingOffline = false;
            TV_StaticSettings.LoginCharacter = EnumTV_LoginCharacter.Doctor;
            TV_StaticSettings.UserName_SignedIn = "drperez";
            TV_StaticSettings.AccessCodeSpectator_SignedIn = string.Empty;
            TV_StaticSettings.CampaignIsActive = false;
            TV_StaticSettings.UserData = new dtTV_UserData { IdDoctor = 2, Name = "Luis", LastName = "Perez", UserName = "drperez", UserCategory = "gold", Sex = EnumTV_UserSex.Male };
        }

        /// <summary>Starts at the loader (which makes the database; its connection result is dropped), then changes to the scene.</summary>
        public static void Start(NEnumScenes scene, NDynamicObject parameters, Action<TV_DatabaseGameData> gameData = null)
        {
            // Build has no case for "TV_Loader", so at the loader it only empties sNodes.
            Harness.Boot("TV_Loader", Build);
            TV_Database.Instance.OverrideConnectionDelegate(connected => { });
            // This runs before the scene change, so the next scene starts from the edited game
            // data.
            gameData?.Invoke(TV_Database.Instance.GameData);
            WrapperReference.ChangeScene(scene, parameters);
            // Scene is null until a scene instance exists, and the null-conditional keeps the
            // check from throwing meanwhile. The assertion fails if the harness gives up first.
            Assert.True(Harness.Until(() => Scene?.SceneType == scene));
            // The new scene's first requests must be answered before the test acts on its objects.
            Idle();
        }

        /// <summary>Steps until every request sent to the service has been answered (a scene's late replies would land in the next one).</summary>
        public static void Idle()
        {
            // Two reflection reads: the database's private mGoogleApi, then the private mRequests
            // list of its WebRequestSystem. The list is read once, and its Count is checked again
            // at each step.
            var requests = Field<List<NGoogle_WR_SendGenericRequest>>(Field<NGoogleApiPackage>(TV_Database.Instance, "mGoogleApi").WebRequestSystem, "mRequests");
            Assert.True(Harness.Until(() => requests.Count == 0));
        }

        /// <summary>The sheet's rows (header left out) as CSV lines.</summary>
        public static string[] Rows(string sheets, string sheet) => File.ReadAllLines(Path.Combine(sheets, sheet + ".csv")).Skip(1).ToArray();

        /// <summary>
        /// Takes the last non-null SceneInstance among the NUnityScene components found, and gives
        /// null if there is none.
        /// </summary>
        public static NBaseScene Scene => UnityEngine.Object.FindObjectsOfType<NUnityScene>().Select(s => s.SceneInstance).LastOrDefault(s => s != null);

        /// <summary>
        /// Looks only at non-public instance fields on the runtime type. A wrong name makes
        /// GetField return null and throws on GetValue, and a wrong T fails the cast.
        /// </summary>
        public static T Field<T>(object target, string name) => (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        /// <summary>
        /// A path not built for the current level throws KeyNotFoundException.
        /// </summary>
        public static GameObject Get(string path) => sNodes[path];

        /// <summary>
        /// Node gives every object a TextMesh, so any key can be read here.
        /// </summary>
        public static string Text(string path) => Get(path).GetComponent<TextMesh>().text;

        public static bool Active(string path) => Get(path).activeSelf;

        /// <summary>Presses and releases the mouse on the object (the only collider hit).</summary>
        public static void Tap(GameObject go)
        {
            // A collider a million units wide is hit by the centre-screen ray wherever the object
            // sits.
            BoxCollider collider = go.AddComponent<BoxCollider>();
            collider.size = Vector3.one * 1e6f;
            // With integer division, a 1024 by 768 screen gives the point (512, 384).
            Player.MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Player.SetMouseButton(0, true);
            // The button stays down for one frame, then the release gets two frames to be handled.
            Harness.Frames(1);
            Player.SetMouseButton(0, false);
            Harness.Frames(2);
            // Disabling the collider keeps this huge box from catching later taps. Each tap adds a
            // new collider.
            collider.enabled = false;
        }

        public static void Tap(string path) => Tap(Get(path));

        /// <summary>The animator moves on from the current state, as the scene's controller asset does when a clip ends.</summary>
        public static void EndAnimation(string path)
        {
            // "ended" must be a state name in the object's animator controller.
            Get(path).GetComponent<Animator>().Play("ended");
            Harness.Frames(2);
        }

        /// <summary>
        /// Fills sNodes for the named level. An unknown level leaves it empty.
        /// </summary>
        public static void Build(string level)
        {
            sNodes.Clear();
            switch (level)
            {
                case "TV_Metamap":
                    // These paths share prefixes, and Tree reuses existing keys, so nodes such as
                    // "Ranking" and "Ranking/RankingPopUp" are created only once.
                    Tree("GOP_Metamap", "NotificationPopUp/Content", "NotificationRowFormat/Message", "NotificationRowFormat/Icon",
                        "ActivePopUpBg/GO_AnimationLoader", "GOP_DoctorInfo/Puesto/Number", "GOP_DoctorInfo/Score/Number",
                        "Ranking/RankingRowFormat/Rank", "Ranking/RankingRowFormat/Name", "Ranking/RankingRowFormat/Score",
                        "Ranking/RankingPopUp/Labels/Puesto", "Ranking/RankingPopUp/Labels/Nombre", "Ranking/RankingPopUp/Labels/Score",
                        "Ranking/RankingPopUp/Content", "Ranking/RankingPopUp/BackButton", "Ranking/RankingPopUp/RankingPopUpBg",
                        "Ranking/RankingPopUp/Yo/Name", "Ranking/RankingPopUp/Yo/Rank", "Ranking/RankingPopUp/Yo/Score");
                    // The campaign node attaches to the already built
                    // "GOP_Spectrums/spMM_content_hydrabio".
                    Tree("GOP_Spectrums", sTiles.Select(t => "spMM_content_" + t + "/txt_score").Append("spMM_content_hydrabio/spMM_content_hydrabio_campaign").ToArray());
                    Tree("GOP_HudMaster", "spMM_hud/text", "spMM_hud/spMM_hud_userpanel", "spMM_hud/spMM_hud_notifications", "spMM_hud/spMM_hud_logout");
                    Tree("NewNotificationsCount", "Background");
                    Tree("NotificationCounter");
                    break;
                case "TV_LevelSelect":
                    Tree("GOP_Master");
                    // Makes five containers with keys such as "spLS_LevelContainer_3/spLS_Star_2".
                    for (int i = 1; i <= 5; i++)
                        Tree("spLS_LevelContainer_" + i, "spLS_Focus", "spLS_Star_1", "spLS_Star_2", "spLS_Star_3", "text_score");
                    Tree("GOP_Decorations", "text", "go_photo");
                    Tree("spLS_BackButton");
                    Tree("spLS_PlayButton");
                    break;
                case "TV_Profile_Phase3":
                    Tree("btn_ProfileBack");
                    break;
                case "TV_Test":
                    // The component goes on the root only after all of its children exist.
                    Tree("dropdownmenu", "RowFormat", "Content", "ContentBg/Up", "ContentBg/Down", "DownActive", "Header").AddComponent<DropDownMenuClass>();
                    break;
            }
        }

        /// <summary>
        /// Walks each path one segment at a time and returns the root. For example,
        /// "Ranking/RankingPopUp/Labels/Puesto" under GOP_Metamap finds GOP_Metamap/Ranking already
        /// built and creates only the missing segments.
        /// </summary>
        static GameObject Tree(string root, params string[] paths)
        {
            GameObject top = Node(root, null, root);
            foreach (string path in paths)
            {
                GameObject parent = top;
                string key = root;
                foreach (string name in path.Split('/'))
                {
                    key += "/" + name;
                    // An existing key is reused as the parent. Otherwise a new node is made under
                    // the current parent.
                    parent = sNodes.TryGetValue(key, out GameObject found) ? found : Node(name, parent, key);
                }
            }
            return top;
        }

        static GameObject Node(string name, GameObject parent, string key)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.parent = parent.transform;
            go.AddComponent<TextMesh>().font = Resources.Load<Font>("font");
            go.AddComponent<SpriteRenderer>();
            // "GOP_M" matches GOP_Metamap and GOP_Master. The "spMM_content_" prefix also matches
            // the child spMM_content_hydrabio_campaign, so that child gets an animator too.
            if (name.StartsWith("GOP_M") || name.StartsWith("spMM_content_") || name == "NewNotificationsCount")
            {
                go.AddComponent<Animator>();
                go.AddComponent<NAnimationController>();
            }
            return sNodes[key] = go;
        }
    }
}
