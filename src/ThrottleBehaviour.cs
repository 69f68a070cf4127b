/*
 * Turns a dragged lever into a speed for the car the player controls. Each drag frame compares the
 * pointer's world z with the previous frame's and tilts the lever about its local x axis by that
 * change. The tilt is then clamped and converted to a speed. Drop and Neutral return the lever
 * upright, and Drop also stops the car.
 */
using UnityEngine;

public class ThrottleBehaviour : BaseGameObjectBehaviuor
{
    /// <summary>
    /// Vector3.zero means there is no earlier sample, so the first Drag after a reset only records
    /// the point.
    /// </summary>
    Vector3 _previousDragPoint;
    bool _isResponding;

    const float maxAngle = 55;
    const float minAngle = 305;
    const float middleAngle = 0;

    Vector3 defaultPosition;

    void Start()
    {
        defaultPosition = transform.position;
    }

    public override void StartDrag()
    {
        // The level timer starts on the first throttle touch if it has not started yet.
        if (GameManager.GetState().startLevelTime == 0)
        {
            Debug.Log("reset start level time to current");
            GameManager.GetState().startLevelTime = Time.time;
        }
        base.StartDrag();

        _isResponding = true;
    }

    public override void Drag()
    {
        if (!_isResponding)
            return;

        Vector3 curScreenPoint = new Vector3(
            Input.mousePosition.x, Input.mousePosition.y, _screenPoint.z
        );

        Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint) + _offset;

        if (_previousDragPoint != Vector3.zero)
        {
            // Moving the pointer 0.2 units toward lower z adds 0.2 * 60 = 12 degrees, and each
            // frame's step is capped at 30 degrees either way.
            float direction = (_previousDragPoint.z - curPosition.z) * 60;
            if (!float.IsInfinity(direction))
            {
                if (direction > 30)
                {
                    direction = 30;
                }
                if (direction < -30)
                {
                    direction = -30;
                }

                transform.localRotation = Quaternion.Euler(
                      new Vector3(
                        transform.localRotation.eulerAngles.x + direction,
                        transform.localRotation.eulerAngles.y,
                        transform.localRotation.eulerAngles.z
                      )
                );
            }

            // Tilt is kept between 55 and 305 degrees, passing through 0. Angles from 55 to 270
            // snap to 55, and those left between 270 and 305 snap to 305.
            if (transform.localRotation.eulerAngles.x > maxAngle
                && transform.localRotation.eulerAngles.x < 270
            )
            {
                transform.localRotation = Quaternion.Euler(
                    new Vector3(
                        maxAngle,
                        transform.localRotation.eulerAngles.y,
                        transform.localRotation.eulerAngles.z
                    )
                );
            }
            else if (transform.localRotation.eulerAngles.x < minAngle
                && transform.localRotation.eulerAngles.x > 90
            )
            {
                transform.localRotation = Quaternion.Euler(
                    new Vector3(
                        minAngle,
                        transform.localRotation.eulerAngles.y,
                        transform.localRotation.eulerAngles.z
                    )
                );
            }


            if (GameManager.GetState().currentControlledCar != null)
            {
                float speed = 0;
                float angleDisconnction = 0;

                // Angles above 180 give a positive value: 305 gives +55 and a speed of 55 / 17.5 ≈
                // 3.14, while 35 gives -35 and a speed of -2. Tilts within 3 degrees of upright
                // give speed 0.
                if (transform.localRotation.eulerAngles.x > 180)
                {
                    angleDisconnction = (360 - transform.localRotation.eulerAngles.x);

                }
                else
                {
                    angleDisconnction = -transform.localRotation.eulerAngles.x;
                }

                if (Mathf.Abs(angleDisconnction) > 3)
                {
                    speed = angleDisconnction / 17.5f;
                }

                GameManager.GetState().currentControlledCar.setSpeed(speed);
            }
        }

        _previousDragPoint = curPosition;
    }

    public override void Drop()
    {
        _previousDragPoint = Vector3.zero;

        transform.localRotation = Quaternion.Euler(
                      new Vector3(
                        0,
                        transform.localRotation.eulerAngles.y,
                        transform.localRotation.eulerAngles.z
                      )
                );

        if (GameManager.GetState().currentControlledCar != null)
        {
            GameManager.GetState().currentControlledCar.setSpeed(0);
        }
    }

    public void Neutral()
    {
        // Unlike Drop, this leaves the car's speed as it is, and it makes Drag ignore input until
        // the next StartDrag.
        _isResponding = false;

        _previousDragPoint = Vector3.zero;

        transform.localRotation = Quaternion.Euler(
                      new Vector3(
                        0,
                        transform.localRotation.eulerAngles.y,
                        transform.localRotation.eulerAngles.z
                      )
                );
    }

    public void Hide()
    {
        // Hide and Show move the GameManager's throttleBase, and Show places it back at the
        // position this object had in Start.
        GameManager.GetInstance().throttleBase.transform.position = new Vector3(100, 100, 100);
    }

    public void Show()
    {
        GameManager.GetInstance().throttleBase.transform.position = defaultPosition;
    }
}
