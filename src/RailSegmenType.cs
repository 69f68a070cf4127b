/// <summary>
/// Rail tile kinds; Straight is listed first, so it is the default value 0.
/// </summary>
public enum RailSegmenType
{
    Straight,
    Curved,
    InnerSwitch,
    OuterSwitch,
    ThreeSwitches
}
