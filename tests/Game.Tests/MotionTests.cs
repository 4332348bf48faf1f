/*
 * Exercises the framework's motion components one at a time. Every test except the interpolator
 * one boots TV_Profile_Phase3, attaches a component to a new GameObject and advances frames with
 * Harness.Frames, giving a delta where timing matters. The tests then assert on the transform,
 * renderer or animator state, and on the order of the events each component raises. The Spine
 * controller, the alpha settings utility and the earthquake simulator are also driven by direct
 * Update calls. The interpolators need no scene and are stepped by hand.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.com.dravazo.framewok.components.animation;
using Assets.Scripts.com.dravazo.framewok.components.behaviours;
using Assets.Scripts.com.dravazo.framewok.components.behaviours.data;
using Assets.Scripts.com.dravazo.framewok.components.camera;
using Assets.Scripts.com.dravazo.framewok.components.utils.helpers;
using Assets.Scripts.com.dravazo.framewok.core.math;
using Assets.Scripts.com.dravazo.framewok.core.math.interpolators;
using Assets.Scripts.com.dravazo.framewok.utils.spine;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class Fw2MotionTests
    {
        [Fact]
        public void AnimationController_GotoStatePauseFrameAndEvents()
        {
            Harness.Boot("TV_Profile_Phase3");
            var go = new GameObject("anim");
            Animator animator = go.AddComponent<Animator>();
            var ac = go.AddComponent<NAnimationController>();
            var events = new List<string>();
            ac.AddEventListener(NEnumAnimationState.OnAnimationEntered, (s, name) => events.Add("in " + name));
            ac.AddEventListener(NEnumAnimationState.OnAnimationEnd, (s, name) => events.Add("end " + name));
            Harness.Frames(1);

            // The CurrentFrame setter reads back the same value, and Pause and Resume act through
            // the Animator's speed, 0 and then 1.
            ac.GotoState("Walk");
            ac.CurrentFrame = 15;
            Assert.Equal(15, ac.CurrentFrame);
            ac.Pause();
            Assert.Equal(0f, animator.speed);
            ac.Resume();
            Assert.Equal(1f, animator.speed);

            Harness.Frames(1);
            // The state is changed on the Animator directly, and the controller still reports it:
            // leaving Walk raises Walk's end event before Idle's entered event.
            animator.Play("Idle");
            Harness.Frames(1);
            Assert.Equal("Idle", ac.CurrentState);
            Assert.Equal(new[] { "in Walk", "end Walk", "in Idle" }, events);
        }

        [Fact]
        public void SpineController_AnimationStartFrameFlipAndScale()
        {
            Harness.Boot("TV_Profile_Phase3");
            var go = new GameObject("hero");
            go.AddComponent<SkeletonAnimation>();
            var spine = new NSpineController(go);

            spine.GotoAnimation("run", true);
            // Three frames of 0.1 s put the looping run at 0.3 s.
            Harness.Frames(3, 0.1f);
            Assert.True(spine.CurrentAnimation.Loop);
            Assert.Equal(0.3f, spine.CurrentAnimation.Time, 3);

            // Frames convert at 30 per second. Start frame 12 gives 12 / 30 = 0.4 s and a time
            // scale of 0 holds the non-looping jump there; frame 6 then gives 0.2 s.
            spine.GotoAnimation("jump", false, 12);
            Assert.Equal(0f, spine.CurrentAnimation.TimeScale);
            Assert.Equal(0.4f, spine.CurrentAnimation.Time, 3);
            spine.SetFrameInAnimation(6);
            Assert.Equal(0.2f, spine.CurrentAnimation.Time, 3);
            // A seek after the track was cleared applies to the entry set again.
            spine.GotoAnimation("jump", false);
            Harness.Frames(12, 0.1f);
            // Frame 21 is 21 / 30 = 0.7 s, both through the CurrentFrame setter and through
            // SetFrameInAnimation after another 1.2 s of play.
            spine.CurrentFrame = 21;
            Assert.Equal(0.7f, spine.CurrentAnimation.Time, 3);
            Harness.Frames(12, 0.1f);
            spine.SetFrameInAnimation(21);
            Assert.Equal(0.7f, spine.CurrentAnimation.Time, 3);
            // A new animation, or one set again after its track was cleared, counts its frames from its first pass.
            spine.GotoAnimation("run", true);
            // Each step moves the harness and the controller forward by the same 0.25 s.
            for (int i = 0; i < 10; i++) { Harness.Frames(1, 0.25f); spine.Update(0.25f); }
            Assert.Equal(15, spine.CurrentFrame);
            spine.GotoAnimation("walk", true);
            Harness.Frames(2, 0.25f);
            spine.Update(0.25f);
            Assert.Equal(15, spine.CurrentFrame);
            for (int i = 0; i < 8; i++) { Harness.Frames(1, 0.25f); spine.Update(0.25f); }
            // Start frame 15 followed by a zero-length Update reads back 15, and so does a seek to
            // 15 on a jump that is set again and played for 1.5 s.
            spine.GotoAnimation("jump", false, 15);
            spine.Update(0);
            Assert.Equal(15, spine.CurrentFrame);
            spine.GotoAnimation("jump", false);
            for (int i = 0; i < 6; i++) { Harness.Frames(1, 0.25f); spine.Update(0.25f); }
            spine.SetFrameInAnimation(15);
            spine.Update(0);
            Assert.Equal(15, spine.CurrentFrame);

            // Flip and scale take effect on the next Update: the flip negates ScaleX, giving -2,
            // and y takes ScaleY unchanged.
            spine.IsFlippedX = true;
            spine.ScaleX = 2;
            spine.ScaleY = 3;
            spine.Update(0.1f);
            Assert.Equal(-2f, go.transform.localScale.x);
            Assert.Equal(3f, go.transform.localScale.y);
        }

        [Fact]
        public void AlphaIterator_WaitsThenFadesUpAndDown()
        {
            Harness.Boot("TV_Profile_Phase3");
            var go = new GameObject("blink");
            SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
            var ai = go.AddComponent<NBehaviour_AlphaIterator>();
            // Both waits are 100 and both speeds 5; one listener records every state raised for
            // the three events.
            ai.InitialWaitTime = ai.WaitTime_InMS_FullAlpha = 100;
            ai.AlphaSpeed_Up = ai.AlphaSpeed_Down = 5;
            var events = new List<EnumNB_AlphaIterator>();
            foreach (EnumNB_AlphaIterator e in new[] { EnumNB_AlphaIterator.BEV_INITIAL_WAIT, EnumNB_AlphaIterator.BEV_UP, EnumNB_AlphaIterator.BEV_DOWN })
                ai.AddEventListener(e, (state, _) => events.Add(state));

            // Each phase is awaited for at most 60 tries. When UP is raised the sprite is fully
            // opaque, and when DOWN is raised it is fully transparent. The list must hold exactly
            // wait, up, down in that order.
            Assert.True(Harness.Until(() => events.Contains(EnumNB_AlphaIterator.BEV_UP), 60));
            Assert.Equal(1f, sr.color.a);
            Assert.True(Harness.Until(() => events.Contains(EnumNB_AlphaIterator.BEV_DOWN), 60));
            Assert.Equal(0f, sr.color.a);
            Assert.Equal(new[] { EnumNB_AlphaIterator.BEV_INITIAL_WAIT, EnumNB_AlphaIterator.BEV_UP, EnumNB_AlphaIterator.BEV_DOWN }, events);

            // The settings utility keeps its last values while a field is cleared or half typed.
            var utility = new NAlphaIterator(go);
            utility.Update(0.03f);
            utility.GUIs.Find(g => g.Id == "speed").Value = "";
            utility.GUIs.Find(g => g.Id == "waitTime").Value = "5-";
            utility.Update(0.03f);
            Assert.Equal((1f, 1000f), (utility.Speed, utility.WaitTime));
            utility.GUIs.Find(g => g.Id == "speed").Value = "2.5";
            utility.Update(0.03f);
            Assert.Equal(2.5f, utility.Speed);
        }

        [Fact]
        public void Earthquakes_ShakeThenRestoreAndNotify()
        {
            Harness.Boot("TV_Profile_Phase3");
            var go = new GameObject("ground");
            go.transform.localPosition = new Vector3(2, 3, 0);
            var quake = go.AddComponent<NBehaviour_Earthquake>();
            quake.EarthquakeTimeLimit = 0.2f;
            var events = new List<EnumNBehaviourComponent>();
            quake.AddEventListener(EnumNBehaviourComponent.Start, (e, _) => events.Add(e));
            quake.AddEventListener(EnumNBehaviourComponent.End, (e, _) => events.Add(e));
            Harness.Frames(1);
            // One frame after the start the x position has moved off 2. Ten more frames bring
            // Start then End and put the position back at exactly (2, 3, 0).
            quake.StartEarthquake();
            Harness.Frames(1);
            Assert.NotEqual(2f, go.transform.localPosition.x);
            Harness.Frames(10);
            Assert.Equal(new[] { EnumNBehaviourComponent.Start, EnumNBehaviourComponent.End }, events);
            Assert.Equal(new Vector3(2, 3, 0), go.transform.localPosition);
            // Started again mid-shake, it still comes to rest where it began.
            quake.StartEarthquake();
            Harness.Frames(2);
            quake.StartEarthquake();
            Harness.Frames(10);
            Assert.Equal(new Vector3(2, 3, 0), go.transform.localPosition);

            Camera camera = Camera.main;
            bool finished = false;
            // The simulator shakes the camera through an NCameraExtension. After eleven updates of
            // 0.05 s, its callback has run and the camera is at (0, 0, -10).
            var sim = new NEarthquakeSimulator(camera.gameObject.AddComponent<NCameraExtension>(), () => finished = true, 1, 1, 0.2f, 10);
            sim.Update(0.05f);
            Assert.NotEqual(0f, camera.transform.localPosition.x);
            for (int i = 0; i < 10; i++) sim.Update(0.05f);
            Assert.True(finished);
            Assert.Equal(new Vector3(0, 0, -10), camera.transform.localPosition);
            // With no callback the camera is still restored, once.
            camera.transform.localPosition = new Vector3(1, 2, -10);
            var quiet = new NEarthquakeSimulator(camera.GetComponent<NCameraExtension>(), null, 1, 1, 0.2f, 10);
            for (int i = 0; i < 10; i++) quiet.Update(0.05f);
            Assert.Equal(new Vector3(1, 2, -10), camera.transform.localPosition);
            camera.transform.localPosition = Vector3.zero;
            quiet.Update(0.05f);
            Assert.Equal(Vector3.zero, camera.transform.localPosition);
        }

        [Fact]
        public void ScissorCamera_AddsClippedUiCamera()
        {
            Harness.Boot("TV_Profile_Phase3");
            Camera main = Camera.main;
            // Size 4 shows 8 units of height. At 1024 x 768 that is 8 x 1024 / 768 = 10.67 wide,
            // and the 4 x 2 sprite centred at (1, -1) spans x -1 to 3 and y -2 to 0.
            main.orthographicSize = 4;
            var go = new GameObject("panel");
            go.transform.localPosition = new Vector3(1, -1, 0);
            go.transform.localScale = new Vector3(4, 2, 1);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<NScissorCamera>().GO_MainCamera = main.gameObject;
            Harness.Frames(1);

            Camera scissor = Array.Find(Camera.allCameras, c => c.name == "ScissorCamera_panel");
            // Size 4 on 1024x768 is a 10.67 x 8 view: the viewport starts where the sprite does, (-1 + 5.33) / 10.67 and (-2 + 4) / 8.
            Rect r = scissor.rect;
            // Width and height follow the same way: 4 / 10.67 = 0.375 and 2 / 8 = 0.25.
            Assert.Equal((0.406, 0.25, 0.375, 0.25), (Math.Round(r.x, 3), Math.Round(r.y, 3), Math.Round(r.width, 3), Math.Round(r.height, 3)));
            // Layer 5 ends up on the panel and in the scissor camera's mask, it is removed from
            // the main camera's mask, and the panel's local scale ends doubled at (8, 4, 1).
            Assert.Equal(1 << 5, scissor.cullingMask);
            Assert.Equal(0, main.cullingMask & (1 << 5));
            Assert.Equal(5, go.layer);
            Assert.Equal(new Vector3(8, 4, 1), go.transform.localScale);
        }

        [Fact]
        public void Interpolators_ReachTheirEndPoints()
        {
            var finished = new List<object>();
            var m2 = new NMovement2(m => finished.Add(m), 0, 0, 10, 20);
            var m3 = new NMovement3(m => finished.Add(m), 0, 0, 0, 10, 20, 30);
            var arc = new NParabolic(m => finished.Add(m), 0, 0, 10, 0, 9.8f);
            var spiral = new NSpiralMovement2(m => finished.Add(m), 5, 5, 2, 3);
            // Twelve steps of 1 are enough for every interpolator to finish and add itself to the
            // shared list through its callback.
            for (int i = 0; i < 12; i++) { m2.Update(1); m3.Update(1); arc.Update(1); spiral.Update(1); }

            Assert.Contains(m2, finished);
            Assert.Contains(m3, finished);
            Assert.Contains(arc, finished);
            Assert.Contains(spiral, finished);
            Assert.Equal((10f, 20f), (m2.X, m2.Y));
            Assert.Equal((10f, 20f, 30f), (m3.X, m3.Y, m3.Z));
            // The parabola ends at (10, 0) and the spiral at the point it was given, (5, 5), both
            // checked to three decimals.
            Assert.Equal(10f, arc.X, 3);
            Assert.Equal(0f, arc.Y, 3);
            Assert.Equal(5f, spiral.X, 3);
            Assert.Equal(5f, spiral.Y, 3);
        }
    }
}
