/*
 * Colours an FPS text red, yellow or green by the average frame rate over each update interval. It
 * sums the per-frame rates and averages them when the interval runs out.
 */
using UnityEngine;

public class HUDFPSText : MonoBehaviour
{
    public TextMesh text;
    public float updateInterval = 0.5f;

    private float accum = 0f;
    private int frames = 0;
    private float timeleft;


    void Start()
    {
        if (!text)
        {
            Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
            enabled = false;
            return;
        }

        timeleft = updateInterval;
        text.text = string.Empty;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // With timeScale 1 and 0.02-second frames, each frame adds 50, so the average is 50 and
        // the text turns green. A frame with zero deltaTime adds 0 but still counts as a frame.
        accum += Time.deltaTime > 0 ? Time.timeScale / Time.deltaTime : 0;
        ++frames;

        if (timeleft <= 0.0)
        {
            float fps = accum / frames;
            // Below 10 is red, below 30 is yellow and anything else is green; after colouring, the
            // window resets.
            if (fps < 10)
            {
                text.renderer.sharedMaterial.color = Color.red;
            }
            else if (fps < 30)
            {
                text.renderer.sharedMaterial.color = Color.yellow;
            }
            else
            {
                text.renderer.sharedMaterial.color = Color.green;
            }
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
