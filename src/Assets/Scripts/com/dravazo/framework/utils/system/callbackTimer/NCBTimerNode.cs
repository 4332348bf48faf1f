/*
 * Callback timers built on NInterval, plus the internal manager that owns them. Each NCBTimerNode
 * wraps one NInterval<bool> and forwards its loop-end and end events to one of two callbacks. One
 * callback takes no arguments; the other receives the event and a stored T value. When the
 * interval ends, the node frees it and stops reporting IsWorking. NCallbackTimerManager creates
 * nodes, keeps them in a list, ticks the working ones on Update, drops the rest on the next pass,
 * and can remove a working node early by identifier.
 */
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framework.core.kernel;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using System;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer
{
    /// <summary>
    /// Callback timer over an NInterval: calls back on each loop end when loops &gt; 1 and once at
    /// the end, then stops working.
    /// </summary>
    public class NCBTimerNode<T>: INCBTimer
    {
        private int mIdentifier;
        private bool mWorking;
        private T mParameters;

        private Action mOnEventCallback_Parameterless;
        private Action<NIntervalEvent, T> mOnEventCallback_Parameter;

        private NInterval<bool> mInterval;

        internal NCBTimerNode()
        {
            mWorking = false;
            mInterval = null;
            mParameters = default(T);
            // Taken from the manager's shared counter when the node is constructed.
            mIdentifier = NCallbackTimerManager.M_IdCounter++;
            mOnEventCallback_Parameter = null;
        }

        public bool IsWorking
        { get { return mWorking; } }
        public int Identifier
        { get { return mIdentifier; } internal set { mIdentifier = value; } }

        internal void Create(Int32 timeInMS, Int32 loops, Action onEventCallback)
        {
            // Only the first Create on a node takes effect; later calls find mInterval set and do
            // nothing.
            if (mInterval == null)
            {
                mWorking = true;

                mOnEventCallback_Parameterless = onEventCallback;

                // The true payload is what listeners receive as their bool argument; OnEndInterval
                // ignores it.
                mInterval = new NInterval<bool>(timeInMS, loops, true);
                if (loops > 1)
                {
                    mInterval.AddEventListener(NIntervalEvent.END_LOOP, OnEndInterval);
                }
                // With a null callback no end listener is attached, so the node never clears
                // mWorking itself and stays until it is freed.
                if (onEventCallback != null)
                {
                    mInterval.AddEventListener(NIntervalEvent.END_INTERVAL, OnEndInterval);
                }
            }
        }
        /// <summary>
        /// Same as the parameterless form, but stores parameters to pass back with each event.
        /// </summary>
        internal void Create(Int32 timeInMS, Int32 loops, Action<NIntervalEvent, T> onEventCallback, T parameters)
        {
            if (mInterval == null)
            {
                mWorking = true;
                mParameters = parameters;

                mOnEventCallback_Parameter = onEventCallback;

                mInterval = new NInterval<bool>(timeInMS, loops, true);
                if (loops > 1)
                {
                    mInterval.AddEventListener(NIntervalEvent.END_LOOP, OnEndInterval);
                }
                if (onEventCallback != null)
                {
                    mInterval.AddEventListener(NIntervalEvent.END_INTERVAL, OnEndInterval);
                }
            }
        }

        /// <summary>
        /// If end loop then invoke
        /// If end interval then dispose, invoke and set null.
        /// </summary>
        private void OnEndInterval(NIntervalEvent iEvent, bool parameters)
        {
            switch(iEvent)
            {
                case NIntervalEvent.END_LOOP:
                    // Only one of the two callbacks is set, depending on which Create ran, so each
                    // event reaches just that one.
                    if (mOnEventCallback_Parameter != null)
                    {
                        mOnEventCallback_Parameter(iEvent, mParameters);
                    }
                    if (mOnEventCallback_Parameterless != null)
                    {
                        mOnEventCallback_Parameterless();
                    }
                    break;
                case NIntervalEvent.END_INTERVAL:
                    // The null check makes the end handling run only once. The interval is freed
                    // before the callbacks run, and mWorking is cleared only after them, so
                    // IsWorking still returns true inside a callback.
                    if (mInterval != null)
                    {
                        mInterval.Free();
                        mInterval = null;
                        if (mOnEventCallback_Parameter != null)
                        {
                            mOnEventCallback_Parameter(iEvent, mParameters);
                        }
                        if (mOnEventCallback_Parameterless != null)
                        {
                            mOnEventCallback_Parameterless();
                        }
                        mOnEventCallback_Parameter = null;
                        // From here IsWorking is false, and the manager's next Update drops the
                        // node.
                        mWorking = false;
                    }
                    break;
            }
        }

        public void Update(float dt)
        {
            if (mInterval!=null)
            {
                mInterval.Update(dt);
            }
        }
        public void Free()
        {
            // Frees the interval and resets the node; a second call finds everything null and only
            // clears fields again.
            if (mInterval != null)
            {
                mInterval.Free();
                
            }
            mOnEventCallback_Parameter = null;
            mOnEventCallback_Parameterless = null;

            mParameters = default(T);
            mInterval = null;
            mWorking = false;
        }        
    }

    /// <summary>
    /// Owns every callback timer; callers go through its create and remove methods, and Update must
    /// run each tick to advance the timers.
    /// </summary>
    internal class NCallbackTimerManager
    {
        /// <summary>
        /// Shared by nodes of every T, so identifiers are unique across all callback timers.
        /// </summary>
        internal static int M_IdCounter = 0;

        private System.Collections.Generic.List<INCBTimer> mCallbackTimers;

        internal NCallbackTimerManager()
        {
            mCallbackTimers = new System.Collections.Generic.List<INCBTimer>();
        }
        
        internal INCBTimer CreateCallbackTimer(Int32 timeInMS, Action callback)
        {
            NCBTimerNode<Boolean> timer = new NCBTimerNode<Boolean>();
            // Zero loops, so no END_LOOP listener is attached and the callback fires once, at the
            // end.
            timer.Create(timeInMS, 0, callback);

            mCallbackTimers.Add(timer);
            return timer;
        }

        internal INCBTimer CreateCallbackTimer<T>(Int32 timeInMS, Action<NIntervalEvent, T> callback, T parameters)
        {
            NCBTimerNode<T> timer = new NCBTimerNode<T>();
            timer.Create(timeInMS, 0, callback, parameters);

            mCallbackTimers.Add(timer);
            return timer;
        }
        internal INCBTimer CreateCallbackTimer<T>(Int32 timeInMS, Int32 loops, Action<NIntervalEvent, T> callback, T parameters)
        {
            NCBTimerNode<T> timer = new NCBTimerNode<T>();
            // END_LOOP callbacks are attached only when loops is above 1.
            timer.Create(timeInMS, loops, callback, parameters);

            mCallbackTimers.Add(timer);
            return timer;
        }

        /// <summary>
        /// Dispose the timer
        /// </summary>
        internal void RemoveCallbackTimer(Int32 identifier)
        {
            // Only working timers are matched, so a finished timer still waiting for Update to
            // remove it is not found; the first match is freed and removed.
            for(int i=0; i<mCallbackTimers.Count; i++)
            {
                var timerGeneric = mCallbackTimers[i];
                if (timerGeneric.IsWorking)
                {
                    if (timerGeneric.Identifier == identifier)
                    {
                        mCallbackTimers[i].Free();
                        mCallbackTimers.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Dispose the timer
        /// </summary>
        internal void RemoveCallbackTimer<T>(NCBTimerNode<T> timer)
        {
            // Matches by identifier, not reference; identifiers are unique across all T.
            for (int i = 0; i < mCallbackTimers.Count; i++)
            {
                var timerGeneric = mCallbackTimers[i];
                if (timerGeneric.IsWorking)
                {
                    if (timerGeneric.Identifier == timer.Identifier)
                    {
                        mCallbackTimers[i].Free();
                        mCallbackTimers.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        internal void Clear()
        {
            if (mCallbackTimers != null)
            {
                // Finished timers have already freed their interval, so only working ones are
                // freed before the list is emptied.
                for (int i = 0; i < mCallbackTimers.Count; i++)
                {
                    if (mCallbackTimers[i].IsWorking)
                    {
                        mCallbackTimers[i].Free();
                    }
                }
                mCallbackTimers.Clear();
            }
        }
        /// <summary>
        /// Update the time inside the timer
        /// If it finished we dispose and remove the timer
        /// </summary>
        internal void Update(float dt)
        {
            // A timer that finishes during its Update stays in the list until the next call, which
            // removes it without calling Free again; one that ends on pass N leaves on pass N+1.
            for(int i = 0;i<mCallbackTimers.Count; i++)
            {
                if (mCallbackTimers[i].IsWorking)
                {
                    mCallbackTimers[i].Update(dt);
                }
                else
                { 
                    mCallbackTimers.RemoveAt(i);
                    // Steps the index back after the removal so the next timer is not skipped.
                    i--;
                }
            }
        }
        /// <summary>
        /// Loops through all the timers and dispose them all.
        /// And then dispose and lose the reference to the list.
        /// </summary>
        internal void Free()
        {
            if (mCallbackTimers != null)
            {
                for(int i=0; i<mCallbackTimers.Count; i++)
                {
                    if (mCallbackTimers[i].IsWorking)
                    {
                        mCallbackTimers[i].Free();
                    }
                }
                mCallbackTimers.Clear();
            }

            // Clear checks for this null; the create, remove and update methods do not, so none of
            // them may follow Free.
            mCallbackTimers = null;
        }

    }
}
