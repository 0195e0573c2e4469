// Stand-in for Unity's animation (UnityEngine): Animator parameters and layer states, override controllers, legacy Animation clips timed in game time; no pose is computed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        /// <summary>
        /// Both tangents are stored but Evaluate never reads them, whereas Unity uses them to shape
        /// the curve between keys.
        /// </summary>
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    // Evaluated linearly between keys, clamped at both ends.
    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            if (keys != null) this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set { m_Keys = value.OrderBy(k => k.time).ToList(); }
        }

        public int length => m_Keys.Count;

        public Keyframe this[int index] => m_Keys[index];

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        public int AddKey(Keyframe key)
        {
            if (m_Keys.Any(k => k.time == key.time)) return -1;
            int i = m_Keys.FindIndex(k => k.time > key.time);
            if (i < 0) i = m_Keys.Count;
            m_Keys.Insert(i, key);
            return i;
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            for (int i = 1; i < m_Keys.Count; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time <= b.time) return b.time == a.time ? b.value : Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
            }
            return m_Keys[m_Keys.Count - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }

    // length is settable here so that a host can give a clip built in code its duration (in Unity it comes from the curves).
    public class AnimationClip : Object
    {
        public float length { get; set; }
        public bool legacy { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationClip()
        {
        }
    }

    // Time advances with game time while the state is enabled; a non-looping state stops when its clip's length has passed.
    [Serializable]
    public class AnimationState
    {
        private float m_Time;
        private float m_SyncedAt;
        private bool m_Enabled;
        public AnimationClip clip;
        public string name;
        public float speed = 1f;
        public float weight;
        public int layer;
        public WrapMode wrapMode;

        private void Sync()
        {
            float now = Time.time;
            if (m_Enabled)
            {
                m_Time += (now - m_SyncedAt) * speed;
                bool loops = wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever;
                if (!loops && ((speed >= 0f && m_Time >= length) || (speed < 0f && m_Time <= 0f)))
                {
                    m_Enabled = false;
                    m_Time = 0f;
                }
            }
            m_SyncedAt = now;
        }

        public bool enabled
        {
            get
            {
                Sync();
                return m_Enabled;
            }
            set
            {
                Sync();
                m_Enabled = value;
            }
        }

        public float length => clip != null ? clip.length : 0f;

        public float time
        {
            get
            {
                Sync();
                return m_Time;
            }
            set
            {
                Sync();
                m_Time = value;
            }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal void Start(WrapMode fallback)
        {
            Sync();
            m_Time = speed < 0f ? length : 0f;
            m_Enabled = true;
            weight = 1f;
            if (wrapMode == WrapMode.Default) wrapMode = clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : fallback;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> m_States = new List<AnimationState>();
        public AnimationClip clip;
        public WrapMode wrapMode;
        public bool animatePhysics;

        /// <summary>
        /// An unknown name creates and keeps a new state here, where Unity returns null.
        /// </summary>
        public AnimationState this[string name] => State(name, true);

        public bool isPlaying => m_States.Any(s => s.enabled);

        private AnimationState State(string name, bool create)
        {
            AnimationState s = m_States.FirstOrDefault(x => x.name == name);
            if (s == null && create && name != null)
            {
                AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name, legacy = true };
                s = Add(c, name);
            }
            return s;
        }

        private AnimationState Add(AnimationClip c, string name)
        {
            var s = new AnimationState { clip = c, name = name };
            m_States.Add(s);
            return s;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            Add(clip, newName);
        }

        public void RemoveClip(string clipName) => m_States.RemoveAll(s => s.name == clipName);

        public void RemoveClip(AnimationClip clip) => m_States.RemoveAll(s => s.clip == clip);

        public bool IsPlaying(string name)
        {
            AnimationState s = State(name, false);
            return s != null && s.enabled;
        }

        public bool Play() => clip != null && Play(clip.name);

        /// <summary>
        /// The mode is ignored, so a StopAll request still stops only states on the same layer.
        /// </summary>
        public bool Play(PlayMode mode) => Play();

        /// <summary>
        /// A name with no state gets a new one and true is returned, where Unity finds no state,
        /// logs a warning and returns false.
        /// </summary>
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState s = State(animation, true);
            if (s == null) return false;
            foreach (AnimationState other in m_States)
            {
                if (other != s && (mode == PlayMode.StopAll || other.layer == s.layer)) other.enabled = false;
            }
            s.Start(wrapMode);
            return true;
        }

        /// <summary>
        /// fadeLength is ignored and the switch is instant, where Unity fades the weights over that
        /// many seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);

        /// <summary>
        /// fadeLength is ignored and the weight is set at once, where Unity moves it toward
        /// targetWeight over fadeLength seconds.
        /// </summary>
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            AnimationState s = State(animation, true);
            if (!s.enabled) s.Start(wrapMode);
            s.weight = targetWeight;
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = State(name, false);
            if (s == null) return;
            s.enabled = false;
            s.time = 0f;
        }

        /// <summary>
        /// Empty here, whereas Unity samples the current states and applies the pose to the object.
        /// </summary>
        public void Sample()
        {
        }

        public IEnumerator GetEnumerator() => m_States.ToList().GetEnumerator();
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_AnimationClips = new AnimationClip[0];

        protected RuntimeAnimatorController()
        {
        }

        public virtual AnimationClip[] animationClips
        {
            get { return (AnimationClip[])m_AnimationClips.Clone(); }
            set { m_AnimationClips = value ?? new AnimationClip[0]; }
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();
        private RuntimeAnimatorController m_Controller;

        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            m_Controller = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                m_Overrides.Clear();
            }
        }

        private AnimationClip[] Originals => m_Controller != null ? m_Controller.animationClips : new AnimationClip[0];

        public override AnimationClip[] animationClips
        {
            get { return Originals.Select(c => c != null && m_Overrides.TryGetValue(c.name, out AnimationClip o) && o != null ? o : c).ToArray(); }
            set { base.animationClips = value; }
        }

        public int overridesCount => Originals.Length;

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip c = Originals.FirstOrDefault(x => x != null && x.name == name);
                if (m_Overrides.TryGetValue(name, out AnimationClip o) && o != null) return o;
                return c;
            }
            set { m_Overrides[name] = value; }
        }

        public AnimationClip this[AnimationClip clip]
        {
            get { return clip == null ? null : this[clip.name]; }
            set
            {
                if (clip != null) this[clip.name] = value;
            }
        }

        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (AnimationClip c in Originals)
            {
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, c != null && m_Overrides.TryGetValue(c.name, out AnimationClip o) ? o : null));
            }
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (KeyValuePair<AnimationClip, AnimationClip> pair in overrides)
            {
                if (pair.Key != null) m_Overrides[pair.Key.name] = pair.Value;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_ShortName;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal float m_Speed;

        public int fullPathHash => m_FullPath;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
    }

    public class Avatar : Object
    {
        /// <summary>
        /// Fixed values here, while in Unity both depend on the avatar asset.
        /// </summary>
        public bool isHuman => false;
        public bool isValid => true;
    }

    // Parameters are kept by name hash; no state machine runs, so a layer's state changes only through Play/CrossFade
    // (a host may call Play("Layer.State", layer) to put a layer in the state its graph would start in).
    public class Animator : Behaviour
    {
        [Serializable]
        private class LayerState
        {
            public int fullPath;
            public int shortName;
            public float startTime;
            public float startNormalized;
            public float length = 1f;
            public float weight;
        }

        private Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        private Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        private Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        private HashSet<int> m_Triggers = new HashSet<int>();
        private List<LayerState> m_Layers = new List<LayerState>();
        private RuntimeAnimatorController m_Controller;
        public float speed = 1f;
        public Avatar avatar;
        public AnimatorCullingMode cullingMode;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
            }
        }

        public bool isHuman => avatar != null && avatar.isHuman;

        /// <summary>
        /// Counts only the layers touched so far, at least 1, whereas Unity reports the
        /// controller's layer count.
        /// </summary>
        public int layerCount => Math.Max(1, m_Layers.Count);

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        private LayerState Layer(int layer)
        {
            if (layer < 0) layer = 0;
            while (m_Layers.Count <= layer) m_Layers.Add(new LayerState { weight = m_Layers.Count == 0 ? 1f : 0f });
            return m_Layers[layer];
        }

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

        public void SetFloat(int id, float value) => m_Floats[id] = value;

        /// <summary>
        /// dampTime and deltaTime are ignored in both damped overloads and the value is set at
        /// once, where Unity moves the parameter toward it over time.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);

        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);

        public float GetFloat(string name) => GetFloat(StringToHash(name));

        public float GetFloat(int id) => m_Floats.TryGetValue(id, out float v) ? v : 0f;

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);

        public void SetInteger(int id, int value) => m_Ints[id] = value;

        public int GetInteger(string name) => GetInteger(StringToHash(name));

        public int GetInteger(int id) => m_Ints.TryGetValue(id, out int v) ? v : 0;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        public void SetBool(int id, bool value) => m_Bools[id] = value;

        public bool GetBool(string name) => GetBool(StringToHash(name));

        public bool GetBool(int id) => m_Bools.TryGetValue(id, out bool v) && v;

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        /// <summary>
        /// Triggers are only stored, so one stays set until ResetTrigger or Rebind, unlike Unity,
        /// where a transition that uses it resets it.
        /// </summary>
        public void SetTrigger(int id) => m_Triggers.Add(id);

        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));

        public void ResetTrigger(int id) => m_Triggers.Remove(id);

        public void SetLayerWeight(int layerIndex, float weight) => Layer(layerIndex).weight = weight;

        /// <summary>
        /// A layer of -1 is treated as layer 0 here, whereas Unity plays the first state with that
        /// name on any layer.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int dot = stateName.LastIndexOf('.');
            string shortName = dot >= 0 ? stateName.Substring(dot + 1) : stateName;
            int full = dot >= 0 ? StringToHash(stateName) : StringToHash((layer <= 0 ? "Base Layer" : "Layer " + layer) + "." + stateName);
            Enter(Layer(layer), full, StringToHash(shortName), shortName, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The one hash becomes both the full-path and the short-name hash and no clip is
            // looked up, so the length is 1; Unity resolves the state and reports its own
            // short-name hash.
            Enter(Layer(layer), stateNameHash, stateNameHash, null, normalizedTime);
        }

        /// <summary>
        /// transitionDuration is ignored and the state is entered at once, so IsInTransition stays
        /// false, where Unity blends over that duration.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateName, layer, normalizedTime);

        public void CrossFade(int stateHashName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(stateHashName, layer, normalizedTime);

        private void Enter(LayerState s, int full, int shortName, string clipName, float normalizedTime)
        {
            s.fullPath = full;
            s.shortName = shortName;
            s.startTime = Time.time;
            s.startNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            // The clip is matched by the state's short name, with 1 second when none matches,
            // where Unity takes the length from the state's motion.
            AnimationClip clip = clipName == null || m_Controller == null ? null : m_Controller.animationClips.FirstOrDefault(c => c != null && c.name == clipName);
            s.length = clip != null && clip.length > 0f ? clip.length : 1f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState s = Layer(layerIndex);
            return new AnimatorStateInfo
            {
                m_FullPath = s.fullPath,
                m_ShortName = s.shortName,
                m_Length = s.length,
                m_Speed = speed,
                m_NormalizedTime = s.startNormalized + (Time.time - s.startTime) * speed / s.length,
            };
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default(AnimatorStateInfo);

        public bool IsInTransition(int layerIndex) => false;

        // No graph to return to: the layers keep the states that Play gave them; pending triggers are dropped.
        public void Rebind() => m_Triggers.Clear();

        /// <summary>
        /// Empty here, since state time is read from Time.time when asked, so this call neither
        /// advances nor evaluates anything as Unity's does.
        /// </summary>
        public void Update(float deltaTime)
        {
        }
    }
}
