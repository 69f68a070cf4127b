/// <summary>
/// A car on the board that is driven, pushed and hauled, as opposed to a target platform.
/// </summary>
public class ConcreteCarBehaviour : CarBehaviour
{
}
