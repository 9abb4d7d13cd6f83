/*
 * A Gamelogic clock that skips its tick while either of two pause flags is set. It advances by
 * unscaled delta time, so changing Unity's time scale neither speeds it up nor stops it.
 */
using UnityEngine;
using Gamelogic;

namespace Circle
{
    // ---------------------------------------------------
    // name:QuizClock
    // desc:Update内でポーズされる可能性がある点が異なるだけのClock
    // ---------------------------------------------------
    public class QuizClock : Gamelogic.Clock
    {
        public QuizClock()
        {
            ExternalPauseRequest = false;
            SkillAnswerPauseRequest = false;
        }

        public bool ExternalPauseRequest { get; set; }
        public bool SkillAnswerPauseRequest { get; set; }

        public void Update()
        {
            // Either flag alone holds the clock. Both must be false before base.Update advances
            // time and notifies listeners again.
            if (ExternalPauseRequest || SkillAnswerPauseRequest)
            {
                //何もしない
                return;
            }
            base.Update(); //unpausedの場合update処理

        }

        protected override float DeltaTime()
        {
            //本来のGamelogicのClockではUnity.Time.deltaTimeを参照している為、
            //ポーズ中であっても時間が進んでしまう為、unscaledを使った時間を参照する。
            return UnityEngine.Time.unscaledDeltaTime;
        }

    }
}
