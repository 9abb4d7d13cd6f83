/*
 * Lazily loads NPC avatar parts from a JSON text asset and returns the parts for one NPC ID.
 */
namespace Circle.Data
{
	using System.Collections.Generic;
	using UnityEngine;

	// NPC（案内役など）のアバターのパーツ。Resources の NpcAvatarMaster（ID をキーにした JSON）から読む
	// GameManager と同じオブジェクトに付く
	public class NpcAvatarMaster : MonoBehaviour
	{
		Dictionary<string, AvatarParts> partsList;

		// NPC npcId のパーツ（無ければ null）
		public AvatarParts GetAvatarParts(int npcId)
		{
			// The JSON is parsed only on the first call; later calls reuse the dictionary.
			if (partsList == null)
			{
				var asset = Resources.Load<TextAsset>("NpcAvatarMaster");
				partsList = LitJson.JsonMapper.ToObject<Dictionary<string, AvatarParts>>(asset.text);
			}
			AvatarParts parts;
			// The keys are strings, so NPC 7 is looked up as "7".
			return partsList.TryGetValue(npcId.ToString(), out parts) ? parts : null;
		}
	}
}
