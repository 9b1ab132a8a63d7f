// Stand-in for the Unity engine: MonoBehaviour with coroutines, resumed by Engine.Frame. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal sealed class Routine
        {
            public IEnumerator body;
            public string name;
            public int resumeFrame;
            public double resumeTime;
            public bool done;
        }

        internal readonly List<Routine> routines = new List<Routine>();

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Begin((IEnumerator)m.Invoke(this, null), methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Begin(routine, null);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Routine r in routines)
                if (r.name == methodName)
                    r.done = true;
            routines.RemoveAll(r => r.done);
        }

        public void StopAllCoroutines()
        {
            foreach (Routine r in routines)
                r.done = true;
            routines.Clear();
        }

        private Coroutine Begin(IEnumerator body, string name)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + this.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { body = body, name = name };
            routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        /// <summary>Runs the routine to its next yield; null and numbers resume next frame, WaitForSecondsRealtime after its time.</summary>
        internal void Step(Routine r)
        {
            try
            {
                if (!r.body.MoveNext())
                    r.done = true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                r.done = true;
            }
            if (r.done)
            {
                routines.Remove(r);
                return;
            }
            r.resumeFrame = Engine.frameCount + 1;
            // Only WaitForSecondsRealtime delays by time here; WaitForSeconds or a yielded
            // Coroutine resumes on the next frame, whereas Unity waits scaled time or until that
            // coroutine ends.
            WaitForSecondsRealtime wait = r.body.Current as WaitForSecondsRealtime;
            r.resumeTime = wait != null ? Time.unscaledTimeExact + wait.waitTime : 0;
        }

        internal void ResumeCoroutines()
        {
            // Routines on an inactive GameObject only pause here and resume once it is active
            // again; Unity stops them when the object is deactivated.
            foreach (Routine r in routines.ToArray())
                if (!r.done && r.resumeFrame <= Engine.frameCount && r.resumeTime <= Time.unscaledTimeExact + 1e-6 && gameObject.activeInHierarchy)
                    Step(r);
        }
    }

    public class WaitForSecondsRealtime
    {
        public float waitTime;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }
    }
}
