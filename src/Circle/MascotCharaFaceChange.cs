/*
 * Shows one of two mascot characters with one face. It first hides every face and both characters,
 * then enables the character chosen by the face index, then enables faceList[index]. Indices 1 to
 * 7 belong to the first character and 8 to 14 to the second.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Circle
{
    /// <summary>
    /// マスコットキャラ顔切り替えコンポーネント
    /// </summary>
    public class MascotCharaFaceChange : MonoBehaviour
    {
        /// <summary>
        /// Indexed directly by face number. Because enum values start at 1, element 0 is never
        /// selected by a named face, and the list needs more elements than the largest index used
        /// (14 in the tutorial data).
        /// </summary>
        [SerializeField]
        private List<GameObject> faceList = new List<GameObject>();
        [SerializeField]
        private List<GameObject> mascotCharaList = new List<GameObject>();
        // 顔表情リストインデックス
        private enum MascotCharaFaces
        {
            None001 = 1,
            Smile001,
            Cry001,
            Anger001,
            Surprise001,
            Joy001,
            Boast001,

            None002 = 8,
            Smile002,
            Cry002,
            Anger002,
            Surprise002,
            Joy002,
            Boast002
        }
        // マスコットリストインデックス
        private enum MascotCharas
        {
            /// <summary>
            /// Values 0 and 1 index mascotCharaList, which therefore needs at least two entries.
            /// </summary>
            MascotChara001,
            MascotChara002,
        }
        /// <summary>
        /// マスコットキャラ顔切り替え処理
        /// </summary>
        /// <param name="index"></param>
        public void ChangeMascotCharaFace(int index)
        {
            // リストの初期化
            for (int i = 0; i < faceList.Count; i++)
            {
                faceList[i].SetActive(false);
            }
            for (int i = 0; i < mascotCharaList.Count; i++)
            {
                mascotCharaList[i].SetActive(false);
            }
            // マスコットキャラ表示切り替え
            if (index <= (int)MascotCharaFaces.Boast001)
            {
                // マスコットキャラ１
                mascotCharaList[(int)MascotCharas.MascotChara001].SetActive(true);
            }
            else
            {
                // マスコットキャラ２
                mascotCharaList[(int)MascotCharas.MascotChara002].SetActive(true);
            }
            // 表情切り替え
            faceList[index].SetActive(true);
        }
    }
}
