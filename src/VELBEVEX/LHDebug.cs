/*
 * The logging methods have empty bodies, so calls to them do nothing. Calls to Assert are compiled
 * away unless DEBUG_LOG is defined; when kept, Assert logs an error only for a false condition
 * with a non-null message.
 */
using UnityEngine;
using System.Diagnostics;

namespace VELBEVEX
{
   /// <summary>
   /// デバッグ用の処理:リリース時は消してしまう
   /// </summary>
   public class LHDebug : MonoBehaviour
   {
      public static void Log(object msg)
      {
      }

      public static void Log(object msg, Object ctx)
      {
      }

      public static void LogWarning(object msg)
      {
      }

      public static void LogWarning(object msg, Object ctx)
      {
      }

      public static void LogError(object msg)
      {
      }

      public static void LogError(object msg, Object ctx)
      {
      }

      [Conditional("DEBUG_LOG")]
      public static void Assert(bool condition, string message = null)
      {
         if (condition == false && message != null) {
             UnityEngine.Debug.LogError(message);
         }
      }
   }
}
