/*
 * Lets a coroutine wait for a WWW request until it is done or a real-time deadline passes; the
 * caller then checks isDone to tell which.
 */
using UnityEngine;
namespace AlleTro.IAPValidator
{
    public class WWWTimeout : CustomYieldInstruction
    {
        private WWW www;

        private float timeout;
        public override bool keepWaiting
        {
            get
            {
                if (www.isDone)
                {
                    return false;
                }
                else if (Time.realtimeSinceStartup < timeout)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public WWWTimeout(WWW www, float time = 0)
        {
            this.www = www;
            // Created at 5 s with time 10 the deadline is 15; a time of zero or less never
            // expires.
            timeout = time > 0 ? Time.realtimeSinceStartup + time : float.PositiveInfinity;
        }
    }
}
