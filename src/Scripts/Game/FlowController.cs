/*
 * Persistent game controller that survives scene loads and keeps a single instance. It loads and
 * saves cross-game universe data and reads player preferences for volume, speed and brightness. It
 * tracks windowed resolution for fullscreen toggles, feeds elapsed time to the game outside the
 * main menu, and starts new or saved games. Music runs on two audio sources: ChangeSong starts the
 * next clip silent on the idle source, FadeMusic crossfades and makes it current, and PlayList
 * picks another song when the current one ends.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlowController : MonoBehaviour
{
    /// <summary>
    /// Index (0 or 1) of the audible music source, or -1 when none has played yet.
    /// </summary>
    private int m_currentSource = -1;
    /// <summary>
    /// Source being faded in, or -1 when no crossfade is pending.
    /// </summary>
    private int m_nextSource = -1;

    // Atlas
    public AnimatedTextureAtlas WorldTextures;

	public Camera MainMenuCamera;
    public Camera AdventureCamera;
    public Camera TownCamera;
    public Camera WorldCamera;
    public GameWorldSettings WorldSettings;

    public bool LoadGame = false;
    public bool AutoSave;
    public int SaveSlot = -1;

    public static FlowController Instance { get; private set; }

    public static float Brightness;

    public static float SoundVolume = 1f;
    private static float m_musicVolume = 1f;
    public static float MovementSpeed = 1f;
    public static float CombatSpeed = 1f;

    public static float MusicVolume
    {
        get { return m_musicVolume; }
        set
        {
            m_musicVolume = value;
            // Only the current source is updated here. A source that is fading in gets its volume
            // from the next FadeMusic step.
            if ((null != Instance) && (Instance.m_currentSource != -1))
            {
                Instance.m_audioSources[Instance.m_currentSource].volume = m_musicVolume;
            }
        }
    }

	private bool m_fullScreen = false;
	private Point m_resolution;

	public class UniverseData
	{
        public List<StatsDB> WizardStats = new List<StatsDB>();

        public UniverseData()
        {

        }

        /// <summary>
        /// Makes one empty StatsDB per wizard type, so the list has one entry for each type.
        /// </summary>
        public void Create()
        {
            WizardStats = new List<StatsDB>();

            for (int i = 0; i < WizardType.GetWizards().Length; ++i)
            {
                WizardStats.Add(new StatsDB());
            }
        }
	}

    public UniverseData Universe;

    private AudioSource[] m_audioSources;

    private void Awake()
    {
		// A second controller destroys its game object, so only the first one persists.
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			Instance = this;
			LoadUniverseData();

			m_audioSources = new AudioSource[2];
			m_audioSources[0] = gameObject.AddComponent<AudioSource>();
			m_audioSources[1] = gameObject.AddComponent<AudioSource>();
			m_currentSource = -1;

            WorldSettings = new GameWorldSettings();
            WorldSettings.Id = 1811308758;
            WorldSettings.WorldSize = GameWorldSize.Normal;

			UnityEngine.Object.DontDestroyOnLoad(gameObject);

			SoundVolume = 1.0f;
			// Set after the sources exist and while m_currentSource is -1, so the setter touches
			// no source yet.
			MusicVolume = 1.0f;
			if (PlayerPrefs.HasKey("MusicVolume"))
			{
				MusicVolume = PlayerPrefs.GetFloat("MusicVolume");
			}
			if (PlayerPrefs.HasKey("SoundVolume"))
			{
				SoundVolume = PlayerPrefs.GetFloat("SoundVolume");
			}

			AudioListener.volume = 1f;

			// Migrates an older single Volume key by multiplying it into both volumes and then
			// deleting it; Volume 0.5 with MusicVolume 0.8 stores 0.4. Without the key the factor
			// is 1, and both values are just written back.
			float oldVol = 1f;
			if (PlayerPrefs.HasKey("Volume"))
			{
				oldVol = PlayerPrefs.GetFloat("Volume");
				PlayerPrefs.DeleteKey("Volume");
			}

			MusicVolume *= oldVol;
			PlayerPrefs.SetFloat("MusicVolume", MusicVolume);

			SoundVolume *= oldVol;
			PlayerPrefs.SetFloat("SoundVolume", SoundVolume);

			if (PlayerPrefs.HasKey("MovementSpeed"))
			{
				MovementSpeed = PlayerPrefs.GetFloat("MovementSpeed");
			}
			if (PlayerPrefs.HasKey("CombatSpeed"))
			{
				CombatSpeed = PlayerPrefs.GetFloat("CombatSpeed");
			}
			if (PlayerPrefs.HasKey("Brightness"))
			{
				Brightness = PlayerPrefs.GetFloat("Brightness");
			}

			StartCoroutine("PlayList");

			m_fullScreen = Screen.fullScreen;
        }
    }

    private void Start()
    {
        GameObject go = GameObject.Find("Text Version");
        if (null != go)
        {
            go.GetComponent<TextMesh>().text = "Version " + GetComponent<GoogleAnalytics>().AppVersion;
        }

        GoogleAnalytics.LogEvent("launch", Application.platform.ToString());

        WorldObjectType.BindToTileset(WorldTextures);
    }

    private void Update()
    {
		if (!Screen.fullScreen)
		{
			// While windowed, the display resolution is recorded each frame. On a switch to
			// fullscreen that resolution is applied, and m_fullScreen then follows the new state.
			m_resolution = new Point(Screen.currentResolution.width, Screen.currentResolution.height);
		}

		if (Screen.fullScreen != m_fullScreen)
		{
			if (!m_fullScreen)
			{
				Screen.SetResolution(m_resolution.X, m_resolution.Y, Screen.fullScreen);
			}
			m_fullScreen = !m_fullScreen;
		}

        if (Game.CurrentMode != GameMode.MainMenu)
        {
            // Game time only advances outside the main menu.
            Game.TimeElapsed(Time.deltaTime);
        }
    }

    public static List<StatsDB> WizardStats { get { return Instance.Universe.WizardStats; } }

    public void SaveUniverseData()
    {
        // A relative path, so the file is placed in the process's working directory.
        string fileName = "hoblcfg";

        try
        {
            using (MemoryStream saveStream = new MemoryStream())
            {
                // Serialised to memory first, so a serialisation error is caught before the file
                // is opened and truncated.
                XMLSerializer.SerializeObject(saveStream, Universe);

                using (StreamWriter sw = new StreamWriter(fileName))
                {
                    byte[] data = saveStream.ToArray();
                    string xmlData = System.Text.Encoding.UTF8.GetString(data);

                    sw.Write(xmlData);
                    sw.Flush();
                    sw.Close();
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void LoadUniverseData()
    {
        string fileName = "hoblcfg";

        // A fresh default is built first, so Universe is never null when the file is missing. It
        // is built again after any read or parse error.
        Universe = new UniverseData();
        Universe.Create();

        try
        {
            if (!File.Exists(fileName))
                return;

            using (StreamReader sr = new StreamReader(fileName))
            {
                string xmlData = sr.ReadToEnd();
                Universe = XMLSerializer.DeserializeObject<UniverseData>(xmlData);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);

            Universe = new UniverseData();
            Universe.Create();
        }
    }

    private void ChooseNextSong()
    {
        int song = 0;
        do
        {
            // Picks an index from the clock: at 537 ms with 4 songs, 53 % 4 = 1. With more than
            // one song it retries until the pick differs from the last one. An empty list throws
            // DivideByZeroException.
            song = (DateTime.Now.Millisecond / 10) % m_songs.Count;
        }
        while ((m_songs.Count > 1) && (m_lastSong == song));
        m_lastSong = song;

        ChangeSong(m_songs[song]);
    }

    public void PlayMusic(AudioClip music)
    {
        m_songs = new List<AudioClip>();
        m_songs.Add(music);
        // Reset so the first pick from a new list is never rejected as a repeat.
        m_lastSong = -1;
        ChooseNextSong();
    }

    public void PlayMusic(AudioClip[] music)
    {
        m_songs = new List<AudioClip>(music);
        m_lastSong = -1;

        ChooseNextSong();
    }

    List<AudioClip> m_songs;
    int m_lastSong = -1;

    void ChangeSong(AudioClip music)
    {
        Debug.Log("Play Clip " + music);
        Debug.Log("CUR " + m_currentSource + " NXT " + m_nextSource);
        // Reuses a pending next source while a fade is still running, replacing its clip.
        // Otherwise it takes the source other than the current one (0 and 1 alternate), or 0 on
        // first play.
        if (m_nextSource == -1)
        {
            if (m_currentSource != -1)
            {
                m_nextSource = (m_currentSource + 1) % 2;
            }
            else
            {
                m_nextSource = 0;
            }
        }
        Debug.Log("CUR " + m_currentSource + " NXT " + m_nextSource);

        m_audioSources[m_nextSource].clip = music;
        // Not looped, so PlayList notices when the clip ends.
        m_audioSources[m_nextSource].loop = false;
        m_audioSources[m_nextSource].volume = 0f;

        m_audioSources[m_nextSource].Play();

        // Stops any running fade before restarting, so two fades never write volumes at once.
        StopCoroutine("FadeMusic");
        StartCoroutine("FadeMusic", 5.0f);
    }

    public bool IsMusicPlaying()
    {
        if (m_currentSource == -1)
            return false;
       
        return m_audioSources[m_currentSource].isPlaying;
    }

    public AudioClip CurrentSong()
    {
        if (m_currentSource == -1)
            return null;
        return m_audioSources[m_currentSource].clip;
    }

    IEnumerator PlayList()
    {
        yield return new WaitForSeconds(15f);

        while (true)
        {
            yield return new WaitForSeconds(1f);

            // Skips while fading, so the incoming source is not replaced before it becomes
            // current.
            if (!m_fading && (m_currentSource != -1) && (!m_audioSources[m_currentSource].isPlaying))
            {
                Debug.Log("SONG " + m_currentSource + " DONE");
                ChooseNextSong();
            }
        }
    }

    bool m_fading;

    IEnumerator FadeMusic(float fadeRate)
    {
        Debug.Log("FADING MUSIC");
        float timer = 0f;

        m_fading = true;
        while (timer < 1f)
        {
            // Each 0.1 s step adds frame time times fadeRate. At 60 fps with rate 5 that is about
            // 0.083 per step, so the fade takes about 12 steps.
            timer = Mathf.Clamp01(timer + Time.deltaTime * fadeRate);
            if (m_currentSource != -1)
            {
                m_audioSources[m_currentSource].volume = ((1f - timer) * MusicVolume);
            }

            m_audioSources[m_nextSource].volume = (timer * MusicVolume);

            yield return new WaitForSeconds(.1f);
        }
        // The swap happens only once the timer reaches 1, so m_currentSource names the old clip
        // for the whole fade.
        m_currentSource = m_nextSource;
        m_nextSource = -1;

        m_fading = false;

        Debug.Log("FADING DONE");
        StopCoroutine("FadeMusic");
    }

    [ContextMenu("Erase Save Games")]
    public void EraseSaveGames()
    {
        // Removes only these two preference keys.
        PlayerPrefs.DeleteKey("LastSave");
        PlayerPrefs.DeleteKey("LastSaveSlot");
    }

    [ContextMenu("Default Settings")]
    public void DefaultSettings()
    {
        // Resets movement speed only.
        MovementSpeed = 1f;
        PlayerPrefs.SetFloat("MovementSpeed", MovementSpeed);
    }

    public void StartGame()
    {
        // Start with pegasus Stables Off
        BuildingStables.HasPegasusStables = false;
        // Clears world data left from a previous game before loading or generating.
        if (null != WorldDB.Instance)
        {
            WorldDB.Instance.Reset();
        }

        if (LoadGame)
        {
            if (AutoSave)
            {
                // AutoSave picks the auto-save for SaveSlot; otherwise the normal save in that
                // slot is loaded.
                SaveLoadXml.LoadAutoSaveGame(SaveSlot);
            }
            else
            {
                SaveLoadXml.LoadGame(SaveSlot);
            }
        }
        else
        {
            Game.NewGame();
            Game.World.Generate(WorldSettings, WorldTextures);
            Game.SetMode(GameMode.World);
        }

        // Runs after either branch, so Game.World must be set by loading or by generation.
        GoogleAnalytics.LogEvent("game", LoadGame ? "load" : "new", Game.World.GenerationSettings.Id.ToString());
    }

    public static Coroutine RunCoroutine(IEnumerator routine)
    {
        // Needs Instance to be set by Awake; before that, the call throws NullReferenceException.
        return Instance.StartCoroutine(routine);
    }
}
