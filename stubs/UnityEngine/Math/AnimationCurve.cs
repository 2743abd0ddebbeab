// Stand-in for the Unity engine's AnimationCurve (UnityEngine): keys evaluated with Hermite splines, clamped at the ends.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] m_Keys = new Keyframe[0];

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Reading gives a copy; setting sorts the keys by time.
        public Keyframe[] keys
        {
            get { return (Keyframe[])(m_Keys ?? new Keyframe[0]).Clone(); }
            set { m_Keys = value == null ? new Keyframe[0] : value.OrderBy(k => k.time).ToArray(); }
        }

        // Returns the new key's index, or -1 when a key already sits at that time.
        public int AddKey(Keyframe key)
        {
            Keyframe[] old = m_Keys ?? new Keyframe[0];
            int index = 0;
            while (index < old.Length && old[index].time < key.time) index++;
            if (index < old.Length && old[index].time == key.time) return -1;
            var list = old.ToList();
            list.Insert(index, key);
            m_Keys = list.ToArray();
            return index;
        }

        // The new key gets a smooth tangent: the slope between its neighbours, flat at either end.
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index < 0) return index;
            if (index > 0 && index < m_Keys.Length - 1)
            {
                Keyframe prev = m_Keys[index - 1], next = m_Keys[index + 1];
                float slope = next.time != prev.time ? (next.value - prev.value) / (next.time - prev.time) : 0f;
                m_Keys[index].inTangent = slope;
                m_Keys[index].outTangent = slope;
            }
            return index;
        }

        public float Evaluate(float time)
        {
            Keyframe[] k = m_Keys;
            if (k == null || k.Length == 0) return 0f;
            if (k.Length == 1 || time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 0;
            while (i < k.Length - 2 && k[i + 1].time <= time) i++;
            Keyframe k0 = k[i], k1 = k[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float m0 = k0.outTangent * dt;
            float m1 = k1.inTangent * dt;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0
                + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }
    }
}
