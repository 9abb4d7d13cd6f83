// The avatar and town scenes: Avatar (the avatar top screen with its five-set carousel, the
// custom screen's deck, the flick area) and Town (season sprites, banners, two other players'
// avatars, the avatar detail popup, the demos, the scenario-skip popup and a scrolling
// background), their serialized references filled as their scene files would be.
using Circle;
using Circle.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>A MenuBase popup whose one window moves by scale, as PopupManager's does.</summary>
        static T Popup<T>(GameObject go) where T : MenuBase
        {
            // The component is added to the object passed in, which becomes its own parentObj. A
            // single Window child is the only animated object. The component is returned without
            // Fill, so the caller decides when it is filled.
            var menu = go.AddComponent<T>();
            menu.parentObj = go;
            menu.objs = new[] { Child(go, "Window") };
            menu.rightDownSideObjs = new GameObject[0];
            menu.inAnimMode = MenuBase.AnimMode.Scale;
            menu.outAnimMode = MenuBase.AnimMode.Scale;
            return menu;
        }

        static GameObject Labelled(GameObject parent, string name, params System.Type[] components)
        {
            // Returns the outer object; its TextMeshProUGUI sits on the "Text" child, not on the
            // object itself.
            var go = Child(parent, name, components);
            Child(go, "Text", typeof(TextMeshProUGUI));
            return go;
        }

        static void Avatar()
        {
            // The camera gets the MainCamera tag, which is what Camera.main looks up.
            Root("Main Camera", typeof(Camera)).tag = "MainCamera";
            var root = Root("Avatar", typeof(Circle.Avatar));
            var avatar = root.GetComponent<Circle.Avatar>();
            // Each button name is also the Avatar member it is assigned to by Set, and each gets
            // an Image and a Button.
            foreach (var name in new[] { "objButtonCustom", "objButtonPartsList", "objButtonTrade", "objButtonBack" })
                Set(avatar, name, Child(root, name, typeof(Image), typeof(Button)));
            avatar.objResyclePoint = Labelled(root, "objResyclePoint");
            avatar.objPrizm = Labelled(root, "objPrizm");
            avatar.objFlickPoint = Child(root, "FlickPoint", typeof(FlickColliderManager), typeof(Collider2D));
            Child(root, "FlickDeck", typeof(Collider2D)).tag = "FlickDeck";
            avatar.classTutorialProcess = Child(root, "TutorialProcess", typeof(Circle.MainGame.TutorialProcessManager)).GetComponent<Circle.MainGame.TutorialProcessManager>();
            // A single icon loaded from Resources serves both arrays, and spritePartsTab holds it
            // twice. If the load fails, Resources.Load returns null and both arrays hold null.
            avatar.spriteReturnImage = new[] { Resources.Load<Sprite>("AvatarPartsIcon/101") };
            avatar.spritePartsTab = new[] { avatar.spriteReturnImage[0], avatar.spriteReturnImage[0] };

            // The Top object carries both AvatarSceneTop and, through Popup, AvatarBasePopup with
            // its Window child.
            var top = Child(root, "Top", typeof(AvatarSceneTop));
            Popup<AvatarBasePopup>(top);
            var custom = Child(root, "Custom", typeof(AvatarSceneCustom));
            // Scene order is top at index 0 and custom at index 1.
            avatar.objAvatarScene = new[] { top, custom };
            var sceneTop = top.GetComponent<AvatarSceneTop>();
            sceneTop.sceneManager = avatar;
            sceneTop.objTopDeck = Child(top, "TopDeck");
            sceneTop.objTopDeckNum = Labelled(top, "TopDeckNum");
            sceneTop.objUnitTopDecks = new GameObject[5];
            // Five decks with five slots each. Every slot has an IconMain_j with
            // AvatarTopDeckSelectButton and an IconSub_j, each holding a UnitIcon image, which
            // makes fifty icon images in all.
            for (int i = 0; i < 5; i++)
            {
                var deck = sceneTop.objUnitTopDecks[i] = Child(sceneTop.objTopDeck, "Deck_" + i);
                for (int j = 0; j < 5; j++)
                {
                    Child(Child(deck, "IconMain_" + j, typeof(AvatarTopDeckSelectButton)), "UnitIcon", typeof(Image));
                    Child(Child(deck, "IconSub_" + j), "UnitIcon", typeof(Image));
                }
            }
            // The top screen gets an empty parts-type tab array, while the custom screen below
            // gets five tabs.
            sceneTop.objButtonTopPartsTypeTab = new GameObject[0];
            foreach (var name in new[] { "objButtonTopStyleTab", "objButtonTopAcceTab" })
            {
                // Each tab has ButtonOn and ButtonOff children and a title text, and is assigned
                // by name to the AvatarSceneTop member that matches it.
                var tab = Child(top, name, typeof(Button));
                Child(tab, "ButtonOn");
                Child(tab, "ButtonOff");
                Child(tab, "TextTitle", typeof(TextMeshProUGUI));
                Set(sceneTop, name, tab);
            }
            sceneTop.objAvatarViewParent = new GameObject[5];
            // Five avatar view parents, AvatarView_0 to AvatarView_4, the same count as the five
            // top decks.
            for (int i = 0; i < 5; i++)
                sceneTop.objAvatarViewParent[i] = Child(top, "AvatarView_" + i);
            sceneTop.objButtonReview = Child(top, "ButtonReview", typeof(Button));
            sceneTop.objButtonNext = Child(top, "ButtonNext", typeof(Button));
            sceneTop.objTextTopEvolutionPoint = Child(top, "TextEvolutionPoint", typeof(TextMeshProUGUI));

            var sceneCustom = custom.GetComponent<AvatarSceneCustom>();
            sceneCustom.sceneManager = avatar;
            sceneCustom.objCustomDeckNum = Labelled(custom, "CustomDeckNum");
            sceneCustom.objTextCustomEvolutionPoint = Child(custom, "TextEvolutionPoint", typeof(TextMeshProUGUI));
            sceneCustom.objButtonCustomPartsTypeTab = new GameObject[5];
            for (int i = 0; i < 5; i++)
                sceneCustom.objButtonCustomPartsTypeTab[i] = Labelled(custom, "PartsTypeTab_" + i, typeof(Image));
            var scroll = Child(custom, "DeckScroll", typeof(AvatarCustomDeckScrollRect)).GetComponent<AvatarCustomDeckScrollRect>();
            // objCustomDeck is assigned inside the same expression, and its transform becomes the
            // scroll content. The cast needs that transform to be a RectTransform, or it throws
            // InvalidCastException.
            scroll.content = (RectTransform)(sceneCustom.objCustomDeck = Child(scroll.gameObject, "CustomDeck")).transform;
            // The content has a fixed size of 2280 by 400, and the five Set_ children are created
            // inside it.
            scroll.content.sizeDelta = new Vector2(2280f, 400f);
            for (int i = 0; i < 5; i++)
                Child(sceneCustom.objCustomDeck, "Set_" + i);
            // Fill runs on the avatar, top and custom components in that order, after all of their
            // fields are set.
            Fill(avatar);
            Fill(sceneTop);
            Fill(sceneCustom);
        }

        static void Town()
        {
            // Town gets its own camera tagged MainCamera; the root carries all five town
            // components.
            Root("Main Camera", typeof(Camera)).tag = "MainCamera";
            var root = Root("Town", typeof(Circle.Town), typeof(TownChangeObject), typeof(TownCheckStartDemo), typeof(TownCheckStartMoveDemo), typeof(TownStartAction));
            var town = root.GetComponent<Circle.Town>();

            // 季節で替わる絵
            var change = root.GetComponent<TownChangeObject>();
            // Two sprites are loaded: index 0 becomes the House image and index 1 the Tree image,
            // under the Objects root.
            change.spriteBase = new[] { Resources.Load<Sprite>("town/1/town_house"), Resources.Load<Sprite>("town/1/town_tree") };
            change.objChangeAssetRoot = Child(root, "Objects");
            Child(change.objChangeAssetRoot, "House", typeof(Image)).GetComponent<Image>().sprite = change.spriteBase[0];
            Child(change.objChangeAssetRoot, "Tree", typeof(Image)).GetComponent<Image>().sprite = change.spriteBase[1];

            // バナー
            town.bannerScrollRect = Child(root, "BannerScroll", typeof(ScrollRect)).GetComponent<ScrollRect>();
            // The banner content is 960 by 200 and holds four banners.
            town.bannerScrollRect.content = (RectTransform)Child(town.bannerScrollRect.gameObject, "Content").transform;
            town.bannerScrollRect.content.sizeDelta = new Vector2(960f, 200f);
            for (int i = 0; i < 4; i++)
                Child(town.bannerScrollRect.content.gameObject, "Banner_" + i, typeof(Animator), typeof(TownBannerClickAction))
                    .GetComponent<TownBannerClickAction>().SetBunnerButton(1, 101 + i, "");

            // 街の中: 自分と、ほかのプレイヤー 2 人 (フレンドでない アリス と フレンドの ボブ)
            var scroll = Child(root, "TownScroll", typeof(TownScrollRect));
            // People is nested four levels down, at TownScroll/Content/Field/Street/People, and
            // the player and both avatars are placed there.
            var layer = Child(Child(Child(Child(scroll, "Content"), "Field"), "Street"), "People");
            // The player object is tagged Player and given a Collider2D.
            Child(layer, "Player", typeof(Collider2D)).tag = "Player";
            // The first avatar is created with friendType 0 and the second with friendType 1.
            TownAvatar(layer, "TownAvatar", new TownAvatarData { userId = 2001, userName = "アリス", userLevel = 12,
                parts = new AvatarParts { headStyle = 101, innerStyle = 201, outerStyle = 302, bottomsStyle = 401, shoesStyle = 501,
                    headAccessory = 601, faceAccessory = 0, bodyAccessory = 0, handAccessory = 901, backAccessory = 1001 } }, 0);
            TownAvatar(layer, "FriendAvatar", new TownAvatarData { userId = 2002, userName = "ボブ", userLevel = 20,
                parts = new AvatarParts { headStyle = 0, innerStyle = 201, outerStyle = 301, bottomsStyle = 401, shoesStyle = 501,
                    headAccessory = 0, faceAccessory = 701, bodyAccessory = 801, handAccessory = 0, backAccessory = 0 } }, 1)
                .transform.Find("FriendAvatarTrigger").GetComponent<TownAvatarOnTrigger>().SetFriend(true);

            // ほかのプレイヤーの詳細
            var detailObj = Child(root, "TownAvatarDetail", typeof(TownAvatarDetail));
            // The detail object gets the scale popup and its Window as well as TownAvatarDetail.
            Popup<TownAvatarDetailBasePopUp>(detailObj);
            var detail = town.townAvatarDetail = detailObj.GetComponent<TownAvatarDetail>();
            detail.objPlayerName = Child(detailObj, "PlayerName", typeof(TextMeshProUGUI));
            detail.objPlayerLevel = Child(detailObj, "PlayerLevel", typeof(TextMeshProUGUI));
            // Ten part icons, PartsIcon_0 to PartsIcon_9, the same count as the AvatarParts fields
            // set on the sample avatars above.
            detail.objPartsIcon = new GameObject[10];
            for (int i = 0; i < 10; i++)
                detail.objPartsIcon[i] = Child(detailObj, "PartsIcon_" + i, typeof(Image));
            // 名札の元は隠れた置き場の中で active: 複製は名札の親の下で見える
            var templates = Child(detailObj, "Templates");
            detail.objPartsNameBase = Labelled(templates, "PartsName");
            templates.SetActive(false);
            // Fill runs before the detail popup is hidden.
            Fill(detail);
            detailObj.SetActive(false);
            // PartsNames sits under the root, outside the hidden detail popup.
            town.objPartsNameParent = Child(root, "PartsNames");

            // デモ
            town.objDemo = Child(root, "Demo", typeof(StartDemoController));
            town.objDemo.GetComponent<StartDemoController>().titleText = Child(town.objDemo, "Title", typeof(TextMeshProUGUI));
            // Both demos get a title text and then start hidden.
            town.objDemo.SetActive(false);
            town.objMoveDemo = Child(root, "MoveDemo", typeof(ScenarioMoveDemo));
            town.objMoveDemo.GetComponent<ScenarioMoveDemo>().titleText = Child(town.objMoveDemo, "Title", typeof(TextMeshProUGUI));
            town.objMoveDemo.SetActive(false);

            var skip = Child(root, "ScenarioEventSkipPopUp", typeof(ScenarioEventSkipPopUp));
            Popup<ScenarioEventBasePopUp>(skip);
            // The skip popup's yes and no buttons are children of the popup object, beside its
            // Window.
            skip.GetComponent<ScenarioEventSkipPopUp>().objButtonYes = Child(skip, "ButtonYes", typeof(Button));
            skip.GetComponent<ScenarioEventSkipPopUp>().objButtonNo = Child(skip, "ButtonNo", typeof(Button));

            var bg = Child(root, "BGScroll", typeof(BGScroll));
            ((RectTransform)bg.transform).sizeDelta = new Vector2(800f, 600f);
            Child(bg, "Sprite", typeof(SpriteRenderer));
        }

        /// <summary>A player walking in the town: the avatar, its trigger and its comment bubble.</summary>
        static GameObject TownAvatar(GameObject parent, string name, TownAvatarData data, int friendType)
        {
            // Children are named after the avatar, so the trigger and comment for "TownAvatar" are
            // "TownAvatarTrigger" and "TownAvatarComment". The GameObject is returned so a caller
            // can find them.
            var go = Child(parent, name, typeof(TownAvatarAction));
            var action = go.GetComponent<TownAvatarAction>();
            action.townData = data;
            action.friendType = friendType;
            action.objAvatar = Child(go, "Avatar", typeof(Animator), typeof(AvatarController));
            Child(go, name + "Trigger", typeof(TownAvatarOnTrigger), typeof(Collider2D));
            action.objComment = Labelled(go, name + "Comment", typeof(TownCommentButton));
            // The comment bubble starts hidden.
            action.objComment.SetActive(false);
            return go;
        }
    }
}
