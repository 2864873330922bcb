/*
 * UI card showing the signed-in user's name, avatar and level. Start fills the fields and
 * subscribes to SocialManager's authentication event and avatar listeners, OnDestroy removes both,
 * and the two handlers refresh the name and texture as results arrive.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.SocialPlatforms;

namespace WelbeVel.SocialPlatforms.UI
{
    public class AvatarCard : MonoBehaviour
    {
        [Header("Components")]
        public Text UserNameTekst;
        public RawImage Avatar;
        public Text PlayerLevel;
        public Texture2D DefaultAvatar;

        // Use this for initialization
        void Start()
        {
            if (UserNameTekst != null)
                UserNameTekst.text = SocialManager.UserName;
            // Gets the cached avatar right away if there is one, or the result of a download; the
            // listener also gets later downloads and the null sent on sign-out, until OnDestroy.
            SocialManager.GetAvatarImage(OnAvatarImageLoaded);
            SocialManager.OnAuthenticated += OnAuthenticated;

            PlayerLevel.text = Account.Instance.Level.ToString();
        }

        /// <summary>
        /// Unsubscribing matters because SocialManager outlives the card and would otherwise keep
        /// calling its handlers.
        /// </summary>
        void OnDestroy()
        {
            SocialManager.OnAuthenticated -= OnAuthenticated;
            SocialManager.RemoveAvatarImageListener(OnAvatarImageLoaded);
        }

        protected virtual void OnAvatarImageLoaded(Texture2D texture)
        {
            // A destroyed Unity object compares equal to null, so a late callback does nothing.
            if (this == null)
                return;
            if (texture != null)
            {
                Avatar.texture = texture;
            }
            else
            {
                // A null texture, sent after sign-out or a failed download, shows the default
                // avatar.
                Avatar.texture = DefaultAvatar;
            }
        }

        protected virtual void OnAuthenticated(bool succeeded)
        {
            if (UserNameTekst != null)
                UserNameTekst.text = SocialManager.UserName;
        }

        /// <summary>
        /// Opens a fixed social page through the platform's default URL handler.
        /// </summary>
        public void Facebook()
        {
            Application.OpenURL("https://www.facebook.com/ExampleStudio/");
        }

        public void Twitter()
        {
            Application.OpenURL("https://twitter.com/examplestudio");
        }
    }
}
