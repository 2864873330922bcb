/*
 * Unity component whose public methods forward to SocialManager's manual sign-in and sign-out.
 */
using UnityEngine;
using WelbeVel.SocialPlatforms;

public class AuthenticateUser : MonoBehaviour
{
    public void LoginIn()
    {
        SocialManager.SignIn(false, null);
    }

    public void SignOut()
    {
        SocialManager.SignOut(null);
    }
}
