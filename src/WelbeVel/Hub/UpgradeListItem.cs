/*
 * Shop row for upgrades that adds name, description, effect, icon and column title fields to the
 * base row. The name key and boost array are remembered so that a language change can relocalize
 * the name and rebuild the effect text.
 */
namespace WelbeVel.Hub
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    public class UpgradeListItem : BuySelectListItem
    {
        #region Variables

        [Header("Upgrade Item")]
        public Text NameText;

        public Text DescriptionText;
        public Text EffectText;

        public Image IconImage;

        [Header("Titles")]
        public Text Column1TitleText;

        public Text Column2TitleText;

        #endregion Variables

        #region Method

        private string itemName;

        /// <summary>
        /// Runs after the base refresh of the tier label, then rebuilds the name and effect text
        /// from the stored key and boosts.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            if (NameText != null)
            {
                NameText.text = I2.Loc.ScriptLocalization.Get("Hub/" + itemName);
            }
            SetItemDescription(boost);
        }

        public void Column1Title(string value)
        {
            if (Column1TitleText)
            {
                Column1TitleText.text = value;
            }
        }

        public void Column2Title(string value)
        {
            if (Column2TitleText)
            {
                Column2TitleText.text = value;
            }
        }

        public void SetName(string name)
        {
            if (NameText != null)
            {
                // itemName is only stored when NameText exists, which is also the only case in
                // which it is used.
                itemName = name;
                NameText.text = I2.Loc.ScriptLocalization.Get("Hub/" + itemName);
            }
        }

        public void SetDescription(string description)
        {
            if (DescriptionText != null)
            {
                DescriptionText.text = description;
            }
        }

        private Boost[] boost;

        /// <summary>
        /// Builds one line per non-zero boost: its localized "Header/" label, ": + ", and the value
        /// scaled by SailsUpgradeStrength and rounded to an integer. A value of 0.5 with strength
        /// 20 gives "+ 10".
        /// </summary>
        public void SetItemDescription(Boost[] _boost)
        {
            // With no EffectText or with null boosts, both the text and the stored boosts stay
            // unchanged.
            if (EffectText == null || _boost == null)
            {
                return;
            }
            boost = _boost;

            var text = string.Empty;
            foreach (var item in _boost)
            {
                if (item.Value != 0)
                {
                    text += I2.Loc.ScriptLocalization.Get("Header/" + item.Type) + ": + " + Mathf.RoundToInt(item.Value * Singleton<Database>.Instance.GlobalStats.SailsUpgradeStrength) + "\n";
                }
            }
            EffectText.text = text;
        }

        /// <summary>
        /// Does not change the stored boosts. If a boost array was stored earlier, a later language
        /// change rebuilds from it and overwrites this text.
        /// </summary>
        public void SetItemDescription(string value)
        {
            if (EffectText != null)
            {
                EffectText.text = value;
            }
        }

        public void SetIcon(Sprite sprite)
        {
            if (IconImage != null && sprite != null)
            {
                IconImage.sprite = sprite;
            }
        }

        #endregion Method
    }
}
