/*
 * Plain data for one avatar's look: integer choices for gender, head, hair, eyes, pupils and
 * colours, plus one material id per clothing slot and per accessory slot, kept on
 * AvatarController.paramInfo.
 */
namespace Circle
{
	/// <summary>
	/// アバターの見た目の組み合わせ (性別、顔、髪、色と、各部位の衣装のマテリアル ID)
	/// </summary>
	public class AvatarParamInfo
	{
		public int GenderId;
		public int HeadBaseType;
		public int HairBaseType;
		public int EyeBaseType;
		public int PupilBaseType;
		public int PupilColorType;
		public int BodyColorType;
		public int HairColorType;
		public int HeadMaterialId;
		public int InnerMaterialId;
		public int OuterMaterialId;
		public int BottomMaterialId;
		public int FootMaterialId;
		public int HeadAcceMaterialId;
		public int FaceAcceMaterialId;
		public int BodyAcceMaterialId;
		public int HandAcceMaterialId;
		public int BackAcceMaterialId;
	}
}
