/*
 * Drives a settings screen made of volume sliders and on/off switches. Start and OnHome copy the
 * stored values from GameManager into local fields and the UI, scaling volumes from 0–1 to 0–100.
 * Most handlers change only those local copies, with two exceptions: the gyro switch writes
 * through to GameManager at once, and the music slider changes playback volume live.
 * OnSaveSettings writes the local values back on the 0–1 scale and then runs OnHome, which reloads
 * them from GameManager. Leaving through OnHome alone therefore throws away unsaved changes and
 * restores the stored volume and playback.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
   
    public Slider backgroundMusicSlider, soundEffectSlider;
    public Text backgroundMusicText, soundEffectText;
    public Image imgBackgroundMusic, imgSoundEffects,imgGyroSensor;

    /// <summary>
    /// Slider positions on a 0–100 scale; GameManager keeps the same values as 0–1.
    /// </summary>
    private float currentBackgroundMusicValue, currentSoundEffectValue;
    private bool isBackgroundMusicOn, isSoundEffectOn,isGyroSensorOn;

    private MenuGameSceneManager sceneManager;
    private AudioManager backgroundAudioManager;

    /// <summary>
    /// Switch sprites loaded from Resources in Start; ChangeButtonImage depends on them being
    /// loaded.
    /// </summary>
    private Sprite spriteButtonOn, spriteButtonOff;

    private void Awake()
    {
       
    }

    void Start()
    {
        sceneManager = FindObjectOfType<MenuGameSceneManager>();
        backgroundAudioManager = FindObjectOfType<AudioManager>();
        spriteButtonOn = Resources.Load<Sprite>("UI/ic_on_switch");
        spriteButtonOff = Resources.Load<Sprite>("UI/ic_off_switch");

        AudioManager[] audioManagers = FindObjectsOfType<AudioManager>();
        // Picks the AudioManager whose id is 0, replacing the one found just above; when none
        // matches, the field ends up null.
        backgroundAudioManager = System.Array.Find<AudioManager>(audioManagers, audioManager=> audioManager.id == 0);
        currentBackgroundMusicValue = GameManager.Instance.BackgroundMusicValue * 100;
        currentSoundEffectValue = GameManager.Instance.SoundEffectValue * 100;
        isBackgroundMusicOn = GameManager.Instance.IsBackgroundMusicOn;
        isSoundEffectOn = GameManager.Instance.IsSoundEffectOn;
        isGyroSensorOn = GameManager.Instance.IsGyroSensorEnabled;
        ChangeButtonImage(isBackgroundMusicOn,imgBackgroundMusic);
        ChangeButtonImage(isSoundEffectOn, imgSoundEffects);
        ChangeButtonImage(isGyroSensorOn, imgGyroSensor);

        backgroundMusicSlider.value = currentBackgroundMusicValue;
        soundEffectSlider.value = currentSoundEffectValue;
        ManageSound(isBackgroundMusicOn, backgroundAudioManager);

    }

    private void OnEnable()
    {
       
    }

    
    public void OnBackgroundMusicValueChanged()
    {
        currentBackgroundMusicValue = backgroundMusicSlider.value;
        // The format "#0" rounds to a whole number, so 57.6 shows as "58 %".
        backgroundMusicText.text = currentBackgroundMusicValue.ToString("#0") + " %";
        // The new volume plays at once, before any save, on the 0–1 scale (slider 40 gives 0.4).
        backgroundAudioManager.ChangeVolume(currentBackgroundMusicValue / 100);
    }

    public void OnSoundEffectValueChanged()
    {
        currentSoundEffectValue = soundEffectSlider.value;
        // Unlike the music slider, this level is only kept for saving and not applied to any audio
        // here.
        soundEffectText.text = currentSoundEffectValue.ToString("#0") + " %";
    }

    public void ToggleBackgroundMusic()
    {
        isBackgroundMusicOn = !isBackgroundMusicOn;
        ChangeButtonImage(isBackgroundMusicOn, imgBackgroundMusic);
        // Starts or stops the music right away; OnHome undoes this unless it was saved first.
        ManageSound(isBackgroundMusicOn, backgroundAudioManager);
    }

    public void ToggleSoundEffect()
    {
        isSoundEffectOn = !isSoundEffectOn;
        ChangeButtonImage(isSoundEffectOn, imgSoundEffects);

    }

    public void ToggleGyroSensor()
    {
        isGyroSensorOn = !isGyroSensorOn;
        // The gyro flag is stored immediately, so it survives OnHome without a save.
        GameManager.Instance.IsGyroSensorEnabled = isGyroSensorOn;
        ChangeButtonImage(isGyroSensorOn, imgGyroSensor);
    }

    public void OnHome()
    {
        currentBackgroundMusicValue = GameManager.Instance.BackgroundMusicValue * 100;
        currentSoundEffectValue = GameManager.Instance.SoundEffectValue * 100;
        isBackgroundMusicOn = GameManager.Instance.IsBackgroundMusicOn;
        isSoundEffectOn = GameManager.Instance.IsSoundEffectOn;
        isGyroSensorOn = GameManager.Instance.IsGyroSensorEnabled;
        backgroundMusicSlider.value = currentBackgroundMusicValue;
        soundEffectSlider.value = currentSoundEffectValue;


        // Restores the stored volume, switch images and playback, so unsaved slider and toggle
        // changes are undone before returning to the menu.
        backgroundAudioManager.ChangeVolume(currentBackgroundMusicValue / 100);
        ChangeButtonImage(isBackgroundMusicOn, imgBackgroundMusic);
        ChangeButtonImage(isSoundEffectOn, imgSoundEffects);
        ChangeButtonImage(isGyroSensorOn, imgGyroSensor);
        ManageSound(isBackgroundMusicOn, backgroundAudioManager);
        sceneManager.BackToMainMenu();
    }

    public void OnSaveSettings()
    {
        // Converts back to the 0–1 scale; the gyro flag needs no write here because its toggle
        // already stored it.
        GameManager.Instance.BackgroundMusicValue = currentBackgroundMusicValue / 100;
        GameManager.Instance.SoundEffectValue = currentSoundEffectValue / 100;
        GameManager.Instance.IsBackgroundMusicOn = isBackgroundMusicOn;
        GameManager.Instance.IsSoundEffectOn = isSoundEffectOn;

        // OnHome reloads what was just written, so the UI and audio end up in the saved state.
        OnHome();
    }

    private void ChangeButtonImage(bool flag,Image image)
    {
        if (flag)
        {
            image.sprite = spriteButtonOn;
        }
        else
        {
            image.sprite = spriteButtonOff;
        }
    }

    /// <summary>
    /// Starts the background track only when it is not already playing, so switching music on never
    /// restarts it; otherwise stops it. The null check is on the parameter while the calls use the
    /// field, and every caller here passes that same field.
    /// </summary>
    private void ManageSound(bool flag, AudioManager audioManager)
    {
        if (audioManager != null)
        {
            if (flag)
            {
                if (!backgroundAudioManager.IsPlaying(AudioManager.SoundName.BackgroundMusic))
                {
                    backgroundAudioManager.Play(AudioManager.SoundName.BackgroundMusic, true);
                }
            }
            else
            {
                backgroundAudioManager.Stop(AudioManager.SoundName.BackgroundMusic);
            }
        }
    }
}
