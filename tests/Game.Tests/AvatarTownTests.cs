/*
 * Drives the avatar and town scenes against a live test server and checks their components, texts,
 * animator flags and console log. Enter sets progress flags on the server, fetches progress, loads
 * a scene and lets it run. Live then finds the scene's components, and the tests check them after
 * taps, drags, collider touches and button calls. The avatar tests wait for the back-button log
 * line before looking at the sets. The town tests read other players, friend requests and chapters
 * from the server object.
 */
using System.Linq;
using Circle;
using Circle.Common;
using Circle.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// server, console, Send, Run and RunUntil are not declared here, so they come from Online.
    /// </summary>
    public class AvatarTownTests : Online
    {
        /// <summary>
        /// Returns the first active instance of T in the loaded scenes, or null if there is none;
        /// the tests expect one per scene.
        /// </summary>
        static T Live<T>() where T : Object { return Object.FindObjectOfType<T>(); }

        /// <summary>
        /// Searches go and its children, so it reads a bare label or a button whose label is a
        /// child; it throws if no TextMeshProUGUI is found.
        /// </summary>
        static string Text(GameObject go) { return go.GetComponentInChildren<TextMeshProUGUI>().text; }

        static void Enter(string scene, params Progress[] flags)
        {
            // Every flag is set before the single fetch, so that fetch returns all of them.
            foreach (var flag in flags)
                Send(cb => Manager.ProgressSet(flag, cb));
            Send(cb => Manager.ProgressGet(cb));
            // The scene loads only after the fetch, so it sees the new progress.
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            // Gives the new scene a second to start before the caller inspects it.
            Run(1f);
        }

        // The screen opens once the player's sets have come from the server
        void EnterAvatar(params Progress[] flags)
        {
            Enter("Avatar", flags);
            // The sets come from the server, so the test waits for the log line instead of a fixed
            // delay; the assert fails if RunUntil gives up.
            Assert.True(RunUntil(() => console.ToString().Contains("[avatar] objButtonBack enabled")));
        }

        [Fact]
        public void AvatarTopPagesTheFiveSetsThenGreetsAndRelabelsTheTabs()
        {
            // With N_Scenario115 set, trade is interactable; the paging test enters without it and
            // finds the button disabled.
            EnterAvatar(Progress.N_Scenario115);
            var avatar = Live<Avatar>();
            var top = Live<AvatarSceneTop>();
            Assert.True(avatar.objButtonTrade.GetComponent<Button>().interactable);
            // Five sets with index 0 showing, so the label reads 1/5.
            Assert.Equal("セット 1/5", Text(top.objTopDeckNum));
            // The sets are the player's own, from the server: set 1 wears the straw hat, set 2 the knight's armour
            Assert.Equal("101", top.objUnitTopDecks[0].transform.FindChild("IconMain_0").FindChild("UnitIcon").GetComponent<Image>().sprite.name);
            Assert.Equal("302", top.objUnitTopDecks[1].transform.FindChild("IconMain_2").FindChild("UnitIcon").GetComponent<Image>().sprite.name);

            // A drag on the custom deck pages too; then the arrow
            PointerInput.Drag(GameObject.Find("DeckScroll"), -400f);
            // A leftward drag of 400 on the scroll pages forward one set, from 0 to 1.
            Assert.Equal(1, avatar.deckIndex);
            // Lets the page finish moving; the paging test shows that presses during a move are
            // dropped.
            Run(1f);
            top.ButtonDeckNext();
            // One arrow press from index 1 gives index 2, shown as 3/5.
            Assert.Equal("セット 3/5", Text(top.objTopDeckNum));
            Run(1f);
            // After the page settles, the avatar under view parent 0 plays its greeting.
            Assert.True(top.objAvatarViewParent[0].GetComponentInChildren<Animator>().GetBool("Greeting"));

            top.ButtonStyleTab(1);
            // After the tab switch, the part-type tabs live on the custom scene,
            // objAvatarScene[1], and the fifth tab's label is read.
            Assert.Equal("背中アクセ", Text(avatar.objAvatarScene[1].GetComponent<AvatarSceneCustom>().objButtonCustomPartsTypeTab[4]));
        }

        [Fact]
        public void PagingStaysInZeroToFourIsLockedWhileMovingAndSwipesOnlyFromTheFlickArea()
        {
            EnterAvatar();
            var avatar = Live<Avatar>();
            var top = Live<AvatarSceneTop>();
            Assert.False(avatar.objButtonTrade.GetComponent<Button>().interactable);
            // Review does not page; the index stays 0.
            top.ButtonDeckReview();
            Assert.Equal(0, avatar.deckIndex);
            // Two presses with no wait between them move only once, because the second comes while
            // the first page is still moving.
            top.ButtonDeckNext();
            top.ButtonDeckNext();
            Assert.Equal(1, avatar.deckIndex);
            // Five presses half a second apart would go from 1 to 6; the index stops at 4, the
            // last of five sets.
            for (int i = 0; i < 5; i++)
            {
                Run(0.5f);
                top.ButtonDeckNext();
            }
            Assert.Equal(4, avatar.deckIndex);
            Run(0.5f);

            // A mouse swipe right of over 100 px from the flick area goes back; one from elsewhere does not
            var flick = avatar.objFlickPoint;
            // Press at x 600, touch the flick point to the flick-area collider, release at 750: a
            // 150 px rightward swipe, over 100, so 4 becomes 3.
            Input.MoveMouse(600f, 300f);
            Input.PressMouseButton(0);
            Run(Player.Program.Step);
            Collider2D.Touch(flick, GameObject.Find("FlickDeck"));
            Input.MoveMouse(750f, 300f);
            Input.ReleaseMouseButton(0);
            Run(0.5f);
            Assert.Equal(3, avatar.deckIndex);
            // No collider touch this time, so a 400 px swipe from 600 to 1000 leaves the index at
            // 3.
            Input.PressMouseButton(0);
            Run(Player.Program.Step);
            Input.MoveMouse(1000f, 300f);
            Input.ReleaseMouseButton(0);
            Run(0.5f);
            Assert.Equal(3, avatar.deckIndex);

            // A finger: the flick point goes where the finger is, not the mouse
            Input.Touch(TouchPhase.Began, 800f, 300f);
            Run(Player.Program.Step);
            // Compares world x to three decimal places.
            Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(800f, 300f)).x, flick.transform.position.x, 3);
            Collider2D.Touch(flick, GameObject.Find("FlickDeck"));
            // Ending at 600 after starting at 800 is a 200 px leftward swipe, which pages forward
            // from 3 to 4.
            Input.Touch(TouchPhase.Ended, 600f, 300f);
            Run(0.5f);
            Assert.Equal(4, avatar.deckIndex);
        }

        [Fact]
        public void TownShowsAnotherPlayersPartsSendsAFriendRequestAndGreetsAFriend()
        {
            // Town unlocked with its tutorial done, so the move demo stays hidden, as the demo
            // test shows.
            Enter("Town", Progress.N_TownUnlock, Progress.N_TownTutorial, Progress.N_EvolutionTutorial);
            var detail = Live<Town>().townAvatarDetail;
            // Season 1: the town sprites come from the bundle town/1
            var change = Live<TownChangeObject>();
            // No image under the change root still uses a base sprite, so each one was replaced.
            Assert.DoesNotContain(change.objChangeAssetRoot.GetComponentsInChildren<Image>(), i => change.spriteBase.Contains(i.sprite));

            // The friend stops and greets; every player comments
            var friend = GameObject.Find("FriendAvatar").GetComponent<TownAvatarAction>();
            Collider2D.Touch(GameObject.Find("Player"), GameObject.Find("FriendAvatarTrigger"));
            // Touching the player to the friend's trigger starts its stop, with a timer between 3
            // and 9 seconds.
            Assert.InRange(friend.timer, 3f, 9f);
            Assert.True(friend.objAvatar.GetComponent<Animator>().GetBool("Greeting"));
            Collider2D.Touch(GameObject.Find("Player"), GameObject.Find("TownAvatarTrigger"));
            // The other player's trigger leaves its timer at 0.
            Assert.Equal(0f, GameObject.Find("TownAvatar").GetComponent<TownAvatarAction>().timer);

            // Tapping the comment opens that player's detail, which is filled in after a second.
            PointerInput.Tap(GameObject.Find("TownAvatarComment"));
            Run(1f);
            Assert.Equal("アリス", Text(detail.objPlayerName));
            Assert.Equal("Lv.12", Text(detail.objPlayerLevel));
            // The friend button shows for a player who is not yet a friend; the next test sees it
            // hidden for a friend.
            Assert.True(detail.objButtonFriend.activeSelf);
            // 騎士の鎧 covers slots 2 and 4 in grey; an empty slot shows no name
            Assert.Equal(Color.gray, detail.objPartsIcon[3].GetComponent<Image>().color);
            Assert.Equal("302", detail.objPartsIcon[3].GetComponent<Image>().sprite.name);
            // Slot index 3 opens a PartsName clone with that part's name.
            detail.ButtonSetPartsName(3);
            Assert.Equal("騎士の鎧", Text(GameObject.Find("PartsName(Clone)")));
            // Slot 6 is empty: after a step the earlier name clone is gone and none replaces it.
            detail.ButtonSetPartsName(6);
            Run(Player.Program.Step);
            Assert.Null(GameObject.Find("PartsName(Clone)"));

            detail.ButtonFriendApply();
            // Waits for the confirmation popup, then checks that the server holds a request to
            // player 2001.
            Assert.True(RunUntil(() => Text(PopupManager.Instance.popupText).Contains("アリス さんに")));
            Assert.Contains(server.FriendRequests, l => l.To == 2001);

            // Banners: a tap opens one, a drag left snaps to the next
            PointerInput.Tap(GameObject.Find("Banner_0"));
            // Tapping Banner_0 logs banner 1, not its index 0.
            Assert.Contains("[town] banner 1 101", console.ToString());
            // A 40 px leftward drag is enough to snap bannerIndex from 0 to 1.
            PointerInput.Drag(GameObject.Find("Banner_0"), -40f);
            Assert.Equal(1, Live<Town>().bannerIndex);

            var skip = Live<ScenarioEventSkipPopUp>();
            // The Yes button is enabled after the popup has had a second to open, and closing it
            // deactivates the popup's object.
            skip.OpenSkipPopUp();
            Run(1f);
            Assert.True(skip.objButtonYes.GetComponent<Button>().enabled);
            skip.CloseSkipPopUp();
            Run(1f);
            Assert.False(skip.gameObject.activeSelf);
        }

        [Fact]
        public void AFriendsDetailShowsTheirPartsWithNoFriendButton()
        {
            Enter("Town", Progress.N_TownUnlock, Progress.N_TownTutorial, Progress.N_EvolutionTutorial);
            var detail = Live<Town>().townAvatarDetail;
            // The friend's comment is tapped only after the friend trigger is touched, as in the
            // previous test.
            Collider2D.Touch(GameObject.Find("Player"), GameObject.Find("FriendAvatarTrigger"));
            PointerInput.Tap(GameObject.Find("FriendAvatarComment"));
            Run(1f);
            Assert.Equal("ボブ", Text(detail.objPlayerName));
            // The friend button is hidden because this player is already a friend.
            Assert.False(detail.objButtonFriend.activeSelf);
            // Slot index 1 holds part 201, and its name clone shows the part's name.
            Assert.Equal("201", detail.objPartsIcon[1].GetComponent<Image>().sprite.name);
            detail.ButtonSetPartsName(1);
            Assert.Equal("白シャツ", Text(GameObject.Find("PartsName(Clone)")));
        }

        // The server opens chapters in an area; the refresh brings them to the town
        void AddChapters(string areaId, int count)
        {
            for (int i = 0; i < count; i++)
                server.Chapters.Add(new GameServer.EventChapterState { ChapterId = server.Chapters.Count + 1, AreaId = areaId });
            Send(cb => Manager.EventRefresh(cb));
        }

        [Fact]
        public void TheMoveTutorialAndTheAreaDemoStartOnlyWhenTheirFlagsSaySo()
        {
            // No town tutorial yet: the move demo plays and the area demo waits for the next visit
            UserDataLoader.SaveData.IsAreaDemoFlag = new bool[10];
            // Ten false slots, so every area starts with no demo seen and not cleared.
            UserDataLoader.SaveData.IsAreaClearFlag = new bool[10];
            Send(cb => Manager.EventRefresh(cb)); // the first chapter, in area 1
            Enter("Town", Progress.N_TownUnlock);
            var town = Live<Town>();
            Assert.True(town.objMoveDemo.activeSelf);
            // Finishing the move demo does not start an area demo in the same visit.
            town.objMoveDemo.GetComponent<ScenarioMoveDemo>().OnCompleted();
            Assert.False(town.objDemo.activeSelf);

            // With the tutorial done, the first area with a chapter plays its demo once
            Send(cb => Manager.ProgressSet(Progress.N_TownTutorial, cb));
            Enter("Town");
            town = Live<Town>();
            Assert.False(town.objMoveDemo.activeSelf);
            Assert.True(town.objDemo.activeSelf);
            Assert.Equal("はじまりの街", Text(town.objDemo));
            // Area 1's demo runs scenario 1001.
            Assert.Equal(1001, town.GetComponent<TownStartAction>().demoScenarioId);
            // Completing the demo records it as seen, so the next visit shows none.
            town.objDemo.GetComponent<StartDemoController>().OnCompleted();
            Enter("Town");
            Assert.False(Live<Town>().objDemo.activeSelf);

            // An area with all its chapters and not cleared stops the search before area 2's demo
            AddChapters("1", 2);
            AddChapters("2", 1);
            Enter("Town");
            Assert.False(Live<Town>().objDemo.activeSelf);
            // Slot 0 is area 1; clearing it lets the search go past area 1, but still no demo
            // shows.
            UserDataLoader.SaveData.IsAreaClearFlag[0] = true;
            Enter("Town");
            Assert.False(Live<Town>().objDemo.activeSelf);
            // Area 2's chapters count only after scenario 1-105
            Enter("Town", Progress.N_Scenario1105);
            // With the scenario flag set, area 2's chapter counts and its demo shows the area's
            // name.
            Assert.Equal("港町", Text(Live<Town>().objDemo));
        }

        [Fact]
        public void BGScrollMovesLeftOnceStartedAndWrapsByHalfItsWidth()
        {
            Enter("Town", Progress.N_TownUnlock, Progress.N_TownTutorial);
            var bg = Live<BGScroll>();
            // Initialize starts the scroll; the null second argument is passed as it is.
            bg.Initialize(300f, null);
            Run(1f);
            // After one second x has moved left into the range -400 to -100.
            Assert.InRange(bg.transform.localPosition.x, -400f, -100f);
            Run(1f);
            // After two seconds the range reaches 0, because the position may have wrapped back by
            // half the width.
            Assert.InRange(bg.transform.localPosition.x, -400f, 0f);
        }
    }
}
