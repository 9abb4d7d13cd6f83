/*
 * Shows a countdown driven by a QuizClock that this component owns and listens to. Start registers
 * the component as a listener and resets the clock to a paused state, so a caller must call
 * StartCountdown to run it. Unity's Update ticks the clock every frame. The clock then reports
 * each new whole second, and nothing is shown until fewer than ten seconds remain. After that, a
 * digit sprite appears and a circle drains over each second. On timeout the images hide and the
 * stored callback runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Gamelogic;

namespace Circle
{
    public class SelectGenreDownTimer : MonoBehaviour, IClockListener
    {
        public Image circleImage;
        public Image numberImage;

        public Sprite[] numberSprites = new Sprite[10];

        public enum PauseRequest
        {
            Pause,
            Unpause,
        }

        const int displayThreshold = 10;
        const float defaultCountSec = 15.0f;

        private QuizClock countdownClock = new QuizClock();
        private float startTime = defaultCountSec;
        private System.Action onAnswerTimeOut;

        public void ExternalPauseRequest(PauseRequest request)
        {
            // Only the external flag is touched, so a skill-answer pause set elsewhere still holds
            // the clock.
            countdownClock.ExternalPauseRequest = request == PauseRequest.Pause;
        }

        /// <summary>
        /// Leaves the clock paused and the images hidden, ready for StartCountdown.
        /// </summary>
        public void Reset(float startCount = defaultCountSec)
        {
            startTime = startCount;
            countdownClock.Reset(startTime);
            countdownClock.Pause();

            HideImage();
        }

        public void StartCountdown() {
            countdownClock.Unpause();
        }
        
        public void StopCountdown()
        {
            countdownClock.Pause();
            HideImage();
        }

        /// <summary>
        /// Only one callback is kept: a new non-null action replaces the old one. A null argument
        /// is ignored, so ClearTimeOutCallback is the only way to remove it.
        /// </summary>
        public void AddTimeOutCallback(Action timeOutAction) {
            if(timeOutAction != null) {
                onAnswerTimeOut = timeOutAction;
            }
        }

        public void ClearTimeOutCallback() {
            onAnswerTimeOut = null;
        }

        //1秒毎に呼ばれる
        public void OnSecondsChanged(int seconds)
        {
            // For example, at 12 seconds the images stay hidden, and at 9 the digit 9 appears.
            if (seconds >= displayThreshold)
            {
                HideImage();
                return;
            }

            ShowImage();

            int number = seconds;
            SetNumberSprite(number);
            // The fill is restored to full at each second boundary, and Update then drains it
            // within that second.
            circleImage.fillAmount = 1.0f;
        }

        public void OnTimeOut()
        {
            HideImage();

            if(onAnswerTimeOut != null) {
                onAnswerTimeOut();
            }
        }

        private void Start()
        {
            Debug.Log("Start");
            countdownClock.AddClockListener(this);
            Reset();
            HideImage();
        }

        private void Update()
        {
            // The clock is ticked before the checks, so listener callbacks fire from this frame.
            // While a pause flag is set, QuizClock skips the tick.
            countdownClock.Update();
            if (!circleImage.enabled
                || countdownClock.IsPaused
                || countdownClock.IsDone)
            {
                return;
            }

            //デルタで減らすと誤差が貯まるので、直接計算して割り出す。
            // TimeInSeconds is the ceiling, so decimalSec runs from 0 down to -1 within each second.
            float decimalSec = countdownClock.Time - countdownClock.TimeInSeconds;
            // Example: Time 4.3 with TimeInSeconds 5 gives decimalSec -0.7 and a fill of 0.3.
            circleImage.fillAmount = Mathf.Clamp01(1.0f + decimalSec);
        }

        void HideImage()
        {
            circleImage.enabled = false;
            numberImage.enabled = false;
            
        }

        void ShowImage()
        {
            circleImage.enabled = true;
            numberImage.enabled = true;
        }

        void SetNumberSprite(int number)
        {
            if (numberImage != null)
            {
                // Out-of-range values are logged and clamped to 0 or 9, so the index stays within
                // the digit sprites.
                if (number < 0 || number > 9)
                {
                    Debug.LogWarningFormat("Illegal number:{0}", number);
                    if(number < 0) {
                        number = 0;
                    } else if(number > 9) {
                        number = 9;
                    }
                }
                
                numberImage.sprite = numberSprites[number];
            }
            else
            {
                // With no image assigned, only a warning is logged and no sprite changes.
                Debug.LogWarning("not set");
            }
        }

    }
}
