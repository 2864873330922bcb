/*
 * Destroys its GameObject once more than Deadline seconds of scaled frame time have passed.
 */
using UnityEngine;


public class TimedDestroyer : MonoBehaviour
{
    public float Deadline = 5;
    private float counter;

    void Update()
    {
        counter += Time.deltaTime;

        if (counter > Deadline)
            Destroy(gameObject);
    }
}
