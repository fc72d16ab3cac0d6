using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named sounds, each on its own AudioSource under this object. The clips are blank placeholders
/// of one second, named after the sound.
/// </summary>
public class MgrAudio : MonoBehaviour
{
    private readonly Dictionary<string, List<AudioSource>> sounds = new Dictionary<string, List<AudioSource>>();

    /// <summary>
    /// Starts the sound, unless one of that name is already playing: then that one is returned.
    /// </summary>
    public AudioSource Play(string name, bool loop = false, float volume = 1f, float pitch = 1f)
    {
        foreach (var source in Sources(name))
        {
            if (source.isPlaying)
                return source;
        }
        return StartSound(name, loop, volume, pitch);
    }

    /// <summary>
    /// Always starts another source of the sound, beside any that play.
    /// </summary>
    public AudioSource MultPlay(string name, float volume = 1f, float pitch = 1f)
    {
        return StartSound(name, false, volume, pitch);
    }

    /// <summary>
    /// Stops and removes every source of the sound after fadeTime seconds, lowering their volume
    /// meanwhile when fadeVolume is set.
    /// </summary>
    public void DestroyAudio(string name, float fadeTime = 0f, bool fadeVolume = true)
    {
        List<AudioSource> list = Sources(name);
        sounds.Remove(name);
        if (fadeTime <= 0f)
        {
            foreach (var source in list)
                RemoveSource(source);
            return;
        }
        StartCoroutine(FadeAndRemove(list, fadeTime, fadeVolume));
    }

    public bool IsPlaying(string name)
    {
        return Sources(name).Exists(s => s.isPlaying);
    }

    private IEnumerator FadeAndRemove(List<AudioSource> list, float fadeTime, bool fadeVolume)
    {
        for (float t = 0; t < fadeTime; t += Time.deltaTime)
        {
            if (fadeVolume)
                list.ForEach(s => s.volume = Mathf.Lerp(s.volume, 0f, Time.deltaTime / (fadeTime - t)));
            yield return null;
        }
        foreach (var source in list)
            RemoveSource(source);
    }

    private List<AudioSource> Sources(string name)
    {
        if (!sounds.TryGetValue(name, out var list))
            return new List<AudioSource>();
        // Sources of one-shot sounds that have ended are dropped here.
        list.RemoveAll(s => { if (s.isPlaying) return false; Destroy(s.gameObject); return true; });
        return list;
    }

    private AudioSource StartSound(string name, bool loop, float volume, float pitch)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(transform);
        AudioSource source = obj.AddComponent<AudioSource>();
        source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
        source.loop = loop;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();
        if (!sounds.ContainsKey(name))
            sounds[name] = new List<AudioSource>();
        sounds[name].Add(source);
        return source;
    }

    private void RemoveSource(AudioSource source)
    {
        if (!source)
            return;
        source.Stop();
        Destroy(source.gameObject);
    }
}
