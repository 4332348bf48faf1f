/*
 * Checks the framework's helper statics one by one. They cover parameter strings parsed into
 * NDynamicObject, hex, path and web-text helpers, shuffling and weighted picks, and Unity child
 * search, text wrapping and sprite limits. Color averaging, the queue buffer and rect overlap
 * depth are checked too. Most tests call the helpers directly. Only the Unity test boots a level
 * first, and the culture test puts the current culture back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.com.dravazo.framewok.core.math;
using Assets.Scripts.com.dravazo.framewok.utils;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class Fw2DataHelperTests
    {
        [Fact]
        public void GetParameters_ReadsTypedValuesIntoDynamicObject()
        {
            // Pairs are key:value separated by semicolons. The trailing semicolon adds no fourth
            // property.
            NDynamicObject p = NCommon.GetParameters("level:3;name:ana;ok:true;");
            Assert.Equal(3, p.PropertyCount);
            // Numeric text is stored as a float, so "3" reads as 3f; ReadAndForceCast converts it
            // to int.
            Assert.Equal(3f, p.Read<float>("level"));
            Assert.Equal(3, p.ReadAndForceCast<int>("level"));
            Assert.Equal("ana", p.Read<string>("name"));
            Assert.True(p.Read<bool>("ok"));
            // With the leading true, values stay as strings, so "level" reads back as "3".
            Assert.Equal("3", NCommon.GetParameters(true, "level:3").Read<string>("level"));
            // Only the first colon splits key from value; the colon inside the value is kept.
            Assert.Equal("Login propia B: ¿intervalo?", NCommon.GetParameters("q:Login propia B: ¿intervalo?").Read<string>("q"));

            p.WriteStruct("pos", new Vector2(1, 2));
            Assert.Equal(2f, p.ReadStruct<Vector2>("pos").y);
            // A missing struct key reads as the type's default, 0 for int.
            Assert.Equal(0, p.ReadStruct<int>("missing"));

            // The service's numbers read the same on a device whose decimal separator is a comma.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // InvariantCulture is read-only, so it is cloned before its separators are changed.
            var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            System.Globalization.CultureInfo.CurrentCulture = comma;
            try
            {
                Assert.Equal(2.5f, NCommon.GetParameters("score:2.5").Read<float>("score"));
                // Force-casting to string gives "2.5", not the comma culture's "2,5".
                Assert.Equal("2.5", NCommon.GetParameters("score:2.5").ReadAndForceCast<string>("score"));
                Assert.Equal(2.5f, NCommon.GetParameters(true, "score:2.5").ReadAndForceCast<float>("score"));
            }
            finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void CommonHelpers_HexWebTextShuffleAndProbabilityCharts()
        {
            byte[] data = { 0x0a, 0xff };
            // Each byte becomes two lowercase hex digits, so 0x0a gives "0a".
            Assert.Equal("0aff", data.DataToFormatString(NCommon.STRINGFORMAT_HEXADECIMAL));
            Assert.Equal(data, "0aff".HexaStringToByteArray());
            var ms = new System.IO.MemoryStream();
            ms.Write(new byte[] { 0xca, 0xfe }, 0, 2);
            // After Write the stream sits at its end, yet all its bytes come out, "cafe".
            Assert.Equal("cafe", NCommon.DataToFormatString(ms, NCommon.STRINGFORMAT_HEXADECIMAL));
            // Folders and the extension are dropped; the dot in the "v1.2" folder does not count
            // as an extension.
            NCommon.RetrieveFilenameFromPath("sounds/v1.2/beep", out string name);
            Assert.Equal("beep", name);
            NCommon.RetrieveFilenameFromPath("theme.flac", out name);
            Assert.Equal("theme", name);
            // Spaces become %20.
            Assert.Equal("a%20b%20c", NCommon.FormatTextForWeb("a b c"));

            List<int> list = Enumerable.Range(0, 20).ToList();
            NCommon.Shuffle(list);
            // Sorting the shuffled list gives back 0..19, so no element was lost or repeated.
            Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(x => x));

            // Three options over a total of 10 give an index from 0 to 2.
            NCommon.GetValueFromProbabilityChart(3, 10, out int option);
            Assert.InRange(option, 0, 2);
            // An option with weight 0 is never chosen, so weights {0, 5} always give "b".
            Assert.Equal("b", NCommon.getValueFromComplexProbabilityChart(new[] { "a", "b" }, new[] { 0, 5 }));
            // All-zero weights run on a task with a 5 s wait, so a pick that never returns fails
            // the test instead of hanging it; the result is null.
            var noWeight = System.Threading.Tasks.Task.Run(() => NCommon.getValueFromComplexProbabilityChart(new[] { "a", "b" }, new[] { 0, 0 }));
            Assert.True(noWeight.Wait(5000));
            Assert.Null(noWeight.Result);
            // Characters are removed by code point, and the emoji's surrogate pair survives whole.
            Assert.Equal("ab\U0001F600", NCommon.EraseCharsInString("a-b\U0001F600", new[] { (int)'-' }));
        }

        [Fact]
        public void UnityUtils_FindsChildrenAndWrapsText()
        {
            Harness.Boot("TV_Profile_Phase3");
            GameObject root = new GameObject("root"), a = Child(root, "a"), b = Child(a, "b"), c = Child(root, "c");
            b.AddComponent<SpriteRenderer>();
            Assert.Same(a, NUnityUtils.GetChildFromParent(root, "a"));
            // Only direct children are searched, and b is a grandchild of root.
            Assert.Null(NUnityUtils.GetChildFromParent(root, "b"));
            Assert.Same(b, NUnityUtils.GetChildFromNestedParents(root, "b"));
            Assert.Equal(new[] { b }, NUnityUtils.GetChildsFromNestedParentWithComponents(root, typeof(SpriteRenderer)));
            // Direct children come first (a, c), then grandchildren (b).
            Assert.Equal(new[] { a, c, b }, NUnityUtils.GetGameObjectsAndChildsFromParent(root));
            Assert.Same(root, NUnityUtils.SearchParentFromGameObject(b, 5));

            // The placeholder font gives each glyph of size 20 an advance of 10, one world unit.
            NUnityUtils.CreateTextMesh("text", "", "fonts/main", 20, 1f, out TextMesh tm);
            Assert.Equal("aa" + Environment.NewLine + "bb cc", NUnityUtils.WrapTextfield(tm, "aa bb cc", 5.5f));
            // No line is empty or wider than 5 units (one unit a glyph) unless it is a single word.
            string[] lines = NUnityUtils.WrapTextfield(tm, "Bienvenido doctor Pérez al quiz", 5f).Split(Environment.NewLine);
            Assert.All(lines, l => Assert.True(l.Length > 0 && (l.Length <= 5 || !l.Contains(' ')), l));
            // The out value is the last line's width: "quiz" has four glyphs, so 4 units.
            NUnityUtils.WrapTextfield(tm, "Bienvenido doctor Pérez al quiz", 5f, out float last);
            Assert.Equal(4f, last);
            // Text that already fits comes back unchanged, trailing newline included.
            Assert.Equal("aa bb\n", NUnityUtils.WrapTextfield(tm, "aa bb\n", 50f));

            // A short overload leaves the sprite unparented; its limits lie around its position.
            GameObject sprite = NUnityUtils.CreateSpriteRenderer("sprite", new Texture2D(1, 1, TextureFormat.ARGB32, false));
            Assert.Null(sprite.transform.parent);
            sprite.transform.position = new Vector3(3, 0, 0);
            NUnityUtils.ComputeGOSpriteRendererLimits(sprite, out float left, out float right, out _, out _, out _, out _);
            // The 1×1 texture spans one unit, centred on x = 3: 2.5 to 3.5.
            Assert.Equal((2.5f, 3.5f), (left, right));
            // The half-extents of a full-screen orthographic camera are its top and right edges.
            NUnityUtils.GetRealSizeOfOrthographicCamera(Camera.main, out Vector2 half, out Vector4 edges);
            Assert.Equal(new Vector2(edges.z, edges.y), half);
        }

        /// <summary>
        /// Creates a named object and parents it through SetGameobjectParent, the helper under
        /// test.
        /// </summary>
        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            NUnityUtils.SetGameobjectParent(parent, go);
            return go;
        }

        [Fact]
        public void ColorQueueAndCollisionHelpers()
        {
            Color avg = NColorUtil.ColorAverage(new Color(1, 0, 0.5f, 1), new Color(0, 1, 0.5f, 0));
            // Each channel is averaged, alpha included: (1 + 0) / 2 = 0.5.
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.5f), avg);
            // (0 + 0.5)/2 = 0.25, (1 + 0)/2 = 0.5, (1 + 0.5)/2 = 0.75, (1 + 1)/2 = 1.
            Assert.Equal(new Color(0.25f, 0.5f, 0.75f, 1f), NColorUtil.ColorAverage(new Color(0, 1, 1, 1), new Color(0.5f, 0, 0.5f, 1)));
            // Calling the two IntToHexadecimal overloads in turn gives back 255.
            Assert.Equal(255, NColorUtil.IntToHexadecimal(NColorUtil.IntToHexadecimal(255)));

            var queue = new NQueueBuffer<int>();
            var drained = new List<int>();
            queue.AddEventListener(NEnumQueue.NextQueue, (e, item) => drained.Add(item));
            foreach (int i in new[] { 1, 2, 3, 4 }) queue.Push(i);
            // One Update(0) sends all four pushed items through NextQueue, in push order.
            queue.Update(0);
            Assert.Equal(new[] { 1, 2, 3, 4 }, drained);

            // The rects overlap by 1 on x (3..4) and by 3 on y (1..4); the depth comes back
            // negated as (-1, -3).
            Assert.Equal(new Vector2(-1, -3), new Rect(0, 0, 4, 4).GetRectIntersectionDepth(new Rect(3, 1, 4, 4)));
            // Rects that only touch at x = 4 have zero depth.
            Assert.Equal(Vector2.zero, new Rect(0, 0, 4, 4).GetRectIntersectionDepth(new Rect(4, 0, 4, 4)));
        }
    }
}
