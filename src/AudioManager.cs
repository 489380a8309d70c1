/*
 * Keeps one persistent audio player that plays background music and sound effects through three
 * AudioSources. The first instance survives scene loads and any later one destroys itself, so
 * callers go through Instance. Music requests only record the wanted track in nextBgm.
 * PlayCurrentBGM switches the clip and plays only when music is on and the track differs from
 * currBGM, so repeated requests don't restart it. Effects go through PlayEffect, or
 * PlayEffectPitch for the pitched source, and both are skipped while playEffect is off.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    [SerializeField]
    AudioSource bgmPlayer;
    [SerializeField]
    AudioSource effectPlayer;
    [SerializeField]
    AudioSource pitchedPlayer;
    [SerializeField]
    AudioClip lobbyBgm;
    [SerializeField]
    AudioClip mainBgm;
    [SerializeField]
    AudioClip primeBgm;
    [SerializeField]
    AudioClip uiBtnClick;
    [SerializeField]
    AudioClip gameClear;
    [SerializeField]
    AudioClip gameFail;
    [SerializeField]
    AudioClip lobbyBtnclick;
    [SerializeField]
    AudioClip truckReceive;
    [SerializeField]
    AudioClip truckGive;
    [SerializeField]
    AudioClip roadDraw;
    [SerializeField]
    AudioClip resourceMix;
    [SerializeField]
    AudioClip doorSFX;
    [SerializeField]
    AudioClip greenBuild;
    [SerializeField]
    AudioClip yellowBuild;
    [SerializeField]
    AudioClip redBuild;
    [SerializeField]
    AudioClip whiteBuild;
    [SerializeField]
    AudioClip patchGrass;
    [SerializeField]
    AudioClip nextStage;
    [SerializeField]
    AudioClip ChapterOpen;
    [SerializeField]
    AudioClip RobotLandingFire;
    [SerializeField]
    AudioClip RobotLandingFireBackward;
    enum BGMType
    {
        Lobby,
        Main,
        Prime,
        None,
    }
    public static AudioManager Instance { get; private set; }
    /// <summary>
    /// nextBgm is the track last asked for and currBGM the one last started; None in currBGM means
    /// nothing is counted as playing.
    /// </summary>
    BGMType nextBgm = BGMType.None;
    BGMType currBGM = BGMType.None;
    public bool playBGM = true;
    public bool playEffect = true;

    private void Awake()
    {
        // A copy arriving with a later scene destroys itself, leaving the existing instance and
        // its music untouched.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }
    void Start()
    {
        PlayLobbyBGM();
    }
    public void ToggleBGM()
    {
        playBGM = !playBGM;
        SetObjActives();
        if (!playBGM)
        {
            // Clearing currBGM makes the next PlayCurrentBGM treat the track as new. Turning music
            // back on therefore restarts nextBgm, including any track asked for while music was
            // off.
            currBGM = BGMType.None;
        }
        PlayCurrentBGM();
    }
    void PlayCurrentBGM()
    {
        if (!playBGM)
        {
            return;
        }
        if (nextBgm == currBGM)
        {
            return;
        }
        switch (nextBgm)
        {

            case BGMType.Lobby:
                bgmPlayer.clip = lobbyBgm;
                break;
            case BGMType.Main:
                bgmPlayer.clip = mainBgm;
                break;
            case BGMType.Prime:
                bgmPlayer.clip = primeBgm;
                break;
        }
        currBGM = nextBgm;
        bgmPlayer.Play();
    }
    public void ToggleEffect()
    {
        playEffect = !playEffect;
        SetObjActives();
    }
    public void SetObjActives()
    {
        // Only the music and effect sources are toggled here; the pitched source stays enabled and
        // is gated by playEffect alone.
        bgmPlayer.enabled = playBGM;
        effectPlayer.enabled = playEffect;
    }
    public void PlayLobbyBGM()
    {
        nextBgm = BGMType.Lobby;
        PlayCurrentBGM();
    }
    public void PlayMainBGM()
    {
        nextBgm = BGMType.Main;
        PlayCurrentBGM();
    }
    public void PlayPrimeBGM()
    {
        nextBgm = BGMType.Prime;
        PlayCurrentBGM();
    }
    public void PlayUIButtonClick()
    {
        PlayEffect(uiBtnClick);
    }
    public void PlayGameClear()
    {
        PlayEffect(gameClear);
    }
    public void PlayGameFail()
    {
        PlayEffect(gameFail);
    }
    public void PlayLobbyButtonClick()
    {
        PlayEffect(lobbyBtnclick);
    }
    public void PlayTruckReceive()
    {
        PlayEffect(truckReceive);
    }
    public void PlayTruckGive()
    {
        PlayEffect(truckGive);
    }
    public void PlayTruckMix()
    {
        PlayEffect(resourceMix);
    }
    public void PlayDrawRoad()
    {
        PlayEffect(roadDraw);
    }
    public void PlayDoorSFX()
    {
        PlayEffect(doorSFX);
    }
    public void PlayGreenBuilding()
    {
        PlayEffect(greenBuild);
    }
    public void PlayWhiteBuilding()
    {
        PlayEffect(whiteBuild);
    }
    public void PlayYellowBuilding()
    {
        PlayEffect(yellowBuild);
    }
    public void PlayRedBuilding()
    {
        PlayEffect(redBuild);
    }
    public void PlayNextStage()
    {
        PlayEffect(nextStage);
    }
    public void PlayFlipSound(float pitch = 1.0f)
    {
        PlayEffectPitch(patchGrass, pitch);
    }
    public void PlayChapterOpen()
    {
        PlayEffect(ChapterOpen);
    }
    public void PlayRobotLanding()
    {
        PlayEffect(RobotLandingFire);
    }
    public void PlayRobotLaunch()
    {
        PlayEffect(RobotLandingFireBackward);
    }
    void PlayEffect(AudioClip clip)
    {
        if (!playEffect)
        {
            return;
        }
        // PlayOneShot lets effects overlap on the shared source instead of cutting each other off.
        effectPlayer.PlayOneShot(clip);

    }
    void PlayEffectPitch(AudioClip clip, float pitch = 1.0f)
    {
        if (!playEffect)
        {
            return;
        }
        // Stopping first cuts off any earlier pitched sound. The pitch is set on the source so it
        // applies to this shot: 1.2 plays the clip faster and higher.
        pitchedPlayer.Stop();
        pitchedPlayer.pitch = pitch;
        pitchedPlayer.PlayOneShot(clip);
    }  
}
