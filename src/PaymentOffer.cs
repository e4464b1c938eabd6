/// <summary>
/// One store package parsed from "value-prize", for example "100-0.99"; both parts stay strings.
/// </summary>
public class PaymentOffer
{
    public string value;
    public string prize;
}
