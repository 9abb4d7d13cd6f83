/*
 * SaveData loads lazily and reloads whenever the computed path differs from the one it last loaded
 * from. Save and Delete keep that cache matching the file, so callers edit the returned object and
 * then call Save() to write it.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// ユーザーの設定 (UserSaveData) を端末に保存するローダー。Application.persistentDataPath の
/// ファイルに BinaryFormatter で置き、最初に使うときに読み込む。ファイルがなければ初期値
/// </summary>
public static class UserDataLoader
{
	static UserSaveData saveData;
	static string loadedFrom;

	static string FilePath { get { return Path.Combine(Application.persistentDataPath, "usersave.dat"); } }

	public static UserSaveData SaveData
	{
		get
		{
			// 保存先が変わったら読み直す
			if (saveData == null || loadedFrom != FilePath)
			{
				loadedFrom = FilePath;
				if (!File.Exists(FilePath))
					saveData = new UserSaveData();
				else
					using (var stream = File.OpenRead(FilePath))
						saveData = (UserSaveData)new BinaryFormatter().Deserialize(stream);
			}
			return saveData;
		}
	}

	// data を省くと今の設定を保存する
	public static void Save(UserSaveData data = null)
	{
		// With no argument, the cached or stored settings are written back.
		saveData = data ?? SaveData;
		loadedFrom = FilePath;
		Directory.CreateDirectory(Application.persistentDataPath);
		using (var stream = File.Create(FilePath))
			new BinaryFormatter().Serialize(stream, saveData);
	}

	// 保存した設定を消し、初期値に戻す
	public static void Delete()
	{
		File.Delete(FilePath);
		// The next SaveData read finds no file and returns defaults.
		saveData = null;
	}
}
