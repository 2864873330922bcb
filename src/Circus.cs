/*
 * Runs a small animal routine on the three animals held in Animals. Update feeds all of them at
 * most once per TimeBetweenFeeding seconds. Every frame it also plays with any animal whose
 * Happiness is below 5, and offers each animal to the scene's Trainer.
 */
using UnityEngine;

public class Circus : MonoBehaviour 
{
	private int LastFeedTime;
	
	private Dog Snoopy = new Dog();
	private Cat Fluffy = new Cat();
	private Elephant Carl = new Elephant();

    /// <summary>
    /// The loops cast by index, so slot 0 must hold the Dog, slot 1 the Cat and slot 2 the
    /// Elephant, as Start arranges.
    /// </summary>
    private Animal[] Animals = new Animal[3];

	private int TimeBetweenFeeding = 10;
	
	private void Start() 
	{
		Animals[0] = Snoopy;
		Animals[1] = Fluffy;
		Animals[2] = Carl;
	}
	
	private void Update() 
	{
		// LastFeedTime is stored truncated to whole seconds, so a feed at 10.7 s records 10 and
		// the next feed comes at 20 s or later.
		if (LastFeedTime + TimeBetweenFeeding <= Time.time) 
		{
			FeedAnimals();
			LastFeedTime = (int)Time.time;
		}
		
		PlayWithAnimals();
		
		TrainAnimals();
	}
	
	private void FeedAnimals() 
	{
		foreach (Animal anim in Animals) 
		{
			anim.ReceiveFood();
		}
	}
	
	private void PlayWithAnimals()
	{
		for (int i = 0; i < Animals.Length; i++)
		{
			if (i == 0) 
			{
				Dog Snoopy = (Dog)Animals[0];
				// Happiness starts at 10, and each toy adds 5.
				if (Snoopy.Happiness < 5)
				{
					Snoopy.ThrowStick();
				}
			}
			if (i == 1) 
			{
				Cat Fluffy = (Cat)Animals[1];
				if (Fluffy.Happiness < 5)
				{
					Fluffy.GiveMouseToy();
				}
			}
			if (i == 2) 
			{
				Elephant Carl = (Elephant)Animals[2];
				if (Carl.Happiness < 5)
				{
					Carl.GiveBall();
				}
			}
		}
	}
	
	private void TrainAnimals()
	{
		for (int i = 0; i < Animals.Length; i++)
		{
			if (i == 0) 
			{
				Dog Snoopy = (Dog)Animals[0];
				// TrainAnimal clears Available at once, so when the trainer is free the dog at
				// index 0 takes that slot, and the later entries find it busy in the same frame.
				if(GameObject.Find("Trainer").GetComponent<Trainer>().Available)
				{
					GameObject.Find("Trainer").GetComponent<Trainer>().TrainAnimal(Snoopy);
				}
			}
			if (i == 1) 
			{
				Cat Fluffy = (Cat)Animals[1];
				if(GameObject.Find("Trainer").GetComponent<Trainer>().Available)
				{
					GameObject.Find("Trainer").GetComponent<Trainer>().TrainAnimal(Fluffy);
				}
			}
			if (i == 2) 
			{
				Elephant Carl = (Elephant)Animals[2];
				if(GameObject.Find("Trainer").GetComponent<Trainer>().Available)
				{
					GameObject.Find("Trainer").GetComponent<Trainer>().TrainAnimal(Carl);
				}
			}
		}
	}
	
	public class Animal 
	{
		public void ReceiveFood()
		{
			
		}
	}
	public class Dog:Animal
	{
		public int Happiness = 10;
		
		public void ThrowStick()
		{
			Happiness = Happiness + 5;
		}
	} 
	public class Cat:Animal
	{
		public int Happiness = 10;
		
		public void GiveMouseToy()
		{
			Happiness = Happiness + 5;
		}
	}
	public class Elephant:Animal
	{
        public int Happiness = 10;

		public void GiveBall()
		{
			Happiness = Happiness + 5;
		}
	}
}
