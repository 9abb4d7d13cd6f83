/*
 * Static helpers that share a title and text through outside apps by building a URL and passing it
 * to Application.OpenURL. Each one treats '@' in the text as a line break, then percent-encodes
 * the result so it fits in a query string.
 */
using System;
using UnityEngine;

namespace Circle.Common
{
	public class PostSNS : MonoBehaviour
	{
        public static void PostLINE(string snsPostTitle, string snsPostText)
        {
            // Only the text's '@' is replaced, not the title's: title "Hi" and text "a@b" become
            // "Hi\na\nb".
            string postText = snsPostTitle + "\n" + snsPostText.Replace("@", "\n");
            Debug.Log(postText);

            string sLINEUrl = "http://line.me/R/msg/text/?" + Uri.EscapeDataString(postText);
            Debug.Log("URL=" + sLINEUrl);
            Application.OpenURL(sLINEUrl);
        }

        public static void PostMail(string snsPostTitle, string snsPostText)
        {
            string url_title = Uri.EscapeDataString(snsPostTitle);
            string url_body = snsPostText.Replace("@", "\n");
            url_body = Uri.EscapeDataString(url_body);
            // The recipient is left empty. Subject and body are encoded separately, so an '&'
            // inside them cannot start a new parameter.
            string ackUrl = "mailto:?subject=" + url_title + "&body=" + url_body;

            Debug.Log("URL=" + ackUrl);
            Application.OpenURL(ackUrl);
        }

        public static void PostTwitter(string snsPostTitle, string snsPostText)
        {
            Debug.Log("PostTwitter");

            string postText = snsPostTitle + "\n" + snsPostText.Replace("@", "\n");
            postText = postText + "\n" + DateTime.Now.ToString();
            Debug.Log(postText);

            string sTwitterUrl = "http://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(postText);
            Debug.Log("URL=" + sTwitterUrl);
            Application.OpenURL(sTwitterUrl);

        }

        public static void TouchCopy(string text)
        {
            
        }
			


	}
}
