using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	// audio source for sounds
	private const int MAX_SOUNDS = 7;
	protected AudioSource[] audioSources = new AudioSource[MAX_SOUNDS];

	// last sound played
	protected AudioClip lastSoundPlayed;
	protected int lastSoundTimer;

	// current sound index
	protected int indexSound = 0;

	// the music audiosource
	protected AudioSource musicAudioSource;
	private float musicCurrentVolume = 1.0f;
	private bool musicFadingOut = false;
	private float musicTargetVolume = 1.0f;
	private float musicVolumeChangeValue = 0.15f;
	public bool musicIsPlaying = false;
	// the music last asked for, even while music is off
	public string lastMusicAsked;
	
	public static SoundManager instance;

	public int musicEnabled = 1;
	public int sfxEnabled = 1;
	
	// A dictionary to hold our music clips
	public Dictionary<string, AudioClip> musics = new Dictionary<string, AudioClip>();
	// A dictionary to hold our sound clips
	public Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
	
	private int voiceTimer = 0;
	
	// These structures house together information about an audio clip
	// I've set these up as public so they will be easy to edit in the inspector
	[System.Serializable]
	public class SOUND {
		public string name;
		public AudioClip clip;
	}

	// Here we have declared some arrays of our structures so we can use multiple clips
	// As well as edit our clips within the inspector.
	public SOUND[] musicNames;
	public SOUND[] soundNames;
	public static SoundManager getInstance ()
	{
#if UNITY_EDITOR
        if(instance == null)
        {
            GameObject go = GameObject.Find("soundManager");
            
            if (go != null) {
                instance = go.GetComponent<SoundManager>();
            }else {	
                GameObject soundManager = (GameObject)Instantiate(Resources.Load("sound manager"),Vector3.zero,Quaternion.identity);
                instance = soundManager.GetComponent<SoundManager>();
            }
        }
#else
		if (instance == null) {
			Object soundManagerPrefab = Resources.Load ("sound manager");
			GameObject soundManager = (GameObject)Instantiate (soundManagerPrefab);
			instance = soundManager.GetComponent<SoundManager>();
		}
#endif
		return instance;
	}

	void Awake()
	{

        if (instance)
        {
            Destroy(this.gameObject);
            return;
        }
		
		if( PlayerPrefs.HasKey("music enabled") == false ){
			musicEnabled = 1;
		}else{
			musicEnabled = PlayerPrefs.GetInt("music enabled");
		}
		
		if( PlayerPrefs.HasKey("sfx enabled") == false ){
			sfxEnabled = 1;
		}else{
			sfxEnabled = PlayerPrefs.GetInt("sfx enabled");
		}

		instance = this;
		
		//Create some AudioSources
		for (int i = 0; i < MAX_SOUNDS; i++)
		{
			audioSources[i] = gameObject.AddComponent<AudioSource>();
		}
		
		
		
		musicAudioSource = gameObject.AddComponent<AudioSource>();

		
		
		 // Cycle through the music clips we defined and add them to our 'musics' dictionary.
		for(int i=0; i<musicNames.Length; i++)
		{
			musics.Add(musicNames[i].name, musicNames[i].clip);
		}
		
		
		// Cycle through the clips we defined and add them to our 'sounds' dictionary.
		for(int i=0; i<soundNames.Length; i++)
		{
			if(soundNames[i].clip != null) 
			{
				sounds.Add(soundNames[i].name, soundNames[i].clip);
			}
		}

		DontDestroyOnLoad(gameObject);
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		lastSoundTimer++;
		if( musicFadingOut == true )
		{
			if( musicCurrentVolume <= musicTargetVolume )
			{
				musicCurrentVolume += musicVolumeChangeValue;
				if( musicCurrentVolume >= musicTargetVolume)
				{
					musicCurrentVolume = musicTargetVolume;
					musicFadingOut = false;
				}
			}
			else if( musicCurrentVolume > musicTargetVolume )
			{
				musicCurrentVolume -= musicVolumeChangeValue;
				if( musicCurrentVolume <= musicTargetVolume)
				{
					musicCurrentVolume = musicTargetVolume;
					musicFadingOut = false;
				}
			}
			musicAudioSource.volume = musicCurrentVolume;
		}
		
		voiceTimer--;
		
		if( voiceTimer < 0 ){
			voiceTimer = 0;
		}
	}
	
	public void playVoice(string clipName, float v, int duration){
		if( voiceTimer > 0 ){
			return;
		}
		
		voiceTimer = duration;
	}
	
	public void playSound (string clipName, float v = 0.7f, bool loop = false)
	{	
		if (sfxEnabled == 0)
		{
			return;
		}
		
		if( GameServices.IsAdDisplayed() == true ){
			return;
		}
		if (!sounds.ContainsKey(clipName))
		{
			return;
		}
		// Set the clip and play the sound
		AudioClip clip = sounds[clipName];
		if( clip == lastSoundPlayed && lastSoundTimer < 8){
			return;
		}
		
		audioSources[indexSound].volume = v;
		audioSources[indexSound].clip = clip;
		audioSources[indexSound].loop = loop;
		audioSources[indexSound].Play();
		lastSoundPlayed = clip;
		lastSoundTimer = 0;
		indexSound ++;
		indexSound %= MAX_SOUNDS;
	}
	 
	public void stopSound (string clipName)
	{
		if (!sounds.ContainsKey(clipName))
		{
			return;
		}
		AudioClip comparisonClip = sounds[clipName];
		
		for (int i = 0; i < MAX_SOUNDS; i++)
		{
			if (audioSources[i].clip == comparisonClip)
			{
				audioSources[i].Stop();
				audioSources[i].clip = null;
			}
		}
	}

	public bool playMusic(string musicName, float v = 0.9f, float startTime = 0)
	{
		lastMusicAsked = musicName;
		if (musicEnabled == 0)
		{
			return false;
		}
		if (!musics.ContainsKey(musicName))
		{
			return false;
		}
		AudioClip newMusicClip = musics[musicName];

		musicCurrentVolume = v;
		musicAudioSource.volume = musicCurrentVolume;
		if (musicIsPlaying && newMusicClip == musicAudioSource.clip)
		{
			return false;
		}

		musicAudioSource.clip = newMusicClip;
		musicAudioSource.loop = true;
		if( startTime > 0 )
		{
			musicAudioSource.time = startTime;
		}
		
		musicAudioSource.Play();
		musicIsPlaying = true;
		
		musicFadingOut = false;
		
		return true;
	}
	
	public void stopMusic()
	{
		if (musicEnabled == 0)
		{
			return;
		}
		musicCurrentVolume = 0;
		musicFadingOut = false;
		musicIsPlaying = false;
		musicAudioSource.volume = musicCurrentVolume;
	}

	public bool fadeOutMusic(float target = 0, float changeValue = 0.15f)
	{
		if (musicEnabled == 0)
		{
			return false;
		}
		if( musicIsPlaying == false ){
			return false;
		}
		if( musicFadingOut == false ){
			musicFadingOut = true;
			musicTargetVolume = target;
			musicVolumeChangeValue = changeValue;
		}
		return true;
	}
	
	public void addReverbFilter()
	{
		Camera.main.gameObject.AddComponent<AudioReverbFilter>();
		Camera.main.gameObject.GetComponent<AudioReverbFilter>().decayTime = 4.0f;
		Camera.main.gameObject.GetComponent<AudioReverbFilter>().reverbLevel = 180;
	}
	
	public void removeReverbFilter()
	{
		Destroy(Camera.main.gameObject.GetComponent<AudioReverbFilter>());
	}
}
