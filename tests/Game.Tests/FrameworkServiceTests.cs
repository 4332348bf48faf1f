/*
 * Tests the framework services. It covers resource loading of prefabs, sounds, materials and XML,
 * the debug console driven by touches, tag stripping and NTextfield wrapping, the spreadsheet
 * module against a local web service, and NWWWManager JSON requests with retries. FwEndpoint
 * answers HTTP on a free loopback port from a background loop. Drive updates a manager directly
 * outside the frame loop, while Harness.Until and Await step frames until module callbacks arrive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Assets.Scripts.com.dravazo.framework.modules;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.kernel.resources;
using Assets.Scripts.com.dravazo.framewok.gui_components;
using Assets.Scripts.com.dravazo.framewok.gui_components.commands;
using Assets.Scripts.com.dravazo.framewok.modules.google_api;
using Assets.Scripts.com.dravazo.framewok.utils.www;
using Assets.Scripts.com.dravazo.framewok.utils.www.data;
using Assets.Scripts.com.dravazo.framewok.utils.www.requests;
using Assets.Scripts.com.game.scenes.data;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>An HTTP endpoint on loopback that answers each request (method, path, body) with a status and a body.</summary>
    sealed class FwEndpoint : IDisposable
    {
        readonly HttpListener mListener = new HttpListener();
        public readonly string Url;

        public FwEndpoint(Func<HttpListenerRequest, string, (int, string)> answer)
        {
            // Binding to port 0 picks a free port. The probe is stopped so HttpListener can take
            // the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            mListener.Prefixes.Add(Url);
            mListener.Start();
            // Serves one request at a time until the listener is closed.
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    // GetContextAsync fails once Dispose closes the listener, which ends the loop.
                    try { context = await mListener.GetContextAsync(); } catch (Exception) { return; }
                    (int status, string body) = answer(context.Request, new StreamReader(context.Request.InputStream).ReadToEnd());
                    context.Response.StatusCode = status;
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
                    // Closing the response sends it to the client.
                    context.Response.Close();
                }
            });
        }

        public void Dispose() => mListener.Close();
    }

    public class FrameworkServiceTests
    {
        [Fact]
        public void ResourceManager_LoadsPrefabsSoundsAndXml_InstantiatesPrefabs()
        {
            Harness.Boot("TV_Test", Fw.TestLevel);
            GameObject prefab = WrapperReference.ResourceManager.LoadPreFab("prefabs/Popup");
            // A second load returns the same object, so loaded prefabs are cached by path.
            Assert.Same(prefab, WrapperReference.ResourceManager.LoadPreFab("prefabs/Popup"));
            Assert.Equal("Click", WrapperReference.ResourceManager.LoadSound("sounds/Click").name);
            // A clip and a prefab at one path are two assets; a material node loads a material.
            Assert.Equal("Click", WrapperReference.ResourceManager.LoadPreFab("sounds/Click").name);
            // A group for the Test scene with a null first argument loads a Material through its
            // node.
            INResourceNode material = new NSceneResourceGroup(null, NEnumScenes.Test).GetOrLoadResource<Material>("materials/Glow");
            Assert.Equal("Glow", Assert.IsType<Material>(material.ResourceObject).name);
            Assert.False(material.DestroyImmediatly);
            GameObject copy = WrapperReference.InstantiatePreFab("prefabs/Popup", new Vector3(1, 2, 0));
            Assert.Equal("Popup(Clone)", copy.name);
            // The given position is applied as the copy's local position.
            Assert.Equal(new Vector3(1, 2, 0), copy.transform.localPosition);
            XmlDocument settings = WrapperReference.ResourceManager.LoadXml("/settings/tv_database.xml");
            Assert.Equal("tv-sheet", settings.SelectSingleNode("tv_database/ssid").InnerText);

            // Two files with the same name in one frame each give their own content.
            string root = Player.ResourcesRoot, temp = Path.Combine(Path.GetTempPath(), "fw-res-" + Guid.NewGuid().ToString("N"));
            foreach (string folder in new[] { "turnos", "consultorio" })
            {
                Directory.CreateDirectory(Path.Combine(temp, "kernel", folder));
                File.WriteAllText(Path.Combine(temp, "kernel", folder, "agenda.xml"), "<agenda>" + folder + "</agenda>");
            }
            // The resources root is swapped for the temp folder and restored in finally.
            Player.ResourcesRoot = temp;
            try
            {
                Assert.Equal("turnos", WrapperReference.ResourceManager.LoadXml("kernel/turnos/agenda.xml").DocumentElement.InnerText);
                Assert.Equal("consultorio", WrapperReference.ResourceManager.LoadXml("kernel/consultorio/agenda.xml").DocumentElement.InnerText);
            }
            finally { Player.ResourcesRoot = root; }
        }

        [Fact]
        public void DebugConsole_ShowsLogLines_OpensOnThreeTouchesHeld_ScrollsOnDrag()
        {
            // Touch support is on before Boot. It is turned off and touches are cleared in
            // finally.
            Player.TouchSupported = true;
            try
            {
                Harness.Boot("TV_Test", Fw.TestLevel);
                for (int i = 0; i < 15; i++) WrapperReference.Log("line", i);
                WrapperReference.LogWarning("careful");
                Assert.Contains("<b>Log: </b>line 3 ", Player.Log);
                Assert.Contains("<b><color=yellow>Warning: </color></b>careful ", Player.Log);

                Touch(TouchPhase.Began, 3);
                Touch(TouchPhase.Stationary, 3);
                // The console is still closed after 52 frames of three held touches (one began,
                // one stationary, then 50), but open by frame 82.
                Harness.Frames(50);
                Assert.Null(ConsoleText());
                Harness.Frames(30);
                // The console shows the latest line, 14, and the warning.
                Assert.Contains("line 14", ConsoleText().text);
                Assert.Contains("careful", ConsoleText().text);

                Touch(TouchPhase.Ended, 3);
                // A one-finger drag of 100 pixels (200 to 300) moves the text container up by 1 to
                // 1.5 units.
                Touch(TouchPhase.Began, 1, 200);
                Touch(TouchPhase.Moved, 1, 300);
                Assert.InRange(GameObject.Find("GO_Container_Text").transform.localPosition.y, 1f, 1.5f);
            }
            finally
            {
                Player.TouchSupported = false;
                Player.Touches = new Touch[0];
            }
        }

        /// <summary>
        /// Places count touches 40 pixels apart from x = 512, all in one phase, then runs one
        /// frame.
        /// </summary>
        static void Touch(TouchPhase phase, int count, float y = 384)
        {
            Player.Touches = Enumerable.Range(0, count).Select(i => new Touch { fingerId = i, phase = phase, position = new Vector2(512 + i * 40, y) }).ToArray();
            Harness.Frames(1);
        }

        /// <summary>
        /// Null while the console is closed.
        /// </summary>
        static TextMesh ConsoleText() => UnityEngine.Object.FindObjectsOfType<TextMesh>().SingleOrDefault(t => t.name == "GO_DC_Text");

        [Fact]
        public void TextCommands_StripTagsIncludingClosingColor_TextfieldWrapsToItsWidth()
        {
            // Opening and closing b, i, u and color tags are all removed.
            NTextCommandReader.Instance.ProcessText("<b>Hi</b> <i>you</i><u>!</u> <color=red>red</color> end", out string plain);
            Assert.Equal("Hi you! red end", plain);
            // A "<" or "</" with no closing ">" stays as text.
            NTextCommandReader.Instance.ProcessText("dosis <", out plain);
            Assert.Equal("dosis <", plain);
            NTextCommandReader.Instance.ProcessText("dosis </", out plain);
            Assert.Equal("dosis </", plain);
            NTextCommandReader.Instance.ProcessText("<cm>5</cm> <color=red", out plain);
            // As the expected text shows, the brackets and slash go around "cm" but the name
            // stays. An unclosed "<color=red" loses only its "<".
            Assert.Equal("cm5cm color=red", plain);

            var field = new NTextfield("fw_text", "", "font", 48, 0.032f) { WrapTextOffset = 1f };
            field.Text = "<b>one</b> two three four five six seven";
            // Text holds the wrapped lines, and ProcessedText holds the same words without tags.
            Assert.True(field.Text.Split('\n').Length > 1);
            Assert.Equal("one two three four five six seven", string.Join(" ", field.ProcessedText.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)));
            field.Text = "presión 12 <";
            Assert.Equal("presión 12 <", field.ProcessedText);
        }

        [Fact]
        public void GoogleModule_SpreadsheetCallsAgainstTheWebService()
        {
            // The CSV files are copied into a fresh folder, so the service's writes stay off the
            // originals.
            string data = Path.Combine(Path.GetTempPath(), "fw-sheets-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data"), "*.csv"))
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            using var server = WebServiceStandIn.Server.Start(0, data, "tv-sheet", "tv-pass");
            Harness.Boot("TV_Test", Fw.TestLevel);
            // The module is pointed at the local service's URL.
            var google = WrapperReference.ModuleManager.InitializeModule<NGoogleApiPackage>(EnumNModuleType.GoogleApi, server.Url);

            // A second Connect while the first is validating gets the same answer, not true at once.
            bool? first = null, second = null;
            NGoogle_Spreadsheet wrong = google.ConnectWithSpreadsheet("tv-sheet", "visitante", "bad-pass", ok => first = ok);
            // Connect is called again by reflection on the same object while the first check is
            // still running.
            Fw.Call(wrong, "Connect", "bad-pass", (Action<bool>)(ok => second = ok));
            Assert.True(Harness.Until(() => first != null && second != null));
            Assert.Equal((false, false), (first.Value, second.Value));

            NGoogle_Spreadsheet sheet = null;
            Assert.True(Await<bool>(done => sheet = google.ConnectWithSpreadsheet("tv-sheet", "visitante", "tv-pass", done)));
            Assert.True(Await<bool>(done => sheet.ValidateCredentials(done)));
            Assert.True(Await<bool>(done => sheet.SignIn("doctores", "drlopez", "lopez123", (user, ok) => done(ok && user == "drlopez"))));
            // Row 1, column 0 of the whole table.
            Assert.Equal("Carla", Await<string[,]>(done => sheet.GetWholeSpreadsheet((ok, table) => done(table)))[1, 0]);
            Assert.True(Await<bool>(done => sheet.AppendNewRow(done, "Eva", "Ruiz", "VISIT02")));
            Assert.True(Await<bool>(done => sheet.SetSingleDataAt(done, 1, 2, "Carlota")));
            // The cell set at (1, 2) reads back the new value.
            Assert.Equal("Carlota", Await<string>(done => sheet.GetSingleDataAt((ok, value) => done(value), 1, 2)));
            Assert.True(Await<bool>(done => sheet.SetMultipleDataAt(done, 1, 3, 2, 1, new[,] { { "Ana", "Sol" } })));
            // The two-cell write replaced the first two cells of the appended row and left its
            // third, as this three-cell read shows.
            Assert.Equal(new[,] { { "Ana", "Sol", "VISIT02" } }, Await<string[,]>(done => sheet.GetMultipleDataAt((ok, table) => done(table), 1, 3, 3, 1)));
        }

        /// <summary>
        /// Turns a callback call into a return value. It steps frames until the callback runs and
        /// fails if Until gives up.
        /// </summary>
        static T Await<T>(Action<Action<T>> call)
        {
            T result = default;
            bool done = false;
            call(value => { result = value; done = true; });
            Assert.True(Harness.Until(() => done));
            return result;
        }

        [Fact]
        public void GoogleModule_RequestWithoutReply_TimesOutAfter8SecondsOfFrames()
        {
            // Accepts connections but never answers.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                Harness.Boot("TV_Test", Fw.TestLevel);
                var google = WrapperReference.ModuleManager.InitializeModule<NGoogleApiPackage>(EnumNModuleType.GoogleApi, "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/");
                bool? connected = null;
                google.ConnectWithSpreadsheet("tv-sheet", "visitante", "tv-pass", ok => connected = ok);
                // No answer after 235 frames, failure by 245. This brackets 240 frames, which is 8
                // s at 30 frames a second.
                Harness.Frames(235);
                Assert.Null(connected);
                Harness.Frames(10);
                Assert.False(connected);
            }
            finally { silent.Stop(); }
        }

        [Fact]
        public void WWWManager_GetAndPostJson()
        {
            Harness.Boot("TV_Test", Fw.TestLevel);
            string contentType = null;
            using var endpoint = new FwEndpoint((request, body) =>
            {
                // /array and /text reply with non-object JSON, other GETs get a greeting object,
                // and POSTs echo their body and record the content type.
                if (request.Url.AbsolutePath == "/array") return (200, "[1,2]");
                if (request.Url.AbsolutePath == "/text") return (200, "not json");
                if (request.HttpMethod != "POST") return (200, "{\"greeting\":\"hola\"}");
                contentType = request.ContentType;
                return (200, body);
            });
            var manager = new NWWWManager();
            var results = new Dictionary<string, dtNWWWArgs>();
            manager.CreateRequest(EnumNWWWType.Get, EnumNWWWContentType.Application_Json, endpoint.Url + "get", "get", r => results["get"] = r);
            manager.CreateRequest(EnumNWWWType.Post, EnumNWWWContentType.Application_Json, endpoint.Url + "post", "post",
                new Dictionary<string, object> { ["user"] = "drperez", ["level"] = 3 }, r => results[(string)r.CustomObject] = r);
            // Replies that are not a JSON object end their request once, as a failure.
            var notObjects = new List<dtNWWWArgs>();
            foreach (string path in new[] { "array", "text" })
                manager.CreateRequest(EnumNWWWType.Get, EnumNWWWContentType.Application_Json, endpoint.Url + path, path, r => notObjects.Add(r));
            Assert.True(Drive(manager, () => results.Count == 2 && notObjects.Count == 2));
            Assert.All(notObjects, r => Assert.False(r.Success));
            Assert.Equal("hola", ((Dictionary<string, object>)results["get"].Result)["greeting"]);
            Assert.Equal("drperez", ((Dictionary<string, object>)results["post"].Result)["user"]);
            Assert.Equal("application/json", contentType);
            // One more update empties the request list and does not call the failure callbacks
            // again.
            manager.Update(0f);
            Assert.Empty(manager.mRequests);
            Assert.Equal(2, notObjects.Count);
        }

        [Fact]
        public void WWWRequest_RetriesUntilItSucceeds_DelayedRoundEndsInFailure()
        {
            Harness.Boot("TV_Test", Fw.TestLevel);
            int flaky = 0, down = 0;
            using var endpoint = new FwEndpoint((request, body) =>
            {
                if (request.Url.AbsolutePath == "/down") { Interlocked.Increment(ref down); return (500, "{}"); }
                // The first two flaky calls get 500 and the third gets 200.
                return (Interlocked.Increment(ref flaky) < 3 ? 500 : 200, "{\"ok\":true}");
            });
            var manager = new NWWWManager();
            dtNWWWArgs? flakyResult = null, downResult = null;
            // Two retries allow three attempts, and the third succeeds.
            manager.CreateRequest(EnumNWWWType.Get, EnumNWWWContentType.Application_Json, endpoint.Url + "flaky", null, r => flakyResult = r).DoRequestRetryIfFails(2);
            NWWWBaseRequest failing = manager.CreateRequest(EnumNWWWType.Get, EnumNWWWContentType.Application_Json, endpoint.Url + "down", null, r => downResult = r);
            failing.DoRequestRetryIfFails(1);
            // With one retry and a round of one try after 300, the endpoint counts four calls
            // before the request reports failure.
            failing.DoRequestAfterTries(300, 1);
            Assert.True(Drive(manager, () => flakyResult != null && downResult != null));
            Assert.True(flakyResult.Value.Success);
            Assert.Equal(3, flaky);
            Assert.False(downResult.Value.Success);
            Assert.Equal(4, down);
        }

        /// <summary>
        /// Runs up to 1000 updates of 1/30 s, sleeping 5 ms between them so the endpoint thread can
        /// answer, and returns the condition's last value.
        /// </summary>
        static bool Drive(NWWWManager manager, Func<bool> condition)
        {
            for (int i = 0; i < 1000 && !condition(); i++)
            {
                manager.Update(1f / 30f);
                Thread.Sleep(5);
            }
            return condition();
        }
    }
}
