/*
 * Three values naming the password-recovery steps, from phone entry to saving.
 */
namespace beltenix.Enums
{
    public enum EPassRecoveryConditions
    {
        EnterPhone,
        EnterNewPass,
        SaveNewPass
    }
}
