// Stand-in for UnityEngine.AnimationClip, AnimationEvent, AnimationCurve and Keyframe: curves evaluate for real (Hermite) and clips pose objects through them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Evaluates keyframed curves by cubic Hermite interpolation between keys sorted by time,
    /// wrapping times outside the key span by loop, ping-pong or clamp. A clip holds curves bound
    /// to a child path, component type and property. Sampling evaluates each curve and writes the
    /// value by reflection through PropertyWriter, which maps serialized names such as
    /// m_LocalPosition onto members. Clip events are kept sorted by time; when fired, each is
    /// copied with its source state and sent by name to the object's MonoBehaviours.
    /// </summary>
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public enum WeightedMode { None = 0, In = 1, Out = 2, Both = 3 }

    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
            inWeight = outWeight = 1f / 3f; weightedMode = WeightedMode.None;
        }
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public float inWeight { get; set; }
        public float outWeight { get; set; }
        public WeightedMode weightedMode { get; set; }
    }

    /// <summary>A curve of keyframes, evaluated as Unity does: cubic Hermite between keys, wrapped outside them.</summary>
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField] List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => keyList.ToArray();
            set
            {
                keyList = new List<Keyframe>(value ?? new Keyframe[0]);
                keyList.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length => keyList.Count;
        public Keyframe this[int index] => keyList[index];
        [field: SerializeField] public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        [field: SerializeField] public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        public int AddKey(Keyframe key)
        {
            for (int i = 0; i < keyList.Count; i++)
            {
                if (keyList[i].time == key.time) return -1;
                if (keyList[i].time > key.time) { keyList.Insert(i, key); return i; }
            }
            keyList.Add(key);
            return keyList.Count - 1;
        }

        public int MoveKey(int index, Keyframe key)
        {
            keyList.RemoveAt(index);
            return AddKey(key);
        }

        public void RemoveKey(int index) => keyList.RemoveAt(index);
        public void ClearKeys() => keyList.Clear();

        public float Evaluate(float time)
        {
            int n = keyList.Count;
            if (n == 0) return 0f;
            if (n == 1) return keyList[0].value;
            float first = keyList[0].time, last = keyList[n - 1].time, span = last - first;
            if (time < first) time = Wrap(time, first, span, preWrapMode);
            else if (time > last) time = Wrap(time, first, span, postWrapMode);
            if (time <= first) return keyList[0].value;
            if (time >= last) return keyList[n - 1].value;
            int i = 1;
            while (keyList[i].time < time) i++;
            var k0 = keyList[i - 1];
            var k1 = keyList[i];
            return Interpolate(k0, k1, time);
        }

        static float Wrap(float time, float first, float span, WrapMode mode)
        {
            if (span <= 0f) return first;
            switch (mode)
            {
                case WrapMode.Loop:
                    return first + Mathf.Repeat(time - first, span);
                case WrapMode.PingPong:
                    return first + Mathf.PingPong(time - first, span);
                default:
                    return Mathf.Clamp(time, first, first + span);
            }
        }

        /// <summary>
        /// inWeight, outWeight and weightedMode are never read, so every segment is plain Hermite,
        /// whereas Unity evaluates weighted keys as a Bezier using those weights.
        /// </summary>
        static float Interpolate(Keyframe k0, Keyframe k1, float time)
        {
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0
                 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) =>
            new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public bool Equals(AnimationCurve other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.keyList.Count != keyList.Count) return false;
            for (int i = 0; i < keyList.Count; i++) if (!keyList[i].Equals(other.keyList[i])) return false;
            return preWrapMode == other.preWrapMode && postWrapMode == other.postWrapMode;
        }

        public override bool Equals(object obj) => obj is AnimationCurve c && Equals(c);
        public override int GetHashCode() => keyList.Count;
    }

    public class Motion : Object
    {
        public float averageDuration => (this as AnimationClip)?.length ?? 0f;
    }

    /// <summary>
    /// A clip: curves bound to object properties (path, component type, property), plus events.
    /// Its length is the last key of its curves (or what the asset loader gave it).
    /// </summary>
    public class AnimationClip : Motion
    {
        internal sealed class Binding
        {
            internal string Path;
            internal Type Type;
            internal string Property;
            internal AnimationCurve Curve;
        }

        readonly List<Binding> bindings = new List<Binding>();
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
        internal float explicitLength = -1f;
        internal bool isLoopingClip;
        internal bool legacyClip;

        public AnimationClip() { }

        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool empty => bindings.Count == 0;
        public bool legacy { get => legacyClip; set => legacyClip = value; }
        public bool isLooping => isLoopingClip || wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;

        public float length
        {
            get
            {
                if (explicitLength >= 0f) return explicitLength;
                float l = 0f;
                foreach (var b in bindings)
                {
                    var k = b.Curve.keys;
                    if (k.Length > 0) l = Mathf.Max(l, k[k.Length - 1].time);
                }
                return l;
            }
        }

        public AnimationEvent[] events
        {
            get => eventList.ToArray();
            set
            {
                eventList.Clear();
                if (value != null) eventList.AddRange(value);
                eventList.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public void AddEvent(AnimationEvent evt)
        {
            if (evt == null) throw new ArgumentNullException(nameof(evt));
            int i = eventList.Count;
            while (i > 0 && eventList[i - 1].time > evt.time) i--;
            eventList.Insert(i, evt);
        }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            bindings.RemoveAll(b => b.Path == relativePath && b.Type == type && b.Property == propertyName);
            if (curve != null) bindings.Add(new Binding { Path = relativePath, Type = type, Property = propertyName, Curve = curve });
        }

        public void ClearCurves() => bindings.Clear();

        /// <summary>
        /// Empty in this stub, whereas Unity rewrites the clip's rotation curves so that
        /// neighbouring quaternion keys take the shorter path.
        /// </summary>
        public void EnsureQuaternionContinuity() { }

        /// <summary>Poses the object: each curve's value at <paramref name="time"/> is written to its bound property.</summary>
        public void SampleAnimation(GameObject go, float time)
        {
            if (go == null) return;
            foreach (var b in bindings)
            {
                var t = string.IsNullOrEmpty(b.Path) ? go.transform : go.transform.Find(b.Path);
                if (t == null) continue;
                float v = b.Curve.Evaluate(time);
                object target = b.Type == typeof(GameObject) ? (object)t.gameObject : t.GetComponent(b.Type);
                if (target == null) continue;
                PropertyWriter.Write(target, b.Property, v);
            }
        }
    }

    internal static class PropertyWriter
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase;

        /// <summary>Writes "m_LocalPosition.x"-style paths: the Unity serialized name or the C# member name.</summary>
        internal static void Write(object target, string property, float value)
        {
            if (target is GameObject go && (property == "m_IsActive" || property == "isActive"))
            {
                go.SetActive(value > 0.5f);
                return;
            }
            if (target is Behaviour beh && (property == "m_Enabled" || property == "enabled"))
            {
                beh.enabled = value > 0.5f;
                return;
            }
            var parts = property.Split('.');
            var root = parts[0];
            if (root.StartsWith("m_")) root = root.Substring(2);
            if (root == "LocalEulerAnglesRaw" || root == "localEulerAnglesRaw" || root == "LocalEulerAnglesBaked") root = "localEulerAngles";
            if (root == "LocalRotation" && target is Transform) root = "localRotation";
            SetPath(target, root, parts, 1, value);
        }

        static object SetPath(object target, string member, string[] parts, int index, float value)
        {
            var type = target.GetType();
            var prop = type.GetProperty(member, Flags);
            var field = prop == null ? type.GetField(member, Flags) : null;
            if (prop == null && field == null) return target;
            Type memberType = prop?.PropertyType ?? field.FieldType;
            object newValue;
            if (index >= parts.Length)
                newValue = Convert(value, memberType);
            else
            {
                object current = prop != null ? (prop.CanRead ? prop.GetValue(target) : null) : field.GetValue(target);
                if (current == null) return target;
                newValue = SetPath(current, parts[index], parts, index + 1, value);
            }
            if (newValue == null) return target;
            if (prop != null && prop.CanWrite) prop.SetValue(target, newValue);
            else field?.SetValue(target, newValue);
            return target;
        }

        static object Convert(float value, Type type)
        {
            if (type == typeof(float)) return value;
            if (type == typeof(bool)) return value > 0.5f;
            if (type == typeof(int)) return (int)Math.Round(value);
            if (type == typeof(double)) return (double)value;
            return null;
        }
    }

    public enum AnimationEventSource { NoSource = 0, Legacy = 1, Animator = 2 }

    /// <summary>A named call a clip makes at a time; sent to the components of the animated object.</summary>
    [Serializable]
    public class AnimationEvent
    {
        public AnimationEvent() { messageOptions = SendMessageOptions.RequireReceiver; }

        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public string functionName { get; set; }
        public float time { get; set; }
        public SendMessageOptions messageOptions { get; set; }
        public bool isFiredByLegacy => source == AnimationEventSource.Legacy;
        public bool isFiredByAnimator => source == AnimationEventSource.Animator;
        public AnimationState animationState { get; internal set; }
        public AnimatorStateInfo animatorStateInfo { get; internal set; }
        public AnimatorClipInfo animatorClipInfo { get; internal set; }

        internal AnimationEventSource source;

        internal AnimationEvent Copy()
        {
            var e = (AnimationEvent)MemberwiseClone();
            return e;
        }

        internal AnimationEvent CopyFor(AnimatorStateInfo stateInfo, AnimatorClipInfo clipInfo)
        {
            var e = Copy();
            e.source = AnimationEventSource.Animator;
            e.animatorStateInfo = stateInfo;
            e.animatorClipInfo = clipInfo;
            return e;
        }

        internal AnimationEvent CopyFor(AnimationState state)
        {
            var e = Copy();
            e.source = AnimationEventSource.Legacy;
            e.animationState = state;
            return e;
        }

        /// <summary>Calls functionName on every MonoBehaviour of the object that has it (no argument, or the event's parameter).</summary>
        internal static void Send(GameObject go, AnimationEvent e)
        {
            if (go == null || string.IsNullOrEmpty(e.functionName)) return;
            bool received = false;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
            {
                if (mb == null) continue;
                for (var type = mb.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    MethodInfo found = null;
                    foreach (var m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != e.functionName) continue;
                        var ps = m.GetParameters();
                        if (ps.Length <= 1) { found = m; break; }
                    }
                    if (found == null) continue;
                    var prms = found.GetParameters();
                    object[] args;
                    if (prms.Length == 0) args = new object[0];
                    else
                    {
                        var pt = prms[0].ParameterType;
                        if (pt == typeof(AnimationEvent)) args = new object[] { e };
                        else if (pt == typeof(string)) args = new object[] { e.stringParameter };
                        else if (pt == typeof(float)) args = new object[] { e.floatParameter };
                        else if (pt == typeof(int)) args = new object[] { e.intParameter };
                        else if (typeof(Object).IsAssignableFrom(pt)) args = new object[] { e.objectReferenceParameter };
                        else break;
                    }
                    received = true;
                    try { found.Invoke(mb, args); }
                    catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
                    break;
                }
            }
            if (!received && e.messageOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError($"'{go.name}' AnimationEvent '{e.functionName}' has no receiver! Are you missing a component?");
        }
    }
}
