using UnityEngine;

// Behaviour that shows a blinking box at a given possition for 0.75 seconds
// Next to the player is used to show, where the next engine will appear
public class BlinkBehaviour : MonoBehaviour
{
    private int blinkingTime = 0;
    private bool isBlinking = false;

    void Update ()
    {
        if(isBlinking)
        {
            // if currently visible, set to invisible
            if(blinkingTime <= 250 && (blinkingTime + Time.deltaTime * 1000 > 250 ))
            {
                GetComponent<Renderer>().enabled = false;
            }
            // if currently invisible, set to visible
            else if(blinkingTime <= 500 && (blinkingTime + Time.deltaTime * 1000 > 500 ))
            {
                GetComponent<Renderer>().enabled = true;
            }
            // if last second has been passed, set to invisible and move away from playspace
            else if(blinkingTime + Time.deltaTime * 1000 > 750)
            {
                GetComponent<Renderer>().enabled = false;
                // Parks the marker far off the board once the blink ends.
                transform.position = new Vector3(100, 0, 100);
                isBlinking = false;
                return;
            }

            // The truncation to int drops fractions of a millisecond each frame, so the blink runs
            // a little longer.
            blinkingTime += (int)(Time.deltaTime * 1000);
        }
    }

    // call this function when you want to show where the next engine will spawn
    public void Blink (Transform trs)
    {
        transform.position = trs.position;
        transform.rotation = trs.rotation;
        GetComponent<Renderer>().enabled = true;
        isBlinking = true;
        blinkingTime = 0;
    }
}
