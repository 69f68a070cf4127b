/*
 * Marks target spots for cars and decides when a level is won. Each frame a target checks whether
 * a live car of its own type has its center point within 0.5 units of the target's. It moves a
 * marker onto itself or away again as that answer changes. CheckTargetsCompletion applies the same
 * test to every target and asks the GameManager to complete the level when none is left unmatched.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetBehaviour : CarBehaviour
{

    /// <summary>
    /// Remembers whether the marker is shown, so it is moved only when the result changes.
    /// </summary>
    bool _isMarkedAsCompleted;
    GameObject targetCompletedObject;

    public static void CheckTargetsCompletion()
    {
        bool isAllTargetsCompleted = true;

        Debug.Log("Check target completions");
        Debug.Log("Cars: " + LevelManager.GetCars().Count);
        Debug.Log("Targets: " + LevelManager.GetTargets().Count);

        List<TargetBehaviour> targets = LevelManager.GetTargets();

        foreach (CarBehaviour car in LevelManager.GetCars())
        {
            if (car != null)
            {
                Debug.Log("car: " + car.GetCarType());
            }
        }
        // Null or destroyed targets count as done, so a level whose targets are all gone or absent
        // completes at once.
        foreach (TargetBehaviour target in targets)
        {
            if (
                target == null ||
                target.isDestoryed ||
                isCompleted(target)
            )
            {
                continue;

            }

            isAllTargetsCompleted = false;
            break;

        }

        if (isAllTargetsCompleted)
        {
            GameManager.GetInstance().CompleteCurrentLevel();
        }
    }

    /// <summary>
    /// Returns true at the first matching car within 0.5 units. A matching car with a missing
    /// center point ends the scan with false, even if a later car would match.
    /// </summary>
    static bool isCompleted(TargetBehaviour target)
    {
        List<ConcreteCarBehaviour> cars = LevelManager.GetCars();

        bool isCarNear = false;

        foreach (ConcreteCarBehaviour car in cars)
        {
            if (car.isDestoryed)
            {
                continue;
            }

            if (target.GetCarType() != car.GetCarType())
            {
                continue;
            }

            if (
                target.GetCenterPoint() == null
                || car.GetCenterPoint() == null
            )
            {
                return false;
            }

            if (Vector3.Distance(
                target.GetCenterPoint().position, car.GetCenterPoint().position
            ) < 0.5f)
            {
                isCarNear = true;
                break;
            }
        }

        return isCarNear;
    }

    void Start()
    {
        targetCompletedObject = (GameObject)Instantiate(Resources.Load("Prefabs/target_completed"));
        HideCompleted();

        targetCompletedObject.transform.rotation = this.transform.rotation;
    }

    void OnDestroy()
    {
        HideCompleted();
        Destroy(targetCompletedObject);
    }

    void Update()
    {
        base.Update();

        if (isDestoryed)
        {
            return;
        }

        bool isComplete = isCompleted(this);

        if (isComplete && !_isMarkedAsCompleted)
        {
            ShowCompleted();
            _isMarkedAsCompleted = true;
        }

        if (!isComplete && _isMarkedAsCompleted)
        {
            HideCompleted();
            _isMarkedAsCompleted = false;
        }
    }

    void ShowCompleted()
    {
        targetCompletedObject.transform.position = this.transform.position;
    }

    void HideCompleted()
    {
        // Hiding moves the marker to a fixed distant point rather than deactivating it.
        targetCompletedObject.transform.position = new Vector3(100, 0, 100);
    }
}
