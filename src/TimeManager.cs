/*
 * Keeps a global game clock and a slow-motion "pause" toggled with Space. Update copies the frame
 * delta into the static deltaTime. It switches between the default time scale and sleep threshold
 * captured in Awake and a fixed 0.33 scale with an infinite sleep threshold. It raises
 * OnGamePaused on each toggle. The static IsPaused and TimeScale let UI read the state without a
 * reference.
 */
using UnityEngine;

public class TimeManager : MonoBehaviour
{
    public static float deltaTime;

    static bool pause;

    public static TimeManager Instance;

    public delegate void OnGamePausedEvent(bool pause);
    public event OnGamePausedEvent OnGamePaused;

    float defaultSleepThreshold;
    float defaultTimeScale;

    // Use this for initialization
    void Awake()
    {

        if (Instance)
        {
            Debug.LogError("2 instances, FIX ME");
        }

        // The latest Awake takes the static slot, even after the error is logged.
        Instance = this;


        defaultSleepThreshold = Physics.sleepThreshold;
        defaultTimeScale = Time.timeScale;

    }

    // Update is called once per frame
    void Update()
    {
        // Scaling the fixed step with the time scale keeps about 50 physics steps per real second;
        // at 0.33 the step is 0.0066.
        Time.fixedDeltaTime = Time.timeScale * .02f;
        if (!pause)
        {

            deltaTime = Time.deltaTime;
            Physics.sleepThreshold = defaultSleepThreshold;
            Time.timeScale = defaultTimeScale;
        }
        else
        {
            

            deltaTime = Time.deltaTime;
            Physics.sleepThreshold = Mathf.Infinity;
            Debug.Log("PAUSE:" + pause);
            Time.timeScale = .33f;
            Time.fixedDeltaTime = Time.timeScale * .02f;

        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            pause = !pause;
            if (OnGamePaused != null)
            {
                OnGamePaused(pause);
            }
        }
    }

    public static bool IsPaused()
    {
        return pause;
    }

    public static int TimeScale()
    {
        // Percent as an integer: 0.33 becomes 33 and 1 becomes 100.
        return Mathf.RoundToInt(Time.timeScale * 100.0f);
    }
}
