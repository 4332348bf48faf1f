/*
 * Tints a sprite while the mouse button is held on it: EnterColor on press, StartColor on release,
 * both only while IsPressedEnable is true. DoGlowEffect starts an NInterval that flips between the
 * glow tint and StartColor at each loop end, then restores StartColor and drops the timer. Update
 * advances that timer each frame.
 */
using UnityEngine;

using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using Assets.Scripts.com.dravazo.framewok.core.events;

public class NSpriteRenderer_MousePressed_ColorEffect : MonoBehaviour {

    public Color StartColor = Color.white;
    public Color EnterColor = Color.white;

    public bool IsPressedEnable = true;

    Color mGlowTintColor;

    SpriteRenderer mSR;
    NInterval <bool> mITimer_Simulate;

    // Use this for initialization
    void Start () {
        // OnMouseDown and OnMouseUp need a collider, hence the BoxCollider added when absent.
        mSR = gameObject.GetComponent <SpriteRenderer> ();
        if (gameObject.GetComponent <BoxCollider> () == null) {
            gameObject.AddComponent <BoxCollider> ();
        }
    }

    void OnMouseDown() {
        if (IsPressedEnable) {
            mSR.color = EnterColor;
        }
    }

    void OnMouseUp() {
        if (IsPressedEnable) {
            mSR.color = StartColor;
        }
    }

    #region STANDARD GLOW EFFECT

    public void DoGlowEffect(int intervalMS, int times, Color glowTint) {
        mGlowTintColor = glowTint;

        // Starting the flag at false makes the first loop end show the glow tint.
        mITimer_Simulate = new NInterval <bool> (intervalMS, times, false);
        mITimer_Simulate.AddEventListener(NIntervalEvent.END_LOOP, OnEndTimer_Loop);
        mITimer_Simulate.AddEventListener(NIntervalEvent.END_INTERVAL, OnEndTimer);
    }

    /// <summary>
    /// Clearing the timer stops Update from advancing it.
    /// </summary>
    void OnEndTimer(NIntervalEvent iEvent, bool argument) {
        if (mITimer_Simulate != null) {
            mITimer_Simulate.Free();
        }

        mITimer_Simulate = null;

        mSR.color = StartColor;
    }

    void OnEndTimer_Loop(NIntervalEvent iEvent, bool argument) {
        mITimer_Simulate.Arguments = !mITimer_Simulate.Arguments;        
        mSR.color = (mITimer_Simulate.Arguments) ? mGlowTintColor : StartColor;
    }

    #endregion

    void Update() {
        float dt = Time.deltaTime;

        if (mITimer_Simulate != null) {
            mITimer_Simulate.Update(dt);
        }

        // While pressing is disabled, StartColor is forced every frame. This runs after the timer
        // update, so any glow tint set this frame is replaced.
        if (!IsPressedEnable) {
            mSR.color = StartColor;
        }
    }
}
