/*
 * Checks screen utilities in the Utilities scene built by Engine.BuildScene. It covers camera and
 * anchor layout for each window shape, effect objects that remove themselves, and the fade overlay
 * with its hold on the EventSystem. It also covers Animator coroutine helpers. Time advances
 * through Run, and objects are looked up by name, so the scene's object names are part of what is
 * tested.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ScreenTests : Frames
    {
        /// <summary>
        /// GameObject.Find returns null when no active object has the name, which the effect test
        /// relies on.
        /// </summary>
        static GameObject Find(string name) { return GameObject.Find(name); }

        [Fact]
        public void LayoutFollowsTheScreen()
        {
            Screen.SetResolution(1024, 768, false);
            Engine.BuildScene("Utilities");
            Run(0.1f);

            var camera = Camera.main;
            // For 1024×768 the view is letterboxed to 16:10: 768 × 0.8333 ≈ 640 and 1024 / 640 =
            // 1.6, with bars of 0.0833 above and below. Orthographic size 5 makes the view 10
            // units high, and the anchors sit at the screen edges, 5 / 0.8333 = 6 units out.
            Assert.Equal(0.0833f, camera.rect.y, 3);
            Assert.Equal(0.8333f, camera.rect.height, 3);
            Assert.Equal(5f, camera.orthographicSize, 3);
            var sprite = Find("Sprite").GetComponent<SpriteRenderer>();
            Assert.Equal("Front", sprite.sortingLayerName);
            Assert.Equal(5, sprite.sortingOrder);
            Assert.Equal(6f, Find("AnchorTop").transform.position.y, 3);
            Assert.Equal(-6f, Find("AnchorBottom").transform.position.y, 3);

            // Turning the device swaps the window size and moves the anchors to the new edges.
            bool? wide = null;
            System.Action<bool> listen = w => wide = w;
            ScreenManager.ChangeEvent += listen;
            Screen.SetResolution(768, 1024, false);
            Run(0.1f);
            // ChangeEvent is static, so the listener is removed to keep later tests from calling
            // it.
            ScreenManager.ChangeEvent -= listen;
            Assert.False(wide);
            Assert.Equal(new Vector2(10, 16), GameMaster.Config.windowSize);
            // Portrait: 10 units span 768 px, so 1024 px are 13.33 units, and the top edge is half
            // of that, about 6.67.
            Assert.Equal(10f / 768 * 1024 / 2, Find("AnchorTop").transform.position.y, 3);
            // 1280×800 is exactly 16:10, so the window size turns back to 16×10.
            Screen.SetResolution(1280, 800, false);
            Run(0.1f);
            Assert.Equal(new Vector2(16, 10), GameMaster.Config.windowSize);
        }

        [Fact]
        public void EffectsAreDestroyedWhenTheyStop()
        {
            Engine.BuildScene("Utilities");
            Run(0.5f);
            Assert.NotNull(Find("AnimationEffect"));
            Assert.NotNull(Find("AnimatorEffect"));
            Assert.NotNull(Find("ParticleEffect"));
            Run(1f);
            // By 1.5 in total, each effect has stopped and its object is gone.
            Assert.Null(Find("AnimationEffect"));
            Assert.Null(Find("AnimatorEffect"));
            Assert.Null(Find("ParticleEffect"));
        }

        [Fact]
        public void FadeCoversAndUncoversWithInputOffBetween()
        {
            Engine.BuildScene("Utilities");
            Run(0.1f);
            var fade = TransitionManager.Instance;
            var input = Find("EventSystem").GetComponent<EventSystem>();
            bool covered = false, uncovered = false;
            fade.FadeOut(0.5f, () => covered = true);
            // Input is turned off as soon as FadeOut is called, not when the fade ends.
            Assert.False(input.enabled);
            Run(0.25f);
            Assert.InRange(fade.blackImage.color.a, 0.5f, 0.99f);
            Run(0.4f);
            // At 0.65, past the 0.5 duration, the callback has run and the overlay is fully black.
            Assert.True(covered);
            Assert.Equal(Color.black, fade.blackImage.color);

            fade.FadeIn(0.5f, () => uncovered = true);
            Assert.True(input.enabled);
            Run(0.6f);
            Assert.True(uncovered);
            // After fading in, the image is disabled, not just left transparent.
            Assert.False(fade.blackImage.enabled);
        }

        [Fact]
        public void AnimatorHelpersEndWhenTheStateEnds()
        {
            var animator = new GameObject("Animated").AddComponent<Animator>();
            var runner = new GameObject("Runner").AddComponent<Player.PlayerRunner>();
            bool pended = false, played = false;
            // The helpers return enumerators, so PlayerRunner is added only as a MonoBehaviour to
            // run them. Neither callback may fire by 0.5, and both must fire by 1.1.
            runner.StartCoroutine(animator.PendingEvent(() => pended = true));
            runner.StartCoroutine(animator.Play("Open", () => played = true));
            Run(0.5f);
            Assert.False(pended || played);
            Run(0.6f);
            Assert.True(pended);
            Assert.True(played);
        }
    }
}
