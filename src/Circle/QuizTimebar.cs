/*
 * Drives a quiz answer countdown shown as a shrinking gauge, a moving pointer, a seconds label and
 * a big digit popup for the last four seconds. Each frame, Update advances a QuizClock and treats
 * its Time as the seconds remaining, turning it into a rate from 1 down to 0 that sizes the bar,
 * places the pointer and picks one of four status bands. A band change recolours the bar and swaps
 * pulsing frame and text children, but only when IsCriticalEnabled allows it. Callers are expected
 * to call Reset before StartCountdown. The clock calls OnTimeOut, which forwards to the single
 * stored callback.
 */
using DG.Tweening;
using Gamelogic;
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Circle {
	public class QuizTimebar : MonoBehaviour, IClockListener {
		public enum BarState {
			CountDown = 0,
			Stopped,
		}
		
		public enum PauseRequest {
			Pause = 0,
			Unpause,
		}

		/// <summary>
		/// Order matters: it indexes the colour array, the frame and text arrays and the pulse
		/// durations, and Max is the array length.
		/// </summary>
		private enum TimerStatus {
			HighCritical = 0,
			Critical,
			Normal,
			Danger,
			Max,
		};
		//-------------------------------------
		public const int MaxGaugeBarLength = 524;
		private const float DefaultCountSec = 20.0f;
		
		private const float HighCriticalRate = 0.8f;
		private const float CriticalRate = 0.6f;
		private const float NormalRate = 0.2f;
		
		private const float ColorChangeDuration = 0.1f;

		public Image barImage = null;
		public Image pointerImage = null;
		public TextMeshProUGUI secText = null;
		public GameObject countDown = null;

		private QuizClock countdownClock = new QuizClock();
		private BarState barState;
		private float startTime = DefaultCountSec;

		private readonly Color32 highCriticalColor = new Color32(3, 184, 255, 255);
		private readonly Color32 criticalColor = new Color32(19, 253, 0, 255);
		private readonly Color32 normalColor = new Color32(253, 236, 0, 255);
		private readonly Color32 dangerColor = new Color32(255, 66, 19, 255);
		private Color32 barColor = new Color32(255, 255, 255, 255);

		/// <summary>
		/// Filled in Awake by child name; a slot stays null where no child name is given, so every
		/// reader checks for null.
		/// </summary>
		private GameObject[] timerFrames = new GameObject[(int)TimerStatus.Max];
		private GameObject[] timerTexts = new GameObject[(int)TimerStatus.Max];

		private System.Action onAnswerTimeOut = null;
		private MainGame.QuizStyle quizStyle;

		private TimerStatus timerStatus;
		private TimerStatus timerStatusOld;
		/// <summary>
		/// Remaining seconds from the previous frame, used to detect when an integer boundary is
		/// crossed.
		/// </summary>
		private float prevRemainSec;
		private bool isCountDownSePlaying;


		public QuizTimebar() {}

		public Circle.MainGame.QuizStyle LastQuizStyle {
			set { quizStyle = value; }
		}

		//--------------
		public float AnswerTime {
			// Elapsed seconds is startTime minus the time remaining, capped at startTime; for
			// example 20 - 7.5 gives 12.5.
			get { 
				if (countdownClock != null) { 
					var time = startTime - countdownClock.Time; 
					return (time >= startTime) ? startTime : time;
				}
				return startTime;
			}
		}

		public void ExternalPauseRequest(PauseRequest request) {
			countdownClock.ExternalPauseRequest = (request == PauseRequest.Pause); 
		} 

		public void SkillAnswerPauseRequest(PauseRequest request) { 
			countdownClock.SkillAnswerPauseRequest = (request == PauseRequest.Pause); 
		}	

		/// <summary>
		/// Leaves the clock paused, so nothing counts until StartCountdown. Status starts at Normal
		/// while the rate is 1, so the first counting frame moves to HighCritical and applies its
		/// visuals.
		/// </summary>
		public void Reset(float startCount = DefaultCountSec) {
			startTime = startCount;
			countdownClock.Reset(startTime);
			countdownClock.Pause();
			
			barState = BarState.CountDown;
			ResetGaugeColor();
			timerStatus = TimerStatus.Normal;
			timerStatusOld = TimerStatus.Normal;
			ResetTimerFrame();
			ResetTimerText();
			
			// Seeding with the full time keeps UpdateCountDown from showing a digit on the first
			// frame.
			prevRemainSec = startTime;
			countDown.SetActive(false);
		}
		
		public void StartCountdown() {
			PlayCountdownSE();
			countdownClock.Unpause();
			barState = BarState.CountDown;
		}

		public void StopCountdown() {
			StopCountdownSE();
			countdownClock.Pause();
			
			// Only the first stop writes the label, which freezes the text at the remaining time
			// when counting ended.
			if (barState != BarState.Stopped) {
				barState = BarState.Stopped;
				float time = countdownClock.Time;
				UpdateText(time);
			}
		}

		public void StopCountdownSE() {
			if (isCountDownSePlaying) {
				SoundManager.Instance.Stop("se_quiz_03");
				isCountDownSePlaying = false;
			}
		}
		
		private void PlayCountdownSE() {
			SoundManager.Instance.Play("se_quiz_03");
			isCountDownSePlaying = true;
		}
		
		public void AddTimeOutCallback(Action timeOutAction) {
			// A null argument keeps any existing callback, and a non-null one replaces it, because
			// only one callback is held.
			if (timeOutAction != null) {
				onAnswerTimeOut = timeOutAction;
			}
		}

		public void ClearTimeOutCallback() {
			onAnswerTimeOut = null;
		}

		//--IClockListener--------------------------
		public void OnSecondsChanged(int seconds) { }
		
		public void OnTimeOut() {
			if (onAnswerTimeOut != null) {
				onAnswerTimeOut();
			}
		}
		//--------------------------------
		
		private void Start () {
			// The listener is registered before Reset, so the clock can report to this bar from
			// the first countdown onward.
			countdownClock.AddClockListener(this);
			Reset();
		}
		
		private void Update() {
			countdownClock.Update();

			if (barState == BarState.CountDown) {
				float time = countdownClock.Time;
				// With a 20 s start, 15 s remaining gives a rate of 0.75.
				float rate = time / startTime;

				UpdateText(time);
				UpdateCountDown(time);
				UpdateGauge(rate);
				UpdateGaugePointer(rate);
				UpdateTimerStatus(rate);
				prevRemainSec = time;
			} 
		}

		private void UpdateText(float countNum) { 
			StringBuilder sb = new StringBuilder(64);
			sb.AppendFormat("{0} sec.", countNum.ToString("F2"));
			secText.text = sb.ToString(); 
		}

		private void UpdateCountDown(float countNum) {
			// A digit shows only on the frame where the remaining time crosses down through 1 to
			// 4. For example, going from 3.02 to 2.98 shows 3. If one frame skips several
			// boundaries, the lowest one crossed wins because of the break.
			for (int i = 1; i <= 4; i++) {
				float fi = i;
				if (countNum <= fi && prevRemainSec > fi) {
					countDown.GetComponent<TextMeshProUGUI>().text = string.Format("{0}", i);
					// Deactivating and then reactivating re-enables the popup, so it replays even
					// when it is already showing.
					countDown.SetActive(false);
					countDown.SetActive(true);
					break;
				} 
			}
		}

		private void UpdateGauge(float rate) {
			if (barImage != null) {
				Vector2 sizeDelta = barImage.rectTransform.sizeDelta;
				sizeDelta.x = (rate * MaxGaugeBarLength);
				barImage.rectTransform.sizeDelta = sizeDelta;
			}
		}

		private void UpdateGaugePointer(float rate) {
			if (barImage != null && pointerImage != null) {
				RectTransform barRectTrans = barImage.rectTransform;
				// The left edge is taken from the full bar length and the pivot, not the current
				// width, so it stays fixed. With x 0 and pivot 0.5, the edge is -262, and a rate
				// of 0.5 puts the pointer at 0.
				float barLeftPosX = barRectTrans.localPosition.x - MaxGaugeBarLength * barRectTrans.pivot.x;

				Vector3 pointerPos = pointerImage.transform.localPosition;
				pointerPos.x = barLeftPosX + MaxGaugeBarLength * rate;
				pointerImage.transform.localPosition = pointerPos;
			}
		}

		private void UpdateTimerStatus(float rate) {
			timerStatusOld = timerStatus;

			// With a 20 s start: 16 s or more is HighCritical, 12 to 16 s is Critical, 4 to 12 s
			// is Normal, and below 4 s is Danger.
			if (rate >= HighCriticalRate) {
				timerStatus = TimerStatus.HighCritical;
			} else if (rate >= CriticalRate) {
				timerStatus = TimerStatus.Critical;
			} else if (rate >= NormalRate) {
				timerStatus = TimerStatus.Normal;
			} else {
				timerStatus = TimerStatus.Danger;
			}

			if (timerStatus != timerStatusOld) {
				ChangeGaugeColor();
				ChangeTimerFrame();
				ChangeTimerText();
			} 
		}

		private void ChangeGaugeColor() {
			// When disabled, the status is still tracked but no visual changes.
			if (!IsCriticalEnabled()) { return; }

			// The colour order follows the TimerStatus values.
			Color32[] col = new Color32[]{ highCriticalColor, criticalColor, normalColor, dangerColor };
			barColor = col[(int)timerStatus];

			Color color = (Color)barColor;
			barImage.DOColor(color, ColorChangeDuration).SetEase(Ease.Linear);
		}

		private void ResetGaugeColor() {
			barColor = highCriticalColor;
			barImage.color = (Color)barColor;
		}

		private void ChangeTimerFrame() {
			if (!IsCriticalEnabled()) { return; }
			
			// Hides every frame first, so at most one frame is visible.
			ResetTimerFrame();

			int timerStatus01 = (int)timerStatus;
			if (timerFrames[timerStatus01] != null) {
				timerFrames[timerStatus01].SetActive(true);
				// Pulse duration for each status; Normal has no frame, so its 0 entry is never
				// used.
				float[] link = new float[]{ 0.51f, 0.5f, 0.0f, 0.25f };
				Image frameImage = timerFrames[timerStatus01].GetComponent<Image>();
				frameImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
				// Kills any earlier pulse on this image without completing it, so loops don't
				// stack when a frame is shown again.
				frameImage.DOKill(false);
				frameImage.DOColor(new Color(1.0f, 1.0f, 1.0f, 1.0f), link[timerStatus01]).SetLoops(-1, LoopType.Yoyo);
			}
		}

		private void ResetTimerFrame() {
			for (int i = 0; i < (int)TimerStatus.Max; i++) {
				if (timerFrames[i] != null) {
					timerFrames[i].SetActive(false);
				}
			}
		}

		private void ChangeTimerText() {
			if (!IsCriticalEnabled()) { return; }
			
			ResetTimerText();
			
			int timerStatus01 = (int)timerStatus;
			if (timerTexts[timerStatus01] != null) {
				timerTexts[timerStatus01].SetActive(true);

				Transform scaleObj = timerTexts[timerStatus01].transform;
				Sequence seq = DOTween.Sequence();
				// Snaps to scale 1, grows to 1.5 over 0.2 s, then settles back to 1 over 0.4 s.
				seq.Append(scaleObj.DOScale(1.0f, 0.0f));
				seq.Append(scaleObj.DOScale(1.5f, 0.2f));
				seq.Append(scaleObj.DOScale(1.0f, 0.4f));
				seq.Play();
			}
		}

		private void ResetTimerText() {
			for (int i = 0; i < (int)TimerStatus.Max; i++) {
				if (timerTexts[i] != null) {
					timerTexts[i].SetActive(false);
				}
			}
		}

		private Boolean IsCriticalEnabled() {
			// For these styles, band visuals run only in single-player mode; every other style
			// always gets them.
			if (quizStyle == MainGame.QuizStyle.input ||
			    quizStyle == MainGame.QuizStyle.numbers_6 ||
			    quizStyle == MainGame.QuizStyle.numbers_8  ) {
				return ((GameManager.Instance.IsSingleplayMode()) ? true : false);
			} else {
				return true;
			}
		}
		
		private void Awake() {
			// An empty entry leaves that status without a child, so Normal gets neither a frame
			// nor a text and only HighCritical has a text.
			string[] frames = new string[]{
				"timer_frame_blue",
				"timer_frame_green",
				"",
				"timer_frame_red"
			};

			string[] texts = new string[]{
				"timer_highspeed",
				"timer_speed",
				"",
				""
			};

			for (int i = 0; i < (int)TimerStatus.Max; i++) {
				if (!string.IsNullOrEmpty(frames[i])) {
					timerFrames[i] = transform.FindChild(frames[i]).gameObject;
				}
				if (!string.IsNullOrEmpty(texts[i])) {
					timerTexts[i] = transform.FindChild(texts[i]).gameObject;
				}
			}
		}

		private void OnDestroy() {
			// Stops the looping sound if the bar is destroyed mid-count.
			StopCountdownSE();
		}
	}
}
