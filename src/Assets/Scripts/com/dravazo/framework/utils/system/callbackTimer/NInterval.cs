using Assets.Scripts.com.dravazo.framewok.core.events;

namespace Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer
{
    /// <summary>
    /// A class used to execute a interval with calculations.
    /// </summary>
    /// <typeparam name="T">
    /// The type of arguments that will be passed/sent to every execution of the EventListener
    /// </typeparam>
    public sealed class NInterval<T>
    {
        /// <summary>
        /// Maximum number of loops an NInterval object can execute. (int.MaxValue == 2147483647);
        /// </summary>
        public const int MAX_LOOPS = 2147483647;

        /// <summary>
        /// public reference, no IS_PRIVATE
        /// </summary>
        public float ActualTime;

        /// <summary>
        /// public reference, no IS_PRIVATE
        /// </summary>
        public T Arguments;

        /// <summary>
        /// The seconds value is derived from the milliseconds and recomputed wherever they change.
        /// Example: 250 ms gives 0.25 s.
        /// </summary>
        private float mTotalTimeInSeconds;
        private int mTotalTimeInMilliseconds;

        private int mTotalLoops;

        private int mActualLoop;

        private bool mFinish;
        private bool mIsRunning;

        /// <summary>
        /// A class used to execute an interval with calculations.
        /// </summary>
        /// <param name="milliseconds">
        /// The interval time
        /// </param>
        public NInterval(int milliseconds)
        {
            // This constructor runs a single loop with default arguments.
            ActualTime = 0;
            Arguments = default(T);
            mActualLoop = 0;
            mFinish = false;
            mIsRunning = true;
            mTotalLoops = 1;
            mTotalTimeInMilliseconds = milliseconds;
            mTotalTimeInSeconds = mTotalTimeInMilliseconds / 1000f;
        }

        /// <summary>
        /// A class used to execute an interval with calculations.
        /// </summary>
        /// <param name="milliseconds">
        /// The interval time
        /// </param>
        /// <param name="loops">
        /// The number of times that the interval will be executed
        /// </param>
        /// <param name="arguments">
        /// The arguments to be passed/sent for every loop.
        /// </param>
        public NInterval(int milliseconds, int loops, T arguments)
        {
            ActualTime = 0;
            mActualLoop = 0;
            mFinish = false;
            mIsRunning = true;
            Arguments = arguments;
            mTotalLoops = loops;
            mTotalTimeInMilliseconds = milliseconds;
            mTotalTimeInSeconds = mTotalTimeInMilliseconds / 1000f;
        }

        private event EventListener mOnEndLoop;
        private event EventListener mOnEndInterval;

        public int TotalTimeInMS
        {
            get { return mTotalTimeInMilliseconds; }
        }

        public float TotalTimeInSeconds
        {
            get { return mTotalTimeInSeconds; }
        }

        /// <summary>
        /// Setting false pauses. Setting true after the last loop has no effect until Reset,
        /// because mFinish also gates Update.
        /// </summary>
        public bool IsRunning
        {
            get { return mIsRunning; }
            set { mIsRunning = value; }
        }

        public void AddEventListener(NIntervalEvent intervalEvent, EventListener target)
        {
            switch (intervalEvent)
            {
                case NIntervalEvent.END_INTERVAL:
                    mOnEndInterval += target;
                    break;

                case NIntervalEvent.END_LOOP:
                    mOnEndLoop += target;
                    break;
            }
        }

        /// <summary>
        /// ActualTime is kept, so if it already exceeds the new length the current loop ends on the
        /// next Update.
        /// </summary>
        public void ChangeIntervalTime(int milliseconds)
        {
            mTotalTimeInMilliseconds = milliseconds;
            mTotalTimeInSeconds = mTotalTimeInMilliseconds / 1000f;
        }

        /// <summary>
        /// Listeners, loop count and interval length survive a reset.
        /// </summary>
        public void Reset()
        {
            ActualTime = 0;
            mActualLoop = 0;
            mFinish = false;
            mIsRunning = true;
        }

        public void Reset(T arguments)
        {
            Arguments = arguments;
            ActualTime = 0;
            mActualLoop = 0;
            mFinish = false;
            mIsRunning = true;
        }

        /// <summary>
        /// Call this function on  MonoBehaviour::Update or execute it whenever you need update it.
        /// </summary>
        /// <param name="dt">
        /// DeltaTime is the time between every update (0.033)
        /// </param>
        public void Update(float dt)
        {
            if (!mFinish && mIsRunning)
            {
                // A loop ends on the Update after the time is reached, and overshoot is discarded,
                // not carried over. Example: 100 ms at dt 0.033 clamps to 0.1 on the 4th call and
                // fires on the 5th.
                if (ActualTime >= mTotalTimeInSeconds)
                {
                    ActualTime = 0;
                    ++mActualLoop;

                    if (mOnEndLoop != null)
                    {
                        // On the last loop END_LOOP fires before END_INTERVAL. A loop count of 0
                        // or less finishes after one loop.
                        mOnEndLoop(NIntervalEvent.END_LOOP, Arguments);
                    }

                    if (mActualLoop >= mTotalLoops)
                    {
                        mFinish = true;
                        mIsRunning = false;

                        if (mOnEndInterval != null)
                        {
                            mOnEndInterval(NIntervalEvent.END_INTERVAL, Arguments);
                        }
                    }
                }
                else
                {
                    ActualTime += dt;
                    ActualTime = ActualTime > mTotalTimeInSeconds ? mTotalTimeInSeconds : ActualTime;
                }
            }
        }

        /// <summary>
        /// Only the listeners are dropped; the timer keeps counting if Update is still called.
        /// </summary>
        public void Free()
        {
            mOnEndLoop = null;
            mOnEndInterval = null;
        }

        public delegate void EventListener(NIntervalEvent intervalEvent, T arguments);
    }
}
