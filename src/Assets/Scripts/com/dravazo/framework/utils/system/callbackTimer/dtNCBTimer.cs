/*
 * Struct form of the callback timer. The NInterval's payload is the callback itself, which the
 * interval hands back to OnEndInterval with each event, and the T value is stored alongside it.
 * Copies share the same interval reference, so ticking or freeing any copy acts on one timer,
 * while flags such as mWorking belong to each copy.
 */
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framework.core.kernel;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using System;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer
{
    public struct dtNCBTimer<T>: INCBTimer
    {
        /// <summary>
        /// A static field of a generic type exists once per T, so identifiers are unique only among
        /// timers of the same T.
        /// </summary>
        private static int M_IdCounter = 0;
        /// <summary>
        /// Template with identifier -1 and no interval; Empty returns numbered copies of it.
        /// </summary>
        internal static dtNCBTimer<T> M_Empty = new dtNCBTimer<T>(false);

        private int mIdentifier;
        private bool mWorking;
        private T mParameters;
        
        private NInterval<Action<NIntervalEvent,T>> mInterval;

        internal dtNCBTimer(bool dummy)
        {
            mWorking = false;
            mInterval = null;
            mParameters = default(T);
            mIdentifier = -1;
        }

        internal static dtNCBTimer<T> Empty
        {
            get
            {
                // Each read is a new copy with the next identifier, so two reads give two
                // different ids.
                var result =  M_Empty;
                result.Identifier = M_IdCounter++;

                return result; 
            }
        }

        // The end handler runs on a boxed copy of this struct, so the end is read from the shared
        // interval, which stops running when it ends.
        public bool IsWorking
        { get { return mWorking && mInterval.IsRunning; } }
        public int Identifier
        { get { return mIdentifier; } internal set { mIdentifier = value; } }

        /// <summary>
        /// Call this on the variable that will be kept: the struct is copied on assignment, and a
        /// copy made earlier keeps a null interval.
        /// </summary>
        internal void Create(Int32 timeInMS, Int32 loops, Action<NIntervalEvent,T> Action_OnEndInterval, T parameters)
        {
            if (mInterval == null)
            {
                mWorking = true;
                mParameters = parameters;
                mInterval = new NInterval<Action<NIntervalEvent, T>>(timeInMS, loops, Action_OnEndInterval);
                if (loops > 1)
                {
                    // The handler is bound to a copy of this struct taken here, so it holds
                    // mParameters as they are at this point.
                    mInterval.AddEventListener(NIntervalEvent.END_LOOP, this.OnEndInterval);
                    
                }
                if (Action_OnEndInterval != null)
                {
                    mInterval.AddEventListener(NIntervalEvent.END_INTERVAL, this.OnEndInterval);
                }
            }
        }

        /// <summary>
        /// If end loop then invoke
        /// If end interval then dispose, invoke and set null.
        /// </summary>
        private void OnEndInterval(NIntervalEvent iEvent, Action<NIntervalEvent, T> callback)
        {
            switch(iEvent)
            {
                case NIntervalEvent.END_LOOP:
                    if (callback != null)
                    {
                        callback(iEvent, mParameters);
                    }
                    break;
                case NIntervalEvent.END_INTERVAL:
                    // In the boxed copy this check still sees the interval, so the end runs once
                    // there and frees the interval that all copies share.
                    if (mInterval != null)
                    {
                        mInterval.Free();
                        mInterval = null;
                        if (callback != null)
                        {
                            callback(iEvent,mParameters);
                        }
                        callback = null;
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
        /// <summary>
        /// Frees the shared interval but clears only this copy's fields.
        /// </summary>
        public void Free()
        {
            if (mInterval != null)
            {
                mInterval.Free();
            }
            mInterval = null;
            mWorking = false;
        }        
    }
}
