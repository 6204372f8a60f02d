/*
 * Plays a bob by scaling the object up and easing it back to normal size, through repeated Invoke
 * calls every thirtieth of a second.
 */
using UnityEngine;

public class UIAnimatedElement : MonoBehaviour
{
    const float refresh = 1.0f / 30.0f;

    float state = 0;

    float rate = 0;

	// Use this for initialization
	void Start ()
    {
	}

    public void AnimateBob(float duration = 0.6f)
    {
        state = 0;
        rate = 1.0f / duration;
        Invoke("DoAnimateBob", refresh);
    }

    void DoAnimateBob()
    {
        if (state < 1.0f)
        {
            Invoke("DoAnimateBob", refresh);
        }

        // Scale is 1 + 1.3(1-state)²: 2.3 at the start, 1.325 at state 0.5 and close to 1 at the
        // end.
        float mod = 1.0f - state;
        mod *= mod;

        transform.localScale = Vector3.one * (1 + (mod * 1.3f));

        state += refresh;
    }
}
