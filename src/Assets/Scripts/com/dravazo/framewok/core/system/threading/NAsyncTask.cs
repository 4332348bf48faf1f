namespace Assets.Scripts.com.dravazo.framewok.core.system.threading
{
    using Assets.Scripts.com.dravazo.framewok.utils.updatablePersistence;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Runs task(argument) on a worker thread. onFinished runs afterwards on the main thread, from
    /// the updatable persistence manager's update, since it may touch engine objects.
    /// </summary>
    public class NAsyncTask<T>
    {
        private static int M_IdCounter = 0;

        public NAsyncTask(Action<T> task, bool autoStart, T argument, Action onFinished)
        {
            if (autoStart)
            {
                Task worker = Task.Run(() => task(argument));
                WrapperReference.AddIterativeUpdatablePersistenceObject<Task, Action>("NAsyncTask_" + (M_IdCounter++), worker, onFinished, (upo) =>
                {
                    if (!upo.Variable_1.IsCompleted)
                        return false;
                    if (upo.Variable_1.IsFaulted)
                        WrapperReference.LogError("NAsyncTask> " + upo.Variable_1.Exception.InnerException);
                    if (upo.Variable_2 != null)
                        upo.Variable_2();
                    return true;
                });
            }
        }
    }
}
