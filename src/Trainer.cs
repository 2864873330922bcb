/*
 * Acts as a shared trainer that becomes busy for five seconds whenever any animal is trained.
 */
using UnityEngine;

public class Trainer : MonoBehaviour 
{
	public bool Available = true;
	
	public void TrainAnimal(Circus.Dog dog)
	{
		Available = false;
		// Invoke finds the method by its string name, so this must match BecomeAvailable exactly.
		Invoke("BecomeAvailable", 5f);
	}
	public void TrainAnimal(Circus.Cat cat)
	{
		Available = false;
		Invoke("BecomeAvailable", 5f);
	}
	public void TrainAnimal(Circus.Elephant elephant)
	{
		Available = false;
		Invoke("BecomeAvailable", 5f);
	}
	private void BecomeAvailable()
	{
		Available = true;
	}
}
