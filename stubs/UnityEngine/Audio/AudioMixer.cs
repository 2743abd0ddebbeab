// Stand-in for the Unity engine's audio mixer assets (UnityEngine.Audio): exposed parameter values kept, groups by name, nothing mixed.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }

        // Groups whose path ("Master/SFX/...") holds the asked path as whole segments. The mixer's
        // content is engine content: the mixer makes the groups that are asked for, as the real
        // asset holds them.
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string key = "/" + (subPath ?? "").Trim('/') + "/";
            AudioMixerGroup[] found = groups.Where(g => ("/" + g.path + "/").Contains(key)).ToArray();
            if (found.Length == 0 && !string.IsNullOrEmpty(subPath))
            {
                MakeGroup(subPath.Trim('/'));
                found = groups.Where(g => ("/" + g.path + "/").Contains(key)).ToArray();
            }
            return found;
        }

        AudioMixerGroup MakeGroup(string path)
        {
            AudioMixerGroup group = null;
            string[] parts = path.Split('/');
            for (int i = 1; i <= parts.Length; i++)
            {
                string p = string.Join("/", parts, 0, i);
                group = groups.FirstOrDefault(g => g.path == p);
                if (group == null) groups.Add(group = new AudioMixerGroup(this, p));
            }
            return group;
        }
    }

    public class AudioMixerGroup : Object
    {
        internal string path;
        readonly AudioMixer mixer;

        AudioMixerGroup() { path = ""; }
        internal AudioMixerGroup(AudioMixer mixer, string path)
        {
            this.mixer = mixer;
            this.path = path;
            name = path.Substring(path.LastIndexOf('/') + 1);
        }
    }

    public class AudioMixerSnapshot : Object
    {
        AudioMixerSnapshot() { }

        // Stand-in: the blend is not heard.
        public void TransitionTo(float timeToReach) { }
    }
}
