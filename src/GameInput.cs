/*
 * Turns mouse and touch presses into game actions while the root menu is showing outside the
 * intro. A press raycasts into the scene, and the game object it hits may become the controlled
 * locomotive, have its switch thrown, become the editor selection and start a drag. The hit object
 * is kept in a field so later frames can drag it while the button is held and drop it on release.
 * Dragging happens only in editor mode or for the throttle, and the shared highlight marker
 * follows the dragged object.
 */
using GridFramework.Grids;
using UnityEngine;
using UnityEngine.EventSystems;

public class GameInput : MonoBehaviour
{
    /// <summary>
    /// Set by a press on a game object and cleared only by a drop. Outside editor mode, a
    /// non-throttle object therefore stays here until the next such press replaces it.
    /// </summary>
    private BaseGameObjectBehaviuor _draggingObject;
    // Use this for initialization
    private void Start()
    {
        GameManager.GetInstance().highlightObject.GetComponent<Renderer>().material.color = new Color(66f / 255f, 170f / 255f, 1f, 0.5f);
    }
    // Update is called once per frame
    private void Update()
    {
        if (GameManager.GetState().CurrentGameMenu != GameMenu.Root) return;
        if (GameManager.GetState().CurrentGameMode == GameMode.Intro) return;

        // Re-evaluated at each call, so it follows the current dragged object; a throttle can be
        // dragged outside editor mode and even when it is locked.
        bool dragingThrottle() { return _draggingObject != null && _draggingObject.GetComponent<ThrottleBehaviour>() != null; }

        if (Input.GetMouseButtonDown(0))
        {

            // Presses over UI are left to the event system, and the first touch is checked by its
            // finger id as well as through the mouse pointer.
            if (EventSystem.current.IsPointerOverGameObject()) return;

            if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
            {
                if (EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId)) return;
            }


            // Raycast look to see if we hit a draggable object
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (hit.transform.gameObject.GetComponent<BaseGameObjectBehaviuor>() != null)
                {

                    // If we hit a car, control it
                    if (hit.transform.gameObject.GetComponent<CarBehaviour>() != null)
                    {
                        var car = hit.transform.gameObject.GetComponent<CarBehaviour>();
                        // In editor mode any car becomes the controlled one, with no smoke or
                        // horn.
                        if (GameManager.GetState().CurrentGameMode == GameMode.EditorMode)
                        {
                            GameManager.GetState().currentControlledCar = car;
                        }
                        else if (car.GetCarType() == CarType.Loco || car.GetCarType() == CarType.Loco2)
                        {

                            // Outside the editor, only locomotive types whose runtime type is
                            // exactly ConcreteCarBehaviour are taken over. The previous car's
                            // smoke is switched off before the new car's is switched on.
                            if (car.GetType() == typeof(ConcreteCarBehaviour))
                            {
                                if (GameManager.GetState().currentControlledCar != null)
                                {
                                    Transform oldSmokeObj = GameManager.GetState().currentControlledCar.transform.Find("Smoke");
                                    if (oldSmokeObj != null)
                                    {
                                        oldSmokeObj.gameObject.GetComponent<ParticleSystem>().enableEmission = false;
                                    }
                                }
                                GameManager.GetState().currentControlledCar = car;
                                Transform smokeObj = car.transform.Find("Smoke");
                                if (smokeObj != null)
                                {
                                    smokeObj.gameObject.GetComponent<ParticleSystem>().enableEmission = true;
                                }
                                car.Horn();
                            }
                        }
                    }

                    // If we hit a rail segment and is not editing, switch it
                    if (GameManager.GetState().CurrentGameMode != GameMode.EditorMode && hit.transform.gameObject.GetComponent<RailSegmentBehaviour>() != null)
                    {
                        RailSegmentBehaviour segment = hit.transform.gameObject.GetComponent<RailSegmentBehaviour>();
                        // Only segment types other than curved and straight are switched, and only
                        // outside editor mode.
                        if (segment.GetSegmentType() != RailSegmenType.Curved && segment.GetSegmentType() != RailSegmenType.Straight)
                        {
                            segment.Switch();

                        }
                    }
                    // Set object as the current selected one and start dragging
                    _draggingObject = hit.transform.gameObject.GetComponent<BaseGameObjectBehaviuor>();

                    // set as editable object
                    if (_draggingObject.gameObject.GetComponent<ThrottleBehaviour>() == null)
                    {
                        GameManager.GetInstance().GetComponent<GameState>().CurrentEditorObject = _draggingObject.gameObject;
                    }

                    _draggingObject.StartDrag();
                }
            }
            // Returning here keeps the drag and drop branches from running in the frame of the
            // press.
            return;
        }
        // Each frame the button is held drags the object unless it is locked, a check the throttle
        // bypasses. The marker takes the object's x and z, with y fixed at -0.025.
        if ((GameManager.GetState().CurrentGameMode == GameMode.EditorMode || dragingThrottle()) && Input.GetMouseButton(0) && _draggingObject != null && (!_draggingObject.IsLocked || dragingThrottle()))
        {
            _draggingObject.Drag();
            GameManager.GetInstance().highlightObject.transform.position = new Vector3(_draggingObject.gameObject.transform.position.x, -0.025f, _draggingObject.gameObject.transform.position.z);
        }
        // Release drops the object, moves the marker to where it landed, and clears the field so
        // dragging stops.
        if ((GameManager.GetState().CurrentGameMode == GameMode.EditorMode || dragingThrottle()) && Input.GetMouseButtonUp(0) && _draggingObject != null)
        {
            _draggingObject.Drop();
            GameManager.GetInstance().highlightObject.transform.position = new Vector3(_draggingObject.gameObject.transform.position.x, -0.025f, _draggingObject.gameObject.transform.position.z);
            _draggingObject = null;
        }
    }
}
