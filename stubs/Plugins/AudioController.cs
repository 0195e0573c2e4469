// Stand-in for ClockStone Audio Toolkit's AudioController: sound is a device, so it keeps which audio ids play, their categories and volumes, and logs them.
using System.Collections.Generic;
using UnityEngine;

public class AudioObject : MonoBehaviour
{
    public string audioID;
    public AudioSource primaryAudioSource;
}

public class AudioItem
{
    public string Name;
    public string category;
    public float spatialBlend = 1f;
    public float volume = 1f;
    // Without clips there is no length: a sound effect counts as playing for this many seconds.
    public float length = 1f;
    public AudioObject audioObject;
}

public class AudioController : MonoBehaviour
{
    private static AudioController _instance;
    private readonly Dictionary<string, AudioItem> _items = new Dictionary<string, AudioItem>();
    private readonly Dictionary<string, float> _categoryVolumes = new Dictionary<string, float>();
    private readonly Dictionary<string, float> _playingUntil = new Dictionary<string, float>();
    private string _music;
    private bool _muted;

    private static AudioController Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("~AudioController");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<AudioController>();
            }
            return _instance;
        }
    }

    public static AudioItem GetAudioItem(string audioID)
    {
        AudioController controller = Instance;
        AudioItem item;
        // An unknown ID gets a new item with default values here, whereas Audio Toolkit's
        // GetAudioItem returns null for an ID it does not know.
        if (!controller._items.TryGetValue(audioID, out item))
        {
            GameObject go = new GameObject("AudioObject " + audioID);
            go.transform.SetParent(controller.transform);
            item = new AudioItem { Name = audioID, audioObject = go.AddComponent<AudioObject>() };
            item.audioObject.audioID = audioID;
            item.audioObject.primaryAudioSource = go.AddComponent<AudioSource>();
            controller._items[audioID] = item;
        }
        return item;
    }

    public static AudioObject Play(string audioID)
    {
        return Play(audioID, null);
    }

    public static AudioObject Play(string audioID, Transform parentObj)
    {
        AudioItem item = GetAudioItem(audioID);
        Instance._playingUntil[audioID] = Time.time + item.length;
        Debug.Log("[Audio] play " + audioID + (parentObj != null ? " at " + parentObj.name : "") + " volume " + VolumeOf(item) + " spatialBlend " + item.spatialBlend);
        // Every play of an ID returns the same AudioObject and makes no sound, unlike Audio
        // Toolkit, which gives each play its own AudioObject.
        return item.audioObject;
    }

    // One music track at a time; it plays until stopped or replaced.
    public static AudioObject PlayMusic(string audioID)
    {
        AudioController controller = Instance;
        if (controller._music != null) controller._playingUntil.Remove(controller._music);
        controller._music = audioID;
        AudioItem item = GetAudioItem(audioID);
        controller._playingUntil[audioID] = float.PositiveInfinity;
        Debug.Log("[Audio] music " + audioID + " volume " + VolumeOf(item));
        return item.audioObject;
    }

    public static bool Stop(string audioID)
    {
        AudioController controller = Instance;
        if (controller._music == audioID) controller._music = null;
        bool wasPlaying = IsPlaying(audioID);
        controller._playingUntil.Remove(audioID);
        if (wasPlaying) Debug.Log("[Audio] stop " + audioID);
        return wasPlaying;
    }

    public static bool IsPlaying(string audioID)
    {
        float until;
        return Instance._playingUntil.TryGetValue(audioID, out until) && Time.time < until;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        Instance._categoryVolumes[name] = volume;
        Debug.Log("[Audio] category " + name + " volume " + volume);
    }

    public static float GetCategoryVolume(string name)
    {
        float volume;
        return Instance._categoryVolumes.TryGetValue(name, out volume) ? volume : 1f;
    }

    public static void MuteSound(bool mute)
    {
        Instance._muted = mute;
        Debug.Log("[Audio] " + (mute ? "muted" : "unmuted"));
    }

    private static float VolumeOf(AudioItem item)
    {
        if (Instance._muted) return 0f;
        return item.volume * (item.category != null ? GetCategoryVolume(item.category) : 1f);
    }

    private void Update()
    {
        List<string> ended = new List<string>();
        foreach (KeyValuePair<string, float> playing in _playingUntil)
        {
            if (Time.time >= playing.Value) ended.Add(playing.Key);
        }
        foreach (string audioID in ended) _playingUntil.Remove(audioID);
    }

    private void OnDestroy()
    {
        if (_instance == this) _instance = null;
    }
}
