/*
 * Kinds of case reward; General is 0, the enum's default.
 */
namespace ThrowIO
{
    public enum CaseRewardType
    {
        General,
        Money
    }
}
