/*
 * Writes text files under Application.dataPath, creating any missing folders on the way, and reads
 * a whole file back.
 */
using UnityEngine;
using System.IO;
using System;
using System.Text;

namespace VELBEVEX
{
   public static class FileCreater
   {
       public enum WriteMode{

           NEW,    // 新規
           APPEND, // 追記
       }

       public static void Create(string fileName, string fileText, WriteMode mode = WriteMode.NEW){
           var dir = Application.dataPath + Path.DirectorySeparatorChar + fileName;
           dir = dir.Replace("/",Path.DirectorySeparatorChar.ToString());
           // ディレクトリ作成
           {
               // Builds the path one segment at a time and creates each missing folder, stopping
               // when the prefix equals the full path so the file name never becomes a folder.
               // Example: dataPath /p/Assets with x/y.txt creates /p/Assets/x if missing, then
               // stops at /p/Assets/x/y.txt.
               string[] splitChar = dir.Split(Path.DirectorySeparatorChar);
               StringBuilder sb = new StringBuilder();
               foreach(string s in splitChar){
                   sb.Append(s);
                   var dirRoute = sb.ToString();
                   if (dirRoute == dir)
                       break;
                   if(dirRoute.Length > 0 && !Directory.Exists(dirRoute))
                   {
                       Directory.CreateDirectory(dirRoute);
                   }
                   sb.Append(Path.DirectorySeparatorChar);
               }
           }

           // ファイル作成
           {
               FileInfo file = new FileInfo(dir);
               StreamWriter writer = null;

               // CreateText replaces any existing content, while AppendText creates the file if it
               // does not exist.
               switch(mode){
                   case WriteMode.NEW:
                       writer = file.CreateText();
                       break;
                   case WriteMode.APPEND:
                       writer = file.AppendText();
                       break;
                   default:
                       Debug.LogWarning("invalid mode : mode=" + mode);
                       break;
               }

               if(writer != null){
                   // WriteLine adds a line terminator after the text, so each append ends with a
                   // newline.
                   writer.WriteLine(fileText);
                   writer.Flush();
                   writer.Close();
               }
           }
       }

       public static string Read(string fileName){
          // The name is used as given and is not joined to Application.dataPath as it is in
          // Create.
          StreamReader sr = new StreamReader(fileName);
          string json = sr.ReadToEnd();
          sr.Close();

          return (json);
      }
   }
}
