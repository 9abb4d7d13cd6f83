/*
 * Plain record of an image id, a name and a comment, with both strings starting empty rather than
 * null.
 */
namespace Circle.Data
{
public class StampFrame
{
	public int imageId;
	public string name = string.Empty;
	public string comment = string.Empty;
	public StampFrame()
	{
	}


}
}
