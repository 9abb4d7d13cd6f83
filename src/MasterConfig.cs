/*
 * Settings asset that GameMaster loads from Resources and reads by field.
 */
using UnityEngine;

//widthに16, heightに10を大体の目安で入れてください
public class MasterConfig : ScriptableObject
{
	public Vector2 windowSize;
	public int frameRate;
	public string hashSalt;
	public string userDataKey;
	public ScriptableObject[] masterDatas;
}
