/*
 * Runs a rhythm tapping game in which touches or arrow keys become taps, and the sweep direction
 * across the screen decides whether a tap extends the combo or completes a cycle. HandleTap learns
 * the player's finger count from the first direction reversal. AddScoreTap and
 * AddScoreCycleComplete then raise the combo, rotate the highlighted finger guide, shrink the
 * allowed gap between taps and add score for the time left in that gap. Update ends a run when
 * taps come too slowly or mistakes run out, and Reset logs analytics, stores a new best score and
 * restores the guides. A new best score deactivates play until OnContinueFromHighScore or a share
 * button resumes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public class FingerTracker : MonoBehaviour {
	public dfLabel ScoreLabel;
	public dfLabel MaxScoreLabel;
	/// <summary>
	/// Number of fingers the player uses, taken from the combo at the first reversal; zero means
	/// not yet learned, and the guide rotation then treats it as one.
	/// </summary>
	int m_FingerCount;
	
	/// <summary>
	/// True from each Reset until the first reversal fixes m_FingerCount.
	/// </summary>
	bool m_FirstRun;
	/// <summary>
	/// At most one of these is true; both false means the sweep direction is not yet known.
	/// </summary>
	bool m_movingLeft,m_movingRight;
	private int m_maxScore;
	
	public FX_Controller m_FX;
	/// <summary>
	/// Time of the last counted tap, real or automatic; the slowness checks in Update and the
	/// scoring gap are measured from it.
	/// </summary>
	float m_lastTap;
	int m_score;
	[Range(0,10000000)]
	public int t_score;
	
	public bool disableReset;
	
	private int m_combo;
	private int m_turnsSinceLastWin;
	/// <summary>
	/// Mistake budget for the run, rebuilt by Reset from m_turnsSinceLastWin.
	/// </summary>
	private int m_allowedMistakes;
	private Vector2 m_lastTouchPosition;
	
	public BMF_Reset m_ResetGame;

	public ICN_DeathAnimation DeathAnim;
	
	/// <summary>
	/// Input and autoplay are ignored until Time.time passes this value.
	/// </summary>
	public float BlockTilTime;
	
	/// <summary>
	/// Set by any input after a reset; the timeout checks in Update and the level clear in Reset
	/// depend on it.
	/// </summary>
	private bool m_AnyTouchesSinceLastReset;
	
	public bool m_active;

	public dfLabel BPMCounter;
	
	/// <summary>
	/// Time of the run's first input, used for the BPM readout; Reset sets it back to zero.
	/// </summary>
	float firstTapTime;
	
	public bool m_tutorialMode;

	public bool tutorialMode {
		get {
			return m_tutorialMode;
		}
		// Persists the choice; turning it on also restarts the run and returns the effects
		// controller to the rhythm prompt.
		set 
		{
			m_tutorialMode = value;
			foreach(ICN_FingerGuide g in FingerGuides)
			{
				g.Tutorial = value;
			}
			PlayerPrefs.SetInt("TutorialMode", m_tutorialMode ? 1 : 0);
			PlayerPrefs.Save();
			if(value)
			{
				Reset();
				m_FX.TutStage = FX_Controller.TutorialStages.SHOW_RHYTHM_PROMPT;
			}
		}
	}
	
	public ICN_ProtoAnalyticsSession Analytics;
	
	
	public int ChartboostTriggerScore;
	
	public dfPanel HighScoreSharePanel;
	
	/// <summary>
	/// Lets an inspector edit of t_score drive the score and its displays.
	/// </summary>
	public void OnValidate()
	{
		Score = t_score;
	}
	
	private float m_currentmaxTapTime = 1f;
	private List<float> m_tapTimeWarningPcts = new List<float>();

	public float CurrentMaxTapTime {
		get {
			return m_currentmaxTapTime;
		}
		// Clamped to the configured minimum and maximum, so a long combo cannot shrink the gap
		// below the minimum.
		set {
			m_currentmaxTapTime = Mathf.Clamp(value, BMF_Settings.Instance.m_settings.m_MinTapTime, BMF_Settings.Instance.m_settings.m_MaxTapTime);
		}
	}

	/// <summary>
	/// Gains one entry per completed cycle; only its count feeds the BPM readout.
	/// </summary>
	private List<float> BPM = new List<float>();
	private float startTime;

	public int Score {
		get {return m_score;}
		// The high-score effect fires only when this assignment crosses the stored best from
		// below. Negative values are clamped to zero after UpdateScore has already received them.
		set {
			if(m_score < m_maxScore && value > m_maxScore)
			{
				m_FX.ShowHighScore();
			}
			m_FX.UpdateScore(value);
			m_score = value;
			if(m_score < 0) {
				m_score = 0;
			}
		}
	}
	
	void SetInit() {
		UnityEngine.Debug.Log("YAY! Logged in!");
	}
	
	void Start () {
	 	FB.Init(SetInit);
		
		GT_AdMobAdBinding.Initialise();
		GT_AdService.RequestAd(true,"YOUR_ADMOB_AD_UNIT_ID");
		
		GTGAiOSBinding.Initialise();
		GT_AnalyticsService.BeginSession();
	
		m_movingLeft =false;
		m_movingRight =false;
		Score = 0;
		CurrentMaxTapTime = BMF_Settings.Instance.m_settings.m_MaxTapTime;
		
		m_tapTimeWarningPcts.AddRange(BMF_Settings.Instance.m_settings.m_TapTimeWarningPcts);
		
		Score = t_score;
		
		m_maxScore = PlayerPrefs.GetInt("MaxScore");
		
		// Defaults to 1, so a first launch starts in tutorial mode; the setter also resets the
		// run.
		tutorialMode = PlayerPrefs.GetInt("TutorialMode", 1) == 1;
	}
	
	/// <summary>
	/// Simulates play at a given tempo: once per whole second it fires BPS*4 evenly spaced events,
	/// with every fourth one completing a cycle. For BPM 120, BPS is 2, giving 8 events 0.125 s
	/// apart. It pauses while inactive or blocked, and stops scoring at 30,000,000 points.
	/// </summary>
	IEnumerator AutoPlay(int BPM)
	{
		int BPS = Mathf.RoundToInt(BPM / 60f);
		
		int lastTime = Mathf.FloorToInt(Time.time);
		while(true)
		{
			int curTime = Mathf.FloorToInt(Time.time);
			if(m_active && m_score < 30000000 && BlockTilTime < Time.time && curTime > lastTime)
			{
				for(int i = 0; i < BPS*4; i++)
				{
					if(i%4 == 3)
					{
						AddScoreCycleComplete();
					}
					else
					{
						AddScoreTap();
					}
					m_lastTap = Time.time;
					yield return new WaitForSeconds(1f/(BPS*4));
				}
			}
			lastTime = curTime;
			yield return false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// While inactive, for example under the high-score panel, the run is reset every frame.
		if(!m_active)
		{
			Reset();
			return;
		}
		if(BlockTilTime > Time.time)
		{
			return;
		}
		// -1 is SleepTimeout.NeverSleep, which keeps the display on during play.
		Screen.sleepTimeout = -1;
		Touch[] touches = Input.touches;
		// The arrow keys and keypad 0 map to taps at the fixed x positions 50, 150, 250 and 350;
		// only one key counts per frame.
		if(Input.GetKeyDown(KeyCode.LeftArrow))
		{
			if(!m_AnyTouchesSinceLastReset)
			{
				firstTapTime = Time.time;
			}
			m_AnyTouchesSinceLastReset = true;
			HandleTap(new Vector2(50,50));
		}
		else if(Input.GetKeyDown(KeyCode.DownArrow))
		{
			if(!m_AnyTouchesSinceLastReset)
			{
				firstTapTime = Time.time;
			}
			m_AnyTouchesSinceLastReset = true;
			HandleTap(new Vector2(150,50));
		}
		else if(Input.GetKeyDown(KeyCode.RightArrow))
		{
			if(!m_AnyTouchesSinceLastReset)
			{
				firstTapTime = Time.time;
			}
			m_AnyTouchesSinceLastReset = true;
			HandleTap(new Vector2(250,50));
		}
		else if(Input.GetKeyDown(KeyCode.Keypad0))
		{
			if(!m_AnyTouchesSinceLastReset)
			{
				firstTapTime = Time.time;
			}
			m_AnyTouchesSinceLastReset = true;
			HandleTap(new Vector2(350,50));
		}
	
		// A touch in any phase marks the run as started, but only touches in their Began phase
		// count as taps.
		foreach (Touch touch in touches) {
			if(!m_AnyTouchesSinceLastReset)
			{
				firstTapTime = Time.time;
			}
			m_AnyTouchesSinceLastReset = true;
			if (touch.phase == TouchPhase.Began) {
				Vector2 touchPosition = touch.position;
				HandleTap(touchPosition);
			}
		}
		
		// Past 50,000 points, a late tap costs a mistake and is scored automatically instead of
		// ending the run. Below that, a 2 s gap resets the run with the too-slow message.
		if(Time.time - m_lastTap > CurrentMaxTapTime && Score > 50000 && m_AnyTouchesSinceLastReset)
		{
			m_allowedMistakes--;
			if(m_allowedMistakes <= 0)
				m_FX.ShowTooSlow(false);
			AddScoreTap();
			m_lastTap = Time.time;
		}
		else if(Time.time - m_lastTap > 2f && m_AnyTouchesSinceLastReset)
		{
			m_FX.ShowTooSlow(true);
			Reset();
		}
		
		// Below 50,000 points the budget is topped back up, which keeps the run alive; above it,
		// running out ends the run.
		if(m_allowedMistakes <= 0)
		{
			if(Score < 50000 )
			{
				m_allowedMistakes++;
			}
			else
			{
				Reset();
			}
		}
		
		
		ScoreLabel.Text = Score.ToString("#,##0");
		MaxScoreLabel.Text = "HIGH  SCORE: " + ((Score > m_maxScore) ? Score : m_maxScore).ToString("#,##0");
	}
	
	
	
	public ICN_FingerGuide[] FingerGuides = new ICN_FingerGuide[4];
	
	/// <summary>
	/// Classifies a tap by its horizontal movement from the previous tap. The first tap of a run
	/// highlights the guide on its half of the screen and starts timing, and the second sets the
	/// sweep direction. After that, taps in the same direction extend the combo and a reversal
	/// completes a cycle.
	/// </summary>
	public void HandleTap (Vector2 touchPosition)
	{
		// Warns once more than three quarters of the allowed gap has passed, for example 0.8 s of
		// a 1 s limit.
		if(m_lastTap > 0 && (Time.time - m_lastTap) / CurrentMaxTapTime > 0.75f)
		{
			m_FX.ShowTapFasterWarning();
		}
		if(m_combo > 0)
		{
			Vector2 movement = touchPosition - m_lastTouchPosition;
			if(m_movingLeft)
			{
				if(movement.x < 0)
				{
					if(m_FirstRun)
					{
						if(m_combo < 4)
							FingerGuides[3-m_combo].isSelected = false;
					}
					
					AddScoreTap();
					
					if(m_FirstRun)
					{
						if(m_combo < 4)
							FingerGuides[3-m_combo].isSelected = true;
					}
					
					if(m_FirstRun)
					{
						if(!tutorialMode || m_combo == 4)
							FingerGuides[3].isSelected = true;
					}
				}
				else
				{
					// On the first run, a reversal fixes the finger count at the taps so far and
					// hides the unused guides. Example: three taps and then a reversal give
					// m_FingerCount 3, and the loop hides FingerGuides[0].
					if(m_FirstRun)
					{
						m_FingerCount = m_combo;
						if(m_combo < 4)
						{
							for(int i = 0; i < 4-m_combo; i++)
							{
								FingerGuides[i].GetComponent<dfTextureSprite>().IsVisible = false;
							}
						}
						
						FingerGuides[1].isSelected = false;
						FingerGuides[2].isSelected = false;
						m_FirstRun = false;
						AddScoreCycleComplete();
					}
					else
					{
						// A reversal that does not fall on a whole number of sweeps costs a
						// mistake and rounds the combo down to a multiple of the finger count; for
						// example, 8 with three fingers becomes 6.
						if(m_combo % m_FingerCount != 0)
						{
							m_allowedMistakes--;
							while(m_combo % m_FingerCount != 0 && m_combo > 0)
							{
								m_combo--;
								
							}
							AddScoreCycleComplete();
						}
						else
						{
							AddScoreCycleComplete();
						}
						
					}
				}
			}
			else if (m_movingRight)
			{
				if(movement.x > 0)
				{
					if(m_FirstRun)
					{
						if(m_combo < 4)
							FingerGuides[m_combo].isSelected = false;
					}
					
					AddScoreTap();
					
					if(m_FirstRun)
					{
						if(m_combo < 4)
							FingerGuides[m_combo].isSelected = true;
					}
					
					if(m_FirstRun)
					{
						if(!tutorialMode || m_combo == 4)
							FingerGuides[0].isSelected = true;
					}
				}
				else
				{
					if(m_FirstRun)
					{
						m_FingerCount = m_combo;
						if(m_combo < 4)
						{
							// Hides guides from the top index down; for example, combo 3 hides
							// FingerGuides[3].
							for(int i = 4; i > m_combo; i--)
							{
								FingerGuides[i-1].GetComponent<dfTextureSprite>().IsVisible = false;
							}
						}
						
						FingerGuides[1].isSelected = false;
						FingerGuides[2].isSelected = false;
						m_FirstRun = false;
						AddScoreCycleComplete();
					}
					else
					{
						// Uses the same rounding as the leftward case.
						if(m_combo % m_FingerCount != 0)
						{
							m_allowedMistakes--;
							while(m_combo % m_FingerCount != 0 && m_combo > 0)
							{
								m_combo--;
								
							}
							AddScoreCycleComplete();
						}
						else
						{
							AddScoreCycleComplete();
						}
						
					}
				}
			}
			else
			{
				// Second tap: the sign of movement.x picks the sweep direction and highlights the
				// matching guides, and in tutorial mode the outer guide stays off.
				FingerGuides[0].isSelected = false;
				FingerGuides[1].isSelected = false;
				FingerGuides[2].isSelected = false;
				FingerGuides[3].isSelected = false;
				if(movement.x < 0)
				{
					m_movingLeft = true;
					FingerGuides[1].isSelected = true;
					FingerGuides[3].isSelected = !tutorialMode;
					AddScoreTap();
				}
				else
				{
					m_movingRight = true;
					FingerGuides[0].isSelected = !tutorialMode;
					FingerGuides[2].isSelected = true;
					AddScoreTap();
				}
			}
		}
		else
		{
			// First tap of a run: starts the session timer and a fresh analytics record.
			FingerGuides[0].isSelected = false;
		bool isLeftHalf = (touchPosition.x < Screen.width /2f);
		FingerGuides[1].isSelected = isLeftHalf;
		FingerGuides[2].isSelected = !isLeftHalf;
		FingerGuides[3].isSelected = false;
			AddScoreTap();
		startTime = Time.time;
		Analytics = new ICN_ProtoAnalyticsSession();
		}
		// Stored after every branch, so the next tap's movement is measured from this one.
		m_lastTouchPosition = touchPosition;
		m_lastTap = Time.time;
	}

	/// <summary>
	/// Counts one tap. Going over 50,000 points ends tutorial mode, the allowed gap shrinks by 0.01
	/// s per combo step, and the highlight moves to the next finger. Score is added here only when
	/// the settings do not limit scoring to completed cycles.
	/// </summary>
	public void AddScoreTap()
	{
		if(Score > 50000)
		{
			tutorialMode = false;
		}
		if(disableReset)
			return;
		// Uses the combo before it is incremented; for example, combo 20 with a 1 s maximum gives
		// 0.8 s before clamping.
		CurrentMaxTapTime = BMF_Settings.Instance.m_settings.m_MaxTapTime - (m_combo/100f);
		int activeFingerCount = m_FingerCount>0?m_FingerCount:1;
		// The guides rotate only once the finger count is known.
		if(m_FingerCount > 0 && m_FingerCount < 5)
		{
			// The index is the combo modulo the finger count, mirrored to 3 minus that value when
			// sweeping left.
			int toTurnOff = m_combo % activeFingerCount;
			if(m_movingLeft)
			{
				toTurnOff = 3 - toTurnOff;
			}
			FingerGuides[toTurnOff].isSelected = false;
		}
		m_combo++;
		if(m_FingerCount > 0 && m_FingerCount < 5)
		{
			int toTurnOn = m_combo % activeFingerCount;
			if(m_movingLeft)
			{
				toTurnOn = 3 - toTurnOn;
			}
			FingerGuides[toTurnOn].isSelected = true;
		}
		
		if(!BMF_Settings.Instance.m_settings.m_ScoreOnlyOnCycleComplete)
		{
			// Points are the new combo times the time left in the gap times the multiplier,
			// rounded up; for example, combo 10 with 0.5 s left and multiplier 100 gives 500. A
			// late tap adds nothing.
			if(CurrentMaxTapTime - (Time.time - m_lastTap) > 0)
				Score += Mathf.CeilToInt(m_combo * (CurrentMaxTapTime - (Time.time -m_lastTap)) * BMF_Settings.Instance.m_settings.m_AdditonalMultiplier);
			ShouldDisplayWarning();
		}
	}
	

	/// <summary>
	/// Ends a sweep by updating the BPM readout, then rotates the highlight and scores like a tap,
	/// without the finger-count check or the cycle-only setting.
	/// </summary>
	public void AddScoreCycleComplete()
	{
		if(firstTapTime > 0)
		{
			BPM.Add(m_FingerCount);
		}
		// Cycles per minute since the first tap; for example, 30 cycles over 20 s reads 090.000.
		float thisBPM = BPM.Count;
		// While firstTapTime is zero, this divides by the full game time, so the readout is not
		// per-run.
		thisBPM /= Time.time - firstTapTime;
		thisBPM *= 60;
		BPMCounter.Text = "BPM: " + thisBPM.ToString("000.000");
		if(disableReset)
			return;
		CurrentMaxTapTime = BMF_Settings.Instance.m_settings.m_MaxTapTime - (m_combo/100f);
		int activeFingerCount = m_FingerCount>0?m_FingerCount:1;
		
		int toTurnOff = m_combo % activeFingerCount;
		if(m_movingLeft)
		{
			toTurnOff = 3 - toTurnOff;
		}
		FingerGuides[toTurnOff].isSelected = false;
		m_combo++;
		int toTurnOn = m_combo % activeFingerCount;
		if(m_movingLeft)
		{
			toTurnOn = 3 - toTurnOn;
		}
		FingerGuides[toTurnOn].isSelected = true;
		
		if(CurrentMaxTapTime - (Time.time - m_lastTap) > 0)
			Score += Mathf.CeilToInt(m_combo * (CurrentMaxTapTime - (Time.time -m_lastTap)) * BMF_Settings.Instance.m_settings.m_AdditonalMultiplier);

		ShouldDisplayWarning();
	}
	
	void ShouldDisplayWarning()
	{
	}
	
	/// <summary>
	/// Fades the share panel linearly over 0.75 s, showing it first when fading in and hiding it at
	/// the end when fading out; start it with StartCoroutine.
	/// </summary>
	public IEnumerator FadeScoreSharingPanel(bool FadeIn = true)
	{
		if(FadeIn)
		{
			HighScoreSharePanel.Opacity = 0f;
			HighScoreSharePanel.Show();
		}
		else
		{
			HighScoreSharePanel.Opacity = 1f;
		}
		float startTime = Time.time;
		float endTime = startTime + 0.75f;
		while(Time.time < endTime)
		{
			if(FadeIn)
			{
				HighScoreSharePanel.Opacity = (Time.time - startTime) / (endTime - startTime);
			}
			else
			{
				HighScoreSharePanel.Opacity = (endTime - Time.time) / (endTime - startTime);
			}
			yield return false;
		}
		if(FadeIn)
		{
			HighScoreSharePanel.Opacity = 1f;
		}
		else
		{
			HighScoreSharePanel.Opacity = 0f;
			HighScoreSharePanel.Hide();
		}
	}
	
	/// <summary>
	/// Resumes play after the high-score panel: it may show an ad once the accumulated total passes
	/// 400,000, then reactivates play, fades the panel out and clears the score.
	/// </summary>
	public void OnContinueFromHighScore(dfControl sender, dfMouseEventArgs args)
	{
		if(ChartboostTriggerScore > 400000)
		{
			ChartboostTriggerScore = 0;
			ARY_CBLifecycleHandler.ShowAd();
		}
		m_active = true;
		StartCoroutine(FadeScoreSharingPanel(false));
		
		
		
		m_FX.TriggerDeath();
		Score = 0;
		HighScoreScreenUp = false;
		DeathAnim.Clear();
	}
	
	/// <summary>
	/// Posts only when the login left the user logged in.
	/// </summary>
	void LoginCallback(FBResult response)
    {
        if (FB.IsLoggedIn)
        {
        		PostToFeed();
        }
    }
	
	public void PostToFeed()
	{
		// The link carries the score and the current UTC file time.
		string url = "http://www.studio.example/incandescence/newScore/" + Score.ToString() + "/" + System.DateTime.Now.ToFileTimeUtc().ToString();
		
        FB.Feed
        (
            link: url,
            linkName: "Incandescence",
            linkCaption: "I just beat my own high score!",
            linkDescription: "I just got my best ever score of " + Score.ToString("#,##0") + ", can you beat me?!",
			picture: "http://www.studio.example/presskit/Incandescence/images/10.png"
        );
		// Sharing also dismisses the high-score panel and resumes play.
		OnContinueFromHighScore(null,null);
	}
	
	/// <summary>
	/// Logs in first when needed, and LoginCallback then posts.
	/// </summary>
	public void OnShareToFacebook(dfControl sender, dfMouseEventArgs args)
	{
		if(FB.IsLoggedIn){
			PostToFeed();
		} else {
			FB.Login("",LoginCallback);
		}	
	}
	
	public void OnShareToTwitter(dfControl sender, dfMouseEventArgs args)
	{
		// Opens a prefilled tweet containing the escaped, formatted score.
		Application.OpenURL("https://twitter.com/home?status=I%20just%20scored%20" + System.Uri.EscapeDataString(Score.ToString("#,##0")) + "%20on%20%23Incandescence,%20can%20you%20beat%20me?!%20"+ System.Uri.EscapeDataString("http://www.studio.example/incandescence/"));
		OnContinueFromHighScore(sender,args);
	}
	
	/// <summary>
	/// Set while the high-score panel is shown; it blocks the ordinary end-of-run branch in Reset.
	/// </summary>
	bool HighScoreScreenUp;
	
	int lastTime;

	/// <summary>
	/// Ends the current run and prepares the next one. The guides are restored before the
	/// disableReset check, so they reset even when the scoring state does not.
	/// </summary>
	public void Reset()
	{
		
		BPM.Clear();
		foreach(ICN_FingerGuide g in FingerGuides)
		{
			g.isSelected = false;
			g.GetComponent<dfTextureSprite>().IsVisible = true;
		}
		if(!tutorialMode)
			FingerGuides[0].isSelected = true;
		FingerGuides[3].isSelected = true;
		if(disableReset)
			return;
		m_FirstRun = true;
		// New best score: saves it, deactivates play so Update keeps calling Reset under the share
		// panel, logs analytics and plays the high-score animation. Later calls skip both
		// branches, because m_maxScore now equals Score and HighScoreScreenUp is set.
		if(Score > m_maxScore)
		{
			m_turnsSinceLastWin = 0;
			m_maxScore = Score;
			HighScoreScreenUp = true;
			PlayerPrefs.SetInt("MaxScore", m_maxScore);
			m_active = false;
			PlayerPrefs.Save();
			
			if(Analytics == null)
				Analytics = new ICN_ProtoAnalyticsSession();
			Analytics.Score = Score;
			// Accumulates scores toward the ad threshold that is checked in the other branch and
			// in OnContinueFromHighScore.
			ChartboostTriggerScore += m_score;
			Analytics.FingerCount = m_FingerCount;
			Analytics.Duration = Time.time - startTime;
			
			
			
			GT_AnalyticsService.TrackAnalyticsEvent("Gameplay", "SessionLength", string.Empty, Mathf.RoundToInt(Analytics.Duration));
			
			GT_AnalyticsService.TrackAnalyticsEvent("Gameplay", "SessionScore", string.Empty, Mathf.RoundToInt(Analytics.Score));
			// Taps per minute: the combo divided by the run length, times 60, and also divided by
			// the finger count (at least 1).
			float rateOfTaps = m_combo;
			rateOfTaps /= Analytics.Duration;
			rateOfTaps *= 60;
			Analytics.RateOfTaps = rateOfTaps;
			Analytics.NormalisedRateOfTaps = rateOfTaps / (m_FingerCount>0?m_FingerCount:1);
			ICN_ProtoAnalyticsBase.Instance.AddSession(Analytics);
			
			DeathAnim.Play(true);
		}
		else if(Score > 0 && !HighScoreScreenUp)
		{
			// Ordinary end of a scored run: may show an ad, logs analytics, plays the death
			// animation (or clears the effects when inactive) and blocks input for 2.7 s.
			if(Analytics == null)
				Analytics = new ICN_ProtoAnalyticsSession();
			Analytics.Score = Score;
			ChartboostTriggerScore += m_score;
			if(ChartboostTriggerScore > 400000)
			{
				ChartboostTriggerScore = 0;
				ARY_CBLifecycleHandler.ShowAd();
			}
			Analytics.FingerCount = m_FingerCount;
			Analytics.Duration = Time.time - startTime;
			float rateOfTaps = m_combo;
			rateOfTaps /= Analytics.Duration;
			rateOfTaps *= 60;
			Analytics.RateOfTaps = rateOfTaps;
			Analytics.NormalisedRateOfTaps = rateOfTaps / (m_FingerCount>0?m_FingerCount:1);
			GT_AnalyticsService.TrackAnalyticsEvent("Gameplay", "SessionLength", string.Empty, Mathf.RoundToInt(Analytics.Duration));
			
			GT_AnalyticsService.TrackAnalyticsEvent("Gameplay", "SessionScore", string.Empty, Mathf.RoundToInt(Analytics.Score));
			
			ICN_ProtoAnalyticsBase.Instance.AddSession(Analytics);
			m_turnsSinceLastWin++;
			
			if(m_active)
				DeathAnim.Play(false);
			else
				m_FX.Clear(true);
			BlockTilTime = Time.time + 2.7f;
			Score = 0;
		}
		firstTapTime =0;
		m_FingerCount = 0;
		// Extra mistakes grow with the runs since the last best score; for example, 5 runs with
		// frequency 2 and amount 1 give 2 × 1 + 1 = 3.
		m_allowedMistakes = Mathf.FloorToInt(m_turnsSinceLastWin / (float)BMF_Settings.Instance.m_settings.m_SecondChanceFrequency) * BMF_Settings.Instance.m_settings.m_SecondChanceAmount + 1;
		m_combo = 0;
		m_movingRight = false;
		m_movingLeft = false;
		CurrentMaxTapTime = BMF_Settings.Instance.m_settings.m_MaxTapTime;
		
		m_tapTimeWarningPcts.Clear();
		m_tapTimeWarningPcts.AddRange(BMF_Settings.Instance.m_settings.m_TapTimeWarningPcts);
		
		// The level is cleared only if the run saw input, so repeated resets while idle skip this
		// step.
		if(m_AnyTouchesSinceLastReset)
		{
			m_ResetGame.ClearLevel();
			m_AnyTouchesSinceLastReset = false;
		}
			
	}
}
