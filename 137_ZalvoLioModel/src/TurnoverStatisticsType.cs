/*
 * Two turnover statistics codes: Department is 0, the default, and Employee is 1.
 */
namespace ZalvoLio.Model
{
    public enum TurnoverStatisticsType
    {
        Department = 0,
        Employee = 1
    }
}
