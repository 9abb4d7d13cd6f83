/*
 * Sends a new avatar appearance to the server. The constructor captures the values, AddPost wraps
 * them in InParam for SetSCWebData, and Parse records only the error code and message.
 * NwSCWebCmdGenderChange reuses this whole path with its own URL and a change type of 0.
 */
using LitJson;
using Circle.Common.SCWeb;

/// <summary>
/// アバターの見た目（性別と6つの部位）を変更する。changeType が 1 ならアバター変更チケットを1枚使う。
/// 応答はエラーコードだけを読み、変更後の見た目は AvatarGet で取り直す
/// </summary>
public class NwSCWebCmdAvatarChange : NwSCWebCmdBase
{
	protected InParam inParam;
	ApiParam param;

	public NwSCWebCmdAvatarChange(int gender, int faceType, int faceParts, int skinColor, int eyeColor, int hairType, int hairColor, int changeType) : base()
	{
		urlData = new UrlData("/verified/avatar/change", false, true, true, false);
		// The values are copied into ApiParam here, so AddPost only has to wrap this object.
		param = new ApiParam { gender = gender, face_type = faceType, face_parts = faceParts, skin_color = skinColor, eye_color = eyeColor, hair_type = hairType, hair_color = hairColor, change_type = changeType };
	}

	protected override void AddHkeys()
	{
		hkeys.Clear();
	}

	protected override void AddPost()
	{
		inParam = new InParam();
		inParam.api_param = param;
		json = SetSCWebData(inParam);
	}

	public override NetworkSCWebError Parse(byte[] bytes)
	{
		// The decoded data is not used; the call is made so that SCWebErrorCode and
		// SCWebErrorMessage are filled in before SetError reads them.
		GetJsonData(bytes, authClass.SharedSecurityKey);
		SetError((NetworkSCWebError)SCWebErrorCode, SCWebErrorMessage);
		return (NetworkSCWebError)SCWebErrorCode;
	}

	public class InParam : NwSCWebData
	{
		public ApiParam api_param;
	}

	public class ApiParam
	{
		public int gender;
		public int face_type;
		public int face_parts;
		public int skin_color;
		public int eye_color;
		public int hair_type;
		public int hair_color;
		public int change_type;
	}
}

/// <summary>
/// 性別を変えてアバターを作り直す。送る値は NwSCWebCmdAvatarChange と同じで、チケットは使わない
/// </summary>
public class NwSCWebCmdGenderChange : NwSCWebCmdAvatarChange
{
	public NwSCWebCmdGenderChange(int gender, int faceType, int faceParts, int skinColor, int eyeColor, int hairType, int hairColor)
		: base(gender, faceType, faceParts, skinColor, eyeColor, hairType, hairColor, 0)
	{
		// This runs after the base constructor, so it replaces the avatar-change URL set there.
		urlData = new UrlData("/verified/avatar/gender/change", false, true, true, false);
	}
}
