// The unit screens as scene objects: "Unit" is the screen root (the unit list with its tabs, the
// team edit, power-up and resonance screens, the unit detail and the items-got popup), and
// "Collection" the unit collection with its rows of six. Each screen popup is a UnitBasePopup
// whose "Panel" holds one "Window"; list rows are prefabs with the named cells the scripts find.
using Circle;
using Circle.MainGame;
using Unit = Circle.Unit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the unit screen root with three components on one object; the next lines take the
        /// Unit and tutorial manager from that same root, so the types listed here and the fields
        /// wired below must stay in step.
        /// </summary>
        static void Units()
        {
            var root = Root("Unit", typeof(Unit), typeof(TutorialProcessManager), typeof(UnitStartAction));
            var unit = root.GetComponent<Unit>();
            unit.classTutorialProcess = root.GetComponent<TutorialProcessManager>();
            // Each string is both the child object's name and the field name handed to Set, so
            // renaming the field or the child alone breaks the wiring.
            foreach (var name in new[] { "objButtonUnitList", "objButtonItemList", "objButtonCustom", "objButtonPowerUp", "objButtonEvolution", "objButtonBack" })
                Set(unit, name, Button(root, name));
            // The unit-list button gets its own child named New, apart from the New marks that
            // UnitCell creates and hides inside each cell.
            Child(unit.objButtonUnitList, "New");
            unit.objPowerUpPoint = Child(root, "objPowerUpPoint");
            Child(unit.objPowerUpPoint, "TextPowerUpPoint", typeof(TextMeshProUGUI));
            unit.objFlickPoint = Child(root, "objFlickPoint", typeof(FlickColliderManager));
            unit.objUnitDetail = Child(root, "UnitDetail", typeof(UnitDetail));
            Fill(unit.objUnitDetail.GetComponent<UnitDetail>());
            // Runs after Fill, so every direct child the detail object has at this point gets a
            // TextMeshProUGUI; a child added later gets none.
            foreach (Transform text in unit.objUnitDetail.transform)
                text.gameObject.AddComponent<TextMeshProUGUI>();
            // Switched off once built so it starts hidden; the items-got popup below is handled
            // the same way.
            unit.objUnitDetail.SetActive(false);
            unit.objAvatarGetPopUp = Child(root, "AvatarGetPopUp", typeof(AvatarGetPopUp));
            Child(unit.objAvatarGetPopUp, "objTextList", typeof(TextMeshProUGUI));
            Fill(unit.objAvatarGetPopUp.GetComponent<AvatarGetPopUp>());
            unit.objAvatarGetPopUp.SetActive(false);
            unit.objSortSelectView = Popup(root, "SortSelectView").gameObject;
            // Both sprite arrays are sized but their entries stay null: two return images and six
            // rarity icons.
            unit.spriteReturnImage = new Sprite[2];
            unit.spriteRarityIcons = new Sprite[6];
            // The order here fixes the indexes read below: 0 is team edit, 1 power-up and 2
            // resonance, each made through Popup so it carries a UnitBasePopup.
            unit.objUnitScene = new[] { Popup(root, "Custom", typeof(UnitSceneCustom)).gameObject, Popup(root, "PowerUp", typeof(UnitScenePowerUp)).gameObject, Popup(root, "Resonance", typeof(UnitResonance)).gameObject };
            // Called only after the explicit assignments above; the three screen components are
            // filled separately further down.
            Fill(unit);

            // チーム編成: 8 チームの 6 枠（先頭はリーダー）と自動編成
            var custom = unit.objUnitScene[0].GetComponent<UnitSceneCustom>();
            custom.sceneManager = unit;
            custom.objUnitDecks = new GameObject[8];
            // Builds Deck1 to Deck8 (deck + 1 turns the zero-based index into the name), each with
            // a LeaderPanel and cells UnitIcon_1 to UnitIcon_6.
            for (int deck = 0; deck < 8; deck++)
            {
                custom.objUnitDecks[deck] = Child(custom.gameObject, "Deck" + (deck + 1));
                Child(custom.objUnitDecks[deck], "LeaderPanel");
                for (int slot = 1; slot <= 6; slot++)
                    UnitCell(custom.objUnitDecks[deck], "UnitIcon_" + slot, typeof(UnitListSelectButton));
            }
            // Buttons counts from zero, so this yields Attribute0 to Attribute4 and the next line
            // Sort0 to Sort2.
            custom.objButtonAutoDeckAttribute = Buttons(custom.gameObject, "Attribute", 5);
            custom.objButtonAutoDeckSort = Buttons(custom.gameObject, "Sort", 3);
            custom.objButtonSave = Button(custom.gameObject, "objButtonSave");
            foreach (var name in new[] { "objDeckNum", "objDeckHp", "objDeckAtk", "objTextUnitNum", "objTextLeaderSkillName", "objTextLeaderSkillInfo" })
                Set(custom, name, Child(custom.gameObject, name, typeof(TextMeshProUGUI)));
            custom.objAutoDeckSetView = Popup(custom.gameObject, "AutoDeckSetView").gameObject;
            custom.objUnitListScroll = ListScroll(custom.gameObject);
            // Each row prefab holds six cells whose button type matches the screen:
            // UnitListSelectButton here, UnitPowerUpSelectButton on the power-up screen.
            Set(custom, "prefabUnitList", ListRow(typeof(UnitListSelectButton)));
            Fill(custom);

            // 強化
            var powerUp = unit.objUnitScene[1].GetComponent<UnitScenePowerUp>();
            powerUp.sceneManager = unit;
            powerUp.objSelectUnitIcon = UnitCell(powerUp.gameObject, "objSelectUnitIcon", typeof(UnitPowerUpSelectButton));
            powerUp.objButtonPowerUpType = Buttons(powerUp.gameObject, "PowerUpType", 3);
            powerUp.objButtonPowerUpAction = Button(powerUp.gameObject, "objButtonPowerUpAction");
            powerUp.objButtonPowerUpPopUpOK = Button(powerUp.gameObject, "objButtonPowerUpPopUpOK");
            powerUp.objPowerUpPopUp = Popup(powerUp.gameObject, "PowerUpPopUp").gameObject;
            // Before and after parameters sit on the screen itself, while objAfterParam goes under
            // the power-up popup, so the popup carries its own copy of the after values.
            powerUp.objBeforeUnitParam = UnitParams(powerUp.gameObject, "objBeforeUnitParam");
            powerUp.objAfterUnitParam = UnitParams(powerUp.gameObject, "objAfterUnitParam");
            powerUp.objAfterParam = UnitParams(powerUp.objPowerUpPopUp, "objAfterParam");
            foreach (var name in new[] { "objTextUnitNum", "objTextUnitName", "objTextAfterUnitName" })
                Set(powerUp, name, Child(powerUp.gameObject, name, typeof(TextMeshProUGUI)));
            // The error, point and after-point holders each get a single text child, named Text or
            // TextPowerUpPoint as shown.
            powerUp.objAfterError = Child(powerUp.gameObject, "objAfterError");
            Child(powerUp.objAfterError, "Text", typeof(TextMeshProUGUI));
            powerUp.objPowerPoint = Child(powerUp.gameObject, "objPowerPoint");
            Child(powerUp.objPowerPoint, "Text", typeof(TextMeshProUGUI));
            powerUp.objPowerUpAfterPoint = Child(powerUp.gameObject, "objPowerUpAfterPoint");
            Child(powerUp.objPowerUpAfterPoint, "TextPowerUpPoint", typeof(TextMeshProUGUI));
            powerUp.objAfterUnitIcon = Child(powerUp.gameObject, "objAfterUnitIcon", typeof(Image));
            powerUp.objUnitListScroll = ListScroll(powerUp.gameObject);
            Set(powerUp, "prefabUnitList", ListRow(typeof(UnitPowerUpSelectButton)));
            Fill(powerUp);

            // 共鳴: 画面は閉じると非表示。閉じている間に文字を書くボタン・エラー・特効の文言と、画面が閉じるときに開く
            // 結果のポップアップ (その OK ボタンを持つ) は画面の外に置く
            var resonance = unit.objUnitScene[2].GetComponent<UnitResonance>();
            resonance.sceneManager = unit;
            resonance.objResonancePopUp = Popup(root, "ResonancePopUp").gameObject;
            resonance.objButtonResonancePopUpOK = Button(resonance.objResonancePopUp, "objButtonResonancePopUpOK");
            // The OK click is wired here, in code, straight to the resonance component's close
            // method.
            resonance.objButtonResonancePopUpOK.GetComponent<Button>().onClick.AddListener(resonance.ButtonCloceResonancePopUp);
            resonance.objButtonResonanceAction = Button(root, "objButtonResonanceAction");
            resonance.objBeforeUnitParam = UnitParams(resonance.gameObject, "objBeforeUnitParam");
            resonance.objAfterUnitParam = UnitParams(resonance.gameObject, "objAfterUnitParam");
            resonance.objAfterParam = UnitParams(resonance.objResonancePopUp, "objAfterParam");
            foreach (var name in new[] { "objTextUnitName", "objTextMessage", "objTextItemNumTitle", "objTextItemNum" })
                Set(resonance, name, Child(resonance.gameObject, name, typeof(TextMeshProUGUI)));
            // Unlike the before-side texts above, the after name and after icon belong to the
            // result popup.
            resonance.objTextAfterUnitName = Child(resonance.objResonancePopUp, "objTextAfterUnitName", typeof(TextMeshProUGUI));
            foreach (var name in new[] { "objAfterError", "objTokkouMsg", "objAfterTokkouMsg" })
                Child(Set(resonance, name, Child(root, name)), "Text", typeof(TextMeshProUGUI));
            resonance.objUnitIcon = Child(resonance.gameObject, "objUnitIcon", typeof(Image));
            resonance.objAfterUnitIcon = Child(resonance.objResonancePopUp, "objAfterUnitIcon", typeof(Image));
            Fill(resonance);
        }

        static void Collection()
        {
            var collection = Root("Collection", typeof(Collection)).GetComponent<Collection>();
            var scroll = Child(collection.gameObject, "Scroll", typeof(ScrollRect));
            collection.objUnitListParent = Child(scroll, "Content");   // 1マスの3つ上が ScrollRect
            collection.objTextUnitNum = Child(collection.gameObject, "objTextUnitNum", typeof(TextMeshProUGUI));
            collection.objTextUnitAvarage = Child(collection.gameObject, "objTextUnitAvarage", typeof(TextMeshProUGUI));
            collection.objUnitDetail = Child(collection.gameObject, "UnitDetail", typeof(UnitDetail));
            Fill(collection.objUnitDetail.GetComponent<UnitDetail>());
            // Same pattern as on the unit screen: after Fill, each direct child of the detail
            // object gets a text component, then the detail is hidden.
            foreach (Transform text in collection.objUnitDetail.transform)
                text.gameObject.AddComponent<TextMeshProUGUI>();
            collection.objUnitDetail.SetActive(false);
            // The row is an asset with a RectTransform, a Panel image and cells Unit1 to Unit6,
            // each an image with a CollectionListButton; the field receives the RectTransform, not
            // the object.
            var row = Engine.NewAsset("CollectionRow");
            row.AddComponent<RectTransform>();
            Child(row, "Panel", typeof(Image));
            for (int i = 1; i <= 6; i++)
                Child(row, "Unit" + i, typeof(Image), typeof(CollectionListButton));
            Set(collection, "prefabViewUnitList", row.GetComponent<RectTransform>());
        }

        static GameObject Set(object target, string field, GameObject value)
        {
            // Casting to object makes the call pick the general Set overload; without the cast
            // this method would call itself endlessly. Returning value lets calls nest, as with
            // the resonance messages.
            Set(target, field, (object)value);
            return value;
        }

        static GameObject[] Buttons(GameObject parent, string name, int count)
        {
            // A count of 0 gives an empty array; names are name plus a zero-based index, so
            // PowerUpType with 3 gives PowerUpType0 to PowerUpType2.
            var buttons = new GameObject[count];
            for (int i = 0; i < count; i++)
                buttons[i] = Button(parent, name + i);
            return buttons;
        }

        // 画面やポップアップ: Panel の下の Window を動かす MenuBase
        static UnitBasePopup Popup(GameObject parent, string name, params System.Type[] components)
        {
            var go = Child(parent, name, components);
            var popup = go.AddComponent<UnitBasePopup>();
            // The extra components go on the outer object, the CanvasGroup on Panel, and Window is
            // the only entry in objs.
            popup.parentObj = Child(go, "Panel", typeof(CanvasGroup));
            popup.objs = new[] { Child(popup.parentObj, "Window") };
            // An empty array rather than null, and Scale for both the in and out animation.
            popup.rightDownSideObjs = new GameObject[0];
            popup.inAnimMode = MenuBase.AnimMode.Scale;
            popup.outAnimMode = MenuBase.AnimMode.Scale;
            return popup;
        }

        // ユニットの1マス: アイコン、レベル、新規・お気に入り・編成中・選択中・特効の印
        static GameObject UnitCell(GameObject parent, string name, System.Type button)
        {
            // The cell's own Image and the given button type sit on the cell object; icon and
            // level text are its children.
            var cell = Child(parent, name, typeof(Image), button);
            Child(cell, "UnitIcon", typeof(Image));
            Child(cell, "TextLv", typeof(TextMeshProUGUI));
            // Each mark is created and then switched off, so a fresh cell shows none until a
            // script turns one on.
            foreach (var mark in new[] { "New", "LockIcon", "EquipmentIcon", "Tokkou", "UnitSelected" })
                Child(cell, mark).SetActive(false);
            return cell;
        }

        static RectTransform ListRow(System.Type button)
        {
            // Every call makes a new row asset with a Panel image and cells Unit1 to Unit6, and
            // returns the RectTransform added here.
            var row = Engine.NewAsset("UnitListRow");
            row.AddComponent<RectTransform>();
            Child(row, "Panel", typeof(Image));
            for (int i = 1; i <= 6; i++)
                UnitCell(row, "Unit" + i, button);
            return row.GetComponent<RectTransform>();
        }

        static GameObject ListScroll(GameObject parent)
        {
            var scroll = Child(parent, "objUnitListScroll", typeof(UnitListScrollRect));
            // Points the scroll at its Content child; the cast needs that child's transform to be
            // a RectTransform.
            scroll.GetComponent<UnitListScrollRect>().content = (RectTransform)Child(scroll, "Content").transform;
            return scroll;
        }

        // 能力の表示: レベル、体力、攻撃力、共鳴、レアリティ
        static GameObject UnitParams(GameObject parent, string name)
        {
            var param = Child(parent, name);
            var level = Child(param, "LevelArea");
            Child(level, "TextLevel", typeof(TextMeshProUGUI));
            Child(level, "TextLevelMax", typeof(TextMeshProUGUI));
            var hp = Child(param, "HpArea");
            Child(hp, "TextHp", typeof(TextMeshProUGUI));
            // Plus texts sit one level deeper than the value texts, inside PanelHp, PanelAtk and
            // PanelKyomei; the kyomei area has only a plus text and no base value.
            Child(Child(hp, "PanelHp"), "TextHpPlus", typeof(TextMeshProUGUI));
            var atk = Child(param, "AtkArea");
            Child(atk, "TextAtk", typeof(TextMeshProUGUI));
            Child(Child(atk, "PanelAtk"), "TextAtkPlus", typeof(TextMeshProUGUI));
            Child(Child(Child(param, "KyomeiArea"), "PanelKyomei"), "TextKyomeiPlus", typeof(TextMeshProUGUI));
            Child(param, "RarityIcon", typeof(Image));
            return param;
        }
    }
}
