// The host side of the engine stand-in: the scene's objects and the frame loop that the start program and the tests drive.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		internal enum Phase { Fixed, Update, EndOfFrame }
		internal static readonly object NextFrame = new object();

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
		static readonly List<Action> mainThreadQueue = new List<Action>();

		internal static void Register(GameObject go) { lock (objects) objects.Add(go); }
		internal static void Unregister(GameObject go) { lock (objects) objects.Remove(go); }
		internal static void Track(Behaviour b) { behaviours.Add(b); }
		internal static GameObject[] AllObjects() { lock (objects) return objects.ToArray(); }
		internal static void ScheduleDestroy(Object obj, float delay) { pendingDestroy.Add((obj, Time.time + delay)); }

		// Queues work from another thread to run on the next frame (WWW finishes this way).
		internal static void Post(Action a) { lock (mainThreadQueue) mainThreadQueue.Add(a); }

		internal static Type FindType(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(name) ?? asm.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			return null;
		}

		// Runs one frame of dt seconds (game time scaled by Time.timeScale).
		public static void Frame(float dt = 1f / 60f)
		{
			Action[] queued;
			lock (mainThreadQueue) { queued = mainThreadQueue.ToArray(); mainThreadQueue.Clear(); }
			foreach (Action a in queued) a();
			// What was destroyed since the last frame (in its own Awake, say) is gone before this frame starts or updates it.
			DestroyDue();

			Time.BeginFrame(dt);
			Behaviour[] live = behaviours.Where(b => !b.destroyed).ToArray();
			behaviours.RemoveAll(b => b.destroyed);

			foreach (MonoBehaviour b in Running(live))
				if (!b.started) { b.started = true; b.Message("Start"); }
			live = behaviours.Where(b => !b.destroyed).ToArray();

			Time.inFixedTimeStep = true;
			foreach (MonoBehaviour b in Running(live).Where(b => b.started)) b.Message("FixedUpdate");
			Time.inFixedTimeStep = false;
			foreach (MonoBehaviour b in Active(live)) b.StepCoroutines(Phase.Fixed);
			foreach (MonoBehaviour b in Running(live).Where(b => b.started)) b.Message("Update");
			foreach (MonoBehaviour b in Active(live)) { b.RunInvokes(); b.StepCoroutines(Phase.Update); }
			foreach (MonoBehaviour b in Running(live).Where(b => b.started)) b.Message("LateUpdate");
			foreach (MonoBehaviour b in Running(live).Where(b => b.started)) b.Message("OnGUI");
			foreach (MonoBehaviour b in Active(live)) b.StepCoroutines(Phase.EndOfFrame);
			DestroyDue();
			Input.EndFrame();
		}

		static void DestroyDue()
		{
			foreach (var d in pendingDestroy.Where(d => d.at <= Time.time).ToArray())
			{
				pendingDestroy.Remove(d);
				d.obj.DestroyNow();
			}
		}

		static IEnumerable<MonoBehaviour> Active(Behaviour[] live)
		{
			return live.OfType<MonoBehaviour>().Where(b => !b.destroyed && b.gameObject.activeInHierarchy && !b.gameObject.isAsset);
		}
		static IEnumerable<MonoBehaviour> Running(Behaviour[] live)
		{
			return Active(live).Where(b => b.enabled);
		}

		// Runs frames until the given game time has passed.
		public static void Run(float seconds, float dt = 1f / 60f)
		{
			float end = Time.time + seconds;
			do Frame(dt); while (Time.time < end);
		}

		// Runs frames until the condition holds or the real time limit passes; true if it held.
		public static bool RunUntil(Func<bool> condition, float realSecondsLimit = 10f, float dt = 1f / 60f)
		{
			var watch = System.Diagnostics.Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > realSecondsLimit) return false;
				Frame(dt);
				if (WWW.Pending > 0) System.Threading.Thread.Sleep(2);
			}
			return true;
		}

		// Destroys every object and clears time, for a fresh scene (tests call it between cases).
		public static void Reset()
		{
			foreach (GameObject go in AllObjects().Where(g => g.transform.parent == null)) go.DestroyNow();
			lock (objects) objects.Clear();
			behaviours.Clear();
			pendingDestroy.Clear();
			lock (mainThreadQueue) mainThreadQueue.Clear();
			Time.Reset();
			Application.quitRequested = false;
		}

		internal static void DestroySceneObjects()
		{
			foreach (GameObject go in AllObjects().Where(g => g.transform.parent == null && !g.keepOnLoad)) go.DestroyNow();
		}
	}
}
