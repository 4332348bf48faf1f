/*
 * Tints a sprite while the mouse hovers over it: EnterColor over it, StartColor after it leaves.
 * DoGlowEffect starts an NInterval that flips between the glow tint and StartColor at each loop
 * end. When the interval ends it restores StartColor and drops the timer. Update advances the
 * timer by the frame's delta time.
 */
using UnityEngine;

using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using Assets.Scripts.com.dravazo.framewok.core.events;

public class NSpriteRenderer_MouseOver_ColorEffect : MonoBehaviour {

    public Color StartColor = Color.white;
    public Color EnterColor = Color.white;

    Color mGlowTintColor;

    SpriteRenderer mSR;
    NInterval <bool> mITimer_Simulate;

    // Use this for initialization
    void Start () {
        // Unity's OnMouse callbacks need a collider, so a BoxCollider is added when none exists.
        mSR = gameObject.GetComponent <SpriteRenderer> ();
        if (gameObject.GetComponent <BoxCollider> () == null) {
            gameObject.AddComponent <BoxCollider> ();
        }
    }

    void OnMouseOver() {
        mSR.color = EnterColor;
    }

    void OnMouseExit() {
        mSR.color = StartColor;
    }

    #region STANDARD GLOW EFFECT

    public void DoGlowEffect(int intervalMS, int times, Color glowTint) {
        mGlowTintColor = glowTint;

        // The flag starts false, so the first loop end flips it to true and shows the glow tint.
        // The second shows StartColor, and so on.
        mITimer_Simulate = new NInterval <bool> (intervalMS, times, false);
        mITimer_Simulate.AddEventListener(NIntervalEvent.END_LOOP, OnEndTimer_Loop);
        mITimer_Simulate.AddEventListener(NIntervalEvent.END_INTERVAL, OnEndTimer);
    }

    /// <summary>
    /// Freeing and nulling the timer stops Update from driving it.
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
    }
}
