/*
 * Holds the popup script for each screen tutorial. Each entry stores an ID, an exit side, a face
 * index per line and the lines of text. InitTutorialData adds ten entries keyed by IDs 1 to 10.
 * The popup reads one entry by ID and steps through its words and imageId together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Circle
{
    /// <summary>
    /// チュートリアルシーン毎POPUPデータ
    /// </summary>
    public class TutorialForScenesData : MonoBehaviour
    {
        /// <summary>
        /// Filled only by InitTutorialData. The setter lets the caller swap in an empty dictionary
        /// before refilling.
        /// </summary>
        private Dictionary<int, TutorialItem> tutorialDataList = new Dictionary<int, TutorialItem>();
        public Dictionary<int, TutorialItem> TutorialDataList
        {
            get { return tutorialDataList; }
            set { tutorialDataList = value; }
        }

        /// <summary>
        /// Value type, so a reader gets a copy of the fields. The array and list inside it are
        /// still shared with the dictionary entry.
        /// </summary>
        public struct TutorialItem
        {
            /// <summary>
            /// Must equal the dictionary key. The popup also uses it to pick save slot
            /// tutorialId-1, so it must be between 1 and the length of the save array.
            /// </summary>
            public int tutorialId;
            /// <summary>
            /// 0 makes the character exit to the left, and any other value to the right. It is also
            /// passed to the Animator as CharaDir.
            /// </summary>
            public int dir; 
            /// <summary>
            /// One face index per line of words, read at the same position. Values up to 7 select
            /// the first mascot and higher ones the second.
            /// </summary>
            public int[] imageId;
            public List<string> words;
        }

        /// <summary>
        /// チュートリアルデータ種類
        /// </summary>
        public void InitTutorialData()
        {
            //■１
            {
                var baseData = new TutorialItem();
                baseData.tutorialId = 1;
                baseData.dir = 1;
                // Two faces for two lines, both above 7, so the second mascot speaks throughout.
                baseData.imageId = new int[2] { 8, 14 };

                List<string> wordList = new List<string>();
                // The text carries TextMeshPro rich-text color tags and explicit line breaks, and
                // it is shown as-is in the speech bubble.
                string firstUid = "ここはスタミナ回復みたいな便利アイテムを買うこと\n" +
                    "ができる<color=#1ca1f6>【ショップ】</color>だぜ。\n" +
                    "特に<color=#1ca1f6>【期間限定】</color>で売っているものはお得なものが\n" +
                    "多いから見逃すなよ！";
                string secondUid = "それとプレイに欠かせない<color=#1ca1f6>【プリズム】</color>を買ったり、\n" +
                    "<color=#1ca1f6>【所持枠拡張】</color>をしたりするのもこの画面から\n" +
                    "できるみたいだぜ。\n" +
                    "何か欲しくなったらとにかくこのショップだ！";

                wordList.Add(firstUid);
                wordList.Add(secondUid);
                baseData.words = wordList;

                // The key comes from tutorialId, so the ID and the key stay the same value.
                tutorialDataList.Add(baseData.tutorialId, baseData);
            }

            //■２
            {
                var baseData = new TutorialItem();
                baseData.tutorialId = 2;
                baseData.dir = 1;
                // Faces 7 then 1 are both 7 or below, so the first mascot speaks both lines with
                // different faces.
                baseData.imageId = new int[2] { 7, 1 };

                List<string> wordList = new List<string>();
                string firstUid = "この画面はもう見たことあるよな？\n"+
                    "自分の<color=#1ca1f6>【チーム】</color>を編成したり、<color=#1ca1f6>【メモリア】</color>を\n" +
                    "強化したり進化したりできる画面だ。";
                string secondUid = "ガチャやクエストで<color=#1ca1f6>【メモリア】</color>を獲得したときは\n"+
                    "ここからチェックするといいぜ。\n" +
                    "【メモリア一覧】ではもう使わなくなったものを\n"+
                    "売却することもできるぜ。";

                wordList.Add(firstUid);
                wordList.Add(secondUid);
                baseData.words = wordList;

                tutorialDataList.Add(baseData.tutorialId, baseData);
            }

            //■３
            {
                var baseData = new TutorialItem();
                baseData.tutorialId = 3;
                baseData.dir = 1;
                // A single face for a single line, so the first click on Next ends this tutorial.
                baseData.imageId = new int[1] { 7 };

                List<string> wordList = new List<string>();
                string firstUid = "ここではアバターの<color=#1ca1f6>【着せ替え】</color>ができる。\n"+
                    "着せ替えた衣装の組み合わせは５つまで覚えておいて\n"+
                    "やるから、切り替えて使いな。\n"+
                    "<color=#1ca1f6>【トレード】</color>についてはまた今度教えてやらあ。";

                wordList.Add(firstUid);

                baseData.words = wordList;

                tutorialDataList.Add(baseData.tutorialId, baseData);
            }

            //■４
            {
                var baseData = new TutorialItem();
                baseData.tutorialId = 4;
                baseData.dir = 1;
                // Same face pair as tutorial 1, again two lines.
                baseData.imageId = new int[2] { 8, 14 };

                List<string> wordList = new List<string>();
                string firstUid = "ここは<color=#1ca1f6>【ガチャ】</color>を引ける画面さ。\n"+
                    "いろんな種類のガチャがあるけど、お勧めなのは\n"+
                    "やっぱり<color=#1ca1f6>【期間限定ガチャ】</color>、だって早く引かないと\n"+
                    "なくなっちゃうかもしれないだろ。";
                string secondUid = "<color=#1ca1f6>【ガチャチケット】</color>を持ってれば<color=#1ca1f6>【チケットガチャ】</color>\n"+
                    "が引けるかもしれないな。\n"+
                    "<color=#1ca1f6>【アバターガチャ】</color>はアバターを売却するともらえる\n"+
                    "アバターポイントがあると引けるぜ。";

                wordList.Add(firstUid);
                wordList.Add(secondUid);

                baseData.words = wordList;

                tutorialDataList.Add(baseData.tutorialId, baseData);
            }
            //■５
            {
                var baseData = new TutorialItem();
                baseData.tutorialId = 5;
                baseData.dir = 1;
                // Same face pair as tutorial 2, matched to two lines.
                baseData.imageId = new int[2] { 7, 1 };

                List<string> wordList = new List<string>();
                string firstUid = "<color=#1ca1f6>【ミッション】</color>っていうのはマギメモ世界の中の\n"+
                    "いろんなことを達成すると報酬がもらえるっていう\n"+
                    "なんとも太っ腹なものなのさ。\n"+
                    "まめに見にくれば地味ながら助けになるぜ。";
                string secondUid = "達成したものがある場合は<color=#1ca1f6>【受取】</color>ボタンから\n"+
                    "報酬を受け取るのを忘れずにな！\n"+
                    "また新しい<color=#1ca1f6>【ミッション】</color>が追加されることもある\n"+
                    "から常に確認を怠るなってんだ。";

                wordList.Add(firstUid);
                wordList.Add(secondUid);

                baseData.words = wordList;

                tutorialDataList.Add(baseData.tutorialId, baseData);
            }

            //■６
            {
                var baseData = new TutorialItem();
                baseData.tutorialId = 6;
                // dir 0: this character slides out to the left when the tutorial ends.
                baseData.dir = 0;
                // Face 9 is above 7, so the second mascot is shown.
                baseData.imageId = new int[1] { 9 };

                List<string> wordList = new List<string>();
                string firstUid = "友達、大事にしろよ！\n"+
                    "ここはその<color=#1ca1f6>【フレンド】</color>を確認できる画面だ。\n"+
                    "フレンドもだけど、一緒に遊んだことがあるはずの\n"+
                    "<color=#1ca1f6>【リアフレ】</color>はもっと大事にしろよな！";

                wordList.Add(firstUid);
                baseData.words = wordList;

                tutorialDataList.Add(baseData.tutorialId, baseData);
            }

            //■７
            {
                var baseData = new TutorialItem();
                baseData.tutorialId = 7;
                // dir 0 again, exiting to the left, with face 1 on the first mascot.
                baseData.dir = 0;
                baseData.imageId = new int[1] { 1 };

                List<string> wordList = new List<string>();
                string firstUid = "マギメモに関するすべての<color=#1ca1f6>【お知らせ】</color>はこの画面で\n" +
                    "確認ができるぜ。\n" +
                    "新しいものがあったら必ずチェック！\n" +
                    "イベントの情報なんかも見逃すなってんだ。";

                wordList.Add(firstUid);
                baseData.words = wordList;

                tutorialDataList.Add(baseData.tutorialId, baseData);
            }

            //■８
            {
                var baseData = new TutorialItem();
                baseData.tutorialId = 8;
                baseData.dir = 1;
                // Faces 11 and 14 both select the second mascot, one per line.
                baseData.imageId = new int[2] { 11, 14 };

                List<string> wordList = new List<string>();
                string firstUid = "ここ<color=#1ca1f6>【プレゼント】</color>画面には、ゲームの中で入手した\n"+
                    "いろんなものが届くんだぜ。\n"+
                    "プレゼントには必ず<color=#1ca1f6>【受取期限】</color>があるから要注意！\n"+
                    "その期限内に受け取らないとなくなっちまうぜ！！";
                string secondUid = "特に<color=#1ca1f6>【レポート】</color>に届いたものは受取期限が２週間\n"+
                    "しかないから、必ず確認してすぐ受取だ！\n"+
                    "いいか、もう１回言っておくぜ。\n"+
                    "必ず受取期限がくる前までに受け取れってんだ！";

                wordList.Add(firstUid);
                wordList.Add(secondUid);
                baseData.words = wordList;

                tutorialDataList.Add(baseData.tutorialId, baseData);
            }

            //■９
            {
                var baseData = new TutorialItem();
                baseData.tutorialId = 9;
                baseData.dir = 1;
                // Three faces for the three lines below. Each value is 7 or below, so the first
                // mascot speaks every line.
                baseData.imageId = new int[3] { 1, 7, 1 };

                List<string> wordList = new List<string>();
                string firstUid = "ついに<color=#1ca1f6>【進化】</color>ができるようになったぞ！！\n" +
                    "しかーし、メモリアを<color=#1ca1f6>【進化】</color>させるにはいろんな\n" +
                    "条件を満たさないといけないんだぜ！\n"+
                    "めったにできるもんじゃないんだ。";
                string secondUid = "まずはメモリアを育てた証となる<color=#1ca1f6>【共鳴値】</color>、\n" +
                    "次にメモリアの進化を促すための<color=#1ca1f6>【進化素材】</color>、\n" +
                    "そしてもちろん必要コストである<color=#1ca1f6>【強化Pt】</color>、\n"+
                    "こいつら全部揃わないなら進化するのはあきらめな。";
                string thirdUid = "もし揃えることができたなら…\n"+
                    "きっとおったまげること間違いなしだぜ！！\n"+
                    "進化できるメモリアは特別な光を放っているはずだ。\n"+
                    "さーて、どうかな？？";

                wordList.Add(firstUid);
                wordList.Add(secondUid);
                wordList.Add(thirdUid);
                baseData.words = wordList;

                tutorialDataList.Add(baseData.tutorialId, baseData);
            }

            //■１０
            {
                var baseData = new TutorialItem();
                baseData.tutorialId = 10;
                // dir 0, so the exit is to the left.
                baseData.dir = 0;
                // Faces 14 and 9, both on the second mascot, one for each of the two lines.
                baseData.imageId = new int[2] { 14, 9 };

                List<string> wordList = new List<string>();
                string firstUid = "ここは新しくできるようになった<color=#1ca1f6>【友達リンク】</color>の\n"+
                    "画面だ。\n"+
                    "目の前に友達がいれば、その友達とすぐに\n"+
                    "<color=#1ca1f6>【フレンド】</color>や<color=#1ca1f6>【リアフレ】</color>になることができる。";
                string secondUid = "そしてこっちが目玉ってやつだけど…\n"+
                    "その友達と<color=#1ca1f6>【アバターパーツ】</color>の交換<color=#1ca1f6>【トレード】</color>が\n" +
                    "できちゃうんだぜ！すごいだろ？！\n"+
                    "機会があればぜひ一度やってみろってんだ。";
                wordList.Add(firstUid);
                wordList.Add(secondUid);
                baseData.words = wordList;

                tutorialDataList.Add(baseData.tutorialId, baseData);
            }
        }
    }
}
