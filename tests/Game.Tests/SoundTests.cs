/*
 * Exercises the sound framework after booting a profile: category volumes and fades, the main
 * sound manager that reaches every manager and survives a scene change, clip sequences, and the
 * microphone blow detector. Each test creates its managers on the main app scene's root. It
 * advances time with Harness.Frames so that fades, sequence steps and callbacks can progress
 * between asserts. The runtime's MainSoundManager property and the instance's Play overload are
 * not public, so the tests reach them through reflection.
 */
using System.Reflection;
using Assets.Scripts.com.dravazo.framework.core.kernel;
using Assets.Scripts.com.dravazo.framework.core.kernel.sound;
using Assets.Scripts.com.dravazo.framewok.components.sound;
using Assets.Scripts.com.dravazo.framewok.components.sound.data;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.game.scenes.data;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class Fw2SoundTests
    {
        /// <summary>
        /// Evaluated on each access, so after a scene change it returns the new main scene's root
        /// object.
        /// </summary>
        static GameObject SceneRoot => NAppRuntime.AppRuntime.MainAppScene.gameObject;

        /// <summary>
        /// Read by reflection from the runtime singleton because the property is non-public; if it
        /// were renamed, GetProperty would return null and the call would throw.
        /// </summary>
        static NMainSoundManager MainSoundManager =>
            (NMainSoundManager)typeof(NAppRuntime).GetProperty("MainSoundManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NAppRuntime.AppRuntime);

        [Fact]
        public void PlaySound_SingletonCategoryVolumeFadeInAndFadeOut()
        {
            Harness.Boot("TV_Profile_Phase3");
            NSoundManager sm = NUnityUtils.CreateSoundManager(SceneRoot);
            Harness.Frames(1);

            NSoundInstance click = sm.PlaySound("sounds/click");
            NSoundInstance music = sm.PlaySound("sounds/music", "music", true, 0.8f);
            // With true as the fifth argument, asking for a clip that is already playing returns
            // the existing instance instead of a new one.
            Assert.Same(music, sm.PlaySound("sounds/music", "music", true, 0.8f, true));
            NSoundInstance fx = sm.PlaySound("sounds/fx", "fx", true, 1f, false, 300);
            // Started with a 300 fade-in, fx begins at volume 0.
            Assert.Equal(0f, fx.AudioSource.volume);

            sm.SetVolumeCategoryState("music", 0.5f);
            NSoundInstance pad = sm.PlaySound("sounds/pad", "music", true, 0.8f, false, 300);
            // After ten 0.05 frames fx has reached its full 1. Music's 0.8 is scaled by the
            // category's 0.5 to 0.4, and pad reaches the same value once its own fade-in is done.
            Harness.Frames(10, 0.05f);
            // The unlooped click is expected to be available again by now.
            Assert.True(click.IsAvailable);
            Assert.Equal(1f, fx.AudioSource.volume, 3);
            Assert.Equal(0.4f, music.AudioSource.volume, 3);
            Assert.Equal(0.4f, pad.AudioSource.volume, 3);

            // One 0.05 frame into a 200 fade, music is still at 0.4. The next eight frames finish
            // the fade, stop music and free its instance, while fx keeps playing.
            music.FadeOut(200);
            Harness.Frames(1, 0.05f);
            Assert.Equal(0.4f, music.AudioSource.volume, 3);
            Harness.Frames(8, 0.05f);
            Assert.True(music.IsAvailable);
            Assert.False(music.AudioSource.isPlaying);
            Assert.True(fx.AudioSource.isPlaying);
        }

        [Fact]
        public void MainSoundManager_BroadcastsAndKeepsTransferableManagerAcrossScenes()
        {
            Harness.Boot("TV_Profile_Phase3");
            NSoundManager local = NUnityUtils.CreateSoundManager(SceneRoot);
            NSoundManager kept = NUnityUtils.CreateSoundManager(SceneRoot, "bgm");
            Harness.Frames(1);
            NMainSoundManager main = MainSoundManager;
            NSoundInstance fx = local.PlaySound("sounds/fx", "fx", true);
            NSoundInstance bgm = kept.PlaySound("sounds/bgm", "music", true);

            // Pausing by category touches only that category: bgm in music stops, fx keeps
            // playing.
            main.PauseAll("music");
            Assert.True(fx.AudioSource.isPlaying);
            Assert.False(bgm.AudioSource.isPlaying);
            main.ResumeAll();
            // A volume set on the main manager reaches a sound of the local manager, so fx reads
            // 0.25.
            main.SetVolumeCategoryState("fx", 0.25f);
            Assert.True(bgm.AudioSource.isPlaying);
            Assert.Equal(0.25f, fx.AudioSource.volume);

            // After the change, the local manager is destroyed, which Unity's overloaded ==
            // reports as null. The main manager keeps one manager, and asking again for "bgm"
            // returns the kept one, reparented under the new root with its music still playing.
            WrapperReference.ChangeScene(NEnumScenes.TV_Login);
            Harness.Frames(3);
            Assert.True(local == null);
            Assert.Equal(1, main.Count);
            Assert.Same(kept, NUnityUtils.CreateSoundManager(SceneRoot, "bgm"));
            Assert.Same(SceneRoot.transform, kept.transform.parent);
            Assert.True(bgm.AudioSource.isPlaying);

            // Stopping all sounds frees bgm's instance.
            main.StopAll();
            Assert.True(bgm.IsAvailable);
        }

        [Fact]
        public void Sequences_PlayTheirClipsInOrder()
        {
            Harness.Boot("TV_Profile_Phase3");
            NSoundManager sm = NUnityUtils.CreateSoundManager(SceneRoot);
            Harness.Frames(1);
            // The sequence instance takes the name of the clip it is playing: intro now, and loop
            // once the intro has ended.
            NSoundInstance seq = sm.PlaySoundSequence(dtNSoundReproductableNode.Create("sounds/intro"), dtNSoundReproductableNode.Create("sounds/loop", true));
            Assert.Equal("intro", seq.Name);

            // Filling AudioClips on the list component is enough for it to play them in order; two
            // frames later its AudioSource holds b, the looping second clip.
            var list = new GameObject("list").AddComponent<NSoundReproductableList>();
            list.AudioClips = new[]
            {
                new dtNSoundNodeEditor { AudioClip = Resources.Load<AudioClip>("sounds/a") },
                new dtNSoundNodeEditor { AudioClip = Resources.Load<AudioClip>("sounds/b"), Loop = true }
            };
            // A node's own pan is kept with the master pan at its default of 0.
            NSoundInstance voice = sm.PlaySoundSequence(dtNSoundReproductableNode.Create("sounds/v1", false, 1, 1, 0.5f), dtNSoundReproductableNode.Create("sounds/v2", false, 1, 1, -0.5f));
            Assert.Equal(0.5f, voice.AudioSource.panStereo);
            // Played with a category and a finish callback, the later nodes keep both.
            AudioSource finished = null;
            // The overload is found by its exact parameter types: a category string, a bool, a
            // fade-in int and a callback. NoFadeIn starts without a fade, and the callback stores
            // the AudioSource it receives.
            typeof(NSoundInstance).GetMethod("Play", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(string), typeof(bool), typeof(int), typeof(System.Action<AudioSource>) })
                .Invoke(voice, new object[] { "voice", false, NSoundInstance.NoFadeIn, (System.Action<AudioSource>)(s => finished = s) });
            Harness.Frames(2);
            Assert.Equal("loop", seq.Name);
            Assert.True(seq.AudioSource.isPlaying);
            Assert.Equal("b", list.GetComponent<AudioSource>().clip.name);
            Assert.Equal("voice", voice.Category);
            // The second node's own pan of -0.5 now applies.
            Assert.Equal(-0.5f, voice.AudioSource.panStereo);
            Harness.Frames(1);
            // By the next frame the last node has finished and the callback has received the
            // instance's own AudioSource.
            Assert.Same(voice.AudioSource, finished);
        }

        [Fact]
        public void BlowDetector_ReadsTheSilentMicrophoneWithoutBlowing()
        {
            Player.Reset();
            var go = new GameObject("mic");
            var blow = new NSoundProcessing_Blowing(go);
            // Ten updates of 1/30 s on the silent microphone clip leave the source playing,
            // mDb_Value at -160 and no blow detected.
            for (int i = 0; i < 10; i++) blow.Update(1f / 30f);
            Assert.True(go.GetComponent<AudioSource>().isPlaying);
            Assert.Equal(-160f, blow.mDb_Value);
            Assert.False(blow.IsBlowing);

            // Past the 5 s interval a tone at bin 20 (2344 cycles over the 5 s clip, about 469 Hz) is still analysed.
            for (int i = 0; i < 160; i++) { Harness.Frames(1); blow.Update(1f / 30f); }
            // The clip is filled sample by sample with a sine of 2344 whole periods across its
            // full length, then written over the microphone clip from sample 0.
            var tone = new float[5 * 48000];
            for (int i = 0; i < tone.Length; i++) tone[i] = Mathf.Sin(2f * Mathf.PI * 2344 * i / tone.Length);
            go.GetComponent<AudioSource>().clip.SetData(tone, 0);
            blow.Update(1f / 30f);
            // Precision 0 compares rounded values, so 2344 / 5 = 468.8 passes as 469.
            Assert.Equal(469f, blow.mPitch_Value, 0);
        }
    }
}
