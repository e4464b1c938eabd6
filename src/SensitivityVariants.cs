/// <summary>
/// Aim sensitivity choices; the number is what PlayerPrefs "sensitivity" stores.
/// </summary>
public enum SensitivityVariants
{
    LOW = 0,
    MID = 1,
    HIGHT = 2
}
