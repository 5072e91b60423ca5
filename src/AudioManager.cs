/*
 * Plays the game's audio on three sources on one object: a looping music source, an effects source
 * that layers one-shot clips, and a voice source that plays one line at a time. Music and effect
 * clips are loaded by path under Music/ and Effects/. Voice goes through Speak, which plays the
 * clip cached for a key or asks RequestHandler for speech; FetchSpeech then downloads it, caches
 * and plays it, and asks the server to delete the file. The speechRequested flag ties the two
 * together: Speak sets it, and the error callback or the finished download clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music, sound effects and the spoken voice lines, kept across scene loads. Clips come from
/// Resources/Audio. Voice lines speak the same text the screen shows (Copy): the server turns the
/// text into an audio file (text to speech), which is fetched once per key, played, and then
/// deleted on the server.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    /// <summary>
    /// Each channel has its own source, so stopping the voice or the effects leaves the music
    /// playing.
    /// </summary>
    private AudioSource music;
    private AudioSource effects;
    private AudioSource voice;

    /// <summary>
    /// Clips are keyed by the caller's key, not by the text. A key already cached plays its stored
    /// clip even when the text passed with it differs.
    /// </summary>
    private readonly Dictionary<string, AudioClip> spokenClips = new Dictionary<string, AudioClip>();
    // RequestHandler keeps a single pair of text-to-speech callbacks, so one request at a time.
    private bool speechRequested;

    public override void Awake()
    {
        base.Awake();
        music = gameObject.AddComponent<AudioSource>();
        // Only music loops; effects and voice play once.
        music.loop = true;
        effects = gameObject.AddComponent<AudioSource>();
        voice = gameObject.AddComponent<AudioSource>();
    }

    AudioClip Clip(string path)
    {
        return Resources.Load<AudioClip>("Audio/" + path);
    }

    void PlaySong(string name)
    {
        AudioClip song = Clip("Music/" + name);
        // A request for the song already loaded returns here, so calling it again does not restart
        // the track.
        if (music.clip == song)
            return;
        music.clip = song;
        music.Play();
    }

    void PlayEffect(string name)
    {
        // PlayOneShot overlaps clips rather than replacing them; StopEffects cuts all of them.
        effects.PlayOneShot(Clip("Effects/" + name));
    }

    void PlayVoice(AudioClip clip)
    {
        // Stopping first makes a new line replace the one being spoken instead of waiting for it.
        voice.Stop();
        voice.clip = clip;
        voice.Play();
    }

    void Speak(string text)
    {
        Speak(text, text);
    }

    void Speak(string text, string key)
    {
        AudioClip clip;
        // Empty text returns before the cache lookup, so it never plays or requests anything.
        if (string.IsNullOrEmpty(text))
            return;
        if (spokenClips.TryGetValue(key, out clip))
        {
            PlayVoice(clip);
            return;
        }
        // While a request is pending, any uncached line is dropped, not queued. A cached line
        // still plays at once.
        if (speechRequested)
            return;
        speechRequested = true;
        // Spanish maps to "es"; every other language maps to "en".
        string language = LocalizationManager.Instance.CurrentSelectLangauageType == LanguageType.SPANISH ? "es" : "en";
        RequestHandler.Instance.LoadAudioFromAWSPolly(language, text,
            (url, fileName) => { StartCoroutine(FetchSpeech(url, fileName, key)); },
            error => { speechRequested = false; Debug.LogWarning("Text to speech failed: " + error); });
    }

    IEnumerator FetchSpeech(string url, string fileName, string key)
    {
        WWW download = new WWW(url);
        yield return download;
        // The flag is cleared whether or not the download failed, so the next uncached line can
        // request again.
        speechRequested = false;
        // On an error nothing is cached, so the same key is requested again the next time it is
        // spoken.
        if (download.error == null)
        {
            AudioClip clip = new AudioClip();
            clip.name = fileName;
            spokenClips[key] = clip;
            PlayVoice(clip);
        }
        // The server file is deleted on success and on failure alike.
        RequestHandler.Instance.DeleteTextToSpeechAudioFile(fileName);
    }

    // Music
    public void PlayGameSong(GameType gameType) { PlaySong(gameType.ToString()); }
    public void SkipToThemeDrop() { PlaySong("Theme"); }

    // Effects
    public void StopEffects() { effects.Stop(); }
    public void PlayLoading() { PlayEffect("Loading"); }
    public void PlaySuccess() { PlayEffect("Success"); }
    public void PlayFailure() { PlayEffect("Failure"); }
    public void PlaySmallSuccess() { PlayEffect("SmallSuccess"); }
    public void PlayGameSmallFailure() { PlayEffect("SmallFailure"); }
    public void PlayGameLargeFailure() { PlayEffect("LargeFailure"); }
    /// <summary>
    /// Random.Range with ints excludes its upper bound, so this picks Click1, Click2 or Click3.
    /// Mallet uses the same range.
    /// </summary>
    public void PlayRandomClick() { PlayEffect("Click" + Random.Range(1, 4)); }
    public void PlayGameRandomMallet() { PlayEffect("Mallet" + Random.Range(1, 4)); }
    // The streak level is the streak percent in quarters, 0 to 4.
    public void PlayGameStreak(int level) { PlayEffect("Streak" + Mathf.Clamp(level, 0, 4)); }
    public void PlayCountdown3() { PlayEffect("Countdown3"); }
    public void PlayCountdown2() { PlayEffect("Countdown2"); }
    public void PlayCountdown1() { PlayEffect("Countdown1"); }
    public void PlayCountdownGo() { PlayEffect("CountdownGo"); }

    // Voice
    public void StopVoice() { voice.Stop(); }
    /// <summary>
    /// The text doubles as its own key, so each distinct script is fetched once and then replayed
    /// from the cache.
    /// </summary>
    public void ArticulateProblem(Problem problem) { Speak(problem.AWSPollyScript()); }
    /// <summary>
    /// A key the caller reuses keeps the first clip fetched for it, even if later calls pass
    /// different text.
    /// </summary>
    public void PlayIndicator(string text, string key) { Speak(text, key); }
    public void PlayAnnouncement(string text, string key) { Speak(text, key); }
    public void Intro() { Speak(Copy.Intro()); }
    public void WalkthroughMission() { Speak(Copy.WalkthroughMission()); }
    public void WalkthroughAgent() { Speak(Copy.WalkthroughAgent()); }
    public void WalkthroughProgress() { Speak(Copy.WalkthroughProgress()); }
    public void AdditionLevel2Welcome() { Speak(Copy.AdditionLevel2Welcome()); }
    public void AdditionLevel3Welcome() { Speak(Copy.AdditionLevel3Welcome()); }
    public void SubtractionLevel1Welcome() { Speak(Copy.SubtractionLevel1Welcome()); }
    public void SubtractionLevel2Welcome() { Speak(Copy.SubtractionLevel2Welcome()); }
    public void SubtractionLevel3Welcome() { Speak(Copy.SubtractionLevel3Welcome()); }
    public void MultiplicationLevel1Welcome() { Speak(Copy.MultiplicationLevel1Welcome()); }
    public void MultiplicationLevel2Welcome() { Speak(Copy.MultiplicationLevel2Welcome()); }
    public void MultiplicationLevel3Welcome() { Speak(Copy.MultiplicationLevel3Welcome()); }
    public void DivisionLevel1Welcome() { Speak(Copy.DivisionLevel1Welcome()); }
    public void DivisionLevel2Welcome() { Speak(Copy.DivisionLevel2Welcome()); }
    public void DivisionLevel3Welcome() { Speak(Copy.DivisionLevel3Welcome()); }
    public void GameCompleted() { Speak(Copy.GameCompleted()); }
    public void DefenderWelcome() { Speak(Copy.DefenderWelcome()); }
    public void RacerEnd() { Speak(Copy.RacerEnd()); }
    public void LearningCardWelcome() { Speak(Copy.LearningCardWelcome()); }
    public void PreTestWelcome(string numberOfProblems) { Speak(Copy.PreTestWelcome(numberOfProblems)); }
    public void PostTestWelcome(string procedure, string level) { Speak(Copy.PostTestWelcome(procedure, level)); }
    public void PreTestPerfect(string procedure, string level) { Speak(Copy.PreTestPerfect(procedure, level)); }
    public void PreTestFailed(string procedure, string level) { Speak(Copy.PreTestFailed(procedure, level)); }
    public void PostTestPerfect(string procedure, string level) { Speak(Copy.PostTestPerfect(procedure, level)); }
    public void PostTestFailed() { Speak(Copy.PostTestFailed()); }
}
