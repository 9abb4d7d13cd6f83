/*
 * Runs a four-button answer board through display phases using a state machine from the Gamelogic
 * library. Start registers one enter callback per phase, and Update drives the machine each frame.
 * Each callback forwards the matching Start* call to every assigned AnswerItemButton. Buttons
 * report clicks back through OnPointerClick, which records the first pick that EnterCorrectAction
 * later moves onto centerTarget.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Gamelogic;
using DG.Tweening;

namespace Circle
{
    public class AnswerBoardSequence : MonoBehaviour
    {
        /// <summary>
        /// ANSWER_1 is 0 and the rest follow in order, so these values line up with indexes into
        /// itemButtons and answerTexts.
        /// </summary>
        public enum ItemIndex
        {
            ANSWER_1 = 0,
            ANSWER_2    ,
            ANSWER_3    ,
            ANSWER_4    ,
        }

        public enum State
        {
            Hide            ,
            FrameIn         ,
            AnswerIn        ,
            Select          ,
            CorrectAction   ,
            IncorrectAction ,
            FrameOut        ,
        }

        /// <summary>
        /// Its anchoredPosition is copied directly onto the chosen button, so the move only lands
        /// on this target if both share the same parent anchor frame.
        /// </summary>
        public RectTransform centerTarget;

        StateMachine<State>     stateMachine    ;
        public AnswerItemButton[]    itemButtons = new AnswerItemButton[ 4 ];

        bool             isSelected     ;
        AnswerItemButton selectedItem   ;

        /// <summary>
        /// Captions are assigned by position: slot i of itemButtons gets answerTexts[i], so
        /// itemButtons must hold no more than these four entries.
        /// </summary>
        string[]        answerTexts = new string[]{
            "カーネル・サンダース像",
            "ビリケンさん"          ,
            "ペコちゃん人形"        ,
            "くいだおれ人形"        ,
        };

        /// <summary>
        /// Latches the first click: once isSelected is true, later clicks are ignored, and nothing
        /// in this class clears the flag.
        /// </summary>
        public void OnPointerClick( AnswerItemButton clickedItem )
        {
            if ( !isSelected ) {
                selectedItem  = clickedItem;
                isSelected    = true;
            }
        }

        void    Start()
        {
            stateMachine = new StateMachine<State>();

            stateMachine.AddState( State.Hide           , EnterHide          , null, null );
            stateMachine.AddState( State.FrameIn        , EnterFrameIn       , null, null );
            stateMachine.AddState( State.AnswerIn       , EnterAnswerIn      , null, null );
            stateMachine.AddState( State.Select         , EnterSelect        , null, null );
            stateMachine.AddState( State.CorrectAction  , EnterCorrectAction , null, null );
            stateMachine.AddState( State.IncorrectAction, EnterIncorrectAction, null, null );

            // Starting in AnswerIn shows the captions at once, while the buttons stay unclickable.
            stateMachine.CurrentState = State.AnswerIn;
        }

        void    Update()
        {
            stateMachine.Update();
        }

        void    EnterHide()
        {
            // Null slots are skipped here and in every loop below, so inspector entries may be
            // left unassigned.
            for ( int i = 0; i < itemButtons.Length; i++ ) {
                if ( itemButtons[ i ] != null ) {
                    itemButtons[ i ].StartHide();
                }
            }

        }

        void    EnterFrameIn()
        {
            for ( int i = 0; i < itemButtons.Length; i++ ) {
                if ( itemButtons[ i ] != null ) {
                    itemButtons[ i ].StartFrameIn();
                }
            }

        }

        void    EnterAnswerIn()
        {
            for ( int i = 0; i < itemButtons.Length; i++ ) {
                if ( itemButtons[ i ] != null ) {
                    itemButtons[ i ].SetAnswerText( answerTexts[ i ] );
                    itemButtons[ i ].StartTextIn();
                }
            }

        }

        void    EnterSelect()
        {
            for ( int i = 0; i < itemButtons.Length; i++ ) {
                if ( itemButtons[ i ] != null ) {
                    itemButtons[ i ].StartSelect();
                }
            }

        }

        void    EnterCorrectAction()
        {
            // With no selection, nothing moves and the loop below hides every button, because no
            // button equals null.
            if ( selectedItem != null ) {
                Vector2 targetPos = centerTarget.anchoredPosition;
                selectedItem.StartMoveToTarget( targetPos );
            }

            for ( int i = 0; i < itemButtons.Length; i++ ) {
                if ( itemButtons[ i ] != null && itemButtons[ i ] != selectedItem ) {
                    itemButtons[ i ].StartHide();
                }
            }

        }

        void    EnterIncorrectAction()
        {

        }

        void    EnterFrameOut()
        {
            for ( int i = 0; i < itemButtons.Length; i++ ) {
                if ( itemButtons[ i ] != null ) {
                    itemButtons[ i ].StartHide();
                }
            }

        }

    }
}
