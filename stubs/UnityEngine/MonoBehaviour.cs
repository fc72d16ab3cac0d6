// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions. Unity cannot run here.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForFixedUpdate : YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Other }
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal Wait wait;
        internal long frame;
        internal double until;
        internal Coroutine other;
        internal bool finished;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            // A method that cannot be found throws here, while Unity logs an error and returns
            // null.
            if (m == null) throw new ArgumentException("Coroutine '" + methodName + "' couldn't be started!");
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(string methodName) =>
            Engine.coroutines.ForEach(c => { if (c.owner == this && c.methodName == methodName) c.finished = true; });
        public void StopCoroutine(IEnumerator routine) =>
            Engine.coroutines.ForEach(c => { if (c.owner == this && c.routine == routine) c.finished = true; });
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.finished = true; }
        public void StopAllCoroutines() => Engine.coroutines.ForEach(c => { if (c.owner == this) c.finished = true; });

        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation(this, methodName, time, -1));
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation(this, methodName, time, repeatRate));
        public void CancelInvoke() => Engine.invokes.ForEach(i => { if (i.owner == this) i.cancelled = true; });
        public void CancelInvoke(string methodName) =>
            Engine.invokes.ForEach(i => { if (i.owner == this && i.name == methodName) i.cancelled = true; });
        public bool IsInvoking(string methodName) => Engine.invokes.Exists(i => i.owner == this && i.name == methodName && !i.cancelled);

        public static void print(object message) => Debug.Log(message);
    }
}
