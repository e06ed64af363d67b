/*
 * Runs an action once after a delay by registering a private wrapper with
 * ObjectPager.Instance.ScheduleOnce. One constructor stores an action with its argument, the other
 * a parameterless action; each fills only its own fields.
 */
namespace DelayedCallbacks
{
    internal class DelayedCallback<T>
    {
        private System.Action<T> callbackWithArgument;

        private T argument;

        private System.Action callback;


        public DelayedCallback(System.Action<T> action, T value, float delay)
        {
            callbackWithArgument = action;
            argument = value;

            Behaviors.ObjectPager.Instance.ScheduleOnce(InvokeWithArgument, delay);

            return;
        }


        /// <summary>
        /// The float parameter is ignored; it exists so the method can be passed to ScheduleOnce.
        /// </summary>
        private void InvokeWithArgument(float elapsed)
        {
            callbackWithArgument(argument);

            return;
        }


        public DelayedCallback(System.Action action, float delay)
        {
            callback = action;

            Behaviors.ObjectPager.Instance.ScheduleOnce(InvokeCallback, delay);

            return;
        }


        private void InvokeCallback(float elapsed)
        {
            callback();
        }
    }
}
