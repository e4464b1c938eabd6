/*
 * Area record filled only from an Amf3Object. Prizes, value and owned come from the payload, while
 * number, name and description are always set to the fixed placeholders 1, "name" and "desc".
 */
using Amf;

public class AreaData: BaseData
{
    public int number;
    public string name;
    public string description;
    public int coinPrize = 0;
    public int cashPrize = 0;
    public int value = 0;

    public bool owned = false;

    public AreaData()
    {

    }

    protected override void fillData(Amf3Object data)
    {
        number = 1;
        name = "name";
        description = "desc";
        coinPrize = (int)data["coinPrize"];
        cashPrize = (int)data["cashPrize"];
        value = (int)data["value"];

        owned = (bool)data["owned"];
    }


}
