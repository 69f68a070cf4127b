using UnityEngine;

/// <summary>
/// The coupling between two cars, each at its front or back point, and the icon that the player taps
/// to uncouple. An uncoupled one stays loose between the two points until another takes its place.
/// </summary>
public class CarConnection : BaseGameObjectBehaviuor
{
    public CarBehaviour firstCar;
    public CarBehaviour secondCar;
    public CarPointState firstCarPoint;
    public CarPointState secondCarPoint;
    public AudioSource connectAudio;

    private bool _isConnected;

    public static CarConnection CreateConnection(CarBehaviour firstCar, CarBehaviour secondCar, CarPointState firstCarPoint, CarPointState secondCarPoint, bool connected, bool playSound)
    {
        var connection = ((GameObject)Instantiate(Resources.Load("Prefabs/car_connection"))).GetComponent<CarConnection>();
        connection.firstCar = firstCar;
        connection.secondCar = secondCar;
        connection.firstCarPoint = firstCarPoint;
        connection.secondCarPoint = secondCarPoint;
        // The icon is tapped, never dragged, in the editor too.
        connection.IsLocked = true;
        Attach(firstCar, firstCarPoint, connection);
        Attach(secondCar, secondCarPoint, connection);
        connection.SetConnected(connected, playSound);
        return connection;
    }

    private static void Attach(CarBehaviour car, CarPointState point, CarConnection connection)
    {
        bool isFront = car.GetFrontPoint() == point;
        var previous = isFront ? car.frontConnection : car.backConnection;
        if (previous != null)
        {
            Destroy(previous.gameObject);
        }
        if (isFront)
        {
            car.frontConnection = connection;
        }
        else
        {
            car.backConnection = connection;
        }
    }

    public bool IsConnected()
    {
        return _isConnected;
    }

    /// <summary>
    /// playSound is set only for a coupling that the player's own train makes.
    /// </summary>
    public void SetConnected(bool connected, bool playSound)
    {
        _isConnected = connected;
        if (connected && playSound && connectAudio != null)
        {
            connectAudio.Play();
        }
        if (connected)
        {
            Show();
        }
        else
        {
            Hide();
        }
    }

    /// <summary>
    /// A tap on the icon uncouples the two cars.
    /// </summary>
    public override void StartDrag()
    {
        if (_isConnected)
        {
            SetConnected(false, false);
        }
    }

    public static void ShowAllConnections()
    {
        foreach (var connection in FindObjectsOfType<CarConnection>())
        {
            if (connection.IsConnected())
            {
                connection.Show();
            }
            else
            {
                connection.Hide();
            }
        }
    }

    public static void HideAllConnections()
    {
        foreach (var connection in FindObjectsOfType<CarConnection>())
        {
            connection.Hide();
        }
    }

    public void Hide()
    {
        // Parked off the board like the game's other hidden markers.
        transform.position = new Vector3(100, 0, 100);
    }

    private void Show()
    {
        // Above the joint, over the cars' own colliders, so a tap finds the icon first.
        transform.position = (firstCarPoint.position + secondCarPoint.position) / 2 + new Vector3(0, 1.3f, 0);
    }
}
