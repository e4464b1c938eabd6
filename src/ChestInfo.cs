/// <summary>
/// One star chest from the app config ("amount_coins_cash_booster"). A value type: AppConfigData
/// fills an unassigned local field by field.
/// </summary>
public struct ChestInfo
{
    public int amount;
    public int coins;
    public int cash;
    public string booster;
}
