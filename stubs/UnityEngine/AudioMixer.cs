// Stand-in for Unity's engine: a mixer that keeps its exposed values; it plays no sound.
using System.Collections.Generic;

namespace UnityEngine.Audio;

public class AudioMixer
{
    readonly Dictionary<string, float> Values = new Dictionary<string, float>();

    public bool SetFloat(string name, float value)
    {
        Values[name] = value;
        return true;
    }

    public bool GetFloat(string name, out float value) => Values.TryGetValue(name, out value);
}
