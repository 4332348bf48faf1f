using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.com.dravazo.framework.core.input.joystick;
using Assets.Scripts.com.dravazo.framework.core.input.keyboard;
using Assets.Scripts.com.dravazo.framework.core.input.touch;
using Assets.Scripts.com.dravazo.framework.core.kernel;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class Fw2InputTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards. The joystick test
        /// never calls Boot, so any input left set by an earlier test would otherwise reach it.
        /// </summary>
        public void Dispose()
        {
            Player.MousePosition = default;
            Player.SetMouseButton(0, false);
            Player.TouchSupported = false;
            Player.Touches = new Touch[0];
            Player.JoystickNames = new string[0];
            Player.SetKey("p", false);
            Player.SetKey(KeyCode.UpArrow, false);
            Player.SetAxis("Horizontal", 0);
        }

        /// <summary>
        /// The finger id is fixed at 3, so calls in successive frames describe the same touch. Only
        /// the phase and x change between calls, and y stays at 100.
        /// </summary>
        static Touch Finger(TouchPhase phase, float x) => new Touch { fingerId = 3, phase = phase, position = new Vector2(x, 100) };

        [Fact]
        public void TouchCollection_FromMouse_PressMoveRelease_KeepsPreviousPosition()
        {
            // TouchSupported is not set here, so holding mouse button 0 produces the single touch
            // at index 0.
            Harness.Boot("TV_Profile_Phase3");
            Player.MousePosition = new Vector3(10, 10, 0);
            Player.SetMouseButton(0, true);
            Harness.Frames(1);
            NTouchCollection tc = WrapperReference.TouchCollection;
            Assert.Equal(NTouchLocationState.Pressed, tc[0].State);

            // There are two moves. After the second one, Position is 30 and PrevPosition is 20.
            // That is the previous frame's position, not the press position of 10.
            Player.MousePosition = new Vector3(20, 10, 0);
            Harness.Frames(1);
            Player.MousePosition = new Vector3(30, 10, 0);
            Harness.Frames(1);
            Assert.Equal(NTouchLocationState.Moved, tc[0].State);
            Assert.Equal(30f, tc[0].Position.x);
            Assert.Equal(20f, tc[0].PrevPosition.x);

            // Released is reported for one frame, and the touch is removed on the frame after it,
            // which leaves the collection empty.
            Player.SetMouseButton(0, false);
            Harness.Frames(1);
            Assert.Equal(NTouchLocationState.Released, tc[0].State);
            Harness.Frames(1);
            Assert.Empty(tc);
        }

        [Fact]
        public void TouchCollection_FromTouches_PressStationaryRelease()
        {
            // This is set before Boot, so the runtime already has touch support when it starts.
            Player.TouchSupported = true;
            Harness.Boot("TV_Profile_Phase3");
            NTouchCollection tc = WrapperReference.TouchCollection;
            var states = new List<NTouchLocationState>();
            // Each phase is fed for one frame and the state at index 0 is recorded. Began gives
            // Pressed, Stationary gives Stationary and Ended gives Released.
            foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Stationary, TouchPhase.Ended })
            {
                Player.Touches = new[] { Finger(phase, 100) };
                Harness.Frames(1);
                states.Add(tc[0].State);
            }
            // One frame with no touches removes the released entry.
            Player.Touches = new Touch[0];
            Harness.Frames(1);
            Assert.Equal(new[] { NTouchLocationState.Pressed, NTouchLocationState.Stationary, NTouchLocationState.Released }, states);
            Assert.Empty(tc);
        }

        [Fact]
        public void Keyboard_TypedKeyReachesListenersPressedPressingReleased()
        {
            Harness.Boot("TV_Profile_Phase3");
            // SceneManager is a non-public instance property of the runtime, so it is read by
            // reflection.
            var sceneManager = (NSceneManager)typeof(NAppRuntime).GetProperty("SceneManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NAppRuntime.AppRuntime);
            var events = new List<(NTouchEvent, EnumNKeyCode)>();
            // There is one listener for each event kind, and all of them append to the same list
            // in the order the events arrive.
            foreach (NTouchEvent e in new[] { NTouchEvent.Pressed, NTouchEvent.Pressing, NTouchEvent.Release })
                sceneManager.AddEventListener_Keyboard(e, (ev, key) => events.Add((ev, key)));

            Player.InputString = "p";
            Player.SetKey("p", true);
            // Two held frames give Pressed and then one Pressing. Two released frames give a
            // single Release, so the expected list has exactly three entries.
            Harness.Frames(2);
            Player.SetKey("p", false);
            Harness.Frames(2);
            Assert.Equal(new[] { (NTouchEvent.Pressed, EnumNKeyCode.P), (NTouchEvent.Pressing, EnumNKeyCode.P), (NTouchEvent.Release, EnumNKeyCode.P) }, events);
        }

        [Fact]
        public void Joystick_ReportsKeysAndAxesWhileConnected()
        {
            // The handler is built directly with index 0 and stepped by hand with 0.1 s, with no
            // level booted.
            var pad = new NJoystickHandler(0);
            var log = new List<string>();
            pad.AddKey(EnumNKeyCode.Up);
            pad.AddAxis("Horizontal");
            foreach (NTouchEvent e in new[] { NTouchEvent.Pressed, NTouchEvent.Pressing, NTouchEvent.Release })
                pad.AddKeyEventListener(e, (ev, key) => log.Add(ev + " " + key));
            pad.AddAxisEventListener(NEnumAxisEvent.Changed, (ev, axis, v) => log.Add(ev + " " + axis + " " + v));

            // The four updates cover four states in turn: the key held with no joystick listed,
            // "Pad" listed, the axis moved to 0.5, and the key released. The expected log has one
            // Pressed, one Pressing, the axis change and one Release.
            Player.SetKey(KeyCode.UpArrow, true);
            pad.Update(0.1f);
            Player.JoystickNames = new[] { "Pad" };
            pad.Update(0.1f);
            Player.SetAxis("Horizontal", 0.5f);
            pad.Update(0.1f);
            Player.SetKey(KeyCode.UpArrow, false);
            pad.Update(0.1f);
            Assert.Equal(new[] { "Pressed Up", "Pressing Up", "Changed Horizontal 0.5", "Release Up" }, log);
        }

        [Fact]
        public void SpriteColourEffects_TintOnMouseOverAndPress()
        {
            Harness.Boot("TV_Profile_Phase3");
            // Two sprites are placed at x 0 and x 3, and both effects get black as their enter
            // colour so a tint stands out against white. One frame is stepped so the effects start
            // before the pointer moves.
            var over = Sprite<NSpriteRenderer_MouseOver_ColorEffect>(0f);
            var press = Sprite<NSpriteRenderer_MousePressed_ColorEffect>(3f);
            over.EnterColor = press.EnterColor = Color.black;
            Harness.Frames(1);

            // The test expects pointer 512,384 to fall on the sprite at x 0, and 742,384 on the
            // one at x 3.
            Player.MousePosition = new Vector3(512, 384, 0);
            Harness.Frames(1);
            Assert.Equal(Color.black, over.GetComponent<SpriteRenderer>().color);

            // Moving to 742 leaves the first sprite, which goes back to white. Pressing there
            // tints the second sprite, and releasing the button restores its white.
            Player.MousePosition = new Vector3(742, 384, 0);
            Player.SetMouseButton(0, true);
            Harness.Frames(1);
            Assert.Equal(Color.white, over.GetComponent<SpriteRenderer>().color);
            Assert.Equal(Color.black, press.GetComponent<SpriteRenderer>().color);
            Player.SetMouseButton(0, false);
            Harness.Frames(1);
            Assert.Equal(Color.white, press.GetComponent<SpriteRenderer>().color);
        }

        /// <summary>
        /// A SpriteRenderer is added before the effect component, because the assertions read the
        /// tint from that renderer.
        /// </summary>
        static T Sprite<T>(float x) where T : Component
        {
            var go = new GameObject("sprite" + x);
            go.transform.localPosition = new Vector3(x, 0, 0);
            go.AddComponent<SpriteRenderer>();
            return go.AddComponent<T>();
        }
    }
}
