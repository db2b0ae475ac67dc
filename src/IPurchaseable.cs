/// <summary>
/// A shop item that can be bought with gems: its price and which customization slot it fills.
/// </summary>
public interface IPurchaseable
{
    int GetPrice();

    CustomizationType GetCType();
}
