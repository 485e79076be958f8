/*
 * Plays named clips from the sounds list through one AudioSource, as a scene singleton reached
 * through Instance. Random variants are looked up by name plus an underscore and a number.
 * PlayRandomSoundIfCan keeps a name from overlapping itself by locking it until the chosen clip's
 * length has passed, and every play call is skipped while isEnabled is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public List<AudioClip> sounds;
    private AudioSource audioSource;
    private bool isEnabled = true;

    private Dictionary<string, bool> allowedSounds = new Dictionary<string, bool>();

    private static SoundManager instance = null;
    public static SoundManager Instance => instance;

    public bool IsEnabled { get => isEnabled; set => isEnabled = value; }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            instance = this;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void SwitchSound(bool value)
    {
        isEnabled = value;
        // Stores the flag as "True" or "False" under the key "sound".
        PlayerPrefs.SetString("sound", isEnabled.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Linear search by clip name; an unknown name falls back to the first clip, so the list needs
    /// at least one entry.
    /// </summary>
    AudioClip GetClipByName(string clipName)
    {
        foreach (var clip in sounds)
        {
            if (clip.name == clipName)
                return clip;
        }
        return sounds[0];
    }

    public void PlayRandomSound(string name, int min, int max)
    {
        if(isEnabled)
        {
            // The int overload of Random.Range excludes its upper bound, hence max + 1: min 1 and
            // max 3 picks name_1, name_2 or name_3.
            var random = Random.Range(min, max + 1);
            audioSource.PlayOneShot(GetClipByName(name + "_" + random));
        }
    }

    public void PlayRandomSoundIfCan(string name, int min, int max)
    {
        // A name seen for the first time starts unlocked; Wait unlocks it again after the played
        // clip's length.
        if (!allowedSounds.ContainsKey(name))
        {
            allowedSounds.Add(name, true);
        }
        if (isEnabled && allowedSounds[name])
        {
            allowedSounds[name] = false;
            var random = Random.Range(min, max + 1);
            var clip = GetClipByName(name + "_" + random);
            audioSource.PlayOneShot(clip);
            StartCoroutine(Wait(clip.length, name));
        }
    }

    IEnumerator Wait(float time, string name)
    {
        yield return new WaitForSeconds(time);
        allowedSounds[name] = true;
    }

    public void PlayOneSound(string name)
    {
        if (isEnabled)
        {
            audioSource.PlayOneShot(GetClipByName(name));
        }
    }

    public void Play(string clipName)
    {
        if (isEnabled)
        {
            audioSource.clip = GetClipByName(clipName);
            audioSource.Play();
        }
    }

    public void Stop(string clipName)
    {
        if (audioSource.clip != null)
            if (audioSource.clip.name == clipName)
                audioSource.clip = null;
    }
}
