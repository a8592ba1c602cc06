using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class AudioPlayer : MonoBehaviour {
    public OpenSeeVRMDriver openSeeVRMDriver;
    public AudioSource audioSource;
    bool playing = false;
    float last = 0f;
    IEnumerator coroutine;

    /// <summary>
    /// Stops current audio first; lip sync switches to canned audio only once the file has loaded.
    /// </summary>
    public void Play(string filename)
    {
        audioSource.Stop();
        coroutine = LoadFile(filename);
        StartCoroutine(coroutine);
    }

    IEnumerator LoadFile(string filename)
    {
        string url = new System.Uri("file:///" + filename).AbsoluteUri;
        using (WWW www = new WWW(url))
        {
            yield return www;
            audioSource.clip = www.GetAudioClip();
            audioSource.clip.name = filename;
        }
        openSeeVRMDriver.useCanned = true;
        openSeeVRMDriver.initializeLipSync = true;
        playing = true;
        // Starting last at load time makes the first playback wait 3 seconds, e.g. loaded at 10,
        // plays after 13.
        last = Time.time;
    }

    // set up playback flags back to defaults
    public void Stop()
    {
        playing = false;
        StopAllCoroutines();
        openSeeVRMDriver.useCanned = false;
        openSeeVRMDriver.initializeLipSync = false;
        audioSource.Stop();
    }

    // If the audio clip isn't playing, then start it up again.
    // this is our way of looping. If playBack just finished, restart playback
    // after 3 seconds. This is useful for playing scratch track video to learn
    // lipsync visemes.
    void Update()
    {
        // Restarts after over 3 seconds of silence, since last is refreshed every frame the clip
        // is heard.
        if (playing && audioSource.clip.isReadyToPlay && ! audioSource.isPlaying && (Time.time > last + 3)) {
            audioSource.Stop();
            audioSource.Play();
        }

        // if playback has been stopped, but the audioSource is still playing, stop it.
        else if ( !playing && audioSource.isPlaying )
        {
            audioSource.Stop();
        }
        else if (playing && audioSource.isPlaying)
        {
            last = Time.time;
        }
    }
}
