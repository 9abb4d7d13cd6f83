/*
 * Controls one answer button's visibility and clickability for each board phase. Each public
 * Start* method first sets Button.interactable, then switches the caption and the button's own
 * GameObject on or off. StartSelect is the only one that makes the button clickable.
 * StartMoveToTarget also moves the button, and the icon methods recolor and reveal the correct or
 * incorrect mark.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Gamelogic;
using DG.Tweening;

namespace Circle
{
    public class AnswerItemButton : MonoBehaviour
    {
        public AnswerBoardSequence.ItemIndex itemIndex;

        public Text  answerText;
        public Image correctIcon;

        Button  cachedButton;
        public AnswerBoardSequence.ItemIndex ItemIndex {
            get {
                return itemIndex;
            }
        }
        /// <summary>
        /// Looks up the Button once and reuses it afterwards. A Button component must sit on this
        /// same GameObject, or SetInteractable throws on the null result.
        /// </summary>
        Button  CachedButton {
            get {
                if ( cachedButton == null ) {
                    cachedButton = GetComponent<Button>();
                }

                return cachedButton;
            }
        }

        Vector2 targetPos = Vector2.zero;

        public void SetAnswerText( string itemText )
        {
            if ( answerText != null ) {
                answerText.text = itemText;
            }
        }

        /// <summary>
        /// HideButton alone would hide the caption and icon as children. They are also switched off
        /// individually so that a later ShowButton does not bring them back with the button.
        /// </summary>
        public void StartHide()
        {
            SetInteractable( false );
            
            HideCorrectIcon();
            HideAnswerText();
            HideButton();
        }

        public void StartFrameIn()
        {
            SetInteractable( false );

            HideAnswerText();
            ShowButton();
        }

        public void StartTextIn()
        {
            SetInteractable( false );

            ShowAnswerText();
            ShowButton();
        }

        public void StartSelect()
        {
            SetInteractable( true );

            ShowAnswerText();
            ShowButton();
        }

        /// <summary>
        /// The position is set in one step with no animation, and the value is also kept in
        /// targetPos.
        /// </summary>
        public void StartMoveToTarget( Vector2 targetPos )
        {
            SetInteractable( false );

            ShowAnswerText();
            ShowButton();

            this.targetPos = targetPos;
            RectTransform rect = GetComponent<RectTransform>();
            if ( rect != null ) {
                rect.anchoredPosition = this.targetPos;
            }
        }

        /// <summary>
        /// Uses red for the correct mark and blue for the incorrect one, as set in
        /// ChangeCorrectIcon.
        /// </summary>
        public void StartCorrectIcon()
        {
            ChangeCorrectIcon( true );
            ShowCorrectIcon();

        }

        public void StartIncorrectIcon()
        {
            ChangeCorrectIcon( false );
            ShowCorrectIcon();

        }

        /// <summary>
        /// Deactivating the GameObject also stops rendering and input for the caption and icon
        /// beneath it.
        /// </summary>
        void    HideButton()
        {
            gameObject.SetActive( false );
        }

        void    ShowButton()
        {
            gameObject.SetActive( true );
        }

        void    SetInteractable( bool onoff )
        {
            CachedButton.interactable = onoff;
        }

        void    HideAnswerText()
        {
            if ( answerText != null ) {
                answerText.gameObject.SetActive( false );
            }
        }

        void    ShowAnswerText()
        {
            if ( answerText != null ) {
                answerText.gameObject.SetActive( true );
            }
        }

        void ChangeCorrectIcon( bool isCorrectIcon )
        {
            if ( correctIcon != null ) {
                correctIcon.color = isCorrectIcon ? Color.red : Color.blue;
            }
        }

        void    HideCorrectIcon()
        {
            if ( correctIcon != null ) {
                correctIcon.gameObject.SetActive( false );
            }
        }

        void    ShowCorrectIcon()
        {
            if ( correctIcon != null ) {
                correctIcon.gameObject.SetActive( true );
            }
        }
    }

}
