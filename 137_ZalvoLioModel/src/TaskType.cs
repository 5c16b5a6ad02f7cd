namespace ZalvoLio.Model
{
    /// <summary>
    /// Event through Week have the same values as TaskTempletType's members, and Year through Week
    /// match TaskTypeForView. Day = 5 has no counterpart in either of them.
    /// </summary>
    public enum TaskType
    {
        Event = 0,
        Year = 1,
        Quarter = 2,
        Month = 3,
        Week = 4,
        Day = 5,
    }
}
