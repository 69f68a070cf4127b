/// <summary>
/// Car kinds; Unknown is listed first, so it is the default value 0.
/// </summary>
public enum CarType
{
    Unknown,
    Loco,
    Loco2,
    Wood,
    Hopper,
    Tank,
    Open,
    Fridge,
    Half,
    Platform,
    Pass
}
