/*
 * Averages frames over windows of at least one second of unscaled time into moyFPS; 61 frames in
 * 1.01 s give about 60.4.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    public static float moyFPS = 0;
    int frames = 0;
    float time = 0;

    void Update()
    {
        frames++;
        time += Time.unscaledDeltaTime;
        if (time >= 1)
        {
            moyFPS = frames / time;
            frames = 0;
            time = 0;
        }
    }
}
