using UnityEngine;

// test class for simulating local movement for the master player
public class SimplePlayerSimulator : MonoBehaviour
{
    private float _curThrottle;

	void Awake ()
    {
        InvokeRepeating("Simulate", 0, 10);

        // disable touch input
        var inputManager = GameObject.FindObjectOfType<InputManager>();
        if (inputManager != null)
        {
            inputManager.gameObject.SetActive(false);
        }
    }

    private void Simulate()
    {
        EventManager.FireInput();
    }
}
