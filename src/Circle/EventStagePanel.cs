/*
 * Sets the panel title from eventChapterList by chapter id. Event_Chapter shows the chapter name;
 * any other type shows the name of the quest whose questNo matches.
 */
using UnityEngine;

namespace Circle 
{
	public class EventStagePanel : MonoBehaviour
	{
		public TMPro.TextMeshProUGUI title;

		public void SetDetail(QuestType type, int chapter, int quest)
		{
			string titleText = string.Empty;

			if (type == QuestType.Event_Chapter) {
				// A chapter id of 0 or less leaves the title empty.
				if (chapter > 0) {
					titleText = GameManager.Instance.GameData.eventChapterList [chapter.ToString ()].name;
				}
			} else {
				if (chapter > 0) {
					titleText = GameManager.Instance.GameData.eventChapterList [chapter.ToString ()].quest.Find (q => q.questNo == quest).name;
				}
			}
			title.text = titleText;
		}
	}
}
