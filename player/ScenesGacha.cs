// The Gacha scene: GachaRoot with the draw show (GachaShowAnimation and its controls, each with
// an Animator whose placeholder clips fire the events of src/Resources/AnimatorClips.txt), the
// boss battle (GachaBattle with its prefabs) and the result list, all blank placeholders.
using Circle;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>The masters the gacha reads, on the GameManager object.</summary>
        static void AddGachaMasters(GameObject gameManager)
        {
            // Adds the four masters to the object the caller passes in; this method creates no
            // object of its own.
            gameManager.AddComponent<Circle.Data.BgImageMaster>();
            gameManager.AddComponent<Circle.Data.UnitImageMaster>();
            gameManager.AddComponent<Circle.Data.UnitIconImageMaster>();
            gameManager.AddComponent<Circle.Data.NpcAvatarMaster>();
        }

        /// <summary>
        /// The show animation is built first, the battle next and the result list last, all under
        /// GachaRoot.
        /// </summary>
        static void Gacha()
        {
            var root = Root("GachaRoot", typeof(GachaRoot));
            var gacha = root.GetComponent<GachaRoot>();
            gacha.showAnimation = GachaShow(root);
            // The back-reference is set after GachaShow returns, so it is assigned after
            // Fill(show) has already run inside GachaShow.
            gacha.showAnimation.gachaSequence = gacha;
            gacha.battle = GachaBattleObject(root);
            // resultListRoot keeps only the Transform of the ResultList child.
            gacha.resultListRoot = Child(root, "ResultList").transform;
            // The result frame is a prefab asset from Prefab, not a child of the root.
            gacha.resultUnitFramePrefab = Prefab("ResultUnitFrame", typeof(SimpleGachaResultUnitFrame));
        }

        static GachaShowAnimation GachaShow(GameObject root)
        {
            var go = Child(root, "GachaShowAnimation");
            var show = go.AddComponent<GachaShowAnimation>();
            show.avatarRoot = Animated<GachaAvatarControl>(go, "Avatar");
            show.fukidasiRoot = Animated<GachaFukidasiControl>(go, "Fukidasi", typeof(SpriteRenderer));
            show.fukidasiText = Animated<GachaFukidasiTextControl>(go, "FukidasiText");
            show.grimoireRoot = Animated<GachaGrimoireControl>(go, "Grimoire", typeof(SpriteRenderer));
            show.bgMoveRoot = Animated<GachaBgMoveControl>(go, "BgMove");
            Child(show.bgMoveRoot.gameObject, "MoveEffects");
            Child(show.bgMoveRoot.gameObject, "BG_libary_move");
            show.gacyaRoot = Animated<GachaGacyaEditedControl>(go, "Gacya");
            show.bookRoot = Animated<GachaGacya004BookControl>(go, "Book", typeof(SpriteRenderer));
            // The loop runs over the length gacya004Pages already has and creates Page004_0,
            // Page004_1 and so on for each slot. An empty array creates no pages.
            for (int i = 0; i < show.gacya004Pages.Length; i++)
                show.gacya004Pages[i] = Animated<GachaGacya004PageControl>(go, "Page004_" + i, typeof(SpriteRenderer));
            show.pageForwardRoot = Animated<GachaGacya006PageControl>(go, "PageForward");
            // These pages are children of pageForwardRoot's object, not of go, and their count
            // comes from the length of its pages array.
            for (int i = 0; i < show.pageForwardRoot.pages.Length; i++)
                show.pageForwardRoot.pages[i] = Animated<GachaGacya005PageControl>(show.pageForwardRoot.gameObject, "Page005_" + i, typeof(SpriteRenderer));
            show.existCharaControl = Animated<GachaGacya006ExistcharaControl>(go, "Existchara");
            // Chara is created under Existchara, so the chara control is nested inside the
            // existchara control.
            show.existCharaControl.charaControl = Animated<GachaGacya006CharaControl>(show.existCharaControl.gameObject, "Chara");
            show.rankupFox = Animated<GachaGacya006RankupFox>(go, "RankupFox");
            // The rankup fox is hidden once it has been filled.
            show.rankupFox.gameObject.SetActive(false);
            // skipButton and bgStarrySky are not assigned in this method and are first read after
            // Fill(show); both the listener and the star children below depend on what Fill leaves
            // in them.
            Fill(show);
            show.skipButton.onClick.AddListener(show.OnClickSkipButton);
            // The three effect objects become children of bgStarrySky's object before the
            // ImageLoader is added to it.
            foreach (var name in new[] { "ef_twinklestar", "ef_Star_Root", "ef_Aurora" })
                Child(show.bgStarrySky.gameObject, name);
            show.bgStarrySky.gameObject.AddComponent<ImageLoader>();
            return show;
        }

        /// <summary>A child with the control T (its serialized references filled) and an Animator.</summary>
        static T Animated<T>(GameObject parent, string name, params System.Type[] more) where T : Component
        {
            // Child adds the extra types first, then the Animator, then T last, so the object
            // already carries the Animator when Fill runs on T.
            var go = Child(parent, name, more);
            go.AddComponent<Animator>();
            return Fill(go.AddComponent<T>());
        }

        /// <summary>A prefab asset with the components, their references filled.</summary>
        static GameObject Prefab(string name, params System.Type[] components)
        {
            // The RectTransform goes on the new asset before the other components, making it a UI
            // object.
            var go = Engine.NewAsset(name);
            go.AddComponent<RectTransform>();
            Add(go, components);
            // Fill runs on every MonoBehaviour the prefab carries. Animator is not a
            // MonoBehaviour, so it is not passed to Fill.
            foreach (var c in go.GetComponents<MonoBehaviour>())
                Fill(c);
            return go;
        }

        static GameObject TextPrefab(string name, params string[] texts)
        {
            // Each path is split on '/' and walked from the prefab root downward, creating any
            // part that is missing, and the last part gets a TextMeshProUGUI. For example,
            // "Text01_Animi/BossName" makes Text01_Animi with BossName under it holding the text.
            // With no paths the result is a plain prefab.
            var go = Prefab(name);
            foreach (var path in texts)
            {
                var parent = go;
                foreach (var part in path.Split('/'))
                    parent = parent.transform.FindChild(part) != null ? parent.transform.FindChild(part).gameObject : Child(parent, part);
                parent.AddComponent<TextMeshProUGUI>();
            }
            return go;
        }

        static GachaBattle GachaBattleObject(GameObject root)
        {
            var go = Child(root, "GachaBattle");
            // The object is deactivated before GachaBattle is added, so Unity does not call the
            // component's Awake while it is being wired.
            go.SetActive(false);
            var battle = go.AddComponent<GachaBattle>();
            // Each of the six canvas children is assigned by name to the battle member of the same
            // name, as its Transform.
            foreach (var canvas in new[] { "bgCanvas", "bossCanvas", "bookCanvas", "unitCanvas", "skillCanvas", "uiCanvas" })
                Set(battle, canvas, Child(go, canvas, typeof(Canvas)).transform);
            Set(battle, "bookPrefab", Prefab("Book", typeof(Animator), typeof(GachaBattleBook)));
            Set(battle, "urBookPrefab", Prefab("URBook", typeof(Animator), typeof(GachaBattleBook)));
            // The Boss prefab root carries nothing extra; its GachaBattleBoss sits on a child also
            // named Boss, together with its Animator.
            var boss = Prefab("Boss");
            Fill(Child(boss, "Boss", typeof(Animator), typeof(GachaBattleBoss)).GetComponent<GachaBattleBoss>());
            Set(battle, "bossPrefab", boss);
            // One attack effect prefab is made and given to both unit prefabs. It is set through
            // GetComponent<GachaBattleUnitBase>, which relies on both unit components being found
            // as that type.
            var effect = AttackEffectPrefab();
            var unit = Prefab("Unit", typeof(Animator), typeof(GachaBattleUnit));
            var urUnit = Prefab("URUnit", typeof(Animator), typeof(GachaBattleUnitUR));
            Set(unit.GetComponent<GachaBattleUnitBase>(), "attackEffectPrefab", effect);
            Set(urUnit.GetComponent<GachaBattleUnitBase>(), "attackEffectPrefab", effect);
            Set(battle, "unitPrefab", unit);
            Set(battle, "urUnitPrefab", urUnit);
            Set(battle, "skillPrefab", Prefab("Skill", typeof(Animator), typeof(GachaBattleSkill)));
            Set(battle, "gaugePrefab", Prefab("Gauge", typeof(GachaBattleBossGauge)));
            Set(battle, "text01Prefab", TextPrefab("Text01", "Text01_Animi/BossName"));
            Set(battle, "text02Prefab", TextPrefab("Text02"));
            Set(battle, "text03Prefab", TextPrefab("Text03", "Text01_Damaged", "Text03_Remianing"));
            Set(battle, "text04Prefab", TextPrefab("Text04", "Text01_Animi/BossName"));
            Set(battle, "text05Prefab", TextPrefab("Text05", "Text01_Damaged", "Text02_Remaining"));
            var speech = TextPrefab("Speech", "Text");
            // The Animator and GachaBattleSpeech are added after TextPrefab returns, so the Fill
            // loop inside Prefab did not see them.
            speech.AddComponent<Animator>();
            speech.AddComponent<GachaBattleSpeech>();
            Set(battle, "textSpeechPrefab", speech);
            Set(battle, "whatIsPrefab", Prefab("WhatIs", typeof(GachaBattleWhatIs)));
            Set(battle, "fadePanelPrefab", Prefab("FadePanel", typeof(GachaBattleFadePanel)));
            // Fill(battle) comes after every Set call, with the object still inactive.
            Fill(battle);
            return battle;
        }

        static GameObject AttackEffectPrefab()
        {
            var go = Prefab("AttackEffect", typeof(GachaBattleAttackEffect));
            // The image data is created in memory with CreateInstance and not saved as an asset
            // file.
            var data = ScriptableObject.CreateInstance<Circle.Data.BattleImageData>();
            foreach (var field in new[] { "PlayerAttackEffectS", "PlayerAttackEffectM", "PlayerAttackEffectL", "PlayerHitEffectS", "PlayerHitEffectM", "PlayerHitEffectL" })
            {
                // Each of the six fields gets five assets named after the field plus an index,
                // such as PlayerHitEffectM0 to PlayerHitEffectM4, for thirty assets in total.
                var effects = new GameObject[5];
                for (int i = 0; i < effects.Length; i++)
                    effects[i] = Engine.NewAsset(field + i);
                Set(data, field, effects);
            }
            Set(go.GetComponent<GachaBattleAttackEffect>(), "battleImageData", data);
            Set(go.GetComponent<GachaBattleAttackEffect>(), "damageNumberPrefab", Prefab("DamageNumber", typeof(GachaBattleDamageNumber)));
            return go;
        }
    }
}
