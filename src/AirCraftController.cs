/*
 * Flies an aircraft from a bank direction and a throttle that other code sets. Each physics step,
 * Turn swings the stored heading toward the chosen side and eases the transform toward it.
 * Velocity is then built from the transform's forward, scaled by Throttle, capped at MaxVelocity
 * and added to the position. HeadUp starts a DOTween pitch-up and stops that easing.
 */
using UnityEngine;
using DG.Tweening;

public class AirCraftController : MonoBehaviour {
	Vector3 heading;
	float currentBanking;
	Vector3 currentVelocity;
		private BankDirection currentDirection =BankDirection.None;
		private bool headingUp;
		private BankDirection LastDirection=BankDirection.None;

	public float MaxVelocity =5f;
	public float BankingLimit =12f;
	public float BankingSpeed = 50f;
	
	public float Throttle = 1f;
	public float MaxThrottle = 0.7f;
	public float MinThrottle =0.4f;

	public float Acceleration = 10f;

	void Start () {
		 heading =transform.forward;
	}

	void FixedUpdate()
    {
        Turn (currentDirection);

				heading.Normalize ();

				// Velocity carries over between steps, so adding unit forward and then scaling by
				// Throttle settles at Throttle/(1-Throttle) per step: 0.7 gives about 2.33. At
				// Throttle 1 it grows by 1 each step until the cap below holds it at MaxVelocity.
				currentVelocity +=transform.forward;
				currentVelocity *=Throttle;
		if(currentVelocity.sqrMagnitude>MaxVelocity*MaxVelocity){
					currentVelocity.Normalize ();
					currentVelocity *=MaxVelocity;
				}

				transform.position += currentVelocity;
     
    }

		///turn the aircraft based on the banking
		void Turn (BankDirection direction){
				switch (direction) {
				case BankDirection.Left:

           currentBanking +=-BankingSpeed * Time.deltaTime;
							// The added vector lies halfway between two directions: the heading
							// rotated by BankingSpeed*deltaTime degrees about Y, and the unrotated
							// heading.
							heading += Vector3.Slerp(Quaternion.Euler(0,-BankingSpeed * Time.deltaTime,0) * heading,heading,0.5f);
						break;
				case BankDirection.Right:

            currentBanking += BankingSpeed * Time.deltaTime;
							heading += Vector3.Slerp(Quaternion.Euler(0,BankingSpeed * Time.deltaTime,0) * heading,heading,0.5f);
						break;
				
				
				case BankDirection.None:
						break;
				}
				
				//turn the aircraft towards the direction we want it to face
		if(!headingUp){
				// A Slerp weighted 0.1 away from rot keeps 90% of the needed turn each step.
				Quaternion rot = Quaternion.FromToRotation (transform.forward,heading) * transform.rotation;
				transform.rotation = Quaternion.Slerp (rot,transform.rotation,0.1f);
				}
			
		}

		//not used at the moment, since we want aircraft to be able to turn to opposite side
		void LimitBanking(out float v){
				v = currentBanking > BankingLimit ? BankingLimit : currentBanking;
				v = v < -BankingLimit ? -BankingLimit : v;
		}

		//test if we are within the heading angle
		bool WithinTurnHeading(){
				return Vector3.Angle (transform.forward,heading)<BankingLimit;
		}

		public void TurnLeft(){
			LastDirection=currentDirection;
			currentDirection=BankDirection.Left;
			}

			public void TurnRight(){
				LastDirection=currentDirection;
				currentDirection=BankDirection.Right;
			}

	public void HeadForward(){
		LastDirection=currentDirection;
		currentDirection=BankDirection.None;
	}	
			public void HeadUp(){
				headingUp=true;
					transform.DOLocalRotate(transform.localEulerAngles+new Vector3(-45,0,0),5,RotateMode.FastBeyond360);

			}

			public void Accelerate(){
				// Each call moves Throttle by Acceleration*deltaTime inside
				// MinThrottle..MaxThrottle; 10*0.02 gives 0.2, so from 0.4 two calls reach the 0.7
				// cap.
				Throttle =Mathf.Clamp(Throttle+(Acceleration * Time.deltaTime),MinThrottle,MaxThrottle);
			}

			public void DeAccelerate(){
				Throttle =Mathf.Clamp(Throttle-(Acceleration * Time.deltaTime),MinThrottle,MaxThrottle);
			}

}
