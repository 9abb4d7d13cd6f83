// The start-up screens: ChangeName (the name or avatar change flow and its input screens),
// Status (the blank screen those flows return to) and DownloadQuiz (the first download with its
// progress bar and quiz), as blank placeholders.
using Circle;
using Circle.Init;
using TMPro;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        static void ChangeName()
        {
            // Each screen is a child of the ChangeName root, named after its own type by Screen.
            var root = Root("ChangeName", typeof(Circle.Init.ChangeName));
            var flow = root.GetComponent<Circle.Init.ChangeName>();
            flow.inputUserName = Screen<InputUserName>(root);
            flow.inputUserNameConfirm = Screen<InputUserNameConfirm>(root);
            flow.cantChangeUserName = Screen<CantChangeUserName>(root);
            flow.inputChangeAvatarNow = Screen<InputChangeAvatarNow>(root);
            flow.inputAvatarGender = Screen<InputChangeAvatarGender>(root);
            flow.inputRechangeGender = Screen<InputRechangeAvatarGender>(root);
            flow.inputInitConfirm = Screen<InputChangeAvatarConfirm>(root);
            flow.inputAvatarFaceSkin = Screen<InputChangeAvatarFaceSkin>(root);
            flow.inputAvatarFaceEye = Screen<InputChangeAvatarFaceEye>(root);
            flow.inputAvatarHair = Screen<InputChangeAvatarHair>(root);
            // The chained assignment gives the skin, eye and hair screens the same confirm screen,
            // inputInitConfirm.
            flow.inputAvatarFaceSkin.confirm = flow.inputAvatarFaceEye.confirm = flow.inputAvatarHair.confirm = flow.inputInitConfirm;
        }

        /// <summary>An input screen: a MenuBase panel with no motion, its texts blank objects.</summary>
        static T Screen<T>(GameObject parent) where T : MenuBase
        {
            // The child is named typeof(T).Name, so calling this twice with the same T would
            // create two children with the same name.
            var screen = Child(parent, typeof(T).Name, typeof(T)).GetComponent<T>();
            // The screen is its own parentObj, and with objs and rightDownSideObjs empty no child
            // object is animated. These are set before Fill.
            screen.parentObj = screen.gameObject;
            screen.objs = new GameObject[0];
            screen.rightDownSideObjs = new GameObject[0];
            return Fill(screen);
        }

        static void Status()
        {
            // Status is only a named root, with no component.
            Root("Status");
        }

        static void DownloadQuiz()
        {
            var quiz = Root("DownloadQuiz", typeof(Circle.DownloadQuiz)).GetComponent<Circle.DownloadQuiz>();
            // The progress bar is filled before DownloadQuiz stores it.
            quiz.inputProgress = Fill(Child(quiz.gameObject, "ShowProgressBar", typeof(ShowProgressBar)).GetComponent<ShowProgressBar>());
            var sequence = Child(quiz.gameObject, "DownloadQuizSequence", typeof(DownloadQuizSequence)).GetComponent<DownloadQuizSequence>();
            // The array length comes from DownloadQuizData.AnswerNum. Children are named from one
            // while indices start at zero, so with 4 answers, answer1 to answer4 fill indices 0 to
            // 3.
            sequence.answerTexts = new TextMeshProUGUI[DownloadQuizData.AnswerNum];
            for (int i = 0; i < sequence.answerTexts.Length; i++)
                sequence.answerTexts[i] = Child(sequence.gameObject, "answer" + (i + 1), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            // The sequence is filled, then hidden, and only then stored on DownloadQuiz.
            Fill(sequence).gameObject.SetActive(false);
            quiz.quizSequence = sequence;
        }
    }
}
