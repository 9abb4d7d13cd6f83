/*
 * Scrolls a background RectTransform leftward each frame and wraps it so it loops. Initialize
 * stores the speed, start position and wrap distance, puts one sprite on every child
 * SpriteRenderer, optionally rescales, then starts Move last, since Move reads those fields.
 */
namespace Circle {
    using UnityEngine;
    using System.Collections;

    public class BGScroll : MonoBehaviour {
        public enum Type {
            Back,
            Middle,
            Front
        }
        public Type type;
        float speed;
        RectTransform rect;
        Vector3 firstPos;
        float width;
        float delta;
        IEnumerator move;

        public void Initialize(float spd, Sprite bgSprite) {
            speed = spd;
            rect = GetComponent<RectTransform>();
            firstPos = rect.localPosition;
            // Half the rect width is the distance Move wraps at.
            width = rect.rect.width /2;
            SetBgSprites( bgSprite );
            AdjustSpriteScale();
            move = Move();
            StartCoroutine(move);
        }
        
        IEnumerator Move() {
			while (true) {
                delta -= speed * Time.deltaTime;
				// With width 400, a delta of -401 becomes -1, so the offset stays near 0 to -400
				// when frame steps are small.
				if(delta < -width)
					delta += width;
				rect.localPosition = firstPos + new Vector3(delta, 0);
				yield return null;
			}
		}

        void Stop() {
			StopCoroutine (move);
		}

		void Restart() {
			// Resumes the same enumerator, so scrolling continues from the current delta.
			StartCoroutine (move);
		}

        void SetBgSprites(Sprite bgSprite) {
            var sr = GetComponentsInChildren<SpriteRenderer>();
            foreach( var spriteRenderer in sr ) {
                spriteRenderer.sprite = bgSprite;
            }
        }

        void AdjustSpriteScale() {
            var dungeonBgSpriteScale=GetComponent<DungeonBgSpriteScale>();
            // Without this component the sprites keep their current scale.
            if (dungeonBgSpriteScale!=null) {
                dungeonBgSpriteScale.SetupLocalScale();
            }
        }
    }
}
