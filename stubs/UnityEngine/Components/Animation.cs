// Stand-in for the engine's Animation, Animator and clips: they keep which state plays and its settings; nothing is animated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
		public float length { get; private set; }
	}

	public class AnimationState
	{
		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
		public AnimationClip clip { get; }
		public string name { get; set; }
		public bool enabled;
		public float time, weight, speed = 1f;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationClip defaultClip;

		public AnimationClip clip
		{
			get { return defaultClip; }
			set { defaultClip = value; if (value != null && !states.ContainsKey(value.name)) AddClip(value, value.name); }
		}
		public AnimationState this[string name] { get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; } }

		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState(clip, newName); }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			foreach (AnimationState s in states.Values) s.enabled = s == state;
			state.weight = 1f;
			return true;
		}
		/// <summary>
		/// fadeLength is ignored: the state switches at once, where the engine blends over that
		/// time.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }
		public void Stop()
		{
			foreach (AnimationState s in states.Values) { s.enabled = false; s.time = 0f; }
		}
		public void Sample() { }

		internal override void ResetClone()
		{
			base.ResetClone();
			states = states.ToDictionary(p => p.Key, p => p.Value.Copy());
		}
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> flags = new Dictionary<string, bool>();
		internal string state;

		/// <summary>
		/// layer and normalizedTime are ignored, and the flags set below never change state, where
		/// the engine's controller drives transitions from them.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { state = stateName; }
		public void SetBool(string name, bool value) { flags[name] = value; }
		public void SetTrigger(string name) { flags[name] = true; }

		internal override void ResetClone()
		{
			base.ResetClone();
			flags = new Dictionary<string, bool>(flags);
		}
	}
}
