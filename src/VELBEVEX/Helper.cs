/*
 * Holds coroutine and string helpers, plus a loader that decrypts stored text, trims it to a
 * length saved in PlayerPrefs and decodes it from Base64.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Text;

namespace VELBEVEX
{
   public class Helper:MonoBehaviour{

       public static IEnumerator WaitAction(float waitTime, Action afterAction){
           yield return new WaitForSeconds(waitTime);
           afterAction();
       }

       /// <summary>
       /// 文字列をアルファベットの昇順に並べ替える
       /// </summary>
       /// <returns>大きい=正 同値=0 小さい=負</returns>
       /// <param name="paramA">Param a.</param>
       /// <param name="paramB">Param b.</param>
       public static int SortAsc(string paramA, string paramB)
       {
           // Compares ordinal char codes up to paramB's length, and the first difference decides:
           // "apple" vs "apricot" gives 'p'-'r' = -2. If paramA runs out first the result is -1;
           // when the shared prefix is equal, the result is 1 if paramA is longer and 0 otherwise.
           int num = paramA.Length > paramB.Length ? 1 : 0;
           for (int i = 0; i < paramB.Length; i++)
           {
               if (paramA.Length < i + 1)
               {
                   return -1;
               }
               if (paramA[i] == paramB[i])
               {
                   continue;
               }
               num = paramA[i] - paramB[i];
               break;
           }
           return num;
       }

       public static byte[] GetLoadByteData(string baseData, string lengthKey)
       {
           var decryptStr = Encrypter.Decrypt(baseData);
           // GetInt returns 0 for a missing key, which trims the text to empty and yields an empty
           // array.
           var charLength = PlayerPrefs.GetInt(lengthKey);
           var cutByteLength = CutByteLength(decryptStr, charLength);
           return Convert.FromBase64String(cutByteLength);
       }

       /// <summary>
       /// Counts chars, not bytes, and returns the first length characters: "ABCDEFGH" with 5 gives
       /// "ABCDE".
       /// </summary>
       static string CutByteLength(string str, int length)
       {
           if (str.Length <= length)
               return str;
           if (length <= 0)
               return string.Empty;
           string prevStr = null;
           var sb = new StringBuilder();
           foreach (var c in str) {
               prevStr = sb.ToString();
               sb.Append(c);
               if (sb.Length > length)
               {
                   return prevStr;
               }
           }
           return sb.ToString();
       }
   }
}
