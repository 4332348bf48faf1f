/*
 * Exercises the framework kernel through WrapperReference after Harness.Boot. It covers callback
 * timers and NInterval, storage files saved as .pxa and read back after a fresh boot, and
 * NStreamFile serialization. It also covers struct marshalling and updatable persistence objects
 * that the runtime ticks each frame. FwRecord is the struct written by the storage, stream and
 * marshal tests, and FwTicker counts its Update calls. Timer checks count frames: 500 ms falls
 * after frame 12 and by frame 18, which matches about 30 frames a second.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.core.system.storage;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.dravazo.framewok.utils.updatablePersistence;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// A string member sits next to the value fields, so every round trip also carries a reference
    /// field.
    /// </summary>
    [Serializable]
    public struct FwRecord
    {
        public int Id;
        public float Score;
        public string Name;
    }

    /// <summary>
    /// Each Update adds one to Ticks and Free does nothing, so Ticks counts the frames the object
    /// was updated.
    /// </summary>
    public class FwTicker : INUpdatablePersistenceObject
    {
        public int Ticks;
        public string Identifier => "ticker";
        public EnumUpdatablePersistenceObject Type { get; set; }
        public void Update(float dt) => Ticks++;
        public void Free() { }
    }

    public class FrameworkKernelTests
    {
        [Fact]
        public void CallbackTimer_FiresAfterItsTime()
        {
            Harness.Boot("TV_Test", Fw.TestLevel);
            bool fired = false;
            WrapperReference.CreateCallbackTimer(500, () => fired = true);
            Harness.Frames(12);
            Assert.False(fired);
            Harness.Frames(6);
            Assert.True(fired);
        }

        [Fact]
        public void CallbackTimers_LoopWithArgument_RemoveAndClearStopThem_IntervalRunsAlone()
        {
            Harness.Boot("TV_Test", Fw.TestLevel);
            var events = new List<string>();
            // Loops 3 times with the argument true. The check below expects three END_LOOP events,
            // then END_INTERVAL, each passing the argument.
            WrapperReference.CreateCallbackTimer<bool>(100, 3, (e, arg) => events.Add(e + ":" + arg), true);
            bool removedFired = false, clearedFired = false;
            // Removing a timer by Identifier before any frame keeps it from ever firing.
            WrapperReference.RemoveCallbackTimer(WrapperReference.CreateCallbackTimer(100, () => removedFired = true).Identifier);
            bool stringFired = false, intFired = false;
            WrapperReference.CreateCallbackTimer<string>(100, (e, arg) => stringFired = true, "s");
            // Generic timers are removed both by Identifier and by the node itself at 274. The int
            // and long ones stay silent while the string and char ones fire.
            WrapperReference.RemoveCallbackTimer(WrapperReference.CreateCallbackTimer<int>(100, (e, arg) => intFired = true, 1).Identifier);
            bool charFired = false, longFired = false;
            WrapperReference.CreateCallbackTimer<char>(100, (e, arg) => charFired = true, 'c');
            WrapperReference.RemoveCallbackTimer((NCBTimerNode<long>)WrapperReference.CreateCallbackTimer<long>(100, (e, arg) => longFired = true, 1L));
            var onePass = new List<NIntervalEvent>();
            // With a count of 1 the callback sees only END_INTERVAL, with no END_LOOP before it.
            WrapperReference.CreateCallbackTimer<bool>(100, 1, (e, arg) => onePass.Add(e), true);
            Harness.Frames(20);
            Assert.True(stringFired && charFired);
            Assert.False(intFired || longFired);
            Assert.Equal(new[] { "END_LOOP:True", "END_LOOP:True", "END_LOOP:True", "END_INTERVAL:True" }, events);
            Assert.Equal(new[] { NIntervalEvent.END_INTERVAL }, onePass);
            WrapperReference.CreateCallbackTimer<bool>(100, (e, arg) => clearedFired = true, true);
            // Clearing drops every pending timer, including the one just added.
            WrapperReference.ClearCallbackTimers();
            Harness.Frames(10);
            Assert.False(removedFired || clearedFired);

            var interval = new NInterval<string>(200, 2, "x");
            var ends = new List<NIntervalEvent>();
            interval.AddEventListener(NIntervalEvent.END_LOOP, (e, arg) => ends.Add(e));
            interval.AddEventListener(NIntervalEvent.END_INTERVAL, (e, arg) => ends.Add(e));
            // Ten updates of 0.1 s add up to 1 s, past two 200 ms loops.
            for (int i = 0; i < 10; i++) interval.Update(0.1f);
            Assert.Equal(new[] { NIntervalEvent.END_LOOP, NIntervalEvent.END_LOOP, NIntervalEvent.END_INTERVAL }, ends);
            // After END_INTERVAL the interval no longer runs.
            Assert.False(interval.IsRunning);
        }

        [Fact]
        public void StorageController_WritesPxaFile_NewControllerReadsTheValues()
        {
            // Boot returns the storage folder. Passing it to the second boot at 306 lets the new
            // controller find the saved file.
            string folder = Harness.Boot("TV_Test", Fw.TestLevel);
            NStorageFile file = WrapperReference.CreateStorageFile("fw_save");
            file.Write("score", 1250);
            file.Write("name", "Ana");
            // Saving writes the file's name plus ".pxa" into that folder.
            WrapperReference.SaveStorageFile("fw_save");
            Assert.True(File.Exists(Path.Combine(folder, "fw_save.pxa")));

            Harness.Boot("TV_Test", Fw.TestLevel, folder);
            NStorageFile again = WrapperReference.CreateStorageFile("fw_save");
            // Opening by name fills the object created just before, so the values are then read
            // from `again`.
            WrapperReference.OpenStorageFile("fw_save");
            Assert.Equal(1250, again.Read<int>("score"));
            Assert.Equal("Ana", again.Read<string>("name"));
        }

        [Fact]
        public void StorageController_SavesAllAsync_ThenErasesAll()
        {
            string folder = Harness.Boot("TV_Test", Fw.TestLevel);
            WrapperReference.CreateStorageFile("fw_a").Write("level", 3);
            WrapperReference.CreateStorageFile("fw_b").WriteStruct("record", new FwRecord { Id = 1 });
            bool saved = false;
            WrapperReference.SaveAllStorageFilesAsync(() => saved = true);
            // Until steps frames until the async save's callback has run.
            Assert.True(Harness.Until(() => saved));
            Assert.True(File.Exists(Path.Combine(folder, "fw_a.pxa")) && File.Exists(Path.Combine(folder, "fw_b.pxa")));

            WrapperReference.EraseAllStorageData();
            // Saving after the erase overwrites the files, so reopening fw_a finds no "level".
            WrapperReference.SaveAllStorageFiles();
            NStorageFile reread = WrapperReference.CreateStorageFile("fw_a");
            WrapperReference.OpenStorageFile("fw_a");
            Assert.False(reread.HasProperty("level"));
        }

        [Fact]
        public void StreamFile_RoundTripsEachTypeItSupports()
        {
            var file = new NStreamFile();
            var checks = new List<Action<NStreamFile>>();
            // Writes the value and queues a check that reads it back with the same type parameter.
            void Put<T>(string key, T value) { file.Write(key, value); checks.Add(back => Assert.Equal(value, back.Read<T>(key))); }
            Put("int", -5); Put("float", 1.5f); Put("double", 2.25); Put("string", "Año 1"); Put("bool", true); Put("char", 'z');
            Put("byte", (byte)200); Put("uint", 7u); Put("ushort", (ushort)9); Put("short", (short)-3);
            Put("bytes", new byte[] { 1, 2 }); Put("ints", new[] { 1, -2 }); Put("floats", new[] { 0.5f }); Put("doubles", new[] { 1.25, -2.5 });
            Put("chars", new[] { 'a', 'b' }); Put("bools", new[] { true, false }); Put("uints", new[] { 3u }); Put("shorts", new short[] { -1, 2 });
            // Covers an element containing '|', an empty array and an array holding one empty
            // string.
            Put("ushorts", new ushort[] { 4 }); Put("strings", new[] { "a|b", "c" }); Put("no strings", new string[0]); Put("blank", new[] { "" });
            // long is not a supported type and throws.
            Assert.Throws<NotSupportedException>(() => file.Write("long", 5L));
            var record = new FwRecord { Id = 7, Score = 1.5f, Name = "x" };
            file.WriteStruct("struct", record);

            // Building from the memory stream parses every entry written above.
            var back = new NStreamFile(file.GetMemoryStream());
            checks.ForEach(check => check(back));
            Assert.Equal(record, back.ReadStruct<FwRecord>("struct"));
        }

        [Fact]
        public void StreamFile_ReadIntoAStoreWithEntries_SavesThemAll()
        {
            var other = new NStreamFile();
            other.Write("x", 1);
            other.Write("y", 2);
            var store = new NStreamFile();
            store.Write("kept", 0);
            // ReadStream adds to the existing entries: kept, x and y make 3.
            store.ReadStream(other.GetMemoryStream());
            var saved = new NStreamFile(store.GetMemoryStream());
            Assert.Equal(3, saved.Count);
            Assert.Equal(2, saved.Read<int>("y"));
        }

        [Fact]
        public void MarshalCommon_RoundTripsAStructThroughBytes()
        {
            var record = new FwRecord { Id = 3, Score = 9.5f, Name = "Luis" };
            Assert.Equal(record, NMarshalCommon.GetStructFromByteArray<FwRecord>(NMarshalCommon.GetByteArrayFromStruct(record)));
        }

        [Fact]
        public void UpdatablePersistenceObjects_UpdateEachFrameUntilRemoved()
        {
            Harness.Boot("TV_Test", Fw.TestLevel);
            // Starts at 0 with limit 3, and the predicate increments the counter. It returns true
            // on reaching 3, which removes the object. After frame 2 the counter is 2, and frame 3
            // makes 3 and removes it.
            WrapperReference.AddIterativeUpdatablePersistenceObject<int, int>("count", 0, 3, upo => ++upo.Variable_1 >= upo.Variable_2);
            var ticker = new FwTicker();
            WrapperReference.AddUpdatablePersistenceObject("ticker", ticker);
            Harness.Frames(2);
            Assert.Equal(2, WrapperReference.GetUpdatablePersistenceObject<NUPOIterative<int, int>>("count").Variable_1);
            Harness.Frames(1);
            Assert.Null(WrapperReference.GetUpdatablePersistenceObject<NUPOIterative<int, int>>("count"));
            Assert.Same(ticker, WrapperReference.GetUpdatablePersistenceObject<FwTicker>("ticker"));
            WrapperReference.RemoveUpdatablePersistenceObject("ticker");
            Harness.Frames(2);
            // The ticker ran in the three frames before removal and in neither frame after, so
            // Ticks is 3.
            Assert.Equal(3, ticker.Ticks);
        }

        [Fact]
        public void UpdatablePersistence_ObjectRemovingItself_DoesNotSkipTheNext()
        {
            Harness.Boot("TV_Test", Fw.TestLevel);
            // "once" returns true on its first update and is removed during that pass. "next" must
            // still be updated in the same frame, giving Variable_1 = 1. Its predicate is false (1
            // < 0), so it stays.
            WrapperReference.AddIterativeUpdatablePersistenceObject<int, int>("once", 0, 0, upo => true);
            WrapperReference.AddIterativeUpdatablePersistenceObject<int, int>("next", 0, 0, upo => ++upo.Variable_1 < 0);
            Harness.Frames(1);
            Assert.Equal(1, WrapperReference.GetUpdatablePersistenceObject<NUPOIterative<int, int>>("next").Variable_1);
        }
    }
}
