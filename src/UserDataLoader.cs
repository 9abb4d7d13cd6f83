/// <summary>
/// ユーザーの設定 (UserSaveData) の置き場所。ビルドの中に保存する呼び出し元がまだないので、
/// 起動中のメモリに初期値で持つ
/// </summary>
public static class UserDataLoader
{
	static UserSaveData saveData = new UserSaveData();

	public static UserSaveData SaveData { get { return saveData; } }

	/// <summary>
	/// 設定を保存する。起動中のメモリに持っているので、書き出す先はまだない
	/// </summary>
	public static void Save()
	{
	}
}
