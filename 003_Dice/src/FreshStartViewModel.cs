/*
 * Hides its own object after a short wait. Each enable resets the timer, and Update deactivates
 * the object once 2.5 seconds of frame time have built up, which also stops Update from running.
 */
using UnityEngine;

using Dice.Client;

using TorneVik.Common;

public class FreshStartViewModel : RentaFen.ViewModel {

    private float waitTimer;
    private float timeToWait = 2.5f;

	public FreshStartViewModel()
	{

	}

    void OnLoaded()
    {
        // Registers this instance with CommonServiceFactory so other code can fetch it as a
        // service.
        CommonServiceFactory.Register(this);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        waitTimer = 0.0f;
    }

    private void Update()
    {
        waitTimer += Time.deltaTime;
        if (waitTimer >= timeToWait)
        {
            gameObject.SetActive(false);
        }
    }
}
