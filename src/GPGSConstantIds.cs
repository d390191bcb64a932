/// <summary>
/// Holds seven achievement identifier constants: six for completed-wave milestones (5, 10, 25, 50,
/// 75 and all waves) and one supporter achievement. The milestones are declared out of numeric
/// order.
/// </summary>
public static class GPGSConstantIds
{
    public const string achievement_completed_5_waves = "ACHIEVEMENT_ID_COMPLETED_5_WAVES";
    public const string achievement_completed_50_waves = "ACHIEVEMENT_ID_COMPLETED_50_WAVES";
    public const string achievement_completed_all_waves = "ACHIEVEMENT_ID_COMPLETED_ALL_WAVES";
    public const string achievement_completed_10_waves = "ACHIEVEMENT_ID_COMPLETED_10_WAVES";
    public const string achievement_completed_25_waves = "ACHIEVEMENT_ID_COMPLETED_25_WAVES";
    public const string achievement_supporter = "ACHIEVEMENT_ID_SUPPORTER";
    public const string achievement_completed_75_waves = "ACHIEVEMENT_ID_COMPLETED_75_WAVES";
}
