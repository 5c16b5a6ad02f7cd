/*
 * Three delegation codes, 0 to 2, with Self as the default.
 */
namespace ZalvoLio.Model
{
    public enum TaskDelegationType
    {
        Self = 0,
        Trustee = 1,
        Delegation = 2,
    }
}
