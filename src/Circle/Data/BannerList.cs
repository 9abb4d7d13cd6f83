/*
 * Holds one banner's id, start and end as int Unix timestamps, jump settings and image URL.
 */
namespace Circle.Data
{
public class BannerList
{
	public int bannerId;
	public int startUnixtime;
	public int endUnixtime;
	public int uiJump;
	public string imageUrl = string.Empty;
	public string uiJumpUrl = string.Empty;
}
}
