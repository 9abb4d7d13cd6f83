/// <summary>
/// ユーザーの設定 (UserSaveData) の置き場所。ビルドの中に保存する呼び出し元がまだないので、
/// 起動中のメモリに初期値で持つ
/// </summary>
public static class UserDataLoader
{
	static UserSaveData saveData = new UserSaveData();

	public static UserSaveData SaveData { get { return saveData; } }

	// 設定を保存する（ビルドには端末に書く処理がまだないので、起動中のメモリに持つ）
	public static void Save(UserSaveData data = null)
	{
		if (data != null)
			saveData = data;
	}
}
