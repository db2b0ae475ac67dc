/// <summary>
/// The slot a customization fills. BODY comes first, so a Skin, whose type is never set, reports it.
/// </summary>
public enum CustomizationType
{
    BODY,
    Trail
}
