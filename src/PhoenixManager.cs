/*
 * Runs the emulator core and shows its output in a UI RawImage. Awake builds the core with key
 * maps, a video handler, a logger and the shared sound handler, then sets Unity's frame cap. In
 * the default threaded mode it also starts a worker that steps the core at 60 steps per second
 * under a lock. Start loads the game data and sets State to Playing, which both the worker and
 * Update wait for. Each Update copies the frame into a lazily made texture, passes gamepad state
 * to the core and shows timing text the worker writes.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using InControl;
using Phoenix.Machine.Genesis;
using Phoenix.Machine.Sound;

public class PhoenixManager : MonoBehaviour
{
	public RawImage mainTexture;
	public Text txtFPS;
	public bool isUsingPixelBoost;
    const int TARGET_FPS_HIGH = 60;
    const int TARGET_FPS_MED = 45;
    const int TARGET_FPS_LOW = 30;
    /// <summary>
    /// Unity's frame cap chosen in Awake; separate from PHOENIX_TARGET_FPS, which paces the worker
    /// thread.
    /// </summary>
    int WRAPPER_TARGET_FPS;

    private int PHOENIX_TARGET_FPS = 60;

	private Genesis genesis;
	public VideoOutputHandler videoHandler;
	private MachineLogger logger;
	
	private Texture2D curTexture;
	/// <summary>
	/// Held by the worker around each core step and by SaveGame, so a save never overlaps a step.
	/// </summary>
	private object lockPhoenixObj = new object();
    private bool usePhoenixThread = true;

	public int[] GetRawImgData()
	{
		return videoHandler.DATA;
	}

	// Inputs
	int[] KEY_DEFAULT_A = {
		(int)KeyCode.A, (int)KeyCode.S, (int)KeyCode.D,		// A, B, C
		(int)KeyCode.Q, (int)KeyCode.W,						// X, Y
		(int)KeyCode.E, (int)KeyCode.Return,                     // Z, Start
		(int)KeyCode.M,										// Mode
		(int)KeyCode.UpArrow, (int)KeyCode.DownArrow, (int)KeyCode.LeftArrow, (int)KeyCode.RightArrow		// Direction
	};
	int[] KEY_DEFAULT_B = {
		(int)KeyCode.Delete, (int)KeyCode.End, (int)KeyCode.PageDown,	// A, B, C
		(int)KeyCode.Insert, (int)KeyCode.Home, (int)KeyCode.PageUp,	// X, Y, Z
		(int)KeyCode.Keypad0, (int)KeyCode.KeypadMinus,					// Start, Mode
		(int)KeyCode.Keypad8, (int)KeyCode.Keypad2, (int)KeyCode.Keypad4, (int)KeyCode.Keypad6		// Direction
	};
	
	public enum ConsoleState
	{
		Idle, Initing, Playing, Pausing, Shutdowning
	}

	public PhoenixManager.ConsoleState State { get; internal set; }
	
	// Thread Update for Genesis
	private bool phoenixThreadShouldStop = false;
	private Thread phoenixThread;
	private bool isPaused;
	private GameManager gameManager;

	/// <summary>
	/// Returns 30 when the graphics device string names OpenGL ES 1.0, 1.1, 2.0 or 3.0, and 60
	/// otherwise.
	/// </summary>
	public int GetCappedFPS()
	{
		bool isOpenGLES = SystemInfo.graphicsDeviceVersion.Contains ("OpenGL ES 1.0") ||
			 SystemInfo.graphicsDeviceVersion.Contains ("OpenGL ES 1.1") ||
			 SystemInfo.graphicsDeviceVersion.Contains ("OpenGL ES 2.0") ||
			 SystemInfo.graphicsDeviceVersion.Contains ("OpenGL ES 3.0");

        return (isOpenGLES) ? TARGET_FPS_LOW : TARGET_FPS_HIGH;
	}

	[Inject] private GameInputController inputController;

    [Inject] private SaveManager saveManager;

	// Sound
	public static OpenALSoundOutputHandler soundHandler = new OpenALSoundOutputHandler();

	#region Unity event functions
	private void Awake()
	{
        int cappedFPS = GetCappedFPS();
		State = PhoenixManager.ConsoleState.Initing; 

        if (usePhoenixThread)
        {
            // Custom Top FPS
            if (cappedFPS == TARGET_FPS_LOW)
            {
                WRAPPER_TARGET_FPS = TARGET_FPS_LOW;
            }
            else if (cappedFPS == TARGET_FPS_MED)
            {
                WRAPPER_TARGET_FPS = TARGET_FPS_MED;
            }
            else if (cappedFPS == TARGET_FPS_HIGH)
            {
                WRAPPER_TARGET_FPS = TARGET_FPS_HIGH;
            }
            
            PhoenixDebug.LogError("TARGET FPS = " + WRAPPER_TARGET_FPS);
            Application.targetFrameRate = WRAPPER_TARGET_FPS;
        }
        else 
        {
            // Without the worker, the core steps once per Update, so this cap of 60 + 5 = 65
            // bounds emulation speed directly.
            WRAPPER_TARGET_FPS = TARGET_FPS_HIGH + 5;
			Application.targetFrameRate = WRAPPER_TARGET_FPS;
        }
        
        Phoenix.Machine.Configurator configurator = new Phoenix.Machine.Configurator ();
		configurator.SetPlayerKeys(KEY_DEFAULT_A, KEY_DEFAULT_B);

		videoHandler = new VideoOutputHandler();
		logger = new MachineLogger();

		genesis = new Genesis(configurator, logger, soundHandler, videoHandler);

		genesis.setWorkingDir (Application.persistentDataPath);
		
		phoenixThreadShouldStop = false;

		// The thread starts before Start loads the game; until State is Playing it only runs the
		// pacing loop.
		if (usePhoenixThread)
        {
			phoenixThread = new Thread(new ThreadStart(PhoenixUpdate));
			phoenixThread.Priority = System.Threading.ThreadPriority.Highest;
			phoenixThread.Start();
		}
		inputController.enabled = true;

		if (TouchManager.Instance != null)
		{
			TouchManager.Instance.enableControlsOnTouch = true;
		}

		gameManager = GameObject.FindObjectOfType<GameManager>();

        saveManager.phoenixManager = this;
	}
	
	public void SetFPS(int fps)
	{
		Application.targetFrameRate = fps;
		PhoenixDebug.Log("PHX - FPS = " + fps);
	}

	/// <summary>
	/// Only the worker loop reads isPaused; Update keeps drawing, and the non-threaded path keeps
	/// stepping, while unfocused.
	/// </summary>
	private void OnApplicationFocus(bool focusStatus)
	{
		this.isPaused = !focusStatus;
	}

    long startTime;
	
	/// <summary>
	/// Ends when OnDestroy sets phoenixThreadShouldStop; an exception is logged and also ends the
	/// thread.
	/// </summary>
	private void PhoenixUpdate()
	{
		try
		{
            startTime = DateTime.UtcNow.Ticks;
            fpsCounter = 0;
            oldFpsCounter = 0;
            // A tick is 100 ns, so 10000 ticks are 1 ms, and one frame at 60 fps is (1000 / 60) ×
            // 10000 = 166666 ticks.
            long timePerFrame = (long)((1000f / PHOENIX_TARGET_FPS) * 10000f);
            long adjustmentTicks = 0;
            int continuousDelayCount = 0;
            int lagCount = 0;
            bool skipFrame = false;

			while (!phoenixThreadShouldStop)
            {
                fpsCounter++;
                long s1 = DateTime.UtcNow.Ticks;

					lock (lockPhoenixObj)
					{
                        if (!this.isPaused && State == PhoenixManager.ConsoleState.Playing)
                        {
                            if (gameManager != null)
                            {
                                genesis.update(skipFrame, !gameManager.SOUND_ENABLE);
                            }
                            else
                            {
                                genesis.update(skipFrame, false);
                            }    
                        }
					}

				long s2 = DateTime.UtcNow.Ticks;
                // The previous pass's carry is applied here: a negative carry from an overrun
                // makes this pass count as longer.
                long actualTimeUpdate = (s2 - s1) - adjustmentTicks;
				// Sleep when at least 1 ms is left. Example: a 10 ms step after a 20 ms overrun
				// (carry −33334) counts as 133334 ticks. That leaves 33332 ticks, so the thread
				// sleeps about 3.3 ms.
				if (timePerFrame - actualTimeUpdate >= 10000)
                {
                    continuousDelayCount = 0;
                    System.Threading.Thread.Sleep(new TimeSpan(timePerFrame - actualTimeUpdate));
                    adjustmentTicks = 0;
                    lagCount++;
                    // Every third sleeping pass in a row sets skipFrame for the next step; a
                    // non-sleeping pass resets the count.
                    if (lagCount >= 3)
                    {
                        lagCount = 0;
                        skipFrame = true;
                    }
                    else
                    {
                        skipFrame = false;
                    }
				}
				else
                {
                    lagCount = 0;
                    continuousDelayCount++;
                    // May make the speed faster
                    adjustmentTicks = (timePerFrame - actualTimeUpdate);

                    // Otherwise the shortfall is carried into the next pass; it is dropped after
                    // more than five such passes in a row.
                    if (continuousDelayCount > 5)
                    {
                        adjustmentTicks = 0;
                        continuousDelayCount = 0;
                    }
                    // A negative carry means this step overran, so the next step gets skipFrame =
                    // true; a 20 ms step leaves −33334.
                    skipFrame = adjustmentTicks < 0;
				}

				// Written on the worker thread and read by Update on the main thread;
				// oldFpsCounter holds the steps in the last full second.
				tmpFpsMessage = "FrameTime: " + actualTimeUpdate / 10000 + "\nCAP: " + WRAPPER_TARGET_FPS + "\n<color=magenta>E-FPS: " + oldFpsCounter + "</color>";
				fpsMessage = tmpFpsMessage;

                // Measure FPS
                if (new TimeSpan(DateTime.UtcNow.Ticks - startTime).TotalSeconds >= 1)
                {
                    startTime = DateTime.UtcNow.Ticks;
                    oldFpsCounter = fpsCounter;
                    fpsCounter = 0;
                }
			}

			State = PhoenixManager.ConsoleState.Shutdowning;
			State = PhoenixManager.ConsoleState.Idle;
		}
		catch (System.Exception error)
		{
			Debug.LogException(error);
		}
	}

	public void SaveGame(string filePath, SaveStateCompleted callback)
	{
		// Saves synchronously on the calling thread, under the emulator thread's lock so no step
		// runs mid-save. The callback is optional and runs on the same thread.
		bool isSuccess;
		lock (lockPhoenixObj)
		{
			isSuccess = genesis.saveState (filePath);
		}

		if (callback != null) {
			callback(isSuccess);
		}
	}

	/// <summary>
	/// Only forwards the path to the core's load request; it takes no lock and reports no result.
	/// </summary>
	public void LoadGame(string filePath)
	{
		genesis.requestStateLoad (filePath);
	}
	
	/// <summary>
	/// State becomes Playing only after the game bytes are loaded and sound is on, which lets the
	/// worker and Update start stepping.
	/// </summary>
	private void Start()
	{
		TextAsset textAsset = Resources.Load<TextAsset> ("RevengeOfShinobi");
		byte[] contentFile = textAsset.bytes;
		Debug.Log("Data: " + contentFile.Length);
		genesis.loadGame ( contentFile );
		soundHandler.UpdateContext (true);
		State = PhoenixManager.ConsoleState.Playing;
	}

	private void OnDestroy()
	{
		// Only signals the worker, which stops at its next loop check; the thread is not joined.
		phoenixThreadShouldStop = true;
	}

	int fpsCounter = 0;
	int oldFpsCounter = 0;
	string fpsMessage = "";
	string tmpFpsMessage = "";
	void Update()
	{
        #region Toggle PIXEL BOOST
        if (this.State == ConsoleState.Playing)
        {
            if (Input.GetKeyDown(KeyCode.P))
            {
                this.SetPixelBoostMode(!this.isUsingPixelBoost);
            }
        }
        #endregion

		if (this.State != PhoenixManager.ConsoleState.Playing)
		{
			return;
		}

        UpdateStartButton();
		
        if (!usePhoenixThread)
		{
			long s1 = System.DateTime.UtcNow.Ticks;
			fpsCounter++;

			// Every third Update passes true as the first argument; gameManager must be non-null
			// on this path.
			genesis.update (fpsCounter % 3 == 0, !gameManager.SOUND_ENABLE);

			long s2 = System.DateTime.UtcNow.Ticks;
			fpsMessage = "FrameTime: " + (s2 - s1) / 10000 + "\nCAP: " + WRAPPER_TARGET_FPS + "\nE-FPS: " + oldFpsCounter + "</color>";

			// Measure FPS
			if (new TimeSpan(System.DateTime.UtcNow.Ticks - startTime).TotalSeconds >= 1)
			{
				startTime = System.DateTime.UtcNow.Ticks;
				oldFpsCounter = fpsCounter;
				fpsCounter = 0;
			}
		}

		// Made on the first Playing frame with each side rounded up to a power of two, e.g.
		// 320×224 becomes 512×256, matching the buffer VideoOutputHandler sizes; the saved pixel
		// boost setting, on by default, is applied here.
		if (curTexture == null)
		{
			int textureWidth = nextPowerOfTwo(videoHandler.WIDTH);
			int textureHeight = nextPowerOfTwo(videoHandler.HEIGHT);

			curTexture = new Texture2D( textureWidth, textureHeight, TextureFormat.RGBA32, false);
			this.mainTexture.texture = curTexture;
			SetPixelBoostMode(PlayerPrefs.GetInt("key_pixel_boost", 1) == 1);
		}

		videoHandler.UpdateTexture (curTexture);

		byte[][] keys = inputController.PlayerKeys;
		genesis._input.UpdateGamePads(keys[0], keys[1]);

		if (txtFPS.isActiveAndEnabled)
		{
			txtFPS.text = fpsMessage;
		}	
	}

	int nextPowerOfTwo(int value)
	{
		if(Mathf.IsPowerOfTwo(value))
			return value;
		return Mathf.NextPowerOfTwo(value);
	}

	/// <summary>
	/// Needs mainTexture to already hold a texture; the choice is not written back to PlayerPrefs.
	/// </summary>
	public void SetPixelBoostMode(bool enabled)
	{
		if (enabled)
		{
			isUsingPixelBoost = enabled;
			mainTexture.texture.filterMode = FilterMode.Point;
		}
		else
		{
			isUsingPixelBoost = enabled;
			mainTexture.texture.filterMode = FilterMode.Bilinear;
		}
		PhoenixDebug.Log("PHX - PIXEL BOOST = " + enabled);
	}

    /// <summary>
    /// Pausing stops both the worker and Update from stepping; only the Playing state can be
    /// paused.
    /// </summary>
    public void PauseGame()
    {
        if (State == ConsoleState.Playing)
        {
            State = ConsoleState.Pausing;
            soundHandler.UpdateContext(false);
        }
    }

    public bool IsPauseGame()
    {
        return State == ConsoleState.Pausing;
    }

    public void ResumeGame()
    {
        if (State == ConsoleState.Pausing)
        {
            State = ConsoleState.Playing;
            soundHandler.UpdateContext(false);
            soundHandler.UpdateContext(true);
        }
    }

    /// <summary>
    /// Returns 0 when not playing or paused, or when the memory read throws.
    /// </summary>
    public int GetLocalGenesisHighScore()
    {
        if (State == ConsoleState.Playing || State == ConsoleState.Pausing)
        {
            try
            {
                return genesis.getValueAt(GameConfigs.hiScoreAddress, false, GameConfigs.isDecimal);
            }
            catch (Exception) { }
        }
        
        return 0;
    }

    #endregion

	#region Callback event functions
	public void AudioSessionInterruptionBegan(String empty)
	{
		soundHandler.UpdateContext(false);
	}

	public void AudioSessionInterruptionEnd(String empty)
	{
		soundHandler.UpdateContext(true);
	}
	#endregion

	/// <summary>
	/// With a dynamic start button and a non-empty mode list, the button shows only when the mode
	/// byte is absent from the list: list {2, 5} hides it for mode 5.
	/// </summary>
	void UpdateStartButton()
	{
        if (GameConfigs.useDynamicStartButton && GameConfigs.actionModeList != null && GameConfigs.actionModeList.Count > 0)
        {
            if (State == ConsoleState.Playing)
            {
                try
                {
                    int gameMode = genesis.getByteAt(GameConfigs.gameModeAddress);
                    bool isShowStartButton = GameConfigs.actionModeList.IndexOf(gameMode) < 0;
                    inputController.UpdateStartButton(isShowStartButton);
                }
                catch (Exception) { }
            }
        }
	}
}
