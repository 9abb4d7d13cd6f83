/*
 * Wraps a list of UnitBonusDetail entries that starts empty rather than null.
 */
using System.Collections.Generic;

namespace Circle.Data
{
public class UnitBonusList
{

	public List<UnitBonusDetail> unitBonusDetail = new List<UnitBonusDetail>();


}
}
