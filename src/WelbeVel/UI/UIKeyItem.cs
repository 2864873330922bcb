/*
 * Shows an item's sprite on an advanced key, either on the key's own Image or on a half-scale
 * child Image, and tints that image along with the key's coloring.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace WelbeVel.UI
{
    public class UIKeyItem : UIKeyAdvanced
    {
        public KeyItem keyItem;
        public GameObject spriteSnatcher;
        public bool ReplaceKeyImage = true;
        Image itemImage;

        /// <summary>
        /// Falls back to a TestItem when none is assigned; spriteSnatcher must carry an Image,
        /// whose sprite becomes the item's.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (keyItem == null)
            {
                keyItem = new TestItem();
            }

            keyItem.image = spriteSnatcher.GetComponent<Image>();
            if (!ReplaceKeyImage)
            {
                // The child sits at the key's position at half scale, so the key's own graphic
                // stays visible around it.
                GameObject g = Instantiate(new GameObject(), transform.position, new Quaternion(), transform);
                g.transform.localScale = new Vector3(.5f, .5f, 1);
                itemImage = g.AddComponent<Image>();
            }
            else
            {
                itemImage = GetComponent<Image>();
            }

            RefreshImage();
        }

        public virtual void SetKeyItem(KeyItem p_keyItem)
        {
            keyItem = p_keyItem;
            itemImage.sprite = keyItem.image.sprite;
            RefreshImage();
        }

        public void RefreshImage()
        {
            itemImage.sprite = keyItem.image.sprite;
            ApplyColor(defaultColor);
        }

        /// <summary>
        /// With ReplaceKeyImage only the item image is tinted; otherwise both the child image and
        /// the key's graphic get the color.
        /// </summary>
        public override void ApplyColor(Color p_color)
        {
            if (itemImage != null)
            {
                itemImage.color = p_color;
            }

            if (!ReplaceKeyImage)
            {
                base.ApplyColor(p_color);
            }
        }
    }
}
