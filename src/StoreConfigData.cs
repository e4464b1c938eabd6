/*
 * Store packages read from an Amf3Array. Coin and cash offers are parsed from "value-prize" lists,
 * and life packages are kept as raw strings. Android-specific coin and cash keys replace the
 * generic ones when present.
 */
using System;
using System.Collections.Generic;
using Amf;

public class StoreConfigData: BaseData
{
    /// <summary>
    /// The lists are created with the object and only appended to, so filling it twice accumulates
    /// duplicates.
    /// </summary>
    private List<PaymentOffer> _coins = new List<PaymentOffer>();
    private List<PaymentOffer> _cash = new List<PaymentOffer>();
    private List<string> _lives = new List<string>();

    public StoreConfigData()
    {
    }

    protected override void fillData(Amf3Array data)
    {
        string coins = (string)data.AssociativeArray["coins_packages"];
        string cash = (string)data.AssociativeArray["cash_packages"];
        string lives = (string)data.AssociativeArray["lives_packages"];

        if(data.AssociativeArray.ContainsKey("coins_packages_android"))
        {
            coins = (string)data.AssociativeArray["coins_packages_android"];
        }

        if(data.AssociativeArray.ContainsKey("cash_packages_android"))
        {
             cash = (string)data.AssociativeArray["cash_packages_android"];
        }

        addToOfferList(_coins, coins);
        addToOfferList(_cash, cash);
        addToStringList(_lives, lives);
    }

    /// <summary>
    /// "500-5,1200-10" gives two offers: value "500" with prize "5", and value "1200" with prize
    /// "10". Both parts stay strings, and an entry without '-' throws.
    /// </summary>
    private void addToOfferList(List<PaymentOffer> list,string data)
    {
        string[] packages = data.Split(',');
        foreach(string package in packages)
        {
            string[] offer = package.Split('-');
            PaymentOffer o = new PaymentOffer();
            o.value = offer[0];
            o.prize = offer[1];
            list.Add(o);
        }
    }

    /// <summary>
    /// Each comma-separated piece is kept verbatim, including empty pieces from stray commas.
    /// </summary>
    private void addToStringList(List<string> list, string data)
    {
        string[] packages = data.Split(',');
        foreach (string package in packages)
        {
            list.Add(package);
        }
    }

    public List<PaymentOffer> Coins
    {
        get { return _coins; }
    }

    public List<PaymentOffer> Cash
    {
        get { return _cash; }
    }

    public List<string> Lives
    {
        get { return _lives; }
    }
}
