namespace ZalvoLio.Model
{
    /// <summary>
    /// An unset field defaults to 0, which reads as NotCompleted.
    /// </summary>
    public enum TaskCompleteStateType
    {
        NotCompleted = 0,
        Completed = 1,
        Cancel = 2,
    }
}
