using System.Collections.Generic;

namespace Circle.Data
{
/// <summary>
/// Nested details and reward lists start non-null, so a facility with no next level still yields
/// empty objects rather than null.
/// </summary>
public class FacilityList
{
	/// <summary>
	/// 有償カウント
	/// </summary>
	public int payType;

	/// <summary>
	/// 有償id
	/// </summary>
	public int payId;

	/// <summary>
	/// 有償価格
	/// </summary>
	public int payValue;

	/// <summary>
	/// 施設情報
	/// </summary>
	public FacilityDetail facilityDetail = new FacilityDetail();

	/// <summary>
	/// 報酬配列
	/// </summary>
	public List<GetRewardList> reward = new List<GetRewardList>();

	/// <summary>
	/// 次回施設情報
	/// </summary>
	public FacilityDetail nextFacilityDetail = new FacilityDetail();

	/// <summary>
	/// 次回報酬配列
	/// </summary>
	public List<GetRewardList> nextReward = new List<GetRewardList>();

	/// <summary>
	/// 有償名称
	/// </summary>
	public string payname = string.Empty;

}
}
