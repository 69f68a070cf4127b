/// <summary>
/// Instruction kinds; AddDistance is listed first, so it is the default value 0.
/// </summary>
public enum LevelIntructionType
{
    AddDistance,
    SwitchSegment,
    ConnectCar,
    Wait
}
