// The dialogs, tutorials and debug tools as scene objects: "Dialogs" holds the legal notice, the
// data-backup panels, the dialogue balloon and the screen tutorial; "Debug" holds the debug
// panel, the UUID input, the SE test panel and the debug print. Each MenuBase panel is a root
// with a "Panel" (its parentObj, with a CanvasGroup) holding one "Window" that it animates.
using Circle;
using Circle.Common;
using Circle.Init;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        static void Dialogs()
        {
            var legal = Panel<LegalNotice>("LegalNotice", MenuBase.AnimMode.Up);
            legal.touchBlock = Child(legal.gameObject, "touchBlock", typeof(Image));
            legal.touchBlock.SetActive(false);
            legal.dialog = legal.objs[0];
            legal.text = Child(legal.dialog, "text", typeof(TextMeshProUGUI));
            legal.scrollRect = Child(legal.dialog, "scrollRect", typeof(ScrollRect)).GetComponent<ScrollRect>();

            Panel<DataBackupPanel>("DataBackupPanel", MenuBase.AnimMode.Scale);

            var webView = Panel<DataBackupWebViewPanel>("DataBackupWebViewPanel", MenuBase.AnimMode.Active);
            webView.gameObject.AddComponent<Image>();
            webView.webViewRect = (RectTransform)Child(webView.objs[0], "webViewRect").transform;
            webView.webViewRect.localPosition = new Vector3(0f, -40f, 0f);
            webView.webViewRect.sizeDelta = new Vector2(640f, 900f);

            // The balloon: five speakers' colours and directions, as the prefab sets them
            var serif = Child(Root("Canvas", typeof(RectTransform)), "Serif", typeof(Serif)).GetComponent<Serif>();
            Set(serif, "text", Child(serif.gameObject, "text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(serif, "panel", Child(serif.gameObject, "panel", typeof(Image)).GetComponent<Image>());
            var namePanel = Child(serif.gameObject, "playerNamePanel", typeof(Image));
            Set(serif, "playerNamePanel", namePanel);
            Set(serif, "playerName", Child(namePanel, "playerName", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(serif, "textColor", new[] { Color.black, Color.black, Color.black, Color.black, Color.black });
            Set(serif, "panelColor", new[] { Color.white, Color.white, Color.white, Color.white, Color.white });
            Set(serif, "panelDirection", new[] { 1, 1, 1, -1, -1 });
            Set(serif, "namePanelPos", new Vector2[5]);
            Set(serif, "serifPanelType", new GameObject[0]);

            // The screen tutorial: the mascot with faces 0..14 of two mascots, and the line balloon
            var tutorial = Root("TutorialManager", typeof(TutorialManager)).GetComponent<TutorialManager>();
            var panel = Child(tutorial.gameObject, "ScenesTutorialPanel", typeof(TutorialForScenes), typeof(TutorialForScenesData), typeof(Animator));
            panel.SetActive(false);
            tutorial.ScenesTutorialPanel = panel;
            var chara = Child(panel, "chara", typeof(MascotCharaFaceChange));
            var faces = new System.Collections.Generic.List<GameObject>();
            for (int i = 0; i <= 14; i++)
                faces.Add(Child(chara, "face" + i));
            Set(chara.GetComponent<MascotCharaFaceChange>(), "faceList", faces);
            Set(chara.GetComponent<MascotCharaFaceChange>(), "mascotCharaList", new System.Collections.Generic.List<GameObject> { Child(chara, "mascot1"), Child(chara, "mascot2") });
            var content = Child(panel, "contentItem");
            Child(content, "Text", typeof(TextMeshProUGUI));
            Set(panel.GetComponent<TutorialForScenes>(), "charaGo", chara);
            Set(panel.GetComponent<TutorialForScenes>(), "contentItem", content);
        }

        static void DebugTools()
        {
            // The UUID input, opened from the debug panel
            var uuid = Panel<DebugInputUUID>("DebugInputUUID", MenuBase.AnimMode.Right);
            uuid.inputField = Child(uuid.objs[0], "inputField", typeof(InputField)).GetComponent<InputField>();
            uuid.button = Child(uuid.objs[0], "button", typeof(Image), typeof(Button)).GetComponent<Button>();
            uuid.buttonText = Child(uuid.button.gameObject, "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

            // The debug panel: the progress dropdown, the speed-up toggle and the build text (the
            // server and town dropdowns and the movie-skip toggle are read by nothing)
            var debug = Panel<DebugPanel>("DebugPanel", MenuBase.AnimMode.Left);
            debug.userPhaseDropDown = Child(debug.objs[0], "userPhaseDropDown", typeof(Dropdown)).GetComponent<Dropdown>();
            debug.speedUp = Child(debug.objs[0], "speedUp", typeof(Toggle)).GetComponent<Toggle>();
            debug.jenkinsBuildVersion = Child(debug.objs[0], "jenkinsBuildVersion", typeof(TextMeshProUGUI));
            debug.uuidText = Child(debug.objs[0], "uuidText", typeof(Text)).GetComponent<Text>();
            debug.savedUuidText = Child(debug.objs[0], "savedUuidText", typeof(Text)).GetComponent<Text>();
            debug.debugInputUuid = uuid;

            Root("SETestPanel", typeof(Circle.SETestPanel.SETestPanel));
            Root("DebugPrint", typeof(DebugPrint));
        }

        /// <summary>A MenuBase panel root: "Panel" (parentObj, with a CanvasGroup) holding the one "Window" it animates.</summary>
        static T Panel<T>(string name, MenuBase.AnimMode mode) where T : MenuBase
        {
            var panel = Root(name, typeof(T)).GetComponent<T>();
            panel.parentObj = Child(panel.gameObject, "Panel", typeof(CanvasGroup));
            panel.parentObj.transform.localPosition = new Vector3(0f, 2000f, 0f);
            panel.objs = new[] { Child(panel.parentObj, "Window") };
            panel.rightDownSideObjs = new GameObject[0];
            panel.inAnimMode = mode;
            panel.outAnimMode = mode;
            return panel;
        }
    }
}
